namespace Symenex.IQ.Extensions
{
    using System.Collections.Generic;

    using IQ.Build;

    using Microsoft.Office.Interop.Word;

    /// <summary>
    /// Interface representing a helper for Word ranges.
    /// </summary>
    public interface IWordRangeHelper
    {
        /// <summary>
        /// Gets <see cref="Microsoft.Office.Interop.Word.Range"/> from paragraph list.
        /// </summary>
        /// <param name="paragraphIqs">
        /// The list of paragraphs.
        /// </param>
        /// <returns>
        /// The <see cref="Microsoft.Office.Interop.Word.Range"/>.
        /// </returns>
        Range GetRange(List<ParagraphIQ> paragraphIqs);

        /// <summary>
        /// Releases <see cref="Range"/>.
        /// </summary>
        /// <param name="range">
        /// The range to release.
        /// </param>
        void ReleaseRange(Range range);
    }
}
