using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Threading;

namespace Symenex.IQ.Build
{
    /// <summary>
    /// CLASS: Filters
    /// USAGE: The analyzers. Each report is made from the model's paragraphs, leaving out those that
    /// the pre-processors marked as table-of-contents or table-of-authorities lines:
    /// - TermsDefined: a term in double quotes (straight or curly) that begins with a capital letter
    ///   is defined there; one group per term, its children the definition and each later
    ///   whole-word, case-sensitive use.
    /// - TermsUsedNotDefined: a capitalised word, or run of capitalised words, that is not the first
    ///   word of its sentence, not inside quotes, not a defined (or linked) term and not an ignored
    ///   entry; one group per text, its children the uses.
    /// - IncompletedItems: square brackets holding nothing, only blanks, underscores, dots or
    ///   bullets, or text starting with insert, TBD or TBC (any case); or three or more
    ///   underscores; one group per occurrence.
    /// </summary>
    public class Filters
    {
        public const char LINK_TERM_DEFINITION_SPLIT_TOKEN = '|';
        public const string DOCUMENT_ID_MASK = " [{0}]";
        public const string DOCUMENT_ID_SUFFIX_PREFIX_GUI = "D";
        public const string IGNORED_ENTRIES_TAG = "Ignored Entries";

        public const string PATTERN_DEFINITION = "DEFINITION";
        public const string PATTERN_QUOTED = "QUOTED";
        public const string PATTERN_CAPITALISED = "CAPITALISED";
        public const string PATTERN_INCOMPLETE = "INCOMPLETE";

        private readonly Dictionary<string, Regex> _dictionaryPatterns = new Dictionary<string, Regex>
        {
            { PATTERN_DEFINITION, new Regex("[\"\u201C]([A-Z][^\"\u201C\u201D\r]*?)[\"\u201D]") },
            { PATTERN_QUOTED, new Regex("[\"\u201C][^\"\u201C\u201D\r]*[\"\u201D]") },
            { PATTERN_CAPITALISED, new Regex(@"(?<![\w'\u2019-])\p{Lu}[\w'\u2019-]*(?:[ ]+\p{Lu}[\w'\u2019-]*)*") },
            { PATTERN_INCOMPLETE, new Regex(@"\[[\s_.\u2026\u2022\u00B7]*\]|\[\s*(?i:insert|tbd|tbc)[^\]\r]*\]|_{3,}") }
        };

        public Filters(object document, DocumentIQ documentIQ, string stringTmpPath)
        {
        }

        /// <summary>
        /// PROPERTY: FilteringObjects
        /// USAGE: The analyzers' patterns by name; the pre-processors use them too.
        /// </summary>
        public object FilteringObjects
        {
            get { return _dictionaryPatterns; }
        }

        /// <summary>
        /// FUNCTION: CreateDataResult
        /// USAGE: Makes the report's result, waiting for its first run, and caches it by type.
        /// </summary>
        public DataResult CreateDataResult(Dictionary<string, DataResultDated> results, string stringDataType, string stringDescription, Dispatcher dispatcher)
        {
            DataResult dataResult = new DataResult(stringDataType, dispatcher) { Header = stringDescription };
            results[stringDataType] = new DataResultDated(dataResult);
            return dataResult;
        }

        /// <summary>
        /// FUNCTION: Process
        /// USAGE: Runs every cached report over the model and replaces its results.
        /// </summary>
        public void Process(Dictionary<string, DataResultDated> results, DocumentIQ documentIQ, DataObjectIQ dataObjectIQ, Dispatcher dispatcher)
        {
            if (documentIQ == null)
            {
                return;
            }
            List<ParagraphText> listParagraphs = GetParagraphTexts(documentIQ, dataObjectIQ);
            foreach (KeyValuePair<string, DataResultDated> pair in results.ToList())
            {
                if (ProcessHelpers.Abort)
                {
                    return;
                }
                List<GroupWordsIQ> listGroups;
                switch (pair.Key)
                {
                    case "TermsDefined":
                        listGroups = GetTermsDefined(listParagraphs, dataObjectIQ, dispatcher);
                        break;
                    case "TermsUsedNotDefined":
                        listGroups = GetTermsUsedNotDefined(listParagraphs, dataObjectIQ, dispatcher);
                        break;
                    case "IncompletedItems":
                        listGroups = GetIncompletedItems(listParagraphs, dispatcher);
                        break;
                    default:
                        // A type with no analyzer ("" from the controller's lookups, "All", "Clear") has no run to wait for.
                        pair.Value.DataResultData.FirstLoad = false;
                        continue;
                }
                pair.Value.DataResultData.SetResults(listGroups);
                pair.Value.DataResultData.FirstLoad = false;
            }
        }

