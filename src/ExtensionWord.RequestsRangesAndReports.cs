using System.Diagnostics.CodeAnalysis;

namespace Symenex.IQ.Extensions
{
    using Symenex.Helpers.Data;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Threading;
    using Symenex.IQ.Build;
    using Microsoft.Office.Interop.Word;
    using IQ = Symenex.IQ;
    using System.Reflection;
    using System.Windows;
    using System.Collections;
    using System.Windows.Interop;
    using HelperIQ = Symenex.IQ.Build.HelperIQ;
    using Microsoft.Office.Core;
    using System.Linq;
    using System.Windows.Controls;

    /// <summary>
    /// Core word <see cref="Extensions"/> implementer.
    /// </summary>
    public partial class ExtensionWord : IDisposable, INotifyPropertyChanged, Symenex.Helpers.Interfaces.ICloseable, IWordRangeHelper
    {
        #region Event Handling

        public void _documentIQ_IQActionRequest(object sender, IQEventArgs e)
        {
            switch (e.DocumentOperation)
            {
                case eDocumentOperation.selectGroupStorageWordsIQ:
                    // The exact type must match, so a subclass of GroupWordsIQ is ignored.
                    if (_document != null && e.Data != null && e.Data.GetType().Equals(typeof(GroupWordsIQ)))
                    {
                        Select((GroupWordsIQ)e.Data);
                    }
                    break;

                case eDocumentOperation.getMSWordInfo:
                    if (_document != null && e.Data != null)
                    {
                        Dictionary<string, MSWordInfoRequest> dicMSWordInfoRequest = e.Data as Dictionary<string, MSWordInfoRequest>;
                        List<string> keys = dicMSWordInfoRequest.Keys.ToList();
                        for (int i = 0; i < keys.Count; i++)
                        {
                            // Keys are padded to seven characters so that the ordinal string sort
                            // below orders numeric ids by value. For example, "9" becomes "
                            // 9" and sorts before "     12", while unpadded "12" would sort before
                            // "9".
                            keys[i] = keys[i].PadLeft(7, ' ');
                        }
                        keys.Sort();
                        for (int i = 0; i < keys.Count; i++)
                        {
                            // The padding is trimmed off again to get back the original dictionary
                            // key. This relies on the keys having no leading spaces of their own.
                            string keyId = keys[i].Trim();
                            Microsoft.Office.Interop.Word.Range rangeToMeasure = null;

                            if (_dictionaryWordParagraphById.ContainsKey(keyId))
                            {
                                rangeToMeasure = _dictionaryWordParagraphById[keyId].Range;
                            }

                            if (rangeToMeasure != null)
                            {
                                // The values are read at the active end of the paragraph's range,
                                // so a paragraph crossing a page or section break reports where it
                                // ends.
                                dicMSWordInfoRequest[keyId].Page = (int)rangeToMeasure.get_Information(WdInformation.wdActiveEndPageNumber);
                                dicMSWordInfoRequest[keyId].PageRelative = (int)rangeToMeasure.get_Information(WdInformation.wdActiveEndAdjustedPageNumber);
                                dicMSWordInfoRequest[keyId].Section = (int)rangeToMeasure.get_Information(WdInformation.wdActiveEndSectionNumber);
                            }
                        }
                        // The same dictionary, now filled in, is handed back to the requester
                        // through the event arguments.
                        e.Data = dicMSWordInfoRequest;
                    }
                    break;
                case eDocumentOperation.deleteGroupStorageWordsIQ:
                    if (IsSynchActive)
                    {
                        // The current selection is deleted only while synchronisation is active.
                        // Otherwise the request does nothing.
                        _word.Selection.Delete(Missing.Value, Missing.Value);
                    }
                    break;

                case eDocumentOperation.setSelectionText:
                    _word.Selection.Text = e.Data.ToString();
                    break;

                case eDocumentOperation.addParagraphsTermsDefined:
                    if (e.Data != null && e.Data.GetType().Equals(typeof(List<string>)))
                    {
                        List<string> ids = (List<string>)e.Data;
                        foreach (string id in ids)
                        {
                            // Ids unknown to the document are skipped, and paragraphs already
                            // present are not added twice, because Hashtable.Add throws on a
                            // duplicate key.
                            if (_documentIQ.DictionaryParagraphId.ContainsKey(id)
                                && !_hashtableParagraphsBLRequested.ContainsKey(_documentIQ.DictionaryParagraphId[id]))
                            {
                                lock (_hashtableParagraphsBLRequested.SyncRoot)
                                {
                                    _hashtableParagraphsBLRequested.Add(_documentIQ.DictionaryParagraphId[id],
                                        _documentIQ.DictionaryParagraphId[id]);
                                }
                            }
                        }
                    }
                    break;
                case eDocumentOperation.addParagraphsTouched:
                    if (e.Data != null && e.Data.GetType().Equals(typeof(List<string>)))
                    {
                        List<string> ids = (List<string>)e.Data;
                        foreach (string id in ids)
                        {
                            if (_documentIQ.DictionaryParagraphId.ContainsKey(id)
                                && !_hashtableParagraphsTouched.ContainsKey(_documentIQ.DictionaryParagraphId[id]))
                            {
                                _hashtableParagraphsTouched.Add(_documentIQ.DictionaryParagraphId[id],
                                    _documentIQ.DictionaryParagraphId[id]);
                            }
                        }
                        SynchronizePanel();
                    }
                    break;
                case eDocumentOperation.ignoreParagraph:
                    if (e.Data != null && e.Data.GetType().Equals(typeof(List<string>)))
                    {
                        List<string> ids = (List<string>)e.Data;
                        foreach (string id in ids)
                        {
                            if (_documentIQ.DictionaryParagraphId.ContainsKey(id)
                                && !_hashtableParagraphsBLRequested.ContainsKey(_documentIQ.DictionaryParagraphId[id]))
                            {
                                lock (_hashtableParagraphsBLRequested.SyncRoot)
                                {
                                    _hashtableParagraphsBLRequested.Add(_documentIQ.DictionaryParagraphId[id],
                                        _documentIQ.DictionaryParagraphId[id]);
                                }
                            }
                        }
                        //trigger a refresh of critical data
                        _dataObjectIQ.RefreshViewDueToIgnoreOrReview = true;
                        SynchronizePanel();
                    }
                    break;
                case eDocumentOperation.SaveCustomXmlPartsToWord:
                    if (e.Data != null)
                    {
                        // Item1 carries the XML text and Item2 the namespace, the reverse of the
                        // parameter order of SaveCustomXmlParts.
                        Tuple<string, string> xmlNamespaceAndData = (Tuple<string, string>)e.Data;
                        string namespaceName = xmlNamespaceAndData.Item2; 
                        string customXmlText = xmlNamespaceAndData.Item1;
                        SaveCustomXmlParts(customXmlText, namespaceName);
                    }
                    break;
                case eDocumentOperation.LoadCustomXmlPartsFromWord:
                    if (e.Data != null)
                    {
                        // The found parts are appended to the caller's list, which is how the data
                        // gets back to the requester.
                        Tuple<List<string>, string> xmlPartsList = (Tuple<List<string>,string>)e.Data;
                        string namespaceName = xmlPartsList.Item2;
                        List<string> customXmls = xmlPartsList.Item1;
                        LoadCustomXmlParts(customXmls, namespaceName);
                    }
                    break;

                case eDocumentOperation.DeleteCustomXmlParts:
                    if (e.Data != null)
                    {
                        string namespaceName = (string)e.Data;
                        DeleteExistingErrors(namespaceName);
                    }
                    break;
                case eDocumentOperation.DeleteExistingErrorsByIndex:
                    if (e.Data != null)
                    {
                        var indexToNamespace = (Tuple<int,string>)e.Data;
                        var indexToRemove = indexToNamespace.Item1;
                        var namespaceToRemoveFrom = indexToNamespace.Item2;
                        DeleteCustomXmlPartByIndex(indexToRemove,namespaceToRemoveFrom);
                    }
                    break;
            }
        }

       
        private void LoadCustomXmlParts(List<string> customXmls, string namespaceName)
        {
            var qualifierParts = _document.CustomXMLParts.SelectByNamespace(namespaceName);
            foreach(CustomXMLPart item in qualifierParts)
            {              
                // The parts are added in the order SelectByNamespace returns them, and that order
                // is what the index in DeleteCustomXmlPartByIndex refers to.
                customXmls.Add(item.XML);
            }
        }

