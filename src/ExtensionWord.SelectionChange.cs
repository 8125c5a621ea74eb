/*
 * Tracks edits in a Word document by checking each selection change. It works out which tracked
 * paragraphs around the old and new selections may have changed, compares them with the in-memory
 * document model, and marks the changed ones so the panel can resync. Events are queued, and only
 * the call that finds exactly one queued entry drains the queue, so events raised while an earlier
 * one is still being handled wait their turn. For each event the selected range is widened to
 * paragraphs that carry an ID and to whole top-level tables, then merged with the paragraphs
 * remembered from the previous event before MatchChanges runs. Any exception, including the
 * deliberate "Force Rerun" ones, clears the queue and calls ResetAndRerunResults, and the state
 * saved into _appEvents at the end is what the next event compares against.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Symenex.IQ.Build;
using Symenex.IQ.Extensions.ApplicationEvents;
using Microsoft.Office.Interop.Word;
using Symenex.Helpers.Interfaces;
using Symenex.IQ.Extensions.Properties;
using Symenex.IQ.Extensions.AutoSave;
using System.Xml.Linq;
using View = Microsoft.Office.Interop.Word.View;

namespace Symenex.IQ.Extensions
{
    public partial class ExtensionWord : IDisposable, INotifyPropertyChanged, ICloseable, IWordRangeHelper

    {
        /// <summary>
        /// Entry point for one selection event. The result is not returned; it is the set of
        /// ParagraphIQ objects added to _hashtableParagraphsTouched, plus the selection state
        /// written to _appEvents for the next call.
        /// </summary>
        private void ProcessSelectionChange(ApplicationEventArgs eventArgs)
        {
            // With no document model loaded there is nothing to match against, so the event is
            // dropped without being queued.
            if (_documentIQ == null) 
                return;

            // The event is queued before any work, so a call that arrives while an earlier one is
            // still draining the queue is kept rather than lost.
            _changeSelectionQue.Enqueue(eventArgs);

            // A count other than one means an earlier call is still draining the queue; this call
            // leaves its event there and returns, and that loop will pick it up.
            if (_changeSelectionQue.Count != 1) return;
            // Each pass handles the event at the head through Peek. The finally block does the
            // Dequeue, so every continue inside the try still removes the event and moves on to
            // the next one.
            while (_changeSelectionQue.Count > 0) // IN CASE SOME COPY HAS BEEN LEFT
            {
                // Peek is used instead of Dequeue so the event stays queued while it is handled,
                // which keeps the count above zero and makes later calls return at the guard
                // above.
                var eventArgsCurerent = _changeSelectionQue.Peek();
                try
                {
                    // The range is rebuilt from the story type and offsets stored in the event, so
                    // a queued event is evaluated at the position it recorded and not wherever the
                    // cursor is now.
                    var rangeSelected = _document.StoryRanges[eventArgsCurerent.SelectionStoryType];
                    rangeSelected.Start = eventArgsCurerent.SelectionStart;
                    rangeSelected.End = eventArgsCurerent.SelectionEnd;
                    var previouslySelectedParagraphs = eventArgsCurerent.PreviouslySelectedParagraphs;
                    // Tables of contents and of authorities are counted together and compared with
                    // the count kept in _intTOCTOACount.
                    int currentTOCTOACount = _document.TablesOfContents.Count + _document.TablesOfAuthorities.Count;
                    // A change in that count throws "Force Rerun", which the catch turns into a
                    // full ResetAndRerunResults instead of an incremental match.
                    if (currentTOCTOACount != _intTOCTOACount)
                        throw new Exception("Force Rerun");
                    // When at least one table of contents or authorities exists, field codes are
                    // switched off in the active window so the fields show their results.
                    if (currentTOCTOACount > 0)
                        if (_document.ActiveWindow.View.ShowFieldCodes)
                            _document.ActiveWindow.View.ShowFieldCodes = false;
                    try
                    {
                        // Events that belong to a document other than the active one are skipped.
                        // If reading either FullName throws, the event is skipped as well, and the
                        // finally block still dequeues it.
                        if (_document.FullName != rangeSelected.Application.ActiveDocument.FullName)
                            continue;
                    }
                    catch 
                    {
                        continue;
                    }
                    // This default is always replaced by the StoryType read below, or the event is
                    // skipped if that read throws.
                    Microsoft.Office.Interop.Word.WdStoryType currentNewStoryType = WdStoryType.wdMainTextStory;
                    try
                    {
                        currentNewStoryType = rangeSelected.StoryType;
                    }
                    catch
                    {
                        continue;
                    }
                    // The event is only matched when its story is the same as the last handled one
                    // and is main text, footnotes or endnotes. For example, moving from the main
                    // text into a footnote first only records the footnote story; a later event
                    // still inside the footnote then passes this check.
                    if (_appEvents.PreviouslySelectedStoryType != currentNewStoryType ||
                        (currentNewStoryType != Microsoft.Office.Interop.Word.WdStoryType.wdMainTextStory &&
                         currentNewStoryType != Microsoft.Office.Interop.Word.WdStoryType.wdFootnotesStory &&
                         currentNewStoryType != Microsoft.Office.Interop.Word.WdStoryType.wdEndnotesStory))
                    {
                        // Recording the new story and clearing the remembered paragraphs means the
                        // next event in this story starts with no earlier selection to merge.
                        _appEvents.PreviouslySelectedStoryType = currentNewStoryType;
                        _appEvents.ResetPreviouslySelectedParagraphs();
                        continue;
                    }

                    // **************************************************************************************
                    // *
                    // * At this point we have the story which was associated with the range
                    // *
                    // **************************************************************************************
                    
                    // SINCE WE REACH HERE WE ACTUALLY CAN UPDATE THE CHANGES
                    if (_autoSaveWatcher.AutoRecover)
                        _autoSaveWatcher.AutoRecover = false;

                    // After an autosave, every paragraph in _dictionaryWordParagraphById gets its
                    // dictionary key written back as its Word ID. Each assignment is wrapped on
                    // its own, so one paragraph that throws does not stop the others from being
                    // restored.
                    if (_autoSaveWatcher.AutoSaveHasFired)
                    {
                        foreach (var paragraphById in _dictionaryWordParagraphById)
                        {
                            try
                            {
                                paragraphById.Value.ID = paragraphById.Key;
                            }
                            catch
                            {
                            }
                        }
                    }

                    // Offsets, length and paragraph count are read now, because the range object
                    // is released further down and later steps only use these copies.
                    var currentStart = rangeSelected.Start;
                    var currentEnd = rangeSelected.End;
                    var currentSelectionLength = currentEnd - currentStart;
                    int numberParagraphs = rangeSelected.Paragraphs.Count;
                    // Get the working paragraph start
                    Paragraph paragraphWorkingStart = null;
                    // The start of the working block is searched for from the first selected
                    // paragraph or the one just before it.
                    Paragraph paragraphStart = rangeSelected.Paragraphs[1];
                    Paragraph paragraphStartNumbered = rangeSelected.Paragraphs[1];
                    Paragraph paragraphBeforeStart = paragraphStartNumbered.Previous();
                    // If the first selected paragraph is outside a table but the paragraph before
                    // it is inside one, the search starts at the selected paragraph itself, so the
                    // block does not reach back into that table. Otherwise it starts one paragraph
                    // earlier.
                    if (paragraphStart.Range.Tables.Count == 0 &&
                        paragraphBeforeStart != null &&
                        paragraphBeforeStart.Range.Tables.Count > 0)
                    {
                        paragraphWorkingStart = paragraphStart;
                    }
                    else
                    {
                        paragraphWorkingStart = paragraphBeforeStart;
                    }
                    // Steps backwards until a paragraph with a non-empty ID is found; this gives
                    // null when no earlier paragraph has an ID.
                    while (paragraphWorkingStart != null && String.IsNullOrEmpty(paragraphWorkingStart.ID))
                    {
                        paragraphWorkingStart = paragraphWorkingStart.Previous();
                    }

                    // Without any ID-bearing paragraph before the selection, the first selected
                    // paragraph is used even though it may have no ID.
                    if (paragraphWorkingStart == null)
                        paragraphWorkingStart = rangeSelected.Paragraphs[1];

                    // A start inside a table is widened to the whole table. The walk first steps
                    // back out of nested tables to nesting level 1, then jumps to the first
                    // paragraph of that table and walks back again to the nearest paragraph with
                    // an ID.
                    if (paragraphWorkingStart.Range.Tables.Count > 0) // THE BLOCK START FROM A TABLE (PROB ON PREVIOUS PARAGRAPHS)
                    {
                        // Tables[1] is the first table that touches the paragraph's range; only
                        // its nesting level decides whether the climb out of nested tables is
                        // needed.
                        var nestingLevel = paragraphWorkingStart.Range.Tables[1].NestingLevel;
                        if (nestingLevel > 1)
                        {
                            // GO UP UNTIL (PARENT) PROBLEM BASE TABLE REACHED
                            while (paragraphWorkingStart != null && paragraphWorkingStart.Range.Tables[1].NestingLevel > 1)
                            {
                                paragraphWorkingStart = paragraphWorkingStart.Previous();
                            }
                        }
                        // NOW WORK WITH FIRST PARAGRAPH INSIDE THE FIRST TABLE
                        paragraphWorkingStart = paragraphWorkingStart.Range.Tables[1].Range.Paragraphs[1];
                        while (paragraphWorkingStart != null && (String.IsNullOrEmpty(paragraphWorkingStart.ID)))
                        {
                            paragraphWorkingStart = paragraphWorkingStart.Previous();
                        }
                    }

                    // When the first selected paragraph shares its ID with the paragraph after it,
                    // the two Word paragraphs carry one ID. They are split apart here while the
                    // list formatting is kept.
                    if (!string.IsNullOrEmpty(rangeSelected.Paragraphs[1].ID))
                    {
                        var currentParagraph = rangeSelected.Paragraphs[1];
                        // The paragraph that ends the document is left alone, since there is no
                        // following paragraph to compare its ID with.
                        if (currentParagraph.Range.End < _document.Range().End)
                        {
                            if (currentParagraph.Next() != null &&
                                !string.IsNullOrEmpty(currentParagraph.Next().ID) &&
                                currentParagraph.ID == currentParagraph.Next().ID)
                            {
                                // Only list paragraphs go through this split; paragraphs without
                                // numbering keep their shared ID here.
                                if (currentParagraph.Range.ListFormat.ListType != WdListType.wdListNoNumbering)
                                {
                                    // The list type and template are saved before RemoveNumbers,
                                    // because they cannot be read back from the paragraph once the
                                    // numbering is gone.
                                    var listType = currentParagraph.Range.ListFormat.ListType;
                                    var listTemplate = currentParagraph.Range.ListFormat.ListTemplate;
                                    currentParagraph.Range.ListFormat.RemoveNumbers();
                                    // End - 1 is the position just before the paragraph mark. For
                                    // a paragraph spanning 100 to 120 the collapsed range is (119,
                                    // 119), which is what UntieParagraphs receives.
                                    var endParagraphTo = currentParagraph.Range.End - 1;
                                    var paragraphArea = _document.Range(endParagraphTo, endParagraphTo);
                                    UntieParagraphs(paragraphArea);
                                    // This boxed flag is passed by reference, as ApplyListTemplate
                                    // requires, and is only read in the default branch.
                                    object continuePreviousList = true;
                                    // The saved list type picks how the list is put back on the
                                    // paragraph before the current one. Bullets, simple numbering
                                    // and outline numbering use Word's default formats, and any
                                    // other type reapplies the saved template and continues the
                                    // previous list.
                                    switch (listType)
                                    {
                                        case WdListType.wdListBullet:
                                            currentParagraph.Previous().Range.ListFormat.ApplyBulletDefault();
                                            break;
                                        case WdListType.wdListSimpleNumbering:
                                        case WdListType.wdListListNumOnly:
                                            currentParagraph.Previous().Range.ListFormat.ApplyNumberDefault();
                                            break;
                                        case WdListType.wdListOutlineNumbering:
                                            currentParagraph.Previous().Range.ListFormat
                                                .ApplyOutlineNumberDefault();
                                            break;
                                        default:
                                            object applyTo = WdListApplyTo.wdListApplyToSelection;
                                            object missing = Missing.Value;
                                            currentParagraph.Previous().Range.ListFormat.ApplyListTemplate(listTemplate,
                                                ref continuePreviousList,
                                                ref applyTo, ref missing);
                                            break;
                                    }
                                }
                            }
                        }
                    }

                    // Get the working paragraph end
                    Paragraph paragraphWorkingEnd = null;
                    // The end of the working block mirrors the start: it is searched for from the
                    // last selected paragraph or the one just after it.
                    Paragraph paragraphEnd = rangeSelected.Paragraphs[rangeSelected.Paragraphs.Count];
                    Paragraph paragraphAfterEnd = rangeSelected.Paragraphs[rangeSelected.Paragraphs.Count].Next();
                    // If the last selected paragraph is outside a table but the next one is inside
                    // one, the search starts at the last selected paragraph, so the block does not
                    // reach forward into that table.
                    if (paragraphEnd.Range.Tables.Count == 0 &&
                        paragraphAfterEnd != null &&
                        paragraphAfterEnd.Range.Tables.Count > 0)
                    {
                        paragraphWorkingEnd = paragraphEnd;
                    }
                    else
                    {
                        paragraphWorkingEnd = paragraphAfterEnd;
                    }
                    // Steps forward to the first paragraph with a non-empty ID; this gives null
                    // past the end of the document.
                    while (paragraphWorkingEnd != null && String.IsNullOrEmpty(paragraphWorkingEnd.ID))
                    {
                        paragraphWorkingEnd = paragraphWorkingEnd.Next();
                    }

                    // With no ID-bearing paragraph after the selection, the last selected
                    // paragraph is used, using the count read before the range was released.
                    if (paragraphWorkingEnd == null)
                        paragraphWorkingEnd = rangeSelected.Paragraphs[numberParagraphs];


                    // An end inside a table is widened to the whole table, using the last table
                    // that touches the paragraph. The walk leaves nested tables, moves to the last
                    // paragraph of that table, then walks forward to the nearest paragraph with an
                    // ID.
                    if (paragraphWorkingEnd.Range.Tables.Count > 0) // END FROM A TABLE?
                    {
                        var nestingLevel = paragraphWorkingEnd.Range.Tables[paragraphWorkingEnd.Range.Tables.Count].NestingLevel;
                        if (nestingLevel > 1)
                        {
                            // GO DOWN UNTIL (PARENT) PROBLEM BASE TABLE REACHED
                            while (paragraphWorkingEnd != null &&
                                   paragraphWorkingEnd.Range.Tables[paragraphWorkingEnd.Range.Tables.Count].NestingLevel > 1)
                            {
                                paragraphWorkingEnd = paragraphWorkingEnd.Next();
                            }
                        }
                        // NOW WORK WITH LAST PARAGRAPH INSIDE THE LAST TABLE
                        paragraphWorkingEnd =
                            paragraphWorkingEnd.Range.Tables[paragraphWorkingEnd.Range.Tables.Count].Range.
                                Paragraphs[
                                    paragraphWorkingEnd.Range.Tables[paragraphWorkingEnd.Range.Tables.Count].Range
                                        .Paragraphs.Count];
                        while (paragraphWorkingEnd != null && (String.IsNullOrEmpty(paragraphWorkingEnd.ID)))
                        {
                            paragraphWorkingEnd = paragraphWorkingEnd.Next();
                        }
                    }

                    // No later step reads rangeSelected; the offsets and paragraphs it was used
                    // for have already been taken.
                    if (Marshal.IsComObject(rangeSelected)) Marshal.ReleaseComObject(rangeSelected);  // THIS IS BEING CREATED HERE NO NEED TO KEEP THE OBJECT

                    // If the forward walk ran past the document end, the block collapses so that
                    // it ends where it starts.
                    if (paragraphWorkingEnd == null)
                        paragraphWorkingEnd = paragraphWorkingStart;
                    // paragraphList is the current working block. It is used as the span to check
                    // for edits and is saved at the end as the next event's previous selection.
                    var paragraphList = GetSelectedParagraphList(paragraphWorkingStart, paragraphWorkingEnd);
                    var paragraphChangedList = new List<ParagraphIQ>();
                    // Matching runs when the previous selection covered text, when the new
                    // selection is a caret, when an undo was flagged, or when the current call
                    // stack contains a frame named RibbonCallbacks. Otherwise only the selection
                    // state at the bottom is saved.
                    if (eventArgsCurerent.PreviousSelectionEnd - eventArgsCurerent.PreviousSelectionStart != 0 || currentSelectionLength <= 0 || CtrlZ || System.Environment.StackTrace.Contains("RibbonCallbacks"))
                    {
                        // IF PREVIOUS SELECTION HAS SOME PARAGRAPHS WE MAY NEED TO CHANGE THEM FIRST
                        if (previouslySelectedParagraphs != null)
                        {
                            // Walks the previous IDs from the end so RemoveAt does not shift
                            // entries not yet visited. It drops empty IDs, IDs mapped to null in
                            // the dictionary and repeats, keeping the last copy. For example,
                            // ["a", "b", "a"] becomes ["b", "a"].
                            var hashTable = new Hashtable();
                            for (int i = previouslySelectedParagraphs.Count - 1; i >= 0; i--)
                            {
                                string currentIDToCheck = previouslySelectedParagraphs[i];
                                if (String.IsNullOrEmpty(currentIDToCheck) || (_dictionaryWordParagraphById.ContainsKey(currentIDToCheck) && _dictionaryWordParagraphById[currentIDToCheck] == null) || hashTable.ContainsKey(currentIDToCheck))
                                    previouslySelectedParagraphs.RemoveAt(i);    
                                else
                                    hashTable.Add(currentIDToCheck, currentIDToCheck);
                            }
                            // An empty list is turned into null, because every later step treats
                            // null as having no previous selection.
                            if (previouslySelectedParagraphs.Count == 0)
                                previouslySelectedParagraphs = null;
                        }
                        List<Paragraph> paragraphListPrevious = null;
                        Paragraph previousParagraphWorkingStart = null;
                        Paragraph previousParagraphWorkingEnd = null;
                        if (previouslySelectedParagraphs != null)
                        {
                            FindPreviousSelectedRange(previouslySelectedParagraphs, ref previousParagraphWorkingStart, ref previousParagraphWorkingEnd);
                            if (previousParagraphWorkingEnd == null || previousParagraphWorkingStart == null)
                            {
                                // THIS CAN HAPPEN BECAUSE WHEN A PARAGRAPH IS REMOVED THE PROCESS SELECTION CHANGE FIRES AGAIN BEFORE END 
                                // AND THIS GIVES US AN INVALID PARAGRAPH SELECTION, TOWARS SO WE SHOWNT FIRE ERRORS OR RELOAD NOTHING
                                throw new Exception("Force Rerun");
                            }
                            // The working block becomes the union of the old and new spans. It
                            // takes the earlier of the two starts and the later of the two ends;
                            // for example, previous 50 to 200 and current 120 to 300 give a block
                            // from 50 to 300.
                            var previousStart = previousParagraphWorkingStart.Range.Start;
                            var previousEnd = previousParagraphWorkingEnd.Range.End;
                            var selectionStart = paragraphList[0];
                            var selectionEnd = paragraphList[paragraphList.Count - 1];
                            var selectionStartPos = selectionStart.Range.Start;
                            var selectionEndPos = selectionEnd.Range.End;
                            if (previousStart < selectionStartPos)
                            {
                                paragraphWorkingStart = previousParagraphWorkingStart;
                            }
                            else
                            {
                                paragraphWorkingStart = selectionStart;
                            }
                            if (previousEnd > selectionEndPos)
                            {
                                paragraphWorkingEnd = previousParagraphWorkingEnd;
                            }
                            else
                            {
                                paragraphWorkingEnd = selectionEnd;
                            }
                            paragraphListPrevious = GetSelectedParagraphList(paragraphWorkingStart, paragraphWorkingEnd);
                        }
                        else
                        {
                            // With nothing remembered, the span to check is just the current
                            // block, copied into a new list.
                            paragraphListPrevious = new List<Paragraph>();
                            paragraphListPrevious.AddRange(paragraphList);
                        }
                        // Corrections run on the whole merged span before matching, and
                        // ResetDuplicatedParagraphsToTheNewState follows on the same list.
                        ApplyIQCorrectionsToTheParagraphsPreviouslySelected(previouslySelectedParagraphs,
                                                                            paragraphListPrevious);
                        // When duplicates were reset, the dictionary is repointed at the live
                        // paragraphs. The walk goes back from the last paragraph of the span, one
                        // step per list entry, updating only IDs that are already keys, and stops
                        // at the start of the document.
                        if(ResetDuplicatedParagraphsToTheNewState(paragraphListPrevious))
                        {
                            var currentParagraph = paragraphListPrevious[paragraphListPrevious.Count - 1];
                            for (int i = 0; i < paragraphListPrevious.Count; i++)
                            {
                                var currentID = currentParagraph.ID;
                                if (!String.IsNullOrEmpty(currentID) && _dictionaryWordParagraphById.ContainsKey(currentID))
                                {
                                    _dictionaryWordParagraphById[currentParagraph.ID] = currentParagraph;
                                }
                                currentParagraph = currentParagraph.Previous();
                                if (currentParagraph == null)
                                    break;
                            }
                        }
                        // Past this threshold the incremental sync is switched off rather than
                        // matching a huge block. The queued events are dropped, as turning sync
                        // on again reruns everything.
                        if (DetectIfLooksLikeToManyChangesToProcess(paragraphListPrevious))
                        {
                            IsSynchActive = false;
                            _changeSelectionQue.Clear();
                            return;
                        }
                        // With no previous IDs but some paragraph in the span lacking an ID, the
                        // IDs that do exist become the previous list so they are matched too.
                        if (previouslySelectedParagraphs == null && paragraphListPrevious!=null)
                        {
                            if(paragraphListPrevious.Any(x=> String.IsNullOrEmpty(x.ID))) // HAPPENS WHEN PASTE OF AN ELEMENT
                                previouslySelectedParagraphs = GetParagraphIDs(paragraphListPrevious.Where(x=> !String.IsNullOrEmpty(x.ID)).ToList());
                        }
                        // If any span ID was already remembered, the rest of the span's IDs are
                        // added to the remembered list, without duplicates, so both are matched as
                        // one block.
                        if (paragraphListPrevious != null && previouslySelectedParagraphs != null) // PARAGRAPHS SELECTED
                        {
                            var paragraphPreviouslySelectedIDS = GetParagraphIDs(paragraphListPrevious.Where(x=> !String.IsNullOrEmpty(x.ID)).ToList());
                            if (paragraphPreviouslySelectedIDS.Intersect(previouslySelectedParagraphs).Any())
                            {
                                foreach (var paraID in paragraphPreviouslySelectedIDS)
                                {
                                    if (!previouslySelectedParagraphs.Contains(paraID))
                                        previouslySelectedParagraphs.Add(paraID);
                                }
                            }
                        }
                        // After an undo, paragraphs can come back or vanish outside the selection.
                        // The checks below either widen the remembered list to cover them or force
                        // a full rerun.
                        if (CtrlZ) //  IF CrtlZ FIRES MAKE BOTH THE COINCIDENCES AND THOSE MODDIFIED
                        {
                            // The flag is cleared at once, so it applies to only one event; the
                            // finally block clears it again on every other path.
                            CtrlZ = false;
                                List<string> lastSelectedParagraphs = null;
                                if (previouslySelectedParagraphs != null)
                                {
                                    // Union drops repeated IDs, so each paragraph appears once in
                                    // lastSelectedParagraphs.
                                    lastSelectedParagraphs = paragraphListPrevious.Select(x => x.ID).Union(previouslySelectedParagraphs).ToList();
                                }
                                else
                                {
                                    lastSelectedParagraphs = paragraphListPrevious.Select(x => x.ID).ToList();
                                }
                           // The Word story type is mapped to the model's story key. Only main
                           // text, footnotes and endnotes reach this point, and any other value
                           // would stay Main.
                           var currentStoryType= Build.StoryType.Main;
                            switch (currentNewStoryType)
                            {
                                case Microsoft.Office.Interop.Word.WdStoryType.wdMainTextStory:
                                    currentStoryType = Build.StoryType.Main;
                                    break;
                                case Microsoft.Office.Interop.Word.WdStoryType.wdFootnotesStory:
                                    currentStoryType = Build.StoryType.FootNote;
                                break;
                                case Microsoft.Office.Interop.Word.WdStoryType.wdEndnotesStory:
                                    currentStoryType = Build.StoryType.EndNote;
                                break;
                            }
                           // The live paragraph count comes from the document for main text and
                           // from the matching story range for notes.
                           int currentStoryParagraphCount = _document.Paragraphs.Count;
                           if(currentNewStoryType != Microsoft.Office.Interop.Word.WdStoryType.wdMainTextStory)
                               currentStoryParagraphCount = _document.StoryRanges[currentNewStoryType].Paragraphs.Count;
                           // If the live paragraphs plus the selected IDs are fewer than the model
                           // holds for the story, more paragraphs disappeared than the selection
                           // explains. For example, 40 live plus 3 selected against 45 in the
                           // model gives 43 < 45, which throws.
                           if(currentStoryParagraphCount+lastSelectedParagraphs.Count < _documentIQ.StoriesParagraphs[currentStoryType].Count)
                               throw new Exception("Force Rerun");
                           // This check only runs when all four boundary paragraphs have IDs that
                           // the model knows.
                           if (previousParagraphWorkingStart != null && previousParagraphWorkingEnd != null && !String.IsNullOrEmpty(previousParagraphWorkingStart.ID) &&
                               _documentIQ.DictionaryParagraphId.ContainsKey(previousParagraphWorkingStart.ID) &&
                               !String.IsNullOrEmpty(previousParagraphWorkingEnd.ID) &&
                               _documentIQ.DictionaryParagraphId.ContainsKey(previousParagraphWorkingEnd.ID) && !String.IsNullOrEmpty(paragraphWorkingStart.ID) && _documentIQ.DictionaryParagraphId.ContainsKey(paragraphWorkingStart.ID) && !String.IsNullOrEmpty(paragraphWorkingEnd.ID) && _documentIQ.DictionaryParagraphId.ContainsKey(paragraphWorkingEnd.ID))
                           {
                               // In model order, if the current block ends before the previous one
                               // starts, or the previous one ends before the current one starts,
                               // the two blocks do not overlap and a full rerun is forced.
                               if(_documentIQ.DictionaryParagraphId[paragraphWorkingEnd.ID].Position.ParagraphIndex < _documentIQ.DictionaryParagraphId[previousParagraphWorkingStart.ID].Position.ParagraphIndex
                                   ||
                                   _documentIQ.DictionaryParagraphId[previousParagraphWorkingEnd.ID].Position.ParagraphIndex < _documentIQ.DictionaryParagraphId[paragraphWorkingStart.ID].Position.ParagraphIndex
                                   ) // IF THE PARAGRAPHS ARE NOT IN VALID POSITIONS
                                    throw new Exception("Force Rerun");                            
                            }
                            // Model paragraphs that follow the block's end, up to the one whose ID
                            // matches the paragraph Word now shows next, are added to the
                            // remembered list so they are matched too.
                            if (paragraphWorkingEnd!= null && !String.IsNullOrEmpty(paragraphWorkingEnd.ID))
                            {
                                var paragraphEndID = paragraphWorkingEnd.ID;
                                if (_documentIQ.DictionaryParagraphId.ContainsKey(paragraphEndID))
                                {
                                    var paragraphIQNext = _documentIQ.DictionaryParagraphId[paragraphEndID].NextParagraph;
                                    var realUINext = paragraphWorkingEnd.Next();
                                    if (paragraphIQNext != null && realUINext!=null)
                                    {
                                        string lastParagraphID = realUINext.ID;
                                        while (paragraphIQNext != null && paragraphIQNext.Position.Id != lastParagraphID)
                                        {
                                            if (!previouslySelectedParagraphs.Contains(paragraphIQNext.Position.Id))
                                            {
                                                previouslySelectedParagraphs.Add(paragraphIQNext.Position.Id);   
                                            }
                                            paragraphIQNext = paragraphIQNext.NextParagraph;                                            
                                        }
                                    }
                                    else if (paragraphIQNext != null)
                                    {
                                        // When Word has no paragraph after the block, every
                                        // following model paragraph is added.
                                        while (paragraphIQNext != null)
                                        {
                                            if (!previouslySelectedParagraphs.Contains(paragraphIQNext.Position.Id))
                                            {
                                                previouslySelectedParagraphs.Add(paragraphIQNext.Position.Id);
                                            }
                                            paragraphIQNext = paragraphIQNext.NextParagraph;
                                        }
                                    }
                                }
                            }
                        }
                        // The remembered IDs are put into document order before the changes are
                        // matched.
                        SortParagraphsPreviouslySelected(_documentIQ, previouslySelectedParagraphs);
                        // The branches compare the new start and end with the previous selection.
                        // Every branch matches both the merged span and the remembered IDs.
                        if (previouslySelectedParagraphs != null) // THERE IS SOMETHING SELECTED
                        {
                            if (currentStart == eventArgsCurerent.PreviousSelectionStart  && currentEnd != eventArgsCurerent.PreviousSelectionEnd)
                            {
                                if (currentSelectionLength > 0)
                                {
                                    paragraphChangedList.AddRange(MatchChanges(paragraphListPrevious)); 
                                    paragraphChangedList.AddRange(MatchChanges(previouslySelectedParagraphs));  // THIS IS USUALLY THE DELETE KEY INIT
                                }
                                else
                                {
                                    paragraphChangedList.AddRange(MatchChanges(paragraphListPrevious)); 
                                    paragraphChangedList.AddRange(MatchChanges(previouslySelectedParagraphs));  // THIS IS USUALLY THE DELETE KEY INIT
                                }
                            }
                            else if(currentStart != eventArgsCurerent.PreviousSelectionStart && currentEnd == eventArgsCurerent.PreviousSelectionEnd)
                            {
                                paragraphChangedList.AddRange(MatchChanges(paragraphListPrevious));
                                paragraphChangedList.AddRange(MatchChanges(previouslySelectedParagraphs));
                            }
                            else if(eventArgsCurerent.PreviousSelectionStart < currentStart && 
                                currentStart != eventArgsCurerent.PreviousSelectionStart && 
                                currentEnd != eventArgsCurerent.PreviousSelectionEnd)
                            {
                                paragraphChangedList.AddRange(MatchChanges(paragraphListPrevious)); 
                                paragraphChangedList.AddRange(MatchChanges(previouslySelectedParagraphs));                                    
                            }
                            else if(eventArgsCurerent.PreviousSelectionStart > currentStart && 
                                currentStart != eventArgsCurerent.PreviousSelectionStart && 
                                currentEnd != eventArgsCurerent.PreviousSelectionEnd)
                            {
                                paragraphChangedList.AddRange(MatchChanges(paragraphListPrevious)); 
                                paragraphChangedList.AddRange(MatchChanges(previouslySelectedParagraphs));                                    
                            }
                            else
                            {
                                // paragraphChangedList is still empty here, so assigning the
                                // result gives the same content as adding to it.
                                paragraphChangedList = MatchChanges(paragraphListPrevious);   // THIS IS USUALLY THE BACKSPACE KEY INIT
                                paragraphChangedList.AddRange(MatchChanges(previouslySelectedParagraphs));  // THIS IS USUALLY THE BACKSPACE KEY INIT
                            }
                        }
                        else
                        {
                            // Without remembered IDs, the span's model paragraphs are sorted by
                            // position. If they cover more than one index, every paragraph between
                            // the lowest and highest index in that story is matched, so paragraphs
                            // removed in between are also checked.
                            var minParagraphIndex = -1;
                            var maxParagraphIndex = -1;
                            var paragraphWorkingStartOrganized = new List<ParagraphIQ>();
                            foreach (var paragraph in paragraphListPrevious)
                            {
                                var currentIDSorting = paragraph.ID;
                                // Span paragraphs whose ID is not in the model are left out of the
                                // sorted list.
                                if (_documentIQ.DictionaryParagraphId.ContainsKey(currentIDSorting))
                                {
                                    paragraphWorkingStartOrganized.Add(_documentIQ.DictionaryParagraphId[currentIDSorting]);
                                }
                            }
                            paragraphWorkingStartOrganized.Sort(DocumentIQ.GetCompareParagraphsPosition());
                            // With no known paragraphs, both indexes stay at -1 and are equal, so
                            // the range step is skipped and only the span is matched.
                            if (paragraphWorkingStartOrganized.Count > 0)
                            {
                                minParagraphIndex = paragraphWorkingStartOrganized[0].Position.ParagraphIndex; 
                                maxParagraphIndex = 
                                    paragraphWorkingStartOrganized[paragraphWorkingStartOrganized.Count - 1].
                                    Position.ParagraphIndex;
                            }
                            if (minParagraphIndex != maxParagraphIndex)
                            {
                                previouslySelectedParagraphs = new List<string>();
                                // For example, a lowest index of 7 and a highest of 10 give the
                                // IDs of paragraphs 7, 8, 9 and 10, taken from the story of the
                                // first sorted paragraph.
                                for (int i = minParagraphIndex; i <= maxParagraphIndex; i++)
                                {
                                    previouslySelectedParagraphs.Add(
                                        _documentIQ.
                                            StoriesParagraphs[paragraphWorkingStartOrganized[0].Position.StoryType][i].
                                            Position.Id);
                                }
                                    paragraphChangedList.AddRange(MatchChanges(previouslySelectedParagraphs));      
                            }
                            paragraphChangedList.AddRange(MatchChanges(paragraphListPrevious));  // THIS IS USUALLY THE BACKSPACE KEY INIT                            
                        }
                    }
                        
                    // The current offsets, block IDs and story are saved in _appEvents; the next
                    // event reads them as its previous selection and story.
                    _appEvents.PreviouslySelectedParagraphsRangeStart =  currentStart;
                    _appEvents.PreviouslySelectedParagraphsRangeEnd = currentEnd;
                    _appEvents.PreviouslySelectedParagraphs = GetParagraphIDs(paragraphList);
                    paragraphList[paragraphList.Count - 1].Next(); // LETS GET LAST REFERENCE                
                    _appEvents.PreviouslySelectedStoryType = currentNewStoryType;
                    if (paragraphChangedList != null)
                    {
                        if (paragraphChangedList.Count > 0)
                        {
                            // Changes found update the last-changed time and are added to
                            // _hashtableParagraphsTouched while holding its SyncRoot lock. Each
                            // ParagraphIQ is used as both key and value and is added only once.
                            _dateTimeDocumentLastChanged = DateTime.Now;
                            lock (_hashtableParagraphsTouched.SyncRoot)
                            {
                                foreach (ParagraphIQ currentParagraphIQ in paragraphChangedList)
                                {
                                    if (!_hashtableParagraphsTouched.ContainsKey(currentParagraphIQ))
                                    {
                                        _hashtableParagraphsTouched.Add(currentParagraphIQ, currentParagraphIQ);
    
                                    }
                                }
                            }
                            
                            SynchronizePanel(1001);
    
                        }
                    }
                }
                catch (Exception)
                {
                    _changeSelectionQue.Clear();  //JUST ADDING MORE EVENTS NO POINT KEEPING THEM
                    // Any failure, whether an expected "Force Rerun" or a COM or lookup error,
                    // ends in a full rebuild instead of a partial match.
                    ResetAndRerunResults();
                }
                finally // THIS IS TO MAKE SURE I ALWAYS CLOSE THE CTRL + Z + V            
                {
                    // The undo and paste flags and the auto-recover switch are restored on every
                    // path, including the early exits inside the try. This keeps a single event
                    // from leaving them set for the next one.
                    CtrlZ = false;
                    // The paste flag is cleared even though nothing above reads it.
                    CtrlV = false;
                    // Auto-recover was turned off before matching and is always turned back on
                    // here, whether the event was matched, skipped or failed.
                    _autoSaveWatcher.AutoRecover = true;
                    // The queue may already be empty after the catch or the too-many-changes
                    // return cleared it, so Dequeue is only called when an entry is left.
                    if(_changeSelectionQue.Count>0)
                        _changeSelectionQue.Dequeue();
                }
            }
        }
    }

    }