        #region Analyzers

        private List<GroupWordsIQ> GetTermsDefined(List<ParagraphText> listParagraphs, DataObjectIQ dataObjectIQ, Dispatcher dispatcher)
        {
            List<GroupWordsIQ> listGroups = new List<GroupWordsIQ>();
            foreach (KeyValuePair<string, GroupWordsIQ> pair in GetDefinitions(dataObjectIQ))
            {
                GroupWordsIQ groupTerm = new GroupWordsIQ(pair.Value.Words, pair.Value.StartingCharIndexToSelect, pair.Value.EndingCharIndexToSelect, pair.Key, dispatcher);
                groupTerm.AddChild(pair.Value);
                Regex regexUse = new Regex(@"(?<![\w'\u2019-])" + Regex.Escape(pair.Key) + @"(?![\w'\u2019-])");
                foreach (ParagraphText paragraph in listParagraphs)
                {
                    foreach (Match match in regexUse.Matches(paragraph.Text))
                    {
                        GroupWordsIQ groupUse = paragraph.CreateGroup(match.Index, match.Length, dispatcher);
                        if (!paragraph.IsQuoted(match.Index, _dictionaryPatterns[PATTERN_QUOTED]) && ComparePosition(groupUse, pair.Value) > 0)
                        {
                            groupUse.Type = eGroupWordsIQType.Use;
                            groupTerm.AddChild(groupUse);
                        }
                    }
                }
                listGroups.Add(groupTerm);
            }
            return listGroups;
        }

        private List<GroupWordsIQ> GetTermsUsedNotDefined(List<ParagraphText> listParagraphs, DataObjectIQ dataObjectIQ, Dispatcher dispatcher)
        {
            Dictionary<string, GroupWordsIQ> dictionaryDefinitions = GetDefinitions(dataObjectIQ);
            Dictionary<string, List<GroupWordsIQ>> dictionaryLinked = dataObjectIQ.GetRunData("rd_linked_definitions_by_text") as Dictionary<string, List<GroupWordsIQ>> ?? new Dictionary<string, List<GroupWordsIQ>>();
            Hashtable hashtableIgnored = GetIgnoredEntries();
            Dictionary<string, GroupWordsIQ> dictionaryTerms = new Dictionary<string, GroupWordsIQ>();
            foreach (ParagraphText paragraph in listParagraphs)
            {
                foreach (Match match in _dictionaryPatterns[PATTERN_CAPITALISED].Matches(paragraph.Text))
                {
                    int intStart = match.Index;
                    string stringText = match.Value;
                    if (paragraph.SentenceStarts.Contains(intStart))
                    {
                        int intSpace = stringText.IndexOf(' ');
                        if (intSpace < 0)
                        {
                            continue;
                        }
                        string stringRest = stringText.Substring(intSpace).TrimStart(' ');
                        intStart += stringText.Length - stringRest.Length;
                        stringText = stringRest;
                    }
                    if (paragraph.IsQuoted(intStart, _dictionaryPatterns[PATTERN_QUOTED]) || dictionaryDefinitions.ContainsKey(stringText)
                        || dictionaryLinked.ContainsKey(stringText) || hashtableIgnored.ContainsKey(stringText))
                    {
                        continue;
                    }
                    GroupWordsIQ groupUse = paragraph.CreateGroup(intStart, stringText.Length, dispatcher);
                    groupUse.Type = eGroupWordsIQType.Use;
                    GroupWordsIQ groupTerm;
                    if (!dictionaryTerms.TryGetValue(stringText, out groupTerm))
                    {
                        groupTerm = new GroupWordsIQ(groupUse.Words, groupUse.StartingCharIndexToSelect, groupUse.EndingCharIndexToSelect, stringText, dispatcher);
                        dictionaryTerms.Add(stringText, groupTerm);
                    }
                    groupTerm.AddChild(groupUse);
                }
            }
            return dictionaryTerms.Values.ToList();
        }