        private void SaveCustomXmlParts(string xmlToSave, string namespaceName)
        {
            _document.CustomXMLParts.Add(xmlToSave, Missing.Value);
        }

        private void DeleteExistingErrors(string namespaceName)
        {
            var qualifierParts = _document.CustomXMLParts.SelectByNamespace(namespaceName);
            foreach (CustomXMLPart item in qualifierParts)
            {
                item.Delete();
            }
        }

        private void DeleteCustomXmlPartByIndex(int index, string namespaceName)
        {
            var errorParts = _document.CustomXMLParts.SelectByNamespace(namespaceName);
            if (errorParts.Count >= index + 1)
            {
                // CustomXMLParts is indexed from 1, while the incoming index is zero-based. Index
                // 0 deletes the first part, and the count check above skips any index past the
                // end.
                errorParts[index + 1].Delete();
            }
        }

        public void _documentIQ_IQGuiActionRequest(object sender, IQGuiOperation e)
        {
            switch (e.Operation)
            {
                case eActionDataRequest.reloadLastRun:
                    ShowDefaultProgressBar();
                    ProcessData(boolForceAllParagraphs: true);
                    ProgressBarFinish();
                    break;
                case eActionDataRequest.rerunAllAnalyzers:
                    // Cached results are reset first, so every analyzer starts over rather than
                    // reusing earlier output.
                    UpdateResultsStateToFirstLoad();        // start over
                    try
                    {
                        _preProcess.ResetCycle();
                        //Set this variable to true, other wise it will check to see if we should re-write the document to disk 
                        _preProcess.EnforceDoNotReload = true;
                        ShowDefaultProgressBar();
                        ProcessData(boolForceAllParagraphs: true);
                        ProgressBarFinish();
                    }
                    finally
                    {
                        // The flag is cleared even if processing throws, so later runs go back to
                        // their normal reload check.
                        _preProcess.EnforceDoNotReload = false;
                    }
                    break;
                case eActionDataRequest.rerunSingleAnalyzer:
                    ResetAndRerunResults();
                    break;
            }

        }

        #endregion

        #region Private Methods

