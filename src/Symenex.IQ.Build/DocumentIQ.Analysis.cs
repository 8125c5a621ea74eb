using System;
using System.Collections.Generic;
using System.Linq;

namespace Symenex.IQ.Build
{
    /// <summary>
    /// CLASS: DocumentIQ (analysis helpers)
    /// </summary>
    public partial class DocumentIQ
    {
        /// <summary>
        /// FUNCTION: GetComparisonGroupPosition
        /// USAGE: Orders groups by where they start in the document: story, paragraph, sentence,
        /// word and character. Groups without words come first.
        /// </summary>
        public static Comparison<GroupWordsIQ> GetComparisonGroupPosition()
        {
            return (group1, group2) =>
            {
                if (group1.FirstWord == null || group2.FirstWord == null)
                {
                    return (group1.FirstWord == null ? 0 : 1) - (group2.FirstWord == null ? 0 : 1);
                }
                int intResult = group1.FirstWord.Position.StoryType.CompareTo(group2.FirstWord.Position.StoryType);
                if (intResult == 0) intResult = group1.Position1.CompareTo(group2.Position1);
                if (intResult == 0) intResult = group1.Position2.CompareTo(group2.Position2);
                if (intResult == 0) intResult = group1.Position3.CompareTo(group2.Position3);
                if (intResult == 0) intResult = group1.StartingCharIndexToSelect.CompareTo(group2.StartingCharIndexToSelect);
                return intResult;
            };
        }

        /// <summary>
        /// FUNCTION: GetTextForProcessing
        /// USAGE: The text of the word's paragraph that a side filter of the scope reads: before the
        /// word for the left scopes, after it for the right ones; empty without a word.
        /// </summary>
        public static string GetTextForProcessing(WordIQ wordIQ, eSideFilterRegexProcessingScope scope)
        {
            if (wordIQ == null)
            {
                return string.Empty;
            }
            List<WordIQ> listWords = wordIQ.Sentence.Paragraph.WordsAll;
            int intIndex = listWords.IndexOf(wordIQ);
            bool boolLeft = scope == eSideFilterRegexProcessingScope.Rule_Left_Beginning_Pattern || scope == eSideFilterRegexProcessingScope.Rule_Left_Ending_Pattern
                || scope == eSideFilterRegexProcessingScope.Rule_Left_Beginning_Phrase;
            IEnumerable<WordIQ> words = boolLeft ? listWords.Take(intIndex) : listWords.Skip(intIndex + 1);
            return string.Concat(words.Select(w => w.Text));
        }
    }
}