        private List<GroupWordsIQ> GetIncompletedItems(List<ParagraphText> listParagraphs, Dispatcher dispatcher)
        {
            List<GroupWordsIQ> listGroups = new List<GroupWordsIQ>();
            foreach (ParagraphText paragraph in listParagraphs)
            {
                foreach (Match match in _dictionaryPatterns[PATTERN_INCOMPLETE].Matches(paragraph.Text))
                {
                    listGroups.Add(paragraph.CreateGroup(match.Index, match.Length, dispatcher));
                }
            }
            return listGroups;
        }

        /// <summary>
        /// The definitions the pre-processors found in this run, by term.
        /// </summary>
        private static Dictionary<string, GroupWordsIQ> GetDefinitions(DataObjectIQ dataObjectIQ)
        {
            return dataObjectIQ.GetRunData(PreProcess.RUN_DATA_TERMS_DEFINED) as Dictionary<string, GroupWordsIQ> ?? new Dictionary<string, GroupWordsIQ>();
        }

        private static Hashtable GetIgnoredEntries()
        {
            Dictionary<string, Dictionary<eSideFilterTriggersCollectionType, object>> dictionaryTags;
            Dictionary<eSideFilterTriggersCollectionType, object> dictionaryCollections;
            object triggers;
            if (DataObjectIQ.SideFilters.TryGetValue(eSideFilterType.SmartTagExclusionList, out dictionaryTags)
                && dictionaryTags.TryGetValue(IGNORED_ENTRIES_TAG, out dictionaryCollections)
                && dictionaryCollections.TryGetValue(eSideFilterTriggersCollectionType.TriggerWord, out triggers))
            {
                return (Hashtable)triggers;
            }
            return new Hashtable();
        }

        private static int ComparePosition(GroupWordsIQ group1, GroupWordsIQ group2)
        {
            return DocumentIQ.GetComparisonGroupPosition()(group1, group2);
        }

        #endregion

        #region Paragraph texts

        /// <summary>
        /// FUNCTION: GetParagraphTexts
        /// USAGE: The model's paragraphs in document order with their texts, leaving out the
        /// table-of-contents and table-of-authorities lines.
        /// </summary>
        internal static List<ParagraphText> GetParagraphTexts(DocumentIQ documentIQ, DataObjectIQ dataObjectIQ)
        {
            Dictionary<int, bool> dictionaryToc = dataObjectIQ.GetRunData("rd_dictionary_toc_paragraphs") as Dictionary<int, bool> ?? new Dictionary<int, bool>();
            Dictionary<int, bool> dictionaryToa = dataObjectIQ.GetRunData("rd_dictionary_toa_paragraphs") as Dictionary<int, bool> ?? new Dictionary<int, bool>();
            List<ParagraphText> listParagraphs = new List<ParagraphText>();
            foreach (ParagraphIQ paragraph in documentIQ.StoriesParagraphsAll)
            {
                bool boolSkip;
                int intHash = paragraph.Position.ParagraphPositionHash;
                if ((dictionaryToc.TryGetValue(intHash, out boolSkip) && boolSkip) || (dictionaryToa.TryGetValue(intHash, out boolSkip) && boolSkip))
                {
                    continue;
                }
                listParagraphs.Add(new ParagraphText(paragraph));
            }
            return listParagraphs;
        }

        /// <summary>
        /// CLASS: ParagraphText
        /// USAGE: A paragraph's words with the character offset of each, so that a match in the
        /// paragraph's text becomes a group of words.
        /// </summary>
        internal class ParagraphText
        {
            public readonly List<WordIQ> Words = new List<WordIQ>();
            public readonly List<int> Offsets = new List<int>();
            public readonly HashSet<int> SentenceStarts = new HashSet<int>();
            public readonly string Text;
            private List<Match> _listQuoted;