        private static string ParseColorString(string stringWordColor)
        {
            // "wdColor" is tested before "wd" because "wd" is also a prefix of it. "wdColorRed"
            // becomes "Red", and "wdRed" also becomes "Red".
            if (stringWordColor.StartsWith("wdColor"))
            {
                stringWordColor = stringWordColor.Substring("wdColor".Length);
            }
            else if (stringWordColor.StartsWith("wd"))
            {
                stringWordColor = stringWordColor.Substring("wd".Length);
            }
            return stringWordColor;
        }

        #endregion

        #region IQ.Build.Word Implementation
        /// <summary>
        /// Retrieves a valid range in the current document that encompasses a group of words.
        /// Adjusts the position if there are tracked changes in the document that can change indexing (i.e., the deleted text is hidden).
        /// </summary>
        /// <param name="groupWordIQ">The requested group of words with positional information that we want the range of (indexes typically in a cached paragraph text).</param>
        /// <returns>A Word.Range object, based on the xy-position information sent, to delineative the group of words in the document.</returns>
        /// <remarks>
        /// Story types supported: main text, footnote, endnote
        /// Currently, the necessity to support other story types is minimal.
        /// </remarks>
        public Microsoft.Office.Interop.Word.Range GetRange(PositionStory storyPosition, GroupWordsIQ groupWordIQ) {
            //we have a range that matches this position

            PositionWord positionWordStart = new PositionWord(new PositionSentence(new PositionParagraph(storyPosition, groupWordIQ.Position1), groupWordIQ.Position2), groupWordIQ.Position3);
            positionWordStart.Id = groupWordIQ.Position_Id; //this needs to be set to pull the absolute start and end
            PositionWord positionWordEnd = new PositionWord(new PositionSentence(new PositionParagraph(storyPosition, groupWordIQ.Position1_Last), groupWordIQ.Position2_Last), groupWordIQ.Position3_Last);
            positionWordEnd.Id = groupWordIQ.Position_Last_Id;
            return this.GetRange(positionWordStart, positionWordEnd, groupWordIQ.Text);
        }


        public void FocusDocument()
        {
            _document.ActiveWindow.SetFocus();
        }


        public void Select(PositionWord positionFrom, PositionWord positionTo, int indexOfStartingCharacter, int indexOfEndingCharacter, string text, int lengthToSelectFromLastWord = 0, string groupWordsTextFromWords = "")
        {
            if (!_boolStopWordSelect)
            {
                // Word events are ignored while the add-in moves the selection itself, so its own
                // selection is not treated as a user action.
                _appEvents.IsIgnoreEvents = true;
                Range rangeWord = GetRange(positionFrom, positionTo, text, false, lengthToSelectFromLastWord);
                if (rangeWord != null)
                {
                    // The range is shrunk inward: the start moves forward by the leading offset
                    // and the end moves back by the trailing count.
                    rangeWord.SetRange(rangeWord.Start + indexOfStartingCharacter, rangeWord.End - indexOfEndingCharacter);
                    // In a protected document, if the computed text differs from the words' text,
                    // the whole first paragraph is selected instead of a possibly misplaced span.
                    if (this.IsDocumentProtected && groupWordsTextFromWords != rangeWord.Text)
                    {
                        //we have a mismatch between what we think our word is and what the range is. Select the entire paragraph.
                        rangeWord.SetRange(rangeWord.Paragraphs[1].Range.Start, rangeWord.Paragraphs[1].Range.End);
                    }
                    rangeWord.Select();
                    _word.ActiveWindow.ScrollIntoView(rangeWord, true);
                    //set the application events values
                    _appEvents.TextSelectedByApplication = rangeWord.Text;
                    _appEvents.PreviouslySelectedParagraphsRangeStart = rangeWord.Start;
                    _appEvents.PreviouslySelectedParagraphsRangeEnd = rangeWord.End;
                    _appEvents.PreviouslySelectedParagraphs = new List<string>();
                }
                else
                {
                    // When no range can be resolved, the current selection is collapsed rather
                    // than left on unrelated text.
                    _word.Selection.Collapse(Missing.Value);
                }
                _appEvents.IsIgnoreEvents = false;
            }
        }

        public void Select(GroupWordsIQ groupToSelect)
        {
            if (!_boolStopWordSelect && groupToSelect != null && groupToSelect.Words != null && groupToSelect.Words.Count > 0)
            {
                PositionWord positionWordStart = new PositionWord(new PositionSentence(new PositionParagraph(groupToSelect.FirstWord.Position.StoryPosition, groupToSelect.Position1), groupToSelect.Position2), groupToSelect.Position3);
                positionWordStart.Id = groupToSelect.Position_Id; //this needs to be set to pull the absolute start and end
                PositionWord positionWordEnd = new PositionWord(new PositionSentence(new PositionParagraph(groupToSelect.LastWord.Position.StoryPosition, groupToSelect.Position1_Last), groupToSelect.Position2_Last), groupToSelect.Position3_Last);
                positionWordEnd.Id = groupToSelect.Position_Last_Id;
                int endingCharIndex = 0;
                if (groupToSelect.EndingCharIndexToSelect > -1)
                {
                    // This turns the index of the last character to select into a number of
                    // characters to trim from the end. For a word of length 6 and an index of 3,
                    // the result is 6 - 3 - 1 = 2 characters trimmed.
                    endingCharIndex = groupToSelect.LastWord.Length - groupToSelect.EndingCharIndexToSelect - 1;
                }
                int startingCharIndex = groupToSelect.StartingCharIndexToSelect;
                // If the group starts with character code 11, the selection begins one character
                // later so that code is left out.
                if (startingCharIndex == 0 && groupToSelect.FirstWord.CharactersList[0].Character == 11) //manual line break
                {
                    startingCharIndex = 1;  //select after the line break
                }
                Select(positionWordStart, positionWordEnd, startingCharIndex, endingCharIndex, groupToSelect.Text, groupToSelect.LastWord.Length, groupToSelect.TextFromWords);
            }
        }

