/*
 * Re-reads touched paragraphs from Word and pushes any changed content into the DocumentIQ model.
 * ProcessTouchedParagraphs drains the shared touched table under its lock, sorts the paragraphs by
 * position and cuts them into groups of adjacent paragraph indexes. Each group goes to
 * UpdateChangedParagraphs, which asks the range helper for one Word range covering the group,
 * turns its WordOpenXML into a TextIQ through GetRangeTextIQ, compares it paragraph by paragraph
 * with each paragraph's stored TextIQ, and records every paragraph that ChangeParagraphTextIQ
 * reports in the shared changed table. The helper in _rangeHelper supplies and releases those
 * ranges and can be swapped with UpdateRangeHelper. Calls to LogDeltaParagraphs are kept only in
 * builds that define the LogDelta symbol.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Threading;

using Microsoft.Office.Interop.Word;

using WdStoryType = Microsoft.Office.Interop.Word.WdStoryType;
using XElement = System.Xml.Linq.XElement;
using XAttribute = System.Xml.Linq.XAttribute;

using Symenex.IQ.Build;
using Symenex.IQ.Build.Numbering;

namespace Symenex.IQ.Extensions
{
    public class TouchedParagraphsHelper
    {
        #region Fields

        /// <summary>
        /// Maps a list of ParagraphIQ to a single Word Range and takes it back through
        /// ReleaseRange; both UpdateChangedParagraphs and LogDeltaParagraphs read it at the time of
        /// the call.
        /// </summary>
        private IWordRangeHelper _rangeHelper;

        #endregion

        #region Constructors

        public TouchedParagraphsHelper(IWordRangeHelper rangeHelper)
        {
            // Stored without a null check, so a null helper only shows up as a
            // NullReferenceException at the first GetRange call.
            this._rangeHelper = rangeHelper;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Change rangeHelper.
        /// </summary>
        /// <param name="rangeHelper"></param>
        public void UpdateRangeHelper(IWordRangeHelper rangeHelper)
        {
            // Only calls made after this point use the new helper.
            this._rangeHelper = rangeHelper;
        }

        /// <summary>
        /// Processes touched paragraphs.
        /// </summary>
        public void ProcessTouchedParagraphs(Hashtable hashtableParagraphsChanged, Hashtable hashtableParagraphsTouched, DocumentIQ documentIQ, Dispatcher dispatcher,
            bool boolShowFieldCodes, bool boolShowHiddenText)
        {
            // Holds a copy of the touched paragraphs, so the slow Word work below runs outside the
            // lock on the shared table.
            List<ParagraphIQ> listTouchedParagraphsToOrder = new List<ParagraphIQ>();
            List<ParagraphIQ> listParagraphsToCompare;
            int i;

            // Code that locks the same SyncRoot cannot add entries while the table is copied and
            // cleared; anything added after the lock is released waits for the next call.
            lock (hashtableParagraphsTouched.SyncRoot)
            {
                if (hashtableParagraphsTouched.Count > 0)
                {
                    IDictionaryEnumerator enumerator = hashtableParagraphsTouched.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        // This should never happen, but the supplemental check is a defense against some bizarre, not-yet-understood, situation that may occur.
                        if (((ParagraphIQ)enumerator.Value).Document != null)
                        {
                            // Only the values are used; a paragraph whose Document is null is
                            // skipped here and is also gone from the table after the Clear below.
                            listTouchedParagraphsToOrder.Add((ParagraphIQ)enumerator.Value);
                        }
                    }

                    // Clear the collection, no longer needed.
                    hashtableParagraphsTouched.Clear();
                }
            }

            // With nothing touched the method returns without requesting any range.
            if (listTouchedParagraphsToOrder.Count > 0)
            {
                // Sorting by document position puts neighbouring paragraphs side by side; the
                // grouping loop below relies on this order to find runs of consecutive indexes.
                listTouchedParagraphsToOrder.Sort(DocumentIQ.GetCompareParagraphsPosition());
                // Current group of adjacent paragraphs; it is flushed to UpdateChangedParagraphs
                // whenever a gap appears and once more after the last element.
                listParagraphsToCompare = new List<ParagraphIQ>();
                for (i = 0; i < listTouchedParagraphsToOrder.Count; i++)
                {
                    if (listParagraphsToCompare.Count == 0)
                    {
                        // The first member of a group is added without looking at its Position; a
                        // null Position is dealt with when the next paragraph arrives.
                        listParagraphsToCompare.Add(listTouchedParagraphsToOrder[i]);
                    }
                    else
                    {
                        // NOTE: This case should not normally happen. However it does after massive updates, like inserting or updating a table of contents.
                        // For more information on Table of Contents see Case 8047.
                        // The group is dropped and the current paragraph starts a new one.
                        if (listParagraphsToCompare[listParagraphsToCompare.Count - 1].Position == null)
                        {
                            // A group whose last member has no Position is dropped without any
                            // update, and the current paragraph starts a new group only if it has
                            // a Position.
                            listParagraphsToCompare.Clear();
                            if (listTouchedParagraphsToOrder[i].Position != null)
                                listParagraphsToCompare.Add(listTouchedParagraphsToOrder[i]);
                        }

                        else if (listParagraphsToCompare[listParagraphsToCompare.Count - 1].Position.ParagraphIndex + 1 ==
                            listTouchedParagraphsToOrder[i].Position.ParagraphIndex)
                        {
                            // Example: indexes 4, 5 and 6 form one group; a following 7 extends
                            // it, while a following 9 flushes 4 to 6 and starts a new group at 9.
                            listParagraphsToCompare.Add(listTouchedParagraphsToOrder[i]);
                        }

                        // Do not miss paragraph of the length of 1 char we might have the same paragraph index on 2 different paragraphs.
                        else if (listParagraphsToCompare[listParagraphsToCompare.Count - 1].Position.ParagraphIndex ==
                            listTouchedParagraphsToOrder[i].Position.ParagraphIndex
                            && listParagraphsToCompare[listParagraphsToCompare.Count - 1].TextAll == listTouchedParagraphsToOrder[i].TextAll)
                        {
                            // Two paragraphs that share an index and a TextAll are grouped only
                            // when neither is inside a table; otherwise the current one is skipped
                            // and the group stays open.
                            if (!listParagraphsToCompare[listParagraphsToCompare.Count - 1].InsideTable && !listTouchedParagraphsToOrder[i].InsideTable)
                            {
                                listParagraphsToCompare.Add(listTouchedParagraphsToOrder[i]);
                            }
                        }
                        else
                        {
                            // A gap in the indexes: the finished group is updated first, and only
                            // then is the current paragraph used to seed the next group.
                            UpdateChangedParagraphs(hashtableParagraphsChanged, listParagraphsToCompare, documentIQ, dispatcher, boolShowFieldCodes,
                                boolShowHiddenText);

                            listParagraphsToCompare.Clear();
                            if (listTouchedParagraphsToOrder[i].Position != null)
                            {
                                listParagraphsToCompare.Add(listTouchedParagraphsToOrder[i]);
                            }
                        }
                    }

                    // After the last element whatever group remains is flushed; if the
                    // null-Position branch emptied it, UpdateChangedParagraphs does nothing with
                    // it.
                    if (i == listTouchedParagraphsToOrder.Count - 1)
                    {
                        UpdateChangedParagraphs(hashtableParagraphsChanged, listParagraphsToCompare, documentIQ, dispatcher, boolShowFieldCodes,
                            boolShowHiddenText);

                        listParagraphsToCompare.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Updates a group of consecutive changed paragraphs.
        /// </summary>
        /// <param name="hashtableParagraphsChanged"></param>
        /// <param name="listToCompare"></param>
        /// <param name="documentIQ"></param>
        /// <param name="dispatcher"></param>
        /// <param name="boolShowFieldCodes"></param>
        /// <param name="boolShowHiddenText"></param>
        private void UpdateChangedParagraphs(Hashtable hashtableParagraphsChanged, List<ParagraphIQ> listToCompare, DocumentIQ documentIQ, Dispatcher dispatcher,
            bool boolShowFieldCodes, bool boolShowHiddenText)
        {
            Range range;
            StoryType storyType;
            TextIQ textIQNewMeaning;
            int j, k, l;
            TextIQ textIQCurrent;
            ParagraphIQ currentParagraph;
            string textCurrent;
            string textNew;
            List<ParagraphIQ> updatedParagraph;

            // An empty group requests no range and changes nothing.
            if (listToCompare.Count > 0)
            {
                // One range spans the whole group, so a single TextIQ built from it holds one map
                // entry per paragraph, matched to the group members by offset below.
                range = _rangeHelper.GetRange(listToCompare);
                storyType = StoryType.Undefined;
                // Anything other than main text, footnotes or endnotes becomes Undefined; this
                // value is then passed to SetParagraphIndex for every paragraph in the group.
                switch (range.StoryType)
                {
                    case WdStoryType.wdMainTextStory:
                        storyType = StoryType.Body;
                        break;
                    case WdStoryType.wdFootnotesStory:
                        storyType = StoryType.Footnote;
                        break;
                    case WdStoryType.wdEndnotesStory:
                        storyType = StoryType.Endnote;
                        break;
                    default:
                        storyType = StoryType.Undefined;
                        break;
                }

                // The using block disposes the new TextIQ once every paragraph in the group is
                // compared; each stored TextIQ is disposed separately in the finally block below.
                using (textIQNewMeaning = GetRangeTextIQ(range, Symenex.IQ.Build.Numbering.NumberingEngine.HashtableNumberingKeyWords, boolShowFieldCodes, boolShowHiddenText))
                {
                    // This variable resolve the problem of deleting a whole bold paragraph up to the end of document. The way Word treat the range is tricky.
                    // By doing a shift we do make 1 more part correction. This will erase the extra manual paragraph break that we create in case 23351.
                    j = 0;

                    // Under certain situations we need to shift the map to avoid extra empty paragraph.
                    if (textIQNewMeaning.MapText.Count != listToCompare.Count && textIQNewMeaning.MapText.Count - listToCompare.Count != 1)
                    {
                        // The shift j is searched only when the map count differs from the group
                        // size by anything other than 0 or +1. It counts leading entries whose
                        // text length minus one equals their field-code count. Example: group of
                        // 2, map of 5, entry 0 of length 3 with 2 field codes and entry 1 not
                        // matching gives j = 1.
                        for (k = 0; k < textIQNewMeaning.MapText.Count; k++)
                        {
                            if (textIQNewMeaning.MapFieldCodeText.ContainsKey(k) && textIQNewMeaning.MapText[k].Length - 1 == textIQNewMeaning.MapFieldCodeText[k].Count)
                            {
                                j++;
                            }
                            else
                            {
                                // Counting stops at the first entry that does not match, so only a
                                // leading run is skipped.
                                break;
                            }
                        }
                    }

                    // Group member l is paired with map entry l + j; the numbering element, text
                    // and comparison read below in the same pass are taken after this index has
                    // been set.
                    for (l = 0; l < listToCompare.Count; l++)
                    {
                        textIQNewMeaning.SetParagraphIndex(l + j, storyType);
                        
                        // Updates numbering text is applicable.
                        if (textIQNewMeaning.ParagraphNumberingElement != null)
                        {
                            // Runs before the comparison, for each paragraph that carries a
                            // numbering element, using the NumberingFactory that belongs to the
                            // new TextIQ.
                            NumberingEngine.Assign_Ilvl_Ilfo_List(textIQNewMeaning.ParagraphNumberingElement, textIQNewMeaning.NumberingFactory);
                        }

                        // Retrieve text that used to be in the paragraph.
                        textIQCurrent = listToCompare[l].TextIQ;
                        // The finally block disposes the stored TextIQ whether the update
                        // succeeds, is skipped or throws.
                        try
                        {
                            currentParagraph = listToCompare[l];

                            // For legal split paragraphs the correct indent needs to be assigned for correct output. Mostly level 0 look posible.
                            if (textIQNewMeaning.ParagraphNumberingElement != null && textIQNewMeaning.ParagraphNumberingElement.Type == eNumberingType.Legal)
                            {
                                // For Legal numbering the Indent is replaced with the factory's
                                // left indent for the element's NumId and Ilvl, before the
                                // comparison below sees it.
                                textIQNewMeaning.ParagraphNumberingElement.Indent = textIQNewMeaning.NumberingFactory.GetLeftIndentByIlfoAndIlvlInPoints(
                                    textIQNewMeaning.ParagraphNumberingElement.NumId, textIQNewMeaning.ParagraphNumberingElement.Ilvl);
                            }

                            // Updates when the new content differs from the stored TextIQ or when
                            // the paragraph was flagged with ForceReprocessing; clearing the flag
                            // first means it forces a single reprocess.
                            if (textIQNewMeaning != textIQCurrent || listToCompare[l].ForceReprocessing)
                            {
                                listToCompare[l].ForceReprocessing = false;

                                textCurrent = textIQCurrent.ParagraphText;
                                textNew = textIQNewMeaning.ParagraphText;
                                if (string.IsNullOrEmpty(textCurrent))
                                {
                                    textCurrent = @"NULL";
                                }
                                if (string.IsNullOrEmpty(textNew))
                                {
                                    textNew = @"NULL";
                                }

                                string paragraphId = listToCompare[l].Position.Id;

                                // A fresh list for each paragraph, so only paragraphs reported for
                                // this member are added to the changed table.
                                updatedParagraph = new List<ParagraphIQ>();

                                // In case of exception more processing might be necessary.
                                try
                                {
                                    // An exception from ChangeParagraphTextIQ is swallowed: the
                                    // list stays empty, nothing is recorded for this paragraph and
                                    // the loop moves on to the next member.
                                    updatedParagraph.AddRange(documentIQ.ChangeParagraphTextIQ(currentParagraph, textIQNewMeaning, dispatcher));
                                }
                                catch (Exception)
                                {
                                }

                                // The changed table is shared, so entries are added under its
                                // SyncRoot lock; each paragraph is both key and value.
                                lock (hashtableParagraphsChanged.SyncRoot)
                                {
                                    for (k = 0; k < updatedParagraph.Count; k++)
                                    {
                                        // Check for duplicates is applicable here.
                                        if (!hashtableParagraphsChanged.ContainsKey(updatedParagraph[k]))
                                        {
                                            // The ContainsKey check keeps a paragraph reported by
                                            // several members, or left over from an earlier call,
                                            // from making Hashtable.Add throw on a duplicate key.
                                            hashtableParagraphsChanged.Add(updatedParagraph[k], updatedParagraph[k]);
                                        }
                                    }
                                }
                            }
                        }
                        finally
                        {
                            // A paragraph may have no stored TextIQ, so Dispose is called only
                            // when one exists.
                            if (textIQCurrent != null)
                            {
                                textIQCurrent.Dispose();
                            }
                        }
                    }
                }
                
                // The range goes back to the helper after the new TextIQ has been disposed.
                _rangeHelper.ReleaseRange(range);
            }
        }

        /// <summary>
        /// Logs details about delta paragraphs.
        /// </summary>
        /// <param name="listToCompare"></param>
        [System.Diagnostics.Conditional("LogDelta")]
        void LogDeltaParagraphs(List<ParagraphIQ> listToCompare)
        {
            // When this environment variable is not set the method returns before touching Word or
            // the file system.
            string logDirectory = Environment.GetEnvironmentVariable("EagleEyeDeltaLogDirectory");
            if(logDirectory == null) return;

            string parametersLogFile = Path.Combine(logDirectory, "params.log");

            // Existing .woxml snapshots are listed only to find the next free counter for this
            // document.
            string[] files = Directory.GetFiles(logDirectory, "*.woxml");


            Application application;
            try {
                // Attaches to the running Word instance; if none is registered, GetActiveObject
                // throws a COMException and nothing is logged.
                application = (Application)System.Runtime.InteropServices.Marshal.GetActiveObject("Word.Application");
            }
            catch(System.Runtime.InteropServices.COMException) {
                return;
            }

            string documentName = Path.GetFileNameWithoutExtension(application.ActiveDocument.Name);


            // Matches names of the form documentName-n.woxml, ignoring case; the name is escaped
            // so that dots or brackets in it match literally.
            Regex documentCounterRegex = new Regex(string.Format("^{0}-(\\d+)\\.woxml$", Regex.Escape(documentName)), RegexOptions.IgnoreCase);
            // Example: Report-1.woxml and Report-3.woxml give 3, so the next file is
            // Report-4.woxml; with no match Max over int? yields null and the count falls back to
            // 0.
            int count = files.Select(Path.GetFileName)
                .Where(x => documentCounterRegex.IsMatch(x))
                .Select(x => documentCounterRegex.Match(x).Groups[1].Value)
                .Select(x => new int?(int.Parse(x))).Max() ?? 0;

            string currentFileName = Path.Combine(logDirectory, string.Format("{0}-{1}.woxml", documentName, count + 1));


            // A range over the same group supplies the text, story type and XML snapshot written
            // below.
            Range changedRange = this._rangeHelper.GetRange(listToCompare);
            // Characters that are invalid in XML are processed before the text goes into an XML
            // attribute.
            string rangeText = XmlHelper.ProcessInvalidXmlCharacters(changedRange.Text);

            // One record holds the comma-joined paragraph Ids, the story type, the snapshot path
            // and at most the first 10 characters of the range text, ending with @|@; Math.Min
            // keeps shorter text from making Substring throw.
            XElement element = new XElement("element", new XAttribute("parameters", string.Format("{0}|{1}|{2}|{3}@|@",
                string.Join(",", listToCompare.Select(x => x.Position.Id)), changedRange.StoryType,
                currentFileName, rangeText.Substring(0, Math.Min(rangeText.Length, 10)))));

            // Each call appends one record on a new line, so params.log grows across calls while
            // each snapshot gets its own file.
            File.AppendAllText(parametersLogFile, Environment.NewLine + element.ToString());
            // The WordOpenXML of the range is written as UTF-8 to the numbered snapshot file named
            // in the record.
            File.WriteAllText(currentFileName, changedRange.WordOpenXML, System.Text.Encoding.UTF8);
        }

        /// <summary>
        /// Create TextIQ structure from WOXML.
        /// </summary>
        /// <param name="range"></param>
        private TextIQ GetRangeTextIQ(Range range, Hashtable hashtableNumberingKeyWords, bool boolShowFieldCodes, bool boolShowHiddenText)
        {
            WdStoryType wdStoryType;
            StoryType storyType;
            // Set only for body, footnote and endnote stories; for any other story no TextIQ is
            // built in the try block.
            TextIQ textIQ = null;
            bool boolRangeHasFootnotesOrEndnotes;
            string textReference;
            Dictionary<int, string> mapText;
            Dictionary<int, StoryType> mapStoryType;
            Dictionary<int, Dictionary<int, List<int>>> mapCommentsBookmarks;
            Dictionary<int, Dictionary<int, string[]>> mapLegalElement;
            Dictionary<int, NumberingElement> paragraphNumberingElement;
            Dictionary<int, Dictionary<int, NumberingElement>> tableNumberingElement;
            Dictionary<int, Hashtable> hashtableParagraphNumberingElementEdited;
            Dictionary<int, Hashtable> hashtableTableNumberingElementEdited;
            Dictionary<int, TableCell> mapTableCell;
            NumberingFactory numberingFactory;
            Dictionary<int, Dictionary<int, eFontEffect>> textEffect;
            Dictionary<int, Dictionary<int, eFontStyle>> textStyle;
            Dictionary<int, Dictionary<int, eFontUnderlineStyle>> underlineStyle;
            Dictionary<int, Dictionary<int, eTrackChanges>> mapTrackChanges;
            Dictionary<int, Dictionary<int, string>> mapUserLink;
            Dictionary<int, Dictionary<int, string>> mapTooltip;
            Dictionary<int, Dictionary<int, string>> mapFieldCodeText;
            Dictionary<int, eJustfication> mapParagraphJustification;
            Dictionary<int, float> mapParagraphSpaceAfter;

            try
            {
                wdStoryType = range.StoryType;
                storyType = StoryType.Undefined;
                // There is no default case here because storyType is already Undefined before the
                // switch.
                switch (wdStoryType)
                {
                    case WdStoryType.wdMainTextStory:
                        storyType = StoryType.Body;
                        break;
                    case WdStoryType.wdFootnotesStory:
                        storyType = StoryType.Footnote;
                        break;
                    case WdStoryType.wdEndnotesStory:
                        storyType = StoryType.Endnote;
                        break;
                }

                switch (storyType)
                {
                    case StoryType.Body:
                        // Body text is parsed from the range's WordOpenXML using the field-code
                        // and hidden-text flags and the numbering keywords.
                        textIQ = new TextIQ(range.WordOpenXML, boolShowFieldCodes, boolShowHiddenText, hashtableNumberingKeyWords);
                        break;

                    case StoryType.Endnote:
                    case StoryType.Footnote:
                        // Footnote and endnote ranges use the overload that takes the notes flag
                        // and the story type.
                        boolRangeHasFootnotesOrEndnotes = true;
                        textIQ = new TextIQ(range.WordOpenXML, boolShowFieldCodes, boolShowHiddenText, hashtableNumberingKeyWords, boolRangeHasFootnotesOrEndnotes,
                            storyType);
                        break;
                }

                // Update textIQ map to make sure they always start with space.
                textReference = range.Text;
                // Example: range text " Hello" with map entry "Hello" makes the entry " Hello".
                // This applies only to a single leading space, since the second character must not
                // be a space, and only when entry 0 is non-empty.
                if (textReference.Length > 1 && textReference[0] == DocumentIQ.SPACE && textReference[1] != DocumentIQ.SPACE && textIQ.MapText.ContainsKey(0) && textIQ.MapText[0].Length > 0 &&
                    textIQ.MapText[0][0] != DocumentIQ.SPACE)
                {
                    // A space is removed when word converts from text to WOXML.
                    textIQ.MapText[0] = DocumentIQ.SPACE + textIQ.MapText[0];
                }

                // Change references to free resources
                textReference = string.Empty;
            }
            catch (Exception)
            {
                textReference = range.Text; // Save a reference for debugging.
                
                // Bug 98377 changeParagraphText: DocumentIQ.GetRangeTextIQ exception out of range.
                // Empty Table will throw exception in TextIQ just create a default object.
                if (String.CompareOrdinal(textReference, DocumentIQ.TABLE_OBJECT_END) == 0)
                {
                    // Fallback for a range whose text is exactly the table-object end marker:
                    // every map starts empty except entry 0 of the text map, which holds a
                    // paragraph end mark, so the result reads as one empty paragraph.
                    mapText = new Dictionary<int, string>();
                    mapStoryType = new Dictionary<int, StoryType>();
                    mapCommentsBookmarks = new Dictionary<int, Dictionary<int, List<int>>>();
                    mapText.Add(0, DocumentIQ.PARAGRAPH_END.ToString(CultureInfo.InvariantCulture));
                    mapLegalElement = new Dictionary<int, Dictionary<int, string[]>>();
                    paragraphNumberingElement = new Dictionary<int, NumberingElement>();
                    tableNumberingElement = new Dictionary<int, Dictionary<int, NumberingElement>>();
                    hashtableParagraphNumberingElementEdited = new Dictionary<int, Hashtable>();
                    hashtableTableNumberingElementEdited = new Dictionary<int, Hashtable>();
                    mapTableCell = new Dictionary<int, TableCell>();
                    // A new NumberingFactory carries no numbering definitions from the document.
                    numberingFactory = new NumberingFactory();
                    textEffect = new Dictionary<int, Dictionary<int, eFontEffect>>();
                    textStyle = new Dictionary<int, Dictionary<int, eFontStyle>>();
                    underlineStyle = new Dictionary<int, Dictionary<int, eFontUnderlineStyle>>();
                    mapTrackChanges = new Dictionary<int, Dictionary<int, eTrackChanges>>();
                    mapUserLink = new Dictionary<int, Dictionary<int, string>>();
                    mapTooltip = new Dictionary<int, Dictionary<int, string>>();
                    mapFieldCodeText = new Dictionary<int, Dictionary<int, string>>();
                    mapParagraphJustification = new Dictionary<int, eJustfication>();
                    mapParagraphSpaceAfter = new Dictionary<int, float>();
                    // The empty maps are passed in the order this overload takes them.
                    textIQ = new TextIQ(mapText, mapStoryType, mapCommentsBookmarks, mapLegalElement, textEffect, textStyle, underlineStyle, mapTrackChanges,
                        paragraphNumberingElement, tableNumberingElement, hashtableParagraphNumberingElementEdited, hashtableTableNumberingElementEdited, mapTableCell,
                        numberingFactory, mapUserLink, mapTooltip, mapFieldCodeText, mapParagraphJustification, mapParagraphSpaceAfter);
                }
                else
                {
                    // Any other failure is rethrown with throw, which keeps the original stack
                    // trace.
                    throw;
                }
            }

            return textIQ;
        }

        #endregion
    }
}
