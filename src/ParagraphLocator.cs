/*
 * Returns Word paragraphs by story type and index. It keeps one cached Paragraph COM object and
 * its index per story type, so a new request moves from the cached paragraph with Next or Previous
 * over the index difference instead of indexing the story's collection again. Each replaced
 * paragraph is released, and Dispose releases the remaining ones. A returned paragraph therefore
 * belongs to the locator and can be released by a later call.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Word;

namespace Symenex.IQ.Extensions
{
    class ParagraphLocator : IDisposable
    {
        Document _document;        
        Dictionary<WdStoryType, Paragraph> _paragraphs = new Dictionary<WdStoryType, Paragraph>();
        Dictionary<WdStoryType, int> _paragraphIndexes = new Dictionary<WdStoryType, int>();
        

        public ParagraphLocator(Document document)
        {
            _document = document;
        }

        /// <summary>
        /// A request for the cached index returns the cached paragraph. From cached index 5, a
        /// request for 3 calls Previous with a count of 2, and a request for 8 calls Next with a
        /// count of 3.
        /// </summary>
        public Paragraph GetParagraph(WdStoryType storyType, int intIndex)
        {
            if (!_paragraphIndexes.ContainsKey(storyType))
            {
                // The first call for a story fetches the asked paragraph by index.
                _paragraphIndexes.Add(storyType, intIndex);
                _paragraphs.Add(storyType, _document.StoryRanges[storyType].Paragraphs[_paragraphIndexes[storyType]]);
            }
            else
            {
                if (_paragraphIndexes[storyType] > intIndex)
                {
                    object objectCount = _paragraphIndexes[storyType] - intIndex;
                    Paragraph paragraph = _paragraphs[storyType].Previous(ref objectCount);

                    if (Marshal.IsComObject(_paragraphs[storyType])) Marshal.ReleaseComObject(_paragraphs[storyType]);
                    _paragraphs[storyType] = paragraph;

                    // If Previous yields nothing, the paragraph is fetched again by index from the
                    // story's collection.
                    if (_paragraphs[storyType] == null)
                        _paragraphs[storyType] = _document.StoryRanges[storyType].Paragraphs[intIndex];

                }
                else if (_paragraphIndexes[storyType] < intIndex)
                {
                    object objectCount = intIndex - _paragraphIndexes[storyType];
                    Paragraph paragraph
                        = _paragraphs[storyType].Next(ref objectCount);

                    // Past the story's last paragraph there is none; the cached one stays.
                    if (paragraph == null)
                        return null;

                    if (Marshal.IsComObject(_paragraphs[storyType])) Marshal.ReleaseComObject(_paragraphs[storyType]);
                    _paragraphs[storyType] = paragraph;
                    
                }

                // Records the new index after a move; a forward move past the end has already
                // returned, which leaves the old index and paragraph in place.
                if (_paragraphIndexes.ContainsKey(storyType) && _paragraphIndexes[storyType] != intIndex)
                    _paragraphIndexes[storyType] = intIndex;
            }

            return _paragraphs[storyType];
        }

        public void Dispose()
        {
            if (_paragraphs != null)
            {
                foreach (KeyValuePair<WdStoryType, Paragraph> paragraph in _paragraphs)
                {
                    if (Marshal.IsComObject(paragraph.Value)) Marshal.ReleaseComObject(paragraph.Value);
                }
                _paragraphs.Clear();
            }
            _document = null;
        }
    }
}