        public bool SelectAvailable(GroupWordsIQ groupToSelect)
        {
            return true;
        }

        /// <summary>
        /// Retrieves a valid range of text in the document, given a position from and position to.
        /// </summary>
        /// <param name="positionFrom">A Position delineating the start index.</param>
        /// <param name="positionTo">A Position delineating the end index of the range.</param>
        /// <param name="text">The text to center our approach on.</param>
        /// <param name="isSelectWholeLastWord">Whether to include the word with positionTo (true), or stop at positionTo (false).</param>
        /// <param name="lengthToSelectFromLastWord">if not isSelectWholeLastWord, this will delineate the number of characters after positionTo.</param>
        /// <returns>The range in the Word Document that matches the positionFrom and positionTo information.</returns>
        public Range GetRange(PositionWord positionFrom, PositionWord positionTo, string text, bool isSelectWholeLastWord = true, int lengthToSelectFromLastWord = 0)
        {
            Range rangeWord = null;
            // Without both ids the paragraph cannot be looked up, so null is returned and callers
            // collapse the selection.
            if (string.IsNullOrEmpty(positionFrom.Id) || string.IsNullOrEmpty(positionTo.Id))
            {
                return rangeWord;
            }
            //normalize the start and end range positions
            if (positionFrom != null || positionTo != null)
            {
                if (positionFrom == null)
                {
                    positionFrom = positionTo;
                }
                else if (positionTo == null)
                {
                    positionTo = positionFrom;
                }
            }
            int intStart = 0, intEnd = 0;
            //get the ranges of the starting and the ending position (the positions can be normalized to make them equal)
            if (positionFrom.SentencePosition.ParagraphPosition.ParagraphIndex == positionTo.SentencePosition.ParagraphPosition.ParagraphIndex && positionFrom.SentencePosition.SentenceIndex == positionTo.SentencePosition.SentenceIndex && positionFrom.WordIndex == positionTo.WordIndex)
            {
                // When start and end are the same word, a single lookup gives both bounds. The
                // partial-length option then applies to that one word.
                int[] intIndexes = GetRange(positionFrom, isSelectWholeLastWord, (isSelectWholeLastWord) ? 0 : lengthToSelectFromLastWord);
                intStart = intIndexes[0];
                intEnd = intIndexes[1];
            }
            else
            {
                // The first word always contributes its start. Only the last word may be cut short
                // by lengthToSelectFromLastWord.
                int[] intIndexesFrom = GetRange(positionFrom, true);
                int[] intIndexesTo = GetRange(positionTo, isSelectWholeLastWord, (isSelectWholeLastWord) ? 0 : lengthToSelectFromLastWord);
                intStart = intIndexesFrom[0];
                intEnd = intIndexesTo[1];
            }

            //Find the right story translation to return the range
            WdStoryType wdStoryTypeToUse = WdStoryType.wdMainTextStory;
            switch (positionFrom.StoryType)
            {
                case StoryType.endnote:
                    wdStoryTypeToUse = WdStoryType.wdEndnotesStory;
                    break;
                case StoryType.footnote:
                    wdStoryTypeToUse = WdStoryType.wdFootnotesStory;
                    break;
            }
            rangeWord = _document.StoryRanges[wdStoryTypeToUse];

            // The offsets come from the paragraph's story, so the returned range must come from
            // the matching story range for them to point at the right text.
            rangeWord.Start = intStart;
            rangeWord.End = intEnd;

            return rangeWord;
        }

