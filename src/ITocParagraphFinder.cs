namespace Symenex.IQ.Extensions
{
    using System.Collections.Generic;

    using Symenex.IQ.Build;

    /// <summary>
    /// Interface responsible for finding list of paragraphs inside
    /// table of contents.
    /// </summary>
    public interface ITocParagraphFinder
    {
        /// <summary>
        /// Finds pragraphs inside table of contents.
        /// </summary>
        /// <returns>List of paragraphs inside table of contents.</returns>
        IEnumerable<ParagraphIQ> FindParagraphs();

        /// <summary>
        /// Sets pragraphs inside document.
        /// </summary>
        List<ParagraphIQ> Paragraphs { set; }
    }
}
