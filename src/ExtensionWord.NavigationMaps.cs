/*
 * Connects an in-memory paragraph model to the live Word paragraphs and provides position helpers
 * for ranges. CreateNavigationMapsBasedOnParagraphIds goes through the main, endnotes and
 * footnotes stories. It pairs Word paragraphs with model paragraphs by order, stamps each Word
 * paragraph with the model's id, records it in a lookup keyed by id, and fills in numbering
 * details. The other helpers read the document's Open XML, keep a sorted map of range corrections
 * keyed by position, test tracked-deletion spans and hidden text, and switch TOC and TOA fields
 * out of code view. IsSynchActive turns event raising, word selection and timed processing on or
 * off together.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Threading;
using Microsoft.Office.Interop.Word;
using Symenex.Helpers.Interfaces;
using Symenex.IQ.Build;
using Symenex.IQ.Build.Numbering;

namespace Symenex.IQ.Extensions
{
    public partial class ExtensionWord : IDisposable, INotifyPropertyChanged, ICloseable, IWordRangeHelper
    {
        #region Private methods

        /// <summary>
        /// Tries the get document XML.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <returns>The document XML</returns>
        private string TryGetDocumentXML(Document document)
        {
            // Passing Missing for both bounds gives the whole main story of _document; the finally
            // block releases this range on every path, including after a return.
            object missing = Type.Missing;
            Range range = _document.Range(ref missing, ref missing);
            try
            {
                // A protected document has its XML read from the document object; otherwise it is
                // read from the whole-story range.
                if (this.IsDocumentProtected)
                {
                    return document.WordOpenXML;
                }
                else
                {
                    return range.WordOpenXML;
                }
            }
            catch (Exception ex)
            {
                // Any read failure clears the cached _documentIQ. It then throws a
                // CorruptedDocumentException that carries the document name and keeps the original
                // error as the inner exception.
                _documentIQ = null;
                throw new CorruptedDocumentException(string.Format("The document '{0}' is corrupted", _document.Name), ex) { DocumentName = _document.Name };
            }
            finally
            {
                if (Marshal.IsComObject(range)) Marshal.ReleaseComObject(range);
            }
        }

        /// <summary>
        /// Creates the navigation maps based on paragraph ids.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="documentIQ">The document iq.</param>
        private static void CreateNavigationMapsBasedOnParagraphIds(Document document, DocumentIQ documentIQ, Dictionary<string, Paragraph> dictionaryWordParagraphById, Dispatcher dispatcher)
        {
            // The Saved flag is captured before any IDs are written and restored at the end, so
            // the mapping pass does not change the modified state the user sees.
            bool boolSaved = document.Saved;
            try
            {
                // In Word, a document that was never saved has FullName equal to Name. In that
                // case the restored flag is forced to false. If reading either name throws, the
                // captured value is kept.
                if (string.CompareOrdinal(document.Name, document.FullName) == 0)
                {
                    boolSaved = false;
                }
            }
            catch {}

            // Each model story is matched with the Word story of the same kind. Story types other
            // than the three below are skipped.
            foreach (KeyValuePair<StoryType, List<ParagraphIQ>> keyValue in documentIQ.StoriesParagraphs)
            {
                StoryType storyType = keyValue.Key;
                List<ParagraphIQ> listParagraphsIQ = keyValue.Value;

                Paragraph paragraphToMap = null;
    
                switch (storyType)
                {
                    case StoryType.Main:
                        // Word collections are 1-based, so index 1 is the first paragraph of the
                        // story, and the walk starts there.
                        paragraphToMap = document.Paragraphs[1];
                        CrateNavigationsMapBasedOnParagraphIds(document, documentIQ, listParagraphsIQ, paragraphToMap, dictionaryWordParagraphById, dispatcher);
                        break;
                    case StoryType.Endnotes:
                        paragraphToMap = document.StoryRanges[WdStoryType.wdEndnotesStory].Paragraphs[1];
                        CrateNavigationsMapBasedOnParagraphIds(document, documentIQ, listParagraphsIQ, paragraphToMap, dictionaryWordParagraphById, dispatcher);
                        break;
                    case StoryType.Footnotes:
                        paragraphToMap = document.StoryRanges[WdStoryType.wdFootnotesStory].Paragraphs[1];
                        CrateNavigationsMapBasedOnParagraphIds(document, documentIQ, listParagraphsIQ, paragraphToMap, dictionaryWordParagraphById, dispatcher); 
                        break;
                }
            }

            document.Saved = boolSaved;
        }

        /// <summary>
        /// Walks the Word paragraphs forward from paragraphToMap and pairs the nth Word paragraph
        /// with the nth model paragraph. For example, with 5 model paragraphs and 7 Word
        /// paragraphs, Word paragraphs 6 and 7 are visited but left unmapped. With more model
        /// paragraphs than Word paragraphs, the extra model entries are never reached.
        /// </summary>
        private static void CrateNavigationsMapBasedOnParagraphIds(
            Document document,
            DocumentIQ documentIQ, 
            List<ParagraphIQ> listParagraphsIQ,
            Paragraph paragraphToMap, 
            Dictionary<string, Paragraph> dictionaryWordParagraphById,
            Dispatcher dispatcher)
        {
            // index counts Word paragraphs visited, so it keeps growing past count and simply
            // stops any further mapping.
            int index = 0;
            int count = listParagraphsIQ.Count;
            while (paragraphToMap != null)
            {
                if (count > index)
                {
                    ParagraphIQ paragraphIQ = listParagraphsIQ[index];
                    // The Word paragraph's ID is set to the model id, which lets the live
                    // paragraph be matched back to its model paragraph.
                    paragraphToMap.ID = paragraphIQ.Position.Id;
                    // If an id appears more than once, the later Word paragraph replaces the
                    // earlier entry, so the last one wins.
                    if (!dictionaryWordParagraphById.ContainsKey(paragraphIQ.Position.Id))
                    {
                        dictionaryWordParagraphById.Add(paragraphIQ.Position.Id, paragraphToMap);
                    }
                    else
                    {
                        dictionaryWordParagraphById[paragraphIQ.Position.Id] = paragraphToMap;
                    }
                    NumberingElement numberingElement = documentIQ.NumberingEngine.GetNumberingElement(paragraphIQ);
                    // Numbering data is filled only when the model paragraph has a numbering
                    // element whose type is not rebuildOriginal.
                    if (documentIQ.NumberingEngine.GetNumberingElement(paragraphIQ) != null && numberingElement.Type != eNumberingType.rebuildOriginal)
                    {
                        if (numberingElement.FirstWord != null)
                        {
                            WordIQ firstWordIQ = numberingElement.FirstWord;
                            // The indent comes from the paragraph that holds the numbering's first
                            // word, not necessarily from the paragraph being mapped.
                            numberingElement.Indent = firstWordIQ.Sentence.Paragraph.Indent;
                            // NumId starts empty and stays empty unless that paragraph is
                            // centered. A centered paragraph gets NAME_LIST_TYPED_CENTERED. If its
                            // first word's normalized text is also a numbering keyword, the raw
                            // word text is appended to it.
                            string strNumIdOriginal = string.Empty;
                            if (firstWordIQ.Sentence.Paragraph.Justification == eJustfication.Center)
                            {
                                strNumIdOriginal = NumberingFactory.NAME_LIST_TYPED_CENTERED;
                            }
                            if (string.CompareOrdinal(strNumIdOriginal, NumberingFactory.NAME_LIST_TYPED_CENTERED) == 0 && NumberingEngine.HashtableNumberingKeyWords.ContainsKey(firstWordIQ.TextNormalized))
                            {
                                strNumIdOriginal += firstWordIQ.Text;
                            }
                            numberingElement.NumId = strNumIdOriginal;
                        }
                    }
                }
                // Next with a count of 1 returns the following paragraph in the same story. It
                // returns null after the last one, which ends the loop.
                object next = 1;
                paragraphToMap = paragraphToMap.Next(ref next);
                index++;
            }
        }

        /// <summary>
        /// Determines whether [is not hidden] [the specified paragraph range start].
        /// </summary>
        /// <param name="intParagraphRangeStart">Start of the paragraph range.</param>
        /// <param name="indexNoHidden">The index no hidden.</param>
        /// <param name="intHiddenWidth">Width of the int hidden.</param>
        /// <param name="mapCorrections">The map corrections.</param>
        /// <param name="rangeParagraph">The range paragraph.</param>
        /// <returns>
        /// 	<c>true</c> if [is not hidden] [the specified paragraph range start]; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsNotHidden(int intParagraphRangeStart, int indexNoHidden, int intHiddenWidth, SortedList<int, RangeCorrection> mapCorrections, Range rangeParagraph)
        {
            try
            {
                // indexNoHidden plus intHiddenWidth gives an end position in hidden-free
                // coordinates. The correction map translates it back into an offset within the
                // paragraph's text.
                int indexNoHiddenEnd = indexNoHidden + intHiddenWidth;
                int corretedEnd = RangeApplyFieldCorrection(indexNoHiddenEnd, mapCorrections, false);
                // Converting back onto the original Range.
                corretedEnd += intParagraphRangeStart;
                // Setting the caller's range to the same start and end collapses it to a single
                // point, so the font reads the formatting at that spot. The passed range is left
                // moved there.
                rangeParagraph.Start = corretedEnd;
                rangeParagraph.End = corretedEnd;

                // Only 0 counts as visible. True and a mixed/undefined result both count as
                // hidden.
                return rangeParagraph.Font.Hidden == 0;
            }
            catch
            {
                // Any COM or correction error is treated as hidden.
                return false;
            }
        }

        /// <summary>
        /// Gets the actual range start of paragraph.
        /// </summary>
        /// <param name="range">The range.</param>
        /// <returns>The actual range start for a paragraph</returns>
        private static int GetActualRangeStartOfParagraph(Range range)
        {
            // The work is done on a range taken fresh from StoryRanges, so the argument range is
            // not moved.
            WdStoryType storyType = range.StoryType;
            Range rangeStory = range.Document.StoryRanges[storyType];
            rangeStory.Start = range.Start;
            rangeStory.End = range.Start;
            object unit = WdUnits.wdCharacter;
            object missing = Type.Missing;
            // With Count missing, Move shifts the collapsed range one character forward.
            // Subtracting one gives the start as Word places it; for example, start 10 moves to 11
            // and returns 10.
            rangeStory.Move(ref unit, ref missing);
            return rangeStory.Start - 1;
        }

        /// <summary>
        /// Checks if field is in deleted track changes range.
        /// </summary>
        /// <param name="mapDeleted">The map deleted.</param>
        /// <param name="intPosition">The field's position.</param>
        /// <returns>if the specified position is in a track changes deletion.</returns>
        private static bool CheckIfFieldIsInTrackingChangesDeletedRange(IEnumerable<int[]> mapDeleted, int intPosition)
        {
            // Each pair holds a start and a length, and both ends are inclusive. A deletion at 20
            // with length 5 matches positions 20 through 25. An empty sequence gives false.
            foreach (int[] pair in mapDeleted)
            {
                int deleteRangeStart = pair[0];
                int deleteRangeEnd = pair[0] + pair[1];

                if (intPosition >= deleteRangeStart && intPosition <= deleteRangeEnd)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Adds the range correction.
        /// </summary>
        /// <param name="map">The map.</param>
        /// <param name="intKey">The key.</param>
        /// <param name="intValue">The value.</param>
        private static RangeCorrection AddRangeCorrection(SortedList<int, RangeCorrection> map, int intKey, int intValue)
        {
            // Wraps the plain value in a RangeCorrection whose second constructor argument is 0,
            // then applies the same keep-or-replace rule.
            return AddRangeCorrection(map, intKey, new RangeCorrection(intValue, 0));
        }

        /// <summary>
        /// Adds the range correction.
        /// </summary>
        /// <param name="map">The map.</param>
        /// <param name="intKey">The key.</param>
        /// <param name="value">The value.</param>
        private static RangeCorrection AddRangeCorrection(SortedList<int, RangeCorrection> map, int intKey, RangeCorrection value)
        {
            // override if and only if the new invisible length is greater 
            if (!map.ContainsKey(intKey))
            {
                // One correction is kept per position key. A new value replaces an existing one
                // only when its InvisibleLength is strictly greater, so on a tie the first stays.
                map.Add(intKey, value);
            }
            else if (map[intKey].InvisibleLength < value.InvisibleLength)
            {
                map[intKey] = value;
            }
            // Returns whichever correction is now stored, which may be the earlier one rather than
            // the value passed in.
            return map[intKey];
        }

        /// <summary>
        /// Makes sure the field codes are NOT visible.
        /// </summary>
        private static void FieldCodesForceDataView(Document document)
        {
            // hide codes for all table of contents
            foreach (TableOfContents tableOfContent in document.TablesOfContents)
            {
                // Only the first character of each table's range is searched, which is where its
                // TOC field begins.
                object start = tableOfContent.Range.Start;
                object end = tableOfContent.Range.Start + 1;

                Fields fields = document.Range(ref start, ref end).Fields;
                for (int fieldIndex = 1; fieldIndex <= fields.Count; fieldIndex++)
                {
                    Field field = fields[fieldIndex];
                    // Only the first TOC field shown as code is switched to its result; the loop
                    // then stops for that table.
                    if (field.Type == WdFieldType.wdFieldTOC && field.ShowCodes)
                    {
                        field.ShowCodes = false;
                        break;
                    }
                }
            }

            // hide codes for all table of authorities
            foreach (TableOfAuthorities tableOfAuthorities in document.TablesOfAuthorities)
            {
                // Same approach for tables of authorities, using their first character and the TOA
                // field type.
                object start = tableOfAuthorities.Range.Start;
                object end = tableOfAuthorities.Range.Start + 1;

                Fields fields = document.Range(ref start, ref end).Fields;
                for (int fieldIndex = 1; fieldIndex <= fields.Count; fieldIndex++)
                {
                    Field field = fields[fieldIndex];
                    if (field.Type == WdFieldType.wdFieldTOA && field.ShowCodes)
                    {
                        field.ShowCodes = false;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Prints the data changes.
        /// </summary>
        /// <param name="parentChildrenBase">The parent children base.</param>
        private static void PrintDataChanges(ParentChildren parentChildrenBase)
        {
            // Builds a line for each added, modified or deleted row. The line gives the table
            // name, the row state in brackets, and name = value pairs for every column.
            for (int indexTable = 0; indexTable < parentChildrenBase.Tables.Count; indexTable++)
            {
                DataTable dataTable = parentChildrenBase.Tables[indexTable];
                string nameTable = dataTable.TableName;
                for (int indexRow = 0; indexRow < dataTable.Rows.Count; indexRow++)
                {
                    DataRow dataRow = dataTable.Rows[indexRow];
                    if (dataRow.RowState != DataRowState.Unchanged)
                    {
                        StringBuilder message = new StringBuilder();
                        message.Append(nameTable);
                        message.Append(" [");
                        message.Append(dataRow.RowState.ToString());
                        message.Append("] ");
                        for (int indexColumn = 0; indexColumn < dataTable.Columns.Count; indexColumn++)
                        {
                            DataColumn dataColumn = dataTable.Columns[indexColumn];
                            message.Append(dataColumn.ColumnName);
                            message.Append(" = ");
                            if (dataRow.RowState != DataRowState.Deleted)
                            {
                                message.Append(dataRow[dataColumn.ColumnName]).ToString();
                            }
                            else
                            {
                                // A deleted row throws when its current version is read, so its
                                // values are taken from the Original version.
                                message.Append(dataRow[dataColumn.ColumnName, DataRowVersion.Original]).ToString();
                            }
                            message.Append(";");
                        }
                    }
                }
            }
        }

        #endregion
        
        #region Properties

        /// <summary>
        /// Sets the is synch active.
        /// </summary>
        /// <param name="boolValue">if set to <c>true</c> [bool value].</param>
        public void SetIsSynchActive(bool boolValue)
        {
            // Goes through the property setter so that the same side effects and change
            // notification run.
            this.IsSynchActive = boolValue;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [is synch active].
        /// </summary>
        /// <value><c>true</c> if [is synch active]; otherwise, <c>false</c>.</value>
        public bool IsSynchActive
        {
            get { return _isSynchActive; }
            set
            {
                // Assigning the current value does nothing and raises no notification.
                if (_isSynchActive != value)
                {
                    _isSynchActive = value;
                    if (_isSynchActive)
                    {
                        // Turning sync on unblocks application events, allows word selection
                        // again, and then resets and reruns the results.
                        _appEvents.UnblockRaisingEvents();
                        _boolStopWordSelect = false;
                        ResetAndRerunResults();
                    }
                    else
                    {
                        // Turning sync off blocks events and word selection. It also stops the
                        // processing timer if that timer has been created.
                        _appEvents.BlockRaisingEvents();
                        _boolStopWordSelect = true;
                        if (_timerProcessData != null)
                        {
                            _timerProcessData.Stop();
                        }
                    }
                    // PropertyChanged is raised only after the side effects of the new state have
                    // run.
                    if (_propertyChanged != null)
                    {
                        _propertyChanged(this, new PropertyChangedEventArgs("IsSynchActive"));
                    }
                }
            }
        }
        
        private bool CtrlZ
        {
            get;
            set;
        }

        private bool CtrlV
        {
            get;
            set;
        }

        private bool CtrlA
        {
            get;
            set;
        }

        #endregion
    }
}