        private int[] GetRange(PositionWord positionWord, bool isSelectWholeLastWord = true, int lengthToSelectFromLastWord = 0)
        {
            int intStart = 0, intEnd = 0;
            //get the starting range value of the absolute position
            if (string.IsNullOrEmpty(positionWord.Id) || !_dictionaryWordParagraphById.ContainsKey(positionWord.Id))
            {
                // An unknown paragraph id yields 0..0. Callers will then point at the very start
                // of the story.
                return new int[] { intStart, intEnd };
            }

            // Accommodate what the range *ought* to be based on track changes.
            var range = _dictionaryWordParagraphById[positionWord.Id].Range;
            int rangeStart = range.Start;
            // When the revisions view hides deletions, the paragraph start is recomputed. A story
            // range spanning the paragraph is then built so the correction map sees the tracked
            // changes in that span.
            bool revisionsHidden = RevisionsViewIsSetToFinal(range.Document);
            var rangeEnd = _dictionaryWordParagraphById[positionWord.Id].Range.End;
            var storyRange = range;
            if (revisionsHidden)
            {
                rangeStart = GetActualRangeStartOfParagraph(range);
                var doc = _dictionaryWordParagraphById[positionWord.Id].Range.Document;
                storyRange = doc.StoryRanges[range.StoryType];
                storyRange.Start = rangeStart;
                storyRange.End = rangeEnd;
            }

            var sortedListRangeCorrectionMap = CreateRangeCorrectionMap(storyRange, GetListRangeDeletedCorrection(positionWord), rangeStart);

            // Precision falls back step by step: a word index gives a word span, a sentence index
            // gives a sentence span, and a paragraph index gives the whole paragraph. If all three
            // are negative, 0..0 is returned.
            if (positionWord.WordIndex >= 0)
            {
                //add the intervening words lengths
                intStart = 0;
                // The lengths of all earlier sentences and of the earlier words in this sentence
                // are summed, giving the word's offset in the cached paragraph text before any
                // correction.
                for (int intSentenceIndex = 0; intSentenceIndex < positionWord.SentencePosition.SentenceIndex; intSentenceIndex++)
                {
                    for (int intWordIndex = 0; intWordIndex < _documentIQ.DictionaryParagraphId[positionWord.SentencePosition.ParagraphPosition.Id].Sentences[intSentenceIndex].Words.Count; intWordIndex++)
                    {
                        intStart += _documentIQ.DictionaryParagraphId[positionWord.SentencePosition.ParagraphPosition.Id].Sentences[intSentenceIndex].Words[intWordIndex].Length;
                    }
                }
                for (int intWordIndex = 0; intWordIndex < positionWord.WordIndex; intWordIndex++)
                {
                    intStart += _documentIQ.DictionaryParagraphId[positionWord.SentencePosition.ParagraphPosition.Id].Sentences[positionWord.SentencePosition.SentenceIndex].Words[intWordIndex].Length;
                }

                int tempExpectedIndexOfStart = intStart;
                // The start correction counts hidden text that sits exactly at the word's start.
                // The end correction below does not, so a deletion right after the word is
                // not pulled into it.
                int tempActualStart = RangeApplyFieldCorrection(tempExpectedIndexOfStart, sortedListRangeCorrectionMap, true);
                // The corrections work on offsets within the paragraph. The paragraph's story
                // start is added only after correcting, to turn the offset into a story position.
                intStart = tempActualStart + rangeStart;

                //add this word's length, if available

                if (_documentIQ.DictionaryParagraphId.ContainsKey(positionWord.Id)
                    && _documentIQ.DictionaryParagraphId[positionWord.Id].Sentences != null
                    && _documentIQ.DictionaryParagraphId[positionWord.Id].Sentences.Count > positionWord.SentencePosition.SentenceIndex
                    && _documentIQ.DictionaryParagraphId[positionWord.Id].Sentences[positionWord.SentencePosition.SentenceIndex].Words != null
                    && _documentIQ.DictionaryParagraphId[positionWord.Id].Sentences[positionWord.SentencePosition.SentenceIndex].Words.Count > positionWord.WordIndex)
                {
                    int intWordLengthToUse = (isSelectWholeLastWord) ? _documentIQ.DictionaryParagraphId[positionWord.Id].Sentences[positionWord.SentencePosition.SentenceIndex].Words[positionWord.WordIndex].Length
                        : lengthToSelectFromLastWord;

                    int tempExpectedIndexOfEnd = tempExpectedIndexOfStart + intWordLengthToUse;
                    int tempActualEnd = RangeApplyFieldCorrection(tempExpectedIndexOfEnd, sortedListRangeCorrectionMap, false);
                    // The end is measured from the corrected start, so hidden text inside the word
                    // widens the range. For example, a corrected start of 8 and a corrected end of
                    // 14 give a six-character span added to intStart.
                    intEnd = intStart + (tempActualEnd - tempActualStart);
                }
                else
                {
                    intEnd = intStart;
                }
            }
            else if (positionWord.SentencePosition.SentenceIndex >= 0)
            {
                intStart = _dictionaryWordParagraphById[positionWord.Id].Range.Start;
                //loop through the preceding sentences and aggregate their lengths
                for (int intSentenceIndex = 0; intSentenceIndex < positionWord.SentencePosition.SentenceIndex; intSentenceIndex++)
                {
                    intStart += _documentIQ.DictionaryParagraphId[positionWord.Id].Sentences[intSentenceIndex].Length;
                }

                intEnd = intStart + _documentIQ.DictionaryParagraphId[positionWord.Id].Sentences[positionWord.SentenceIndex].Length;
            }
            else if (positionWord.ParagraphIndex >= 0)
            {
                intStart = _dictionaryWordParagraphById[positionWord.Id].Range.Start;
                intEnd = _dictionaryWordParagraphById[positionWord.Id].Range.End;
            }
            return new int[] { intStart, intEnd };
        }

        /// <summary>
        /// Builds the map of Word characters that the paragraph's cached text does not hold: each
        /// field's begin mark, code and separator before its result and its end mark after it
        /// (fields inside a tracked deletion are left to the deletion), then the tracked deletions
        /// themselves. Keys are offsets in the cached text from rangeStart.
        /// </summary>
        private static SortedList<int, RangeCorrection> CreateRangeCorrectionMap(Range storyRange, List<int[]> listRangeDeletedCorrection, int rangeStart)
        {
            SortedList<int, RangeCorrection> sortedListRangeCorrectionMap = new SortedList<int, RangeCorrection>();
            int intHiddenBefore = 0;
            foreach (Field field in storyRange.Fields)
            {
                int intFieldStart = field.Code.Start - 1 - rangeStart;
                if (CheckIfFieldIsInTrackingChangesDeletedRange(listRangeDeletedCorrection, intFieldStart))
                {
                    continue;
                }
                int intCodeLength = field.Result.Start - field.Code.Start + 1;
                AddRangeCorrection(sortedListRangeCorrectionMap, intFieldStart - intHiddenBefore, intCodeLength);
                intHiddenBefore += intCodeLength;
                AddRangeCorrection(sortedListRangeCorrectionMap, field.Result.End - rangeStart - intHiddenBefore, 1);
                intHiddenBefore += 1;
            }
            UpdateListRangeDeletedCorrectionToAbsoluteRanges(sortedListRangeCorrectionMap, listRangeDeletedCorrection);
            UpdateSortedListRangeCorrectionMapWithListRangeDeleteCorrectionValues(listRangeDeletedCorrection, sortedListRangeCorrectionMap);
            return sortedListRangeCorrectionMap;
        }

