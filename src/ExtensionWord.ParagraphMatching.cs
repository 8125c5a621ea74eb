/*
 * Keeps an in-memory paragraph model (_documentIQ) in step with the paragraphs of the open Word
 * document, and writes text replacements back into Word. MatchChanges pairs Word paragraphs with
 * model paragraphs by paragraph ID. It inserts model paragraphs for new Word paragraphs, moves
 * model paragraphs whose predecessor changed, and refreshes _dictionaryWordParagraphById, which
 * maps IDs to the current Word paragraph objects. The table-of-contents and table-of-authorities
 * methods gather model paragraphs into sets keyed by ParagraphPositionHash, using the same ID map
 * to restore lost Word IDs. Replace turns a word group's model positions back into a Word range
 * and overwrites it with WordprocessingML produced by MergeFontStyles.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Threading;
using System.Xml.Serialization;
using Symenex.Helpers;
using Symenex.Helpers.Interfaces;
using Symenex.IQ.Build;
using Symenex.IQ.Build.Numbering;
using Symenex.IQ.Extensions.Properties;
using Microsoft.Office.Interop.Word;
using CommonServiceLocator;
using WordApp = Microsoft.Office.Interop.Word.Application;

namespace Symenex.IQ.Extensions
{
    public partial class ExtensionWord : IDisposable, INotifyPropertyChanged, ICloseable, IWordRangeHelper
    {
        /// <summary>
        /// Backing delegate for ScanCompleted. The explicit add/remove accessors store
        /// subscriptions here, and RaiseScanCompleted reads this field.
        /// </summary>
        private EventHandler _scanCompleted;
        public event EventHandler ScanCompleted
        {
            add { _scanCompleted += value; }
            remove { _scanCompleted -= value; }
        }
        /// <summary>
        /// Reads the nested dictionary from the run data on every access instead of caching it. The
        /// cast throws InvalidCastException if the stored object has another type, and yields null
        /// if the stored value is null.
        /// </summary>
        public Dictionary<string, Dictionary<string, Object[]>> ActionDelegates
        {
            get { return (Dictionary<string, Dictionary<string, Object[]>>)_dataObjectIQ.GetRunData("rd_dictionaryActionDElegates"); }
        }
        /// <summary>
        /// Works in three passes over the Word paragraphs. The first pass records their IDs, the
        /// second reconciles each paragraph with the model, and the third collects the model
        /// paragraphs to return. The second pass may append paragraphs to paragraphsDocumentBased,
        /// so the caller's list grows and later passes see the added entries. Any exception thrown
        /// here leaves the model and the ID map partly updated.
        /// </summary>
        private List<ParagraphIQ> MatchChanges(List<Microsoft.Office.Interop.Word.Paragraph> paragraphsDocumentBased)
        {
            var listParagraphReturn = new List<ParagraphIQ>();
            // Used as a set of IDs already present in paragraphsDocumentBased, with key equal to
            // value, so that paragraphs appended later are never added twice.
            var mapIds = new Hashtable();
            for (var p = 0; p < paragraphsDocumentBased.Count; p++)
            {
                var stringID = paragraphsDocumentBased[p].ID;
                // Hashtable throws on a null key, so a missing ID is stored as the empty string.
                // All paragraphs without an ID then share that single key.
                if (string.IsNullOrEmpty(stringID))
                {
                    stringID = string.Empty;
                }
                if (!mapIds.ContainsKey(stringID))
                {
                    mapIds.Add(stringID, stringID);
                }
            }
            // The loop condition reads Count on every pass, so paragraphs appended further down
            // are visited in this same loop.
            for (var p = 0; p < paragraphsDocumentBased.Count; p++)
            {
                var paragraph = paragraphsDocumentBased[p];
                // Word returns null here for the first paragraph of a story, and both branches
                // below test for that.
                var paragraphPrevious = paragraph.Previous();
                var stringParagragraphId = paragraph.ID;
                // A paragraph with no ID, or with an ID the model does not know, is treated as
                // added in Word.
                if (string.IsNullOrEmpty(stringParagragraphId)
                    || !_documentIQ.DictionaryParagraphId.ContainsKey(stringParagragraphId))
                {
                    // Paragraph has been added.
                    if (paragraphPrevious != null
                        && paragraphPrevious.ID != null
                        && _documentIQ.DictionaryParagraphId.ContainsKey(paragraphPrevious.ID))
                    {
                        // A new paragraph is inserted only when its Word predecessor is known to
                        // the model. Because the ID is written back below, runs of new paragraphs
                        // chain in document order. Example: A (known), X (new), Y (new) puts X at
                        // A's index + 1, and then Y at X's index + 1. A new paragraph whose
                        // predecessor is still unknown is not added to the model.
                        ParagraphIQ paragraphNew = null;
                        // Without a Word ID, the model generates one. With an ID the model does
                        // not know, that ID is passed on so the model paragraph keeps the Word ID.
                        if (string.IsNullOrEmpty(stringParagragraphId))
                        {
                            paragraphNew = _documentIQ.InsertParagraph(
                                _documentIQ.DictionaryParagraphId[paragraphPrevious.ID].Position.StoryType,
                                _documentIQ.DictionaryParagraphId[paragraphPrevious.ID].Position.ParagraphIndex + 1);
                        }
                        else
                        {
                            paragraphNew = _documentIQ.InsertParagraph(
                                _documentIQ.DictionaryParagraphId[paragraphPrevious.ID].Position.StoryType,
                                _documentIQ.DictionaryParagraphId[paragraphPrevious.ID].Position.ParagraphIndex + 1,
                                stringParagragraphId);
                        }

                        // Gives the new model paragraph one sentence holding one word. Each
                        // InsertCharacter at index 0 prepends, so inserting W, then E, then N
                        // leaves the word text "NEW".
                        var sentenceIQ = paragraphNew.InsertSentence(paragraphNew.Position.StoryType);
                        var wordIQ = sentenceIQ.InsertWord();
                        wordIQ.InsertCharacter(0, 'W');
                        wordIQ.InsertCharacter(0, 'E');
                        wordIQ.InsertCharacter(0, 'N');
                        // Writes the model ID back onto the Word paragraph. This lets the next new
                        // paragraph's predecessor check find it in the model.
                        paragraph.ID = paragraphNew.Position.Id;
                        // Dictionary.Add throws ArgumentException if either map already holds this
                        // ID.
                        _documentIQ.DictionaryParagraphId.Add(paragraphNew.Position.Id, paragraphNew);
                        _dictionaryWordParagraphById.Add(paragraphNew.Position.Id, paragraph);
                        listParagraphReturn.Add(paragraphNew);
                        // Relinks the model's doubly linked chain on both sides, using null at
                        // either end of the story. Example: inserting at index 3 of a
                        // five-paragraph story links it to entries 2 and 4.
                        if (paragraphNew.Position.ParagraphIndex > 0)
                        {
                            DocumentIQ.LinkParagraphs(_documentIQ.StoriesParagraphs[paragraphNew.Position.StoryType][paragraphNew.Position.ParagraphIndex - 1], paragraphNew);
                        }
                        else if (paragraphNew.Position.ParagraphIndex == 0)
                        {
                            DocumentIQ.LinkParagraphs(null, paragraphNew);
                        }
                        if (paragraphNew.Position.ParagraphIndex < _documentIQ.StoriesParagraphs[paragraphNew.Position.StoryType].Count - 1)
                        {
                            DocumentIQ.LinkParagraphs(paragraphNew, _documentIQ.StoriesParagraphs[paragraphNew.Position.StoryType][paragraphNew.Position.ParagraphIndex + 1]);
                        }
                        else if (paragraphNew.Position.ParagraphIndex == _documentIQ.StoriesParagraphs[paragraphNew.Position.StoryType].Count - 1)
                        {
                            DocumentIQ.LinkParagraphs(paragraphNew, null);
                        }
                    }
                }
                else
                {
                    // For a known paragraph, the stored Word object is replaced with the one just
                    // read, so later Range and Next calls use it.
                    if (_dictionaryWordParagraphById.ContainsKey(stringParagragraphId))
                    {
                        _dictionaryWordParagraphById[stringParagragraphId] = paragraph;
                    }
                    var paragraphIqCurrent = _documentIQ.DictionaryParagraphId[stringParagragraphId];
                    // Order is checked by comparing the model's predecessor with Word's
                    // predecessor. A mismatch means the paragraph was moved in Word.
                    var paragraphIqPrevious = paragraphIqCurrent.PreviousParagraph;
                    // When either side has no predecessor, the model paragraph is not moved.
                    if (paragraphIqPrevious == null || paragraphPrevious == null)
                    {
                        if (paragraphIqPrevious == null && paragraphPrevious != null)
                        {
                            var stringId = paragraphPrevious.ID;
                            if (string.IsNullOrEmpty(stringId))
                            {
                                var sb = new StringBuilder();
                                while (paragraphPrevious != null)
                                {
                                    stringId = paragraphPrevious.ID;
                                    if (sb.Length > 0)
                                    {
                                        sb.Insert(0, ", ");
                                    }
                                    if (string.IsNullOrEmpty(stringId))
                                    {
                                        sb.Insert(0, "NEW");
                                    }
                                    else
                                    {
                                        sb.Insert(0, stringId);
                                        break;
                                    }
                                    paragraphPrevious = paragraphPrevious.Previous();
                                }
                            }
                        }
                    }
                    else
                    {
                        // A Word predecessor without an ID gets its ID back from the stored Word
                        // object equal to it. If no stored object matches, the mapping cannot be
                        // rebuilt and "Reset and Rerun" is thrown.
                        if (string.IsNullOrEmpty(paragraphPrevious.ID))
                        {
                            if (_dictionaryWordParagraphById.ContainsValue(paragraphPrevious))
                            {
                                foreach (var pair in _dictionaryWordParagraphById)
                                {
                                    if (pair.Value == paragraphPrevious)
                                    {
                                        paragraphPrevious.ID = pair.Key;
                                        // ReSharper disable RedundantJumpStatement
                                        break;
                                        // ReSharper restore RedundantJumpStatement
                                    }
                                }
                            }
                            else
                            {
                                throw new Exception("Reset and Rerun") { Source = "Symenex" };
                            }
                        }
                        // Equal IDs under ordinal comparison mean the order is unchanged, and
                        // nothing further is done for this paragraph.
                        var stringIdPrevious = paragraphPrevious.ID;
                        var stringIdIqPrevious = paragraphIqPrevious.Position.Id;
                        // if they are different
                        if (string.CompareOrdinal(stringIdPrevious, stringIdIqPrevious) != 0)
                        {
                            // Verify ID, and if ids are in the collection.
                            if (_dictionaryWordParagraphById.ContainsKey(stringIdIqPrevious))
                            {
                                // The walk direction comes from document positions. Example: the
                                // old predecessor starts at 100 and the Word predecessor at 200,
                                // so the walk goes forward with Next; otherwise it goes backward
                                // with Previous.
                                if (paragraphPrevious.Range.Start
                                    > _dictionaryWordParagraphById[stringIdIqPrevious].Range.Start)
                                {
                                    var paragraphWalk = _dictionaryWordParagraphById[stringIdIqPrevious];
                                    if (string.IsNullOrEmpty(paragraphWalk.ID))
                                    {
                                        throw new Exception("Reset and Rerun") { Source = "Symenex" };
                                    }
                                    var id = paragraphWalk.ID;
                                    while (id != stringIdPrevious)
                                    {
                                        if (_dictionaryWordParagraphById.ContainsKey(id))
                                        {
                                            _dictionaryWordParagraphById[id] = paragraphWalk;
                                        }
                                        paragraphWalk = paragraphWalk.Next();
                                        if (string.IsNullOrEmpty(paragraphWalk.ID))
                                        {
                                            throw new Exception("Reset and Rerun") { Source = "Symenex" };
                                        }
                                        id = paragraphWalk.ID;
                                    }
                                }
                                else
                                {
                                    var paragraphWalk = _dictionaryWordParagraphById[stringIdIqPrevious];
                                    if (string.IsNullOrEmpty(paragraphWalk.ID))
                                    {
                                        throw new Exception("Reset and Rerun") { Source = "Symenex" };
                                    }
                                    var id = paragraphWalk.ID; 
                                    if (string.IsNullOrEmpty(id))
                                    {
                                        throw new Exception("The Application lost synch information. Please refresh all data.");
                                    }
                                    while (id != stringIdPrevious)
                                    {
                                        if (_dictionaryWordParagraphById.ContainsKey(id))
                                        {
                                            _dictionaryWordParagraphById[id] = paragraphWalk;
                                        }
                                        paragraphWalk = paragraphWalk.Previous();
                                        if (string.IsNullOrEmpty(paragraphWalk.ID))
                                        {
                                            throw new Exception("Reset and Rerun") { Source = "Symenex" };
                                        }
                                        id = paragraphWalk.ID;
                                    }
                                }
                            }
                            // The predecessor's ID is needed to look up its model index for the
                            // move.
                            if (string.IsNullOrEmpty(paragraphPrevious.ID))
                            {
                                throw new Exception("Reset and Rerun") { Source = "Symenex" };
                            }
                            // Moves the model paragraph to one past its Word predecessor's model
                            // index within its own story. Example: a predecessor at model index 4
                            // places it at index 5.
                            _documentIQ.MoveParagraph(
                                paragraphIqCurrent.Position.StoryType,
                                paragraphIqCurrent.Position.ParagraphIndex,
                                _documentIQ.DictionaryParagraphId[paragraphPrevious.ID].Position.ParagraphIndex + 1);
                            // The Paragraphs must be probed because formatting can be different in regard to the detail level of runs.
                            // This feature is merely to relay the information to the engine.
                            // Reposition paragraph in paragraphs to investigate, add the paragraph previous to the one that is added to list.
                            // The reason for this step is that paragraphs inserted will be added to word document but as a node isolated from the
                            // numbering chain, from the paragraph preceding to the new one added.
                            if (_dictionaryWordParagraphById.ContainsKey(stringIdIqPrevious))
                            {
                                // The old model predecessor and the Word paragraph that now
                                // follows it are appended to the list being iterated, unless
                                // mapIds already holds them. This way they are matched later in
                                // this loop and can be returned by the final pass. Neighbours
                                // without an ID are not appended.
                                if (!string.IsNullOrEmpty(stringIdIqPrevious))
                                {
                                    if (!mapIds.ContainsKey(stringIdIqPrevious))
                                    {
                                        paragraphsDocumentBased.Add(_dictionaryWordParagraphById[stringIdIqPrevious]);
                                        mapIds.Add(stringIdIqPrevious, stringIdIqPrevious);
                                    }
                                }
                                // Next() gives whichever paragraph follows the old predecessor in
                                // Word now, which can differ from the model's view.
                                var paragraphNext = _dictionaryWordParagraphById[stringIdIqPrevious].Next();
                                if (paragraphNext != null)
                                {
                                    var paragraphNextId = paragraphNext.ID;
                                    if (!string.IsNullOrEmpty(paragraphNextId))
                                    {
                                        if (!mapIds.ContainsKey(paragraphNextId))
                                        {
                                            paragraphsDocumentBased.Add(paragraphNext);
                                            mapIds.Add(paragraphNextId, paragraphNextId);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Final pass over the possibly extended list. Only paragraphs whose ID the model knows
            // are returned, each with ForceReprocessing copied from _boolParagraphForceProcessing.
            // Paragraphs that stayed without an ID are left out.
            for (var p = 0; p < paragraphsDocumentBased.Count; p++)
            {
                var paragraph = paragraphsDocumentBased[p];
                var stringParagragraphId = paragraph.ID;
                if (!string.IsNullOrEmpty(stringParagragraphId))
                {
                    if (_documentIQ.DictionaryParagraphId.ContainsKey(stringParagragraphId))
                    {
                        var paragraphIQ = _documentIQ.DictionaryParagraphId[stringParagragraphId];
                        paragraphIQ.ForceReprocessing = _boolParagraphForceProcessing;
                        listParagraphReturn.Add(paragraphIQ);
                    }
                }
            }
            return listParagraphReturn;
        }
        /// <summary>
        /// Returns the range's displayed text, or an empty string for a null range or null text.
        /// When field codes are hidden, it also records in mapNewWords the character positions
        /// where each outermost field starts and where its result ends, measured in displayed-text
        /// coordinates. If mapNewWords is null, a local table is used and those positions are
        /// discarded.
        /// </summary>
        private string GetRangeText(Microsoft.Office.Interop.Word.Range range, Hashtable mapNewWords)
        {
            var returnValue = string.Empty;
            if (range != null)
            {
                if (mapNewWords == null)
                {
                    mapNewWords = new Hashtable();
                }
                // The displayed text is read before the retrieval mode changes, so the value
                // returned is the text without field codes.
                var stringText = range.Text;
                if (string.IsNullOrEmpty(stringText))
                {
                    stringText = string.Empty;
                }
                if (!_boolShowFieldCodes)
                {
                    // After this switch, Text includes the field codes between the start and end
                    // markers. The scan below uses that text, while the displayed text is what
                    // gets returned.
                    range.TextRetrievalMode.IncludeFieldCodes = true;
                    var stringTextIncludingFields = range.Text;
                    if (string.IsNullOrEmpty(stringTextIncludingFields))
                    {
                        stringTextIncludingFields = string.Empty;
                    }
                    // Without a field-start marker there are no positions to record, so the scan
                    // is skipped.
                    if (stringTextIncludingFields.Contains(DocumentIQ.FIELD_CODE_START))
                    {
                        var intFieldDepth = 0;
                        var fieldPosition = 1;
                        var fieldText = string.Empty;
                        var characterPosition = 0;
                        var weAreInField = false;
                        // intFieldDepth counts nesting depth, so only the outermost start and end of a
                        // field change position. Example: a field whose result is "12" and that
                        // starts at position 5 adds keys 5 and 7. Characters inside the field do
                        // not advance the position.
                        for (var c = 0; c < stringTextIncludingFields.Length; c++)
                        {
                            // At an outermost field start, the position is recorded, then advanced
                            // past the field's result text and recorded again. An empty result
                            // advances the position by only one.
                            if (stringTextIncludingFields[c] == DocumentIQ.FIELD_CODE_START)
                            {
                                if (intFieldDepth == 0)
                                {
                                    if (!mapNewWords.ContainsKey(characterPosition))
                                    {
                                        mapNewWords.Add(characterPosition, characterPosition);
                                    }
                                    // A failed Fields lookup or Result read is swallowed. The
                                    // field is still marked as entered, and the position stays
                                    // where the field began.
                                    try
                                    {
                                        // Fields are indexed from 1, nested ones included, so
                                        // fieldPosition counts every field start.
                                        fieldText = range.Fields[fieldPosition].Result.Text;
                                        if (string.IsNullOrEmpty(fieldText))
                                        {
                                            ++characterPosition;
                                        }
                                        else
                                        {
                                            characterPosition = characterPosition + fieldText.Length;
                                            if (!mapNewWords.ContainsKey(characterPosition))
                                            {
                                                mapNewWords.Add(characterPosition, characterPosition);
                                            }
                                        }
                                    }
                                    catch
                                    {
                                        // Bad Field!
                                    }
                                    weAreInField = true;
                                }
                                // Both counters advance for nested starts too. Depth finds the
                                // matching outermost end, and fieldPosition keeps pace with the
                                // 1-based Fields collection.
                                ++intFieldDepth;
                                ++fieldPosition;
                            }
                            else if (stringTextIncludingFields[c] == DocumentIQ.FIELD_CODE_END)
                            {
                                // Closing the outermost field clears the in-field flag. The
                                // continue skips the increment so the end marker itself takes no
                                // position. Nested ends leave the flag set, so they do not count
                                // either.
                                --intFieldDepth;
                                if (intFieldDepth == 0)
                                {
                                    weAreInField = false;
                                    continue;
                                }
                            }
                            // Only characters outside fields move the position. Code characters
                            // inside a field were already accounted for by the result length.
                            if (!weAreInField)
                            {
                                ++characterPosition;
                            }
                        }
                    }
                    returnValue = stringText;
                }
                else
                {
                    returnValue = stringText;
                }
            }
            return returnValue;
        }
        /// <summary>
        /// Collects paragraphs from paragraphFirst forward until it reaches one starting at or
        /// after paragraphLast's start; that paragraph is included. The walk keeps going past that
        /// point while paragraphs are inside a table, and stops at the end of the document.
        /// Example: if paragraphLast starts at 500, the paragraph at 500 is added and the walk
        /// ends, unless that paragraph is in a table.
        /// </summary>
        private List<Microsoft.Office.Interop.Word.Paragraph> GetSelectedParagraphList(
            Microsoft.Office.Interop.Word.Paragraph paragraphFirst,
            Microsoft.Office.Interop.Word.Paragraph paragraphLast)
        {
            var returnValue = new List<Microsoft.Office.Interop.Word.Paragraph>();
            Microsoft.Office.Interop.Word.Paragraph paragraph = paragraphFirst;
            while (paragraph != null)
            {
                returnValue.Add(paragraph);
                if (paragraph.Range.Start < paragraphLast.Range.Start || IsInsideTable(paragraph))
                {
                    paragraph = paragraph.Next();
                }
                else
                {
                    paragraph = null;
                }
            }
            return returnValue;
        }
        /// <summary>
        /// True when the paragraph's range touches at least one table.
        /// </summary>
        private bool IsInsideTable(Microsoft.Office.Interop.Word.Paragraph paragraph)
        {
            return paragraph.Range.Tables != null && paragraph.Range.Tables.Count > 0;
        }
        /// <summary>
        /// Builds the set of table-of-contents paragraphs, keyed by ParagraphPositionHash, from
        /// three sources. The first is Word's TOC fields, mapped to model paragraphs by ID. The
        /// second is a text heuristic over main-body paragraphs not yet marked. The third is the
        /// paragraphs returned by _tableBasedTocParagraphFinder. Every value stored is true.
        /// </summary>
        private Dictionary<int, bool> GetTocParagraphsPositionsIds(
            DocumentIQ documentIQ, 
            Microsoft.Office.Interop.Word.Document document, 
            Dictionary<string, Microsoft.Office.Interop.Word.Paragraph> dictionaryWordParagraphById)
        {
            var returnValue = new Dictionary<int, bool>();
            foreach (TableOfContents toc in document.TablesOfContents)
            {
                // Word's Paragraphs collection is 1-based, so [1] is the TOC's first paragraph and
                // [Count] its last.
                if (toc.Range.Paragraphs[1].ID != null)
                {
                    // A last paragraph without an ID is taken to mean the Word IDs were lost.
                    // Every stored ID is then written back onto its Word paragraph before the
                    // lookups below.
                    if (toc.Range.Paragraphs[toc.Range.Paragraphs.Count].ID == null)
                    {
                        foreach (var pair in dictionaryWordParagraphById)
                        {
                            if (pair.Value != null)
                            {
                                // ReSharper disable once PossibleNullReferenceException for if value is null nothing to assign.
                                pair.Value.ID = pair.Key;
                            }
                        }
                    }
                    // Both ends must be known to the model. The loop then marks every model
                    // paragraph from the first through the last by index, following NextParagraph.
                    if (documentIQ.DictionaryParagraphId.ContainsKey(toc.Range.Paragraphs[1].ID)
                        && documentIQ.DictionaryParagraphId.ContainsKey(toc.Range.Paragraphs[toc.Range.Paragraphs.Count].ID))
                    {
                        var paragraphIQFirst = documentIQ.DictionaryParagraphId[toc.Range.Paragraphs[1].ID];
                        var paragraphIQLast = documentIQ.DictionaryParagraphId[toc.Range.Paragraphs[toc.Range.Paragraphs.Count].ID];
                        for (var paragraph = paragraphIQFirst;
                            paragraph != null
                            && paragraph.Position.ParagraphIndex <= paragraphIQLast.Position.ParagraphIndex;
                            paragraph = paragraph.NextParagraph)
                        {
                            returnValue[paragraph.Position.ParagraphPositionHash] = true;
                        }
                    }
                }
            }
            if (documentIQ.StoriesParagraphs.ContainsKey(StoryType.MainWordBody))
            {
                foreach (
                    var paragraphIQ in
                        documentIQ.StoriesParagraphs[StoryType.MainWordBody]
                                  .Where(paragraphIQ => !returnValue.ContainsKey(paragraphIQ.Position.ParagraphPositionHash)))
                {
                    // For paragraphs with a numbering pattern and more than three words, the last
                    // word is passed to SlideToNumberSameParagraph. If it returns a word that is
                    // not a numbering pattern and is followed by the paragraph end, possibly after
                    // one sentence-type word, the paragraph counts as a TOC line only when a TAB
                    // word precedes that word, as in "Heading<TAB>12¶".
                    if (paragraphIQ.NumberingPattern)
                    {
                        // Only those that not have been properly assigned numbering properties that match the beginning of a TOC.
                        var words = paragraphIQ.WordsAll;
                        if (words != null
                            && words.Count > 3)
                        {
                            var listWordsPassed = new List<WordIQ>();
                            // Find last number, and if it's to the right of TAB, we have a candidate
                            // even though there is a numbering pattern in the paragraph and
                            // there are separate TAB in the TOC we can't rely on Tabs in paragraph
                            // properties because of the legacy TOC.
                            var wordLastNumber = DocumentIQ.SlideToNumberSameParagraph(words[words.Count - 1], listWordsPassed, 1);
                            if (wordLastNumber != null && !wordLastNumber.NumberingPattern && wordLastNumber.NextParagraphWord != null)
                            {
                                if (wordLastNumber.NextParagraphWord.WordType == eWordType.PARAGRAPH
                                    && wordLastNumber.NextParagraphWord.Text == DocumentIQ.PARAGRAPH_END.ToString()
                                    || wordLastNumber.NextParagraphWord.WordType == eWordType.SENTENCE
                                    && wordLastNumber.NextParagraphWord.NextParagraphWord != null
                                    && wordLastNumber.NextParagraphWord.NextParagraphWord.Text == DocumentIQ.PARAGRAPH_END.ToString()
                                )
                                {
                                    if (wordLastNumber.PreviousParagraphWord != null
                                        && wordLastNumber.PreviousParagraphWord.WordType == eWordType.PARAGRAPH
                                        && wordLastNumber.PreviousParagraphWord.Text == DocumentIQ.TAB.ToString())
                                    {
                                        returnValue.Add(paragraphIQ.Position.ParagraphPositionHash, true);
                                    }
                                    // Once the end-of-paragraph pattern matched, the
                                    // letter-dash-number test is skipped, whether or not a TAB was
                                    // found.
                                    continue;
                                }
                            }
                            // The earlier check words.Count > 3 makes index Count - 2 valid. A
                            // second-to-last word such as "A-12" marks the paragraph.
                            var wordBeforeLast = words[words.Count - 2];
                            if (WordIsLetterDashNumber(wordBeforeLast.Text))
                            {
                                returnValue.Add(paragraphIQ.Position.ParagraphPositionHash, true);
                            }
                        }
                    }
                    else
                    {
                        // Special cases that is really not handled elsewhere.
                        // Only those that not have been properly assigned numbering properties, or are part of a list, that match the beginning of a TOC.
                        var words = paragraphIQ.WordsAll;
                        if (words != null
                            && words.Count > 3)
                        {
                            var listWordsPassed = new List<WordIQ>();
                            // Find last number, and if it's to the right of TAB, we have a candidate
                            // even though there is a numbering pattern in the paragraph and
                            // there are separate TAB in the TOC we can't rely on Tabs in paragraph
                            // properties because of the legacy TOC.
                            var wordLastNumber = DocumentIQ.SlideToNumberSameParagraph(words[words.Count - 1], listWordsPassed, 1);
                            if (wordLastNumber != null && !wordLastNumber.NumberingPattern && wordLastNumber.NextParagraphWord != null)
                            {
                                if (wordLastNumber.NextParagraphWord.WordType == eWordType.PARAGRAPH
                                    && wordLastNumber.NextParagraphWord.Text == DocumentIQ.PARAGRAPH_END.ToString()
                                    || wordLastNumber.NextParagraphWord.WordType == eWordType.SENTENCE
                                    && wordLastNumber.NextParagraphWord.NextParagraphWord != null
                                    && wordLastNumber.NextParagraphWord.NextParagraphWord.Text == DocumentIQ.PARAGRAPH_END.ToString()
                                )
                                {
                                    if (wordLastNumber.PreviousParagraphWord != null
                                        && wordLastNumber.PreviousParagraphWord.WordType == eWordType.PARAGRAPH
                                        && wordLastNumber.PreviousParagraphWord.Text == DocumentIQ.TAB.ToString())
                                    {
                                        // The paragraph's own last tab stop is tested first. The
                                        // style's tabs are consulted only when the paragraph has
                                        // no tabs at all, so a paragraph whose last own tab is not
                                        // right-aligned is not marked.
                                        if (paragraphIQ.Tabs != null
                                            && paragraphIQ.Tabs.Count > 0)
                                        {
                                            // DOCX factory sets hard tabs in the style
                                            var tab = paragraphIQ.Tabs[paragraphIQ.Tabs.Count - 1];
                                            if (!string.IsNullOrEmpty(tab.Adjustment) 
                                                && string.Compare(tab.Adjustment, "right", StringComparison.OrdinalIgnoreCase) == 0)
                                            {
                                                returnValue.Add(paragraphIQ.Position.ParagraphPositionHash, true);
                                            }
                                        }
                                        else if (!string.IsNullOrEmpty(paragraphIQ.StyleId) 
                                            && documentIQ.NumberingEngine.NumberingFactory.Styles.ContainsKey(paragraphIQ.StyleId)) 
                                        {
                                            // DOC factory sets DocVariable tabs in the style
                                            var style = documentIQ.NumberingEngine.NumberingFactory.Styles[paragraphIQ.StyleId];
                                            if (style.Tabs != null 
                                                && style.Tabs.Count > 0)
                                            {
                                                var tab = style.Tabs[style.Tabs.Count - 1];
                                                if (!string.IsNullOrEmpty(tab.Adjustment) 
                                                    && string.Compare(tab.Adjustment, "right", StringComparison.OrdinalIgnoreCase) == 0)
                                                {
                                                    returnValue.Add(paragraphIQ.Position.ParagraphPositionHash, true);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The table-based finder is handed the main-body paragraph list, and every paragraph
            // it returns is added to the set.
            List<ParagraphIQ> paragraphList;
            if (documentIQ.StoriesParagraphs.TryGetValue(StoryType.MainWordBody, out paragraphList))
            {
                _tableBasedTocParagraphFinder.Paragraphs = paragraphList;
                var paragraphs = _tableBasedTocParagraphFinder.FindParagraphs();
                foreach (var paragraphIQ in paragraphs)
                {
                    returnValue.Add(paragraphIQ.Position.ParagraphPositionHash, true);
                }
            }
            return returnValue;
        }
        /// <summary>
        /// Returns true when the text after the first '-' is non-empty and parses as an int.
        /// Examples: "A-12" gives "12", which is true. "A-" has the dash as the last character,
        /// which is false. "A-1-2" gives "1-2", which is false. "A--5" gives "-5", which parses, so
        /// it is true.
        /// </summary>
        private bool WordIsLetterDashNumber(string text)
        {
            if (text.Contains("-"))
            {
                var index = text.IndexOf('-');
                if (index < text.Length - 1) 
                {
                    var stringNumber = text.Substring(index + 1, text.Length - (index + 1));
                    int number;
                    return int.TryParse(stringNumber, out number);
                }
            }
            return false;
        }
        /// <summary>
        /// Marks every model paragraph of each table of authorities, from the one matching its
        /// first Word paragraph through the one matching its last, by model index. If the last
        /// paragraph has lost its ID, every stored ID is first written back onto its Word
        /// paragraph, as in the TOC version.
        /// </summary>
        private static Dictionary<int, bool> GetToaParagraphsPositionsIds(
            DocumentIQ documentIQ,
            Microsoft.Office.Interop.Word.Document document,
            Dictionary<string, Microsoft.Office.Interop.Word.Paragraph> dictionaryWordParagraphById)
        {
            var returnValue = new Dictionary<int, bool>();
            foreach (TableOfAuthorities toa in document.TablesOfAuthorities)
            {
                if (toa.Range.Paragraphs[toa.Range.Paragraphs.Count].ID == null)
                {
                    foreach (var pair in dictionaryWordParagraphById)
                    {
                        if (pair.Value != null)
                        {
                            pair.Value.ID = pair.Key;
                        }
                    }
                }
                var paragraphIQFirst = documentIQ.DictionaryParagraphId[toa.Range.Paragraphs[1].ID];
                var paragraphIQLast = documentIQ.DictionaryParagraphId[toa.Range.Paragraphs[toa.Range.Paragraphs.Count].ID];
                for (var paragraph = paragraphIQFirst;
                    paragraph.Position.ParagraphIndex <= paragraphIQLast.Position.ParagraphIndex;
                    paragraph = paragraph.NextParagraph)
                {
                    returnValue[paragraph.Position.ParagraphPositionHash] = true;
                }
            }
            return returnValue;
        }
        /// <summary>
        /// Builds a new group carrying the parent's text, with the formatting of the child's first
        /// run added to each character. Effects and styles are combined with bitwise OR, so a flag
        /// set on either side is kept. Underline comes from the parent unless the parent has none,
        /// in which case the child's is used. First() throws if the child has no runs. Replace
        /// passes the existing group as the child and the replacement as the parent.
        /// </summary>
        public GroupWordsIQ MergeFontStyles(GroupWordsIQ child, GroupWordsIQ parent)
        {
            var runChild = child.Runs.First();
            var textExtendedIQParent = parent.TextExtended;
            // copy to new characters
            var characterList = new List<CharacterIQ>();
            foreach (var parentCharacter in textExtendedIQParent.CharacterList)
            {
                var fontEffect = parentCharacter.FontEffect | runChild.FontEffect;
                var fontStyle = parentCharacter.FontStyle | runChild.FontStyle;
                var fontUnderlineStyle = parentCharacter.FontUnderlineStyle == eFontUnderlineStyle.WORD_NONE ? runChild.FontUnderlineStyle : parentCharacter.FontUnderlineStyle;
                // The raw character is used unless it equals CHARACTER_NULL, in which case the
                // resolved Character is used. Font and highlight come from the parent character.
                var childCharacter = new CharacterIQ(
                    parentCharacter.CharacterRaw == DocumentIQ.CHARACTER_NULL ? parentCharacter.Character : parentCharacter.CharacterRaw,
                    parentCharacter.SymbolCodeHex,
                    parentCharacter.Font, 
                    string.Empty, 
                    parentCharacter.FontHighlight, 
                    fontEffect, 
                    fontStyle, 
                    fontUnderlineStyle);
                characterList.Add(childCharacter);
            }
            var textExtendedChild = new TextExtendedIQ(characterList);
            // The new group gets the character map of the secondary spell-check side filter for
            // word groups, read from the static SideFilters table.
            var filtersCharacterMap = (Hashtable)DataObjectIQ.SideFilters[eSideFilterType.CheckSpellingSecondary]["CharacterMap"][eSideFilterTriggersCollectionType.GroupWords];
            return new GroupWordsIQ(textExtendedChild, textExtendedChild, filtersCharacterMap, Dispatcher);
        }
        /// <summary>
        /// Rebuilds the Word positions of the group's first and last words from the group's stored
        /// indices and IDs, then resolves them to a range. If no range is found, the document is
        /// left unchanged.
        /// </summary>
        public void Replace(GroupWordsIQ group, GroupWordsIQ replacementGroup)
        {
            var positionFirst = new PositionWord(new PositionSentence(new PositionParagraph(group.FirstWord.Position.StoryPosition, group.Position1), group.Position2), group.Position3) { Id = group.Position_Id };
            var positionLast = new PositionWord(new PositionSentence(new PositionParagraph(group.LastWord.Position.StoryPosition, group.Position1_Last), group.Position2_Last), group.Position3_Last) { Id = group.Position_Last_Id };
            var range = GetRange(positionFirst, positionLast, group.Text, false, group.LastWord.Length);
            if (range == null) 
            {
                return;
            } 
            // The replacement text keeps the existing group's first-run formatting merged into it,
            // and its runs are then serialized as WordprocessingML.
            var groupNew = MergeFontStyles(group, replacementGroup);
            // The run XML is rewritten in this order: non-breaking hyphens are replaced, font size
            // and family are taken from the current range's XML, and xml:space preserve is set so
            // whitespace in the runs survives the insert.
            var runs = new WordMlRunsReplacer(groupNew.RunsWordMLRaw);
            runs.ReplaceNonBreakingHyphen();
            // must read range otherwise it is copied to null
            runs.CopyFontSizeFrom(range.get_XML());
            runs.CopyFontFamilyFrom(range.get_XML());
            runs.SetXmlSpacePreserve();
            var stringWordMl = runs.GetResult();
            // The run markup is wrapped in a full Open XML document, because InsertXML expects a
            // complete document. The markup then overwrites the range, which is selected
            // afterwards.
            var xmlDocument = new Helpers.WordXmlDocumentCreator(stringWordMl).GetOpenMlXmlDocument();
            range.InsertXML(xmlDocument.InnerXml);
            range.Select();
        }
        private void RaiseScanCompleted()
        {
            // The delegate is copied to a local first, so an unsubscribe between the null check
            // and the call cannot lead to a call through null.
            EventHandler handler = _scanCompleted;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Calls to this method are compiled only when DEBUG is defined. It writes the data set as
        /// XML without a schema to a file named after stringName in the temp folder.
        /// </summary>
        [Conditional("DEBUG")]
        private static void DebugSaveDataset(DataSet dataSet, string stringName)
        {
            string file = Path.Combine(Path.GetTempPath(), stringName + ".xml");
            dataSet.WriteXml(file, XmlWriteMode.IgnoreSchema);
        }
        /// <summary>
        /// Because of the Conditional attribute, calls to these DEBUG overloads are removed from
        /// builds without DEBUG, together with any argument evaluation at the call site.
        /// </summary>
        [Conditional("DEBUG")]
        private void DebugPrintList(List<Microsoft.Office.Interop.Word.Paragraph> paragraphs, string stringLabel, bool boolLineAfter)
        {
        }
        [Conditional("DEBUG")]
        private static void DebugPrintList(List<ParagraphIQ> paragraphs, string stringLabel)
        {
        }
        [Conditional("DEBUG")]
        private static void DebugPrintList(Paragraphs paragraphs, string stringLabel)
        {
            if (paragraphs != null)
            {
                for (var i = 1; i <= paragraphs.Count; i++)
                {
                    string.Format("({0}) {1}", paragraphs[i].ID, paragraphs[i].Range.Text);
                }
            }
        }
    }
}
