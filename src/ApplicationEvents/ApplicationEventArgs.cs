/*
 * Carries a Word selection change: the new and previous start and end positions, the story type of
 * the selection, and the text of the paragraphs that were selected before.
 */
using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Word;

namespace Symenex.IQ.Extensions.ApplicationEvents
{
    public class ApplicationEventArgs : EventArgs
    {
        public ApplicationEventArgs(int selectionStart, int selectionEnd, int previousSelectionStart, int previousSelectionEnd, WdStoryType storyType, List<string> previouslySelectedParagraphs)
        {
            SelectionStart = selectionStart;
            SelectionEnd = selectionEnd;
            PreviousSelectionStart = previousSelectionStart;
            PreviousSelectionEnd = previousSelectionEnd;
            SelectionStoryType = storyType;
            PreviouslySelectedParagraphs = previouslySelectedParagraphs;
        }

        public int SelectionStart { get; set; }
        public int SelectionEnd { get; set; }
        public int PreviousSelectionStart { get; set; }
        public int PreviousSelectionEnd { get; set; }
        public WdStoryType SelectionStoryType { get; set; }

        /// <summary>
        /// The list is stored as passed, so it is shared with the caller and is null if null was
        /// given.
        /// </summary>
        public List<string> PreviouslySelectedParagraphs { get; set; }
    }
}