        private static void UpdateSortedListRangeCorrectionMapWithListRangeDeleteCorrectionValues(List<int[]> listRangeDeletedCorrection, SortedList<int, RangeCorrection> sortedListRangeCorrectionMap)
        {
            // Each deleted run is merged into the map at its key. An existing entry gains the
            // deleted length as invisible and loses it from visible, so its total stays the same.
            // A new entry is entirely invisible, with a visible length of 0.
            for (int i = 0; i < listRangeDeletedCorrection.Count; i++)
            {
                //Check this listRangeDeletedCorrection position in the correction map
                if (sortedListRangeCorrectionMap.ContainsKey(listRangeDeletedCorrection[i][0]))
                {
                    //Add up the correction value
                    sortedListRangeCorrectionMap[listRangeDeletedCorrection[i][0]] = new RangeCorrection(
                            ( sortedListRangeCorrectionMap[listRangeDeletedCorrection[i][0]].InvisibleLength + listRangeDeletedCorrection[i][1]   ),
                            ( sortedListRangeCorrectionMap[listRangeDeletedCorrection[i][0]].VisibleLength   - listRangeDeletedCorrection[i][1] ) );
                }
                else
                {
                    //Add as new entry if it does not exist.
                    sortedListRangeCorrectionMap.Add(listRangeDeletedCorrection[i][0], new RangeCorrection(listRangeDeletedCorrection[i][1], 0));
                }
            }
        }

        /// <summary>
        ///     Update listRangeDeletedCorrection with the absolute positions of the hidden text if revisions are finalized.
        /// </summary>
        /// <param name="sortedListRangeCorrectionMap">The keys of this list should be absolute offsets of tracked changes from the beginning of the document.
        /// Relative positions in the document will be located by iterating over this list in increasing order.
        /// The count of hidden characters at the current relative sentence position of the Word document is to be aggregated based on the tracked changes.
        /// The element type values of the list are the relative sentence position, total length of change, and length of text visible after change (0 for deleted text).</param>
        /// <param name="listRangeDeletedCorrection">The element type values of the list are a relative position and a correction size</param>
        private static void UpdateListRangeDeletedCorrectionToAbsoluteRanges(SortedList<int, RangeCorrection> sortedListRangeCorrectionMap,
            List<int[]> listRangeDeletedCorrection)
        {
            /*  When this method is performed, the positions in sortedListRangeCorrectionMap.Keys are
             *  absolute offsets from the beginning fo the document.
             *  The values of listRangeDeletedCorrection are positions in the document absolute from the paragraph
             *  that the changes are contained within.
             *  
             *  AbolutePositionK = absoluteCorrection + RelativePositionK, where 
             *  absoluteCorrection = Length(P) + (insertedCharacters - removedCharacters), 
             *  and P is the list of paragraphs before position K.
             *  
             *  All following operations are when K < N, where N is the current element, and
             *  absolutePositionExternal = absolutePositionN
             *  
             *  -Starting with the absolute position of the Nth element, we convert the relative
             *  position of the Kth element to an absolute correction.
             *  -The absoluteCorrection means that we have inserted that many characters (absolutely) into
             *  the string, beginning with exactly Length(P) adjusting to the net difference of
             *  the have removed, and inserted characters.
             *  
             *  -From this, it is easy to determine that adding the absoluteCorrection to the above equation will
             *  transform all relative values to absolute values of the kth element.
            */
            for (int i = 0; i < sortedListRangeCorrectionMap.Keys.Count; i++)
            {
                //Find the first tracked revision's absolute position
                int intAbsoluteInvisibleIndex = sortedListRangeCorrectionMap.Keys[i];
                //Find the amount of characters from this change until the next visible change in the document.
                int intAbsoluteCorrection = sortedListRangeCorrectionMap[sortedListRangeCorrectionMap.Keys[i]].TotalLength - sortedListRangeCorrectionMap[sortedListRangeCorrectionMap.Keys[i]].VisibleLength;
                // Every map entry pushes the deletion positions that lie after it by its hidden
                // amount. For example, an entry at 10 with total 7 and visible 2 moves a deletion
                // at 20 to 25.
                UpdateListRangeDeletedCorrectionToAbsoluteRange(listRangeDeletedCorrection, intAbsoluteInvisibleIndex, intAbsoluteCorrection);
            }
        }

        private static void UpdateListRangeDeletedCorrectionToAbsoluteRange(List<int[]> listRangeDeletedCorrection,
            int absoluteRangeStart, int absoluteCorrection)
        {
            for (int j = 0; j < listRangeDeletedCorrection.Count; j++)
            {
                //move all track changes ranges that are after the deleted text up by the hidden amount of text.
                if (absoluteRangeStart < listRangeDeletedCorrection[j][0])
                {
                    listRangeDeletedCorrection[j][0] = listRangeDeletedCorrection[j][0] + absoluteCorrection;
                }
            }
        }

