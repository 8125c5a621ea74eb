using System.Xml;

namespace Symenex.Helpers
{
    /// <summary>
    /// CLASS: WordXmlDocumentCreator
    /// USAGE: Wraps WordprocessingML 2003 runs into a whole Word XML document, one paragraph, that
    /// Range.InsertXML takes in place of the range.
    /// </summary>
    public class WordXmlDocumentCreator
    {
        public const string WORDML_NAMESPACE = "http://schemas.microsoft.com/office/word/2003/wordml";
        public const string WORDML_AUXHINT_NAMESPACE = "http://schemas.microsoft.com/office/word/2003/auxHint";

        private readonly string _stringWordMl;

        public WordXmlDocumentCreator(string stringWordMl)
        {
            _stringWordMl = stringWordMl;
        }

        public XmlDocument GetOpenMlXmlDocument()
        {
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(string.Format("<?mso-application progid=\"Word.Document\"?><w:wordDocument xmlns:w=\"{0}\" xmlns:wx=\"{1}\"><w:body><w:p>{2}</w:p></w:body></w:wordDocument>",
                WORDML_NAMESPACE, WORDML_AUXHINT_NAMESPACE, _stringWordMl));
            return xmlDocument;
        }
    }
}
