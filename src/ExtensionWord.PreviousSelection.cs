/*
 * These members of the partial class keep a list of previously selected paragraph ids in step with
 * both the Word document and the DocumentIQ model after the user edits text. Id lists are sorted
 * by model position and filled in with every model paragraph between their first and last entries.
 * Word paragraphs that end up sharing an ID are split apart again, which includes list and table
 * cases. Model paragraphs are then deleted or moved to match Word's order. Two dictionaries are
 * shared across these methods: _dictionaryWordParagraphById maps ids to Word paragraphs and
 * _documentIQ.DictionaryParagraphId maps ids to model paragraphs. SynchronizePanel restarts the
 * processing timer as a debounce.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Office.Interop.Word;
using Symenex.Helpers.Interfaces;
using Symenex.IQ.Build;
using Exception = System.Exception;

namespace Symenex.IQ.Extensions
{
    /// <summary>
    ///     This is extensions needed because it has an union class for word and document.
    /// </summary>
    public partial class ExtensionWord : IDisposable, INotifyPropertyChanged, ICloseable, IWordRangeHelper
    {
        /// <summary>
        ///     Method that extends the selection and sorts it.
        /// </summary>
        /// <param name="documentIq"></param>
        /// <param name="paragraphsPreviouslySelected"></param>
        private void SortParagraphsPreviouslySelected(DocumentIQ documentIq, List<string> paragraphsPreviouslySelected)
        {
            // A null list is left alone. The list is changed in place, so the caller sees the
            // sorted and extended ids without any return value.
            if (paragraphsPreviouslySelected == null) return;

            // The first sort drops ids the model no longer knows, so the dictionary lookups just
            // below cannot miss. It also makes index 0 and the last index the earliest and latest
            // paragraphs by position.
            SortParagraphsIds(documentIq, paragraphsPreviouslySelected);
            // A single id has no range to fill. The walk below follows NextParagraph links from
            // the first id up to the last one. For a selection of a, d in a model chain a, b, c,
            // d, it adds b and c.
            if (paragraphsPreviouslySelected.Count > 1)
            {
                var paragraphIQ = documentIq.DictionaryParagraphId[paragraphsPreviouslySelected[0]];
                var idEnd = paragraphsPreviouslySelected[paragraphsPreviouslySelected.Count - 1];
                // The walk also stops at a null link, so a broken chain ends the loop instead of
                // running forever. The end id itself is never added here because it is already in
                // the list.
                while (paragraphIQ != null && paragraphIQ.Position.Id != idEnd)
                {
                    if (!paragraphsPreviouslySelected.Contains(paragraphIQ.Position.Id)) paragraphsPreviouslySelected.Add(paragraphIQ.Position.Id);
                    paragraphIQ = paragraphIQ.NextParagraph;
                }
            }
            // Ids appended during the walk sit at the tail, so a second sort is needed to put them
            // back into document order.
            SortParagraphsIds(documentIq, paragraphsPreviouslySelected);
        }

        /// <summary>
        ///     Orders the paragraphs selected list.
        /// </summary>
        /// <param name="documentIq"></param>
        /// <param name="paragraphsPreviouslySelected"></param>
        private static void SortParagraphsIds(DocumentIQ documentIq, List<string> paragraphsPreviouslySelected)
        {
            // Ids are turned into model paragraphs first, because the position comparer works on
            // ParagraphIQ and not on strings.
            if (paragraphsPreviouslySelected == null) return;
            var lstParagraphs = new List<ParagraphIQ>();
            foreach (var paragraphId in paragraphsPreviouslySelected)
            {
                // Ids that are missing, or that map to null, are quietly dropped from the result.
                // Duplicated ids are not merged and stay duplicated.
                if (documentIq.DictionaryParagraphId.ContainsKey(paragraphId) && documentIq.DictionaryParagraphId[paragraphId] != null)
                {
                    lstParagraphs.Add(documentIq.DictionaryParagraphId[paragraphId]);
                }
            }
            lstParagraphs.Sort(DocumentIQ.GetCompareParagraphsPosition());
            // The same list instance is cleared and refilled, so every reference the caller holds
            // sees the new order.
            paragraphsPreviouslySelected.Clear();
            for (var i = 0; i < lstParagraphs.Count; i++)
            {
                paragraphsPreviouslySelected.Add(lstParagraphs[i].Position.Id);
            }
        }

        /// <summary>
        ///     Detect if there are to many changes to process. Changes where not anticipated, so something went wrong.
        /// </summary>
        /// <param name="listToProcess"></param>
        /// <returns></returns>
        private static bool DetectIfLooksLikeToManyChangesToProcess(List<Paragraph> listToProcess)
        {
            // The method counts how often the run switches between paragraphs with an ID and
            // paragraphs without one.
            var fReturn = false;

            bool? isToUntie = null;
            var changeCount = 0;
            for (var i = 0; i < listToProcess.Count; i++)
            {
                // The first paragraph only sets the starting state, so isToUntie is never null
                // when it is compared later.
                if (i == 0)
                {
                    isToUntie = string.IsNullOrEmpty(listToProcess[i].ID);
                }
                else
                {
                    // Each switch counts once. For ids a, "", "", b there are 2 switches and the
                    // result is false. For a, "", b, "", c there are 4 switches and the result is
                    // true. An empty list or a single paragraph gives false.
                    if (isToUntie != string.IsNullOrEmpty(listToProcess[i].ID))
                    {
                        isToUntie = !isToUntie;
                        changeCount++;
                    }
                }
            }
            // One block of new, untied paragraphs inside tied ones makes exactly 2 switches. More
            // than that means the untied paragraphs are scattered.
            if (changeCount > 2) fReturn = true;
            return fReturn;
        }

        /// <summary>
        ///     Method to find the new range to be used to create the paragraphs to be analyzed.
        /// </summary>
        /// <param name="previouslySelectedParagraphs"></param>
        /// <param name="paragraphPreviousStart"></param>
        /// <param name="paragraphPreviousEnd"></param>
        private void FindPreviousSelectedRange(List<string> previouslySelectedParagraphs, ref Paragraph paragraphPreviousStart, ref Paragraph paragraphPreviousEnd)
        {
            // The list must not be empty, because index 0 is read without a check. If the first id
            // has no Word paragraph, TryGetValue sets paragraphPreviousStart to null and
            // paragraphPreviousEnd is left as passed in.
            if (_dictionaryWordParagraphById.TryGetValue(previouslySelectedParagraphs[0], out paragraphPreviousStart))
            {
                // If the start paragraph has lost its ID, the range is widened backwards to the
                // nearest paragraph that still has one. The walk stops at the first paragraph of
                // the story even when that paragraph has no ID.
                if (string.IsNullOrEmpty(paragraphPreviousStart.ID))
                {
                    if (paragraphPreviousStart.Previous() != null)
                    {
                        paragraphPreviousStart = paragraphPreviousStart.Previous();
                        while (paragraphPreviousStart.Previous() != null && string.IsNullOrEmpty(paragraphPreviousStart.ID))
                        {
                            paragraphPreviousStart = paragraphPreviousStart.Previous();
                        }
                    }
                }

                // The method scans backwards from the last id to the last one that still has a
                // Word paragraph, so ids whose paragraphs were deleted do not end the range.
                var i = previouslySelectedParagraphs.Count - 1;
                while (!_dictionaryWordParagraphById.ContainsKey(previouslySelectedParagraphs[i])) i--;
                if (_dictionaryWordParagraphById.TryGetValue(previouslySelectedParagraphs[i], out paragraphPreviousEnd))
                {
                    // This mirrors the start case. An end paragraph without an ID is pushed
                    // forward to the next paragraph that has one, or to the last paragraph of the
                    // story.
                    if (string.IsNullOrEmpty(paragraphPreviousEnd.ID))
                    {
                        if (paragraphPreviousEnd.Next() != null)
                        {
                            paragraphPreviousEnd = paragraphPreviousEnd.Next();
                            while (paragraphPreviousEnd.Next() != null && string.IsNullOrEmpty(paragraphPreviousEnd.ID))
                            {
                                paragraphPreviousEnd = paragraphPreviousEnd.Next();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        ///     This is needed to update it because by some failure in the model, the model was becoming corrupt.
        /// </summary>
        /// <param name="paragraphsToProcess"></param>
        /// <returns></returns>
        private bool ResetDuplicatedParagraphsToTheNewState(List<Paragraph> paragraphsToProcess)
        {
            // The result is true whenever any paragraph was changed or skipped, and it tells the
            // caller that another processing pass is needed.
            var fNeedsReschedule = false;
            // IDs are taken as a snapshot before anything changes. Later steps clear IDs and
            // change the document, and the snapshot is used to restore them. It is kept
            // index-aligned with paragraphsToProcess, which is why both lists lose the same index
            // further on.
            var lstIDsParagraphsToProcess = new List<string>();
            foreach (var paragraph in paragraphsToProcess)
            {
                lstIDsParagraphsToProcess.Add(paragraph.ID);
            }

            // This holds the first Word paragraph seen for each ID. Any later paragraph with the
            // same ID is treated as a duplicate.
            var dictionaryParagraphsToProcess = new Dictionary<string, Paragraph>();
            // Paragraphs of rebuilt table rows are collected here, keyed by their insert position
            // in the final list. They are inserted only after the loop, so the indices inside the
            // loop stay valid.
            var sortedListRowParagraphs = new SortedList<int, List<Paragraph>>();
            var intInsertedCount = 0;
            for (var i = 0; i < paragraphsToProcess.Count; i++)
            {
                var addParagraph = true;
                var paragraphToProcess = paragraphsToProcess[i];
                // A paragraph whose ID was cleared, for example by an earlier untie, gets back the
                // ID it had when the method started.
                if (string.IsNullOrEmpty(paragraphToProcess.ID))
                {
                    paragraphToProcess.ID = lstIDsParagraphsToProcess[i];
                }

                if (!string.IsNullOrEmpty(paragraphToProcess.ID))
                {
                    var idParagraph = paragraphToProcess.ID;
                    // This is a duplicate. It loses its ID so that only the first paragraph keeps
                    // the ID.
                    if (dictionaryParagraphsToProcess.ContainsKey(idParagraph))
                    {
                        addParagraph = false;
                        paragraphToProcess.ID = null;

                        // If the first paragraph under this ID no longer reports it, the ID is
                        // written back to it before the duplicate is separated.
                        if (dictionaryParagraphsToProcess[idParagraph].ID != idParagraph)
                        {
                            //Retrive the id 
                            dictionaryParagraphsToProcess[idParagraph].ID = idParagraph;
                            addParagraph = false;
                            // Numbering is removed before untying and then reapplied to the
                            // paragraph before the duplicate. Known list types use Word's default
                            // bullet, number or outline format, and any other type reuses the
                            // saved template and continues the previous list.
                            if (paragraphToProcess.Range.ListFormat.ListType != WdListType.wdListNoNumbering)
                            {
                                addParagraph = false;
                                var listType = paragraphToProcess.Range.ListFormat.ListType;
                                var wdListTemplate = paragraphToProcess.Range.ListFormat.ListTemplate;
                                paragraphToProcess.Range.ListFormat.RemoveNumbers();
                                // End - 1 is the position just before the paragraph mark. A
                                // zero-length range there is the point that UntieParagraphs works
                                // on.
                                var intPosition = paragraphToProcess.Range.End - 1;
                                object start = intPosition;
                                object end = intPosition;
                                var currentRange = _document.Range(ref start, ref end);
                                UntieParagraphs(currentRange);
                                object continuePreviousList = true;
                                switch (listType)
                                {
                                    case WdListType.wdListBullet:
                                        paragraphToProcess.Previous().Range.ListFormat.ApplyBulletDefault();
                                        break;

                                    case WdListType.wdListSimpleNumbering:
                                    case WdListType.wdListListNumOnly:
                                        paragraphToProcess.Previous().Range.ListFormat.ApplyNumberDefault();
                                        break;

                                    case WdListType.wdListOutlineNumbering:
                                        paragraphToProcess.Previous().Range.ListFormat.ApplyOutlineNumberDefault();
                                        break;

                                    default:
                                        object wdListApplyTo = WdListApplyTo.wdListApplyToSelection;
                                        paragraphToProcess.Previous().Range.ListFormat.ApplyListTemplate(wdListTemplate, ref continuePreviousList, ref wdListApplyTo);
                                        break;
                                }

                            }
                            else
                            {
                                // Without list formatting, the untie point is the end of the
                                // paragraph before the duplicate.
                                var intPosition = paragraphToProcess.Previous().Range.End - 1;
                                object start = intPosition;
                                object end = intPosition;

                                var currentRange = _document.Range(ref start, ref end);
                                if (currentRange.Paragraphs[1].Next() != null)
                                {
                                    // If that preceding paragraph ends with the table end marker,
                                    // the duplicate sits in a table. The row is then rebuilt by
                                    // copying it into a new row and deleting the old one, rather
                                    // than being untied.
                                    if (currentRange.Paragraphs[1].Range.Text.EndsWith(DocumentIQ.TABLE_OBJECT_END))
                                    {
                                        addParagraph = false;
                                        try
                                        {
                                            intPosition = paragraphToProcess.Range.End - 1;
                                            start = intPosition;
                                            end = intPosition;
                                            currentRange = _document.Range(ref start, ref end);
                                            // Screen updating is turned off after a refresh while
                                            // the row is rebuilt. The finally block turns it back
                                            // on even when a COM call fails.
                                            _document.Application.ScreenRefresh();
                                            _document.Application.ScreenUpdating = false;
                                            var rowCopy = currentRange.Rows[1];
                                            var row = currentRange.Rows.Add();
                                            for (var index = 1; index <= rowCopy.Cells.Count; index++)
                                            {
                                                // Each cell's range text ends with a two-character
                                                // end-of-cell marker. Those two characters are cut
                                                // off before the text is copied into the new cell.
                                                row.Cells[index].Range.Text = rowCopy.Cells[index].Range.Text.Substring(0, rowCopy.Cells[index].Range.Text.Length - 2);
                                            }

                                            // The duplicate is removed from both aligned lists.
                                            // The i-- that follows makes the loop revisit the
                                            // paragraph that has now moved into this index.
                                            paragraphsToProcess.RemoveAt(i);
                                            lstIDsParagraphsToProcess.RemoveAt(i);
                                            rowCopy.Delete();


                                            i--;
                                            // The key adds the count of paragraphs already
                                            // inserted, because the ascending InsertRange calls
                                            // later shift every later position. For example, a
                                            // first row at i=4 with 3 paragraphs is stored under
                                            // key 4, and a later row at i=8 is stored under key
                                            // 11.
                                            sortedListRowParagraphs.Add(i + intInsertedCount, new List<Paragraph>());
                                            for (var n = 1; n <= row.Range.Paragraphs.Count; n++)
                                            {
                                                sortedListRowParagraphs[i + intInsertedCount].Add(row.Range.Paragraphs[n]);
                                            }

                                            intInsertedCount += sortedListRowParagraphs[i + intInsertedCount].Count;
                                        }
                                        finally
                                        {
                                            _document.Application.ScreenUpdating = true;
                                        }
                                    }
                                    else
                                    {
                                        UntieParagraphs(currentRange);
                                    }
                                }
                                else
                                {
                                    UntieParagraphs(currentRange);
                                }
                            }
                        }
                    }
                    else
                    {
                        // This is the first time this ID is seen, so the paragraph becomes the one
                        // that owns it.
                        if (!dictionaryParagraphsToProcess.ContainsKey(idParagraph))
                        {
                            dictionaryParagraphsToProcess.Add(idParagraph, paragraphToProcess);
                        }
                    }

                    if (addParagraph)
                    {
                        // This check runs only for paragraphs outside tables. It compares Word
                        // against the model's previous neighbour to find a second paragraph that
                        // carries the same ID somewhere else.
                        if (paragraphToProcess.Range.Tables == null || paragraphToProcess.Range.Tables.Count == 0)
                        {
                            if (_documentIQ.DictionaryParagraphId.ContainsKey(idParagraph) && _documentIQ.DictionaryParagraphId[idParagraph] != null && _documentIQ.DictionaryParagraphId[idParagraph].PreviousParagraph != null && _dictionaryWordParagraphById.ContainsKey(_documentIQ.DictionaryParagraphId[idParagraph].PreviousParagraph.Position.Id))
                            {
                                var paragraphPrevious = _dictionaryWordParagraphById[_documentIQ.DictionaryParagraphId[idParagraph].PreviousParagraph.Position.Id];
                                if (paragraphPrevious.Next() != null)
                                {
                                    if (paragraphPrevious.Next().ID == idParagraph)
                                    {
                                        // The paragraph after the model's predecessor has the same
                                        // ID but starts somewhere else, so two Word paragraphs
                                        // share the ID. The dictionary is pointed at the one that
                                        // follows the predecessor, and the current paragraph is
                                        // untied at the end of its own predecessor.
                                        if (paragraphPrevious.Next().Range.Start != paragraphToProcess.Range.Start)
                                        {
                                            addParagraph = false;
                                            _dictionaryWordParagraphById[idParagraph] = _dictionaryWordParagraphById[_documentIQ.DictionaryParagraphId[idParagraph].PreviousParagraph.Position.Id].Next();
                                            var paragraphPrevious1 = paragraphToProcess.Previous();
                                            var intPosition = paragraphPrevious1.Range.End - 1;
                                            object start = intPosition;
                                            object end = intPosition;

                                            var currentRange = _document.Range(ref start, ref end);
                                            UntieParagraphs(currentRange);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                if (!addParagraph)
                {
                    fNeedsReschedule = true;
                }
            }

            // Only when table rows were rebuilt are the new row paragraphs inserted and the list
            // de-duplicated.
            if (sortedListRowParagraphs.Count > 0)
            {
                foreach (var index in sortedListRowParagraphs.Keys)
                {
                    paragraphsToProcess.InsertRange(index, sortedListRowParagraphs[index]);
                }

                var hashtable = new Hashtable();
                var listUniqueParagraphs = new List<Paragraph>();
                // De-duplication keeps the first paragraph for each ID. Every paragraph without an
                // ID is kept, since an empty ID cannot be compared.
                foreach (var paragraph in paragraphsToProcess)
                {
                    var idParagraph = paragraph.ID;
                    if (string.IsNullOrEmpty(idParagraph))
                    {
                        listUniqueParagraphs.Add(paragraph);
                    }
                    else if (!hashtable.ContainsKey(idParagraph))
                    {
                        listUniqueParagraphs.Add(paragraph);
                        hashtable.Add(idParagraph, idParagraph);
                    }
                }

                paragraphsToProcess.Clear();
                paragraphsToProcess.AddRange(listUniqueParagraphs);
                listUniqueParagraphs.Clear();
            }

            return fNeedsReschedule;
        }

        /// <summary>
        ///     Extends the previously selected paragraphs with every paragraph between the first and the last paragraph to process.
        /// </summary>
        /// <param name="previouslySelectedParagraphs"></param>
        /// <param name="paragraphsToProcess"></param>
        private void ApplyIQCorrectionsToTheParagraphsPreviouslySelected(List<string> previouslySelectedParagraphs, List<Paragraph> paragraphsToProcess)
        {
            // The method expects paragraphsToProcess to be non-empty and its first ID to exist in
            // the model, because both are read without a check.
            if (previouslySelectedParagraphs == null) return;
            var hashTable = new Hashtable();
            // The loop runs backwards so that RemoveAt does not shift any entries that have not
            // been visited yet. Ids the model no longer has are dropped.
            for (var index = previouslySelectedParagraphs.Count - 1; index >= 0; index--)
            {
                if (!_documentIQ.DictionaryParagraphId.ContainsKey(previouslySelectedParagraphs[index]))
                {
                    previouslySelectedParagraphs.RemoveAt(index);
                }
            }

            // With fewer than two known ids there is no span to fill, so the list is left as it
            // is.
            if (previouslySelectedParagraphs.Count < 2) return;
            // The hashtable makes each membership check O(1) while the walk below appends ids.
            foreach (var paragraphId in previouslySelectedParagraphs)
            {
                if (!hashTable.ContainsKey(paragraphId)) hashTable.Add(paragraphId, paragraphId);
            }
            var idStart = paragraphsToProcess[0].ID;
            var idEnd = paragraphsToProcess[paragraphsToProcess.Count - 1].ID;
            var paragraphIQ = _documentIQ.DictionaryParagraphId[idStart];
            // This walks the model chain from the first to the last paragraph to process and adds
            // every id not yet selected. If the end id is never reached, the walk runs to the end
            // of the chain and paragraphIQ becomes null.
            while (paragraphIQ != null && string.Compare(paragraphIQ.Position.Id, idEnd, StringComparison.Ordinal) != 0)
            {
                var id = paragraphIQ.Position.Id;
                if (!hashTable.ContainsKey(id))
                {
                    previouslySelectedParagraphs.Add(id);
                    hashTable.Add(id, id);
                }

                paragraphIQ = paragraphIQ.NextParagraph;
            }

            // The loop stops before handling the end paragraph itself, so its id is added here if
            // it is missing.
            if (paragraphIQ != null)
            {
                var id = paragraphIQ.Position.Id;
                if (!hashTable.ContainsKey(id))
                {
                    previouslySelectedParagraphs.Add(id);
                }
            }
        }

        /// <summary>
        ///     Synchronizes the panel with the latest parsed data.
        /// </summary>
        public void SynchronizePanel(int intInterval = 500)
        {
            //Multi Thread support

            if (!_isSynchronizingPanel && !_resetInProgress)
            {
                // The flag is set before locking so that calls arriving meanwhile return at once
                // instead of queuing up on the lock.
                _isSynchronizingPanel = true;
                var boolLockTaken = false;
                // The timer reference is copied into a local variable, so Exit always releases the
                // same object that Enter locked, even if the field is replaced in between.
                var timerProcessDataSynchro = _timerProcessData;
                try
                {
                    // The overload with a ref flag sets boolLockTaken only when the lock was really taken,
                    // so Exit runs only after a successful Enter.
                    Monitor.Enter(timerProcessDataSynchro, ref boolLockTaken);
                    try
                    {
                        // Each call records the change time and restarts the timer. Calls that
                        // come closer together than intInterval keep pushing the tick back, so
                        // processing runs once after the last change.
                        _dateTimeDocumentLastChanged = DateTime.Now;
                        _timerProcessData.Stop();
                        _timerProcessData.Interval = intInterval;
                        _timerProcessData.Start();
                    }
                    finally
                    {
                        // The flag is cleared in a finally block so that one exception cannot
                        // leave the panel refusing all later synchronisation.
                        _isSynchronizingPanel = false;
                    }
                }
                finally
                {
                    if (boolLockTaken)
                    {
                        Monitor.Exit(timerProcessDataSynchro);
                    }
                }
            }
        }

        /// <summary>
        ///     Returns the ids of the given paragraphs, an empty string for paragraphs without id.
        /// </summary>
        /// <param name="listParagraphs"></param>
        /// <returns></returns>
        private List<string> GetParagraphIDs(IList<Paragraph> listParagraphs)
        {
            // The result has one entry per input paragraph, in the same order, so index i always
            // matches paragraph i.
            var listReturn = new List<string>();
            for (var i = 0; i < listParagraphs.Count; i++)
            {
                listReturn.Add(listParagraphs[i].ID ?? string.Empty);
            }

            return listReturn;
        }

        /// <summary>
        ///     Matches the previously selected paragraphs with the model, deleting or moving model paragraphs as needed.
        /// </summary>
        /// <param name="previouslySelectedParagraphs"></param>
        /// <returns></returns>
        private List<ParagraphIQ> MatchChanges(List<string> previouslySelectedParagraphs)
        {
            // A null selection gives an empty list. The selection list itself is changed in place,
            // and entries are removed when their paragraphs are deleted from the model.
            var listParagraphReturn = new List<ParagraphIQ>();
            if (previouslySelectedParagraphs != null)
            {
                var stringParagraphText = string.Empty;
                var hashTableForParagraphsAlreadyFound = new Hashtable();
                for (var i = 0; i < previouslySelectedParagraphs.Count; i++)
                {
                    var id = previouslySelectedParagraphs[i];
                    // Ids without a Word paragraph are skipped. Any id that is kept must also be
                    // in the model, because the model indexer is used without a check.
                    if (!_dictionaryWordParagraphById.ContainsKey(id)) continue;

                    var paragraph = _dictionaryWordParagraphById[id];
                    var paragraphIQ = _documentIQ.DictionaryParagraphId[id];
                    System.Collections.Hashtable rangeTextTable = new System.Collections.Hashtable();
                    try
                    {
                        // Text is read only when the Word paragraph still carries this id.
                        // Otherwise the text stays empty, and that leads to the delete branch
                        // below.
                        if (paragraph.ID == id)
                        {
                            stringParagraphText = GetRangeText(paragraph.Range, rangeTextTable);
                        }
                    }
                    catch (COMException)
                    {
                        // A COMException from reading the range means the Word paragraph can no
                        // longer be used, so this id is skipped.
                        continue;
                    }

                    // Both predecessor ids fall back to the empty string when missing, so they can
                    // be compared ordinally.
                    var idIQPrevious = paragraphIQ.PreviousParagraph != null && paragraphIQ.PreviousParagraph.Position.Id != null ? paragraphIQ.PreviousParagraph.Position.Id : string.Empty;
                    var idCurrent = paragraph.Previous() != null && paragraph.Previous().ID != null ? paragraph.Previous().ID : string.Empty;
                    // The paragraph is checked further when Word's predecessor differs from the
                    // model's predecessor, or when no text was read.
                    if (string.CompareOrdinal(idCurrent, idIQPrevious) != 0 || string.IsNullOrEmpty(stringParagraphText))
                    {
                        // The paragraph is deleted from the model when it has no text, or when its
                        // Word predecessor was already the predecessor of an earlier selected
                        // paragraph, which means another paragraph already took that place.
                        if (hashTableForParagraphsAlreadyFound.ContainsKey(idCurrent) || string.IsNullOrEmpty(stringParagraphText))
                        {
                            var index = paragraphIQ.Position.ParagraphIndex;
                            var storyType = paragraphIQ.Position.StoryType;
                            _documentIQ.DeleteParagraph(paragraphIQ.Position.StoryType, paragraphIQ.Position.ParagraphIndex);
                            ParagraphIQ paragraphIqAtIndex = null;
                            // After the delete, whichever paragraph now holds the old index, or
                            // the last one if the story got shorter, has its links to both
                            // neighbours rebuilt.
                            if (index < _documentIQ.StoriesParagraphs[storyType].Count)
                            {
                                paragraphIqAtIndex = _documentIQ.StoriesParagraphs[storyType][index];
                            }
                            else
                            {
                                paragraphIqAtIndex = _documentIQ.StoriesParagraphs[storyType][_documentIQ.StoriesParagraphs[storyType].Count - 1];
                            }

                            DocumentIQ.LinkParagraphs(paragraphIqAtIndex.PreviousParagraph, paragraphIqAtIndex);
                            DocumentIQ.LinkParagraphs(paragraphIqAtIndex, paragraphIqAtIndex.NextParagraph);
                            _dictionaryWordParagraphById.Remove(id);
                            previouslySelectedParagraphs.RemoveAt(i);
                            // The entry was removed at i, so i is stepped back to keep the next id
                            // from being skipped.
                            i--;
                            continue;
                        }

                        // Without a predecessor id on either side, the paragraph cannot be placed,
                        // so the method stops by throwing. The same happens for the model side
                        // just below.
                        if (string.IsNullOrEmpty(idCurrent))
                        {
                            var e = new Exception("Reset and Rerun");
                            e.Source = "Symenex";
                            throw e;
                        }

                        if (string.IsNullOrEmpty(idIQPrevious))
                        {
                            var e = new Exception("Reset and Rerun");
                            e.Source = "Symenex";
                            throw e;
                        }

                        if (_documentIQ.DictionaryParagraphId.ContainsKey(idCurrent))
                        {
                            //We have a match, fix position of the paragraph before we Update the paragraph
                            var index = paragraphIQ.Position.ParagraphIndex;
                            // The target index is one past the Word predecessor's index in the
                            // model. For example, a predecessor at 7 gives a target of 8, and the
                            // paragraph is moved only if it is not already there.
                            var indexNew = _documentIQ.DictionaryParagraphId[idCurrent].Position.ParagraphIndex + 1;
                            if (index != indexNew)
                            {
                                _documentIQ.MoveParagraph(paragraphIQ.Position.StoryType, index, indexNew);
                            }
                        }
                    }

                    // Word predecessor ids are recorded here, including the empty string, so that
                    // a second paragraph claiming the same predecessor is detected.
                    if (!hashTableForParagraphsAlreadyFound.ContainsKey(idCurrent)) hashTableForParagraphsAlreadyFound.Add(idCurrent, idCurrent);
                    stringParagraphText = string.Empty;
                }

                // The result contains, in selection order, only those ids that still have both a
                // Word paragraph and a model paragraph after the deletes above.
                for (var i = 0; i < previouslySelectedParagraphs.Count; i++)
                {
                    var id = previouslySelectedParagraphs[i];
                    if (_dictionaryWordParagraphById.ContainsKey(id) && _documentIQ.DictionaryParagraphId.ContainsKey(id))
                    {
                        var paragraphIQ = _documentIQ.DictionaryParagraphId[id];
                        listParagraphReturn.Add(paragraphIQ);
                    }
                }
            }

            return listParagraphReturn;
        }
    }
}