        private List<int[]> GetListRangeDeletedCorrection(PositionWord positionWord)
        {
            // Copies are made so the shifting done while building the map does not alter the
            // paragraph's stored corrections.
            List<int[]> listRangeDeletedCorrection = new List<int[]>();

            if (_documentIQ.DictionaryParagraphId.ContainsKey(positionWord.Id))
            {
                //Make the List to be sorted and readded to document data 
                for (int i = 0; i < _documentIQ.DictionaryParagraphId[positionWord.Id].TrackChangesDeletedCorrections.Count; i++)
                {
                    int intRangeStart = _documentIQ.DictionaryParagraphId[positionWord.Id].TrackChangesDeletedCorrections[i][0];
                    int intCorrectionLength = _documentIQ.DictionaryParagraphId[positionWord.Id].TrackChangesDeletedCorrections[i][1];
                    listRangeDeletedCorrection.Add(new[] { intRangeStart, intCorrectionLength });
                }
            }

            return listRangeDeletedCorrection;
        }

        /// <summary>
        /// Correct the relative position of a string to an absolute offset from the beginning of the document, respecting hidden tracked changes.
        /// </summary>
        /// <param name="intCurrentPosition">The relative offset from the beginning of the document, starting at the string containing it.</param>
        private static int RangeApplyFieldCorrection(int intCurrentPosition, SortedList<int, RangeCorrection> sortedListRangeCorrectionMap, bool boolWithEqual)
        {
            int intNewPositionToReturn = intCurrentPosition;
            if (sortedListRangeCorrectionMap != null)
            {
                List<int> intListRangeCorrectinKeys = sortedListRangeCorrectionMap.Keys.ToList();
                for (int i = 0; i < intListRangeCorrectinKeys.Count; i++)
                {
                    // A correction whose key lies before the position always shifts the position.
                    // A key equal to the position shifts it only when boolWithEqual is true. For a
                    // hidden run at key 5 of length 3, a start at 5 becomes 8 so it skips the
                    // hidden text, while an end at 5 stays 5.
                    if (intListRangeCorrectinKeys[i] >= intNewPositionToReturn && ((!boolWithEqual) || (intListRangeCorrectinKeys[i] != intNewPositionToReturn)))
                    {
                        break;
                    }
                    // The position grows as hidden runs are passed, so later keys are compared
                    // against the already shifted value. The keys must therefore be visited in
                    // ascending order, which the SortedList guarantees.
                    intNewPositionToReturn = intNewPositionToReturn + sortedListRangeCorrectionMap[intListRangeCorrectinKeys[i]].InvisibleLength;
                }
            }
            return intNewPositionToReturn;
        }

        #endregion

        #region INewOperation_Word

        #region Report Processing

        public Dictionary<string, string> GetCommentsReady()
        {
            // Add "Clear" comment post-test
            Dictionary<string, string> dictionaryDataReady = GetDataReady();
            if (dictionaryDataReady.Count > 0)
            {
                // "Clear" is offered only when there are reports, whose existing comments it could
                // remove.
                dictionaryDataReady.Add("Clear", "Clear All");
            }

            return dictionaryDataReady;
        }

        public Dictionary<string, string> GetDataReady()
        {
            List<string> listDataReady = IQ.Build.DataObjectIQ.DefaultReports;
            Dictionary<string, string> dictionaryDataReady = new Dictionary<string, string>();
            for (int i = 0; i < listDataReady.Count; i++)
            {
                string stringDataReady = listDataReady[i];
                string stringDataReadyToAdd = stringDataReady;
                if (IQ.Build.DataObjectIQ.DataDescriptions.ContainsKey(stringDataReady))
                {
                    stringDataReadyToAdd = IQ.Build.DataObjectIQ.DataDescriptions[stringDataReady];
                }
                dictionaryDataReady.Add(stringDataReady, stringDataReadyToAdd);
            }
            // Real reports are followed by the "All" entry. With none, a single "NoData" entry is
            // added, and CreateComments stops on it.
            if (dictionaryDataReady.Count > 0)
            {
                dictionaryDataReady.Add("All", "All");
            }
            else
            {
                dictionaryDataReady.Add("NoData", Properties.Resources.MENU_NO_DATA);
            }

            return dictionaryDataReady;
        }

