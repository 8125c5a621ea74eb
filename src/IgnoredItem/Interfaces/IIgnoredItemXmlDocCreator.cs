namespace Symenex.IQ.Extensions.IgnoredItem.Interfaces
{
    using System.Collections.Generic;
    using System.Xml;

    /// <summary>
    /// Interface representing a creator of ignored term xml document.
    /// </summary>
    public interface IIgnoredItemXmlDocCreator
    {
        /// <summary>
        /// Returns an empty xml doc.
        /// </summary>
        XmlDocument GetXmlDoc();

        /// <summary>
        /// Returns ignored term as xml document.
        /// </summary>
        /// <param name="ignoredTerm">
        /// The ignored term.
        /// </param>
        XmlDocument GetXmlDoc(IgnoredItem ignoredTerm);

        /// <summary>
        /// Returns ignored terms as xml document.
        /// </summary>
        /// <param name="ignoredTerms">
        /// The ignored terms.
        /// </param>
        XmlDocument GetXmlDoc(IEnumerable<IgnoredItem> ignoredTerms);
    }
}