            public ParagraphText(ParagraphIQ paragraph)
            {
                int intOffset = 0;
                foreach (SentenceIQ sentence in paragraph.Sentences)
                {
                    bool boolSentenceStart = true;
                    foreach (WordIQ word in sentence.Words)
                    {
                        if (boolSentenceStart && word.Text.Trim().Length > 0)
                        {
                            SentenceStarts.Add(intOffset + word.Text.Length - word.Text.TrimStart().Length);
                            boolSentenceStart = false;
                        }
                        Words.Add(word);
                        Offsets.Add(intOffset);
                        intOffset += word.Length;
                    }
                }
                Text = string.Concat(Words.Select(w => w.Text));
            }

            public bool IsQuoted(int intIndex, Regex regexQuoted)
            {
                if (_listQuoted == null)
                {
                    _listQuoted = regexQuoted.Matches(Text).Cast<Match>().ToList();
                }
                return _listQuoted.Any(m => m.Index < intIndex && intIndex < m.Index + m.Length);
            }

            /// <summary>
            /// FUNCTION: CreateGroup
            /// USAGE: The group of the words covering intLength characters from intStart.
            /// </summary>
            public GroupWordsIQ CreateGroup(int intStart, int intLength, Dispatcher dispatcher)
            {
                int intFirst = Offsets.FindLastIndex(o => o <= intStart);
                int intLast = Offsets.FindLastIndex(o => o <= intStart + intLength - 1);
                int intEndingChar = intStart + intLength - 1 - Offsets[intLast];
                if (intEndingChar == Words[intLast].Length - 1)
                {
                    intEndingChar = -1;
                }
                return new GroupWordsIQ(Words.GetRange(intFirst, intLast - intFirst + 1), intStart - Offsets[intFirst], intEndingChar, Text.Substring(intStart, intLength), dispatcher);
            }
        }

        #endregion
    }

    /// <summary>
    /// CLASS: PreProcess
    /// USAGE: The pre-processors, run before the analyzers: they find the terms the document defines
    /// (a capitalised text in double quotes), kept in the run data for the analyzers. A cycle lasts
    /// until ResetCycle; unless EnforceDoNotReload is set, a run for another document than the
    /// cycle's starts a new cycle.
    /// </summary>
    public class PreProcess
    {
        public const string RUN_DATA_TERMS_DEFINED = "rd_terms_defined";

        private string _stringCycleDocument;

        public PreProcess(string stringTmpPath)
        {
        }

        public bool EnforceDoNotReload { get; set; }

        public void ResetCycle()
        {
            _stringCycleDocument = null;
        }

        public void Process(Dictionary<string, DataResultDated> results, object filteringObjects, DocumentIQ documentIQ, DataObjectIQ dataObjectIQ, object word, Dispatcher dispatcher)
        {
            string stringDocument = dataObjectIQ.GetRunData("rd_documentfullname") as string;
            if (!EnforceDoNotReload && _stringCycleDocument != stringDocument)
            {
                ResetCycle();
                _stringCycleDocument = stringDocument;
            }
            Dictionary<string, Regex> dictionaryPatterns = (Dictionary<string, Regex>)filteringObjects;
            Dictionary<string, GroupWordsIQ> dictionaryDefinitions = new Dictionary<string, GroupWordsIQ>();
            foreach (Filters.ParagraphText paragraph in Filters.GetParagraphTexts(documentIQ, dataObjectIQ))
            {
                if (ProcessHelpers.Abort)
                {
                    return;
                }
                foreach (Match match in dictionaryPatterns[Filters.PATTERN_DEFINITION].Matches(paragraph.Text))
                {
                    string stringTerm = match.Groups[1].Value.Trim();
                    if (stringTerm.Length > 0 && !dictionaryDefinitions.ContainsKey(stringTerm))
                    {
                        GroupWordsIQ groupDefinition = paragraph.CreateGroup(match.Groups[1].Index, match.Groups[1].Value.TrimEnd().Length, dispatcher);
                        groupDefinition.Type = eGroupWordsIQType.Definition;
                        dictionaryDefinitions.Add(stringTerm, groupDefinition);
                    }
                }
            }
            dataObjectIQ.SetRunData(RUN_DATA_TERMS_DEFINED, dictionaryDefinitions);
        }
    }
}