        #region Current Version - Analysis Architecture
        /// <summary>
        /// Returns available data
        /// </summary>
        /// <param name="listDataTypes">Which data? "All" returns the default data. Otherwise, the listed filters.</param>
        /// <param name="listNeverRun">Receives the data types that had no cached result.</param>
        /// <returns>The cached results by data type.</returns>
        public Dictionary<string, DataResultDated> GetReportsData(List<string> listDataTypes, List<string> listNeverRun)
        {
            // A list created here is not seen by the caller. It only keeps the Add calls below
            // from failing.
            if (listNeverRun == null)
            {
                listNeverRun = new List<string>();
            }
            // handle All pseudo-filter to return Defaults;
            if (listDataTypes.Count == 1 && listDataTypes[0] == "All")
            {
                listDataTypes = IQ.Build.DataObjectIQ.DefaultReports;
            }

            Dictionary<string, string> dictionaryDataDescriptions = IQ.Build.DataObjectIQ.DataDescriptions;
            bool boolStartRunning = false;
            //Initialize Cache in the event it is new
            if (_dictionaryResultCache == null)
            {
                _dictionaryResultCache = new Dictionary<string, DataResultDated>();
            }

            if (_filters == null)
            {
                _filters = new IQ.Build.Filters(_document, _documentIQ, _stringTmpPath);
            }

            if (_preProcess == null)
            {
                _preProcess = new IQ.Build.PreProcess(_stringTmpPath);
            }

            foreach (string dataType in listDataTypes)
            {
                // Only data types missing from the cache are created and run. Cached results are
                // returned as they are.
                if (!_dictionaryResultCache.ContainsKey(dataType))
                {
                    string stringDataDescription = dataType;
                    if (dictionaryDataDescriptions.ContainsKey(dataType))
                    {
                        stringDataDescription = dictionaryDataDescriptions[dataType];
                    }

                    DataResult current = _filters.CreateDataResult(_dictionaryResultCache, dataType, stringDataDescription, _dispatcher);
                    current.Gui = false;        // this has to be done so the delegates are not removed when we are done.
                    current.DataDelegates[99] = _actionDelegates;
                    boolStartRunning = true;
                    // Types created here are reported back, so CreateComments can release them
                    // with ResetResultData once their comments are written.
                    listNeverRun.Add(dataType);
                }
            }
            if (boolStartRunning)
            {
                // Invoke blocks until ProcessData has finished on the dispatcher thread, so the
                // cache holds the new results when it is returned.
                _dispatcher.Invoke(new IQ.Build.Function_Void_1P_Bool(ProcessData), /* boolForceAllParagraphs */ true);
            }
            return _dictionaryResultCache;
        }
        /// <summary>
        /// Clean up memory that is no longer required.
        /// </summary>
        public void ResetResultData(IEnumerable<string> dataToReset)
        {
            foreach (string data in dataToReset)
            {
                try
                {
                    // Missing keys are skipped, so resetting a type that was never run has no
                    // effect.
                    if (_dictionaryResultCache.ContainsKey(data))
                    {
                        DataResultDated dataResultDated = _dictionaryResultCache[data];
                        _dictionaryResultCache.Remove(data);
                        dataResultDated.DataResultData.Reset();
                    }
                }
                catch (Exception)
                {
                    // Thrown in cases where some incomplete (or incompletable) data had been returned, and subsequently disposed.
                }
            }

        }

        public void CreateComments(string stringDataType)
        {
            string[] stringDataTypes = { stringDataType };
            CreateComments(stringDataTypes);
        }

        /// <summary>
        ///  This is *not* a thread method. We get a concern for returning the Word.Comment back correctly in a GUI Processor. In the event it becomes an issue/concern, it's a contract alteration.
        /// </summary>
        public void CreateComments(string[] stringDataTypes)
        {
            ProgressBarStart(Properties.Resources.STATUS_OUTPUT_PROCESSING, new EventHandler(progressContext_commentCancelClicked));
            _isCommentsAddCompleted = false;

            try
            {
                List<string> stringDataTypesList = new List<string>();
                foreach (string stringDataType in stringDataTypes)
                {
                    // A "NoData" entry anywhere in the request stops the whole call before any
                    // report is run.
                    if (string.Compare(stringDataType, "NoData", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return;
                    }

                    stringDataTypesList.Add(stringDataType);
                }
                List<string> listNeverRun = new List<string>();
                GetReportsData(stringDataTypesList, listNeverRun);
                foreach (string stringDataType in stringDataTypes)
                {
                    if (ProcessHelpers.Abort)
                    {
                        break;
                    }
                    // Remove all existing comments
                    if (string.Compare(stringDataType, "Clear", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // "Clear" removes the comments of every cached type and creates none.
                        foreach (KeyValuePair<string, DataResultDated> dataResult in _dictionaryResultCache)
                        {
                            DeleteComments(dataResult.Key);
                        }
                        continue;
                    }
                    foreach (KeyValuePair<string, DataResultDated> dataResult in _dictionaryResultCache)
                    {
                        if (ProcessHelpers.Abort)
                        {
                            break;
                        }
                        if ((dataResult.Key == stringDataType || stringDataType == "All"))
                        {
                            // Existing comments of a type are removed before being recreated, so
                            // repeated runs do not stack duplicates.
                            DeleteComments(dataResult.Key);
                            bool boolTitleTerms = false;
                            // Only the TermsDefined type is written with the title-terms option.
                            if (string.Compare(dataResult.Key, "TermsDefined", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                boolTitleTerms = true;
                            }
                            CreateComments(dataResult.Key, boolTitleTerms);
                            boolTitleTerms = false;
                        }
                    }
                }

                // Results that were run only for this call are released. Types that were cached
                // beforehand are kept.
                ResetResultData(listNeverRun);


            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message);
            }
            finally
            {
                ProgressBarFinish();
                _isCommentsAddCompleted = true;
            }

        }
        #endregion

        #endregion

        public bool IsSymenexCommentsExist()
        {
            // Comments are indexed from 1, so the loop runs from Count down to 1. It returns at
            // the first comment whose text contains the marker.
            for (int i = _document.Comments.Count; i > 0; i--)
            {
                Comment comment = _document.Comments[i];
                string commentsText = comment.Range.Text;
                if (!string.IsNullOrEmpty(commentsText) && commentsText.Contains(Properties.Resources.SYMENEX_COMMENT_MARKER))
                {
                    return true;
                }
            }
            return false;
        }


        #endregion

    }
}
