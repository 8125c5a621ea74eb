// Stand-in for the Word host: the XML Word gives for a range (Range.WordOpenXML, a flat-OPC
// package; Range.get_XML, WordprocessingML 2003) and the text Range.InsertXML takes from XML.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Stubs.Word
{
    /// <summary>
    /// CLASS: WordXml
    /// USAGE: A story text (paragraphs ending with "\r") as Word's XML, one w:p a paragraph with
    /// one run in Times New Roman 12 pt; tab, line break and non-breaking hyphen are run elements.
    /// </summary>
    internal static class WordXml
    {
        private static readonly XNamespace W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
        private static readonly XNamespace W2003 = "http://schemas.microsoft.com/office/word/2003/wordml";
        private static readonly XNamespace Wx = "http://schemas.microsoft.com/office/word/2003/auxHint";
        private static readonly XNamespace Pkg = "http://schemas.microsoft.com/office/2006/xmlPackage";
        private static readonly XNamespace Rels = "http://schemas.openxmlformats.org/package/2006/relationships";
        private const string FontName = "Times New Roman";
        private const string Prolog = "<?xml version=\"1.0\" standalone=\"yes\"?>\r\n<?mso-application progid=\"Word.Document\"?>\r\n";

        private static readonly Dictionary<char, string> _dictionaryRunElements = new Dictionary<char, string>
        {
            { '\t', "tab" }, { '\v', "br" }, { '\u001e', "noBreakHyphen" }
        };

        /// <summary>
        /// The flat-OPC package (pkg:package) whose /word/document.xml holds the text.
        /// </summary>
        internal static string Package(string text)
        {
            // Word's WordOpenXML package also carries further parts, such as styles, settings,
            // fonts and theme; this stub builds only the package relationships and the document
            // part.
            XElement document = new XElement(W + "document", new XAttribute(XNamespace.Xmlns + "w", W),
                new XElement(W + "body", Paragraphs(W, text, null), new XElement(W + "sectPr")));
            XElement relationships = new XElement(Rels + "Relationships", new XElement(Rels + "Relationship", new XAttribute("Id", "rId1"),
                new XAttribute("Type", "http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument"), new XAttribute("Target", "word/document.xml")));
            return Prolog + new XElement(Pkg + "package", new XAttribute(XNamespace.Xmlns + "pkg", Pkg),
                Part("/_rels/.rels", "application/vnd.openxmlformats-package.relationships+xml", relationships),
                Part("/word/document.xml", "application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml", document)).ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// The WordprocessingML 2003 document (w:wordDocument) holding the text.
        /// </summary>
        internal static string WordMl(string text)
        {
            // Every run gets a fixed Times New Roman 12 pt (sz counts half-points, so 24) whatever
            // the range holds, whereas Word reports the range's actual formatting.
            XElement runProperties = new XElement(W2003 + "rPr",
                new XElement(W2003 + "rFonts", new XAttribute(W2003 + "ascii", FontName), new XAttribute(W2003 + "h-ansi", FontName), new XAttribute(W2003 + "cs", FontName)),
                new XElement(Wx + "font", new XAttribute(Wx + "val", FontName)),
                new XElement(W2003 + "sz", new XAttribute(W2003 + "val", 24)), new XElement(W2003 + "sz-cs", new XAttribute(W2003 + "val", 24)));
            return Prolog + new XElement(W2003 + "wordDocument", new XAttribute(XNamespace.Xmlns + "w", W2003), new XAttribute(XNamespace.Xmlns + "wx", Wx),
                new XElement(W2003 + "body", new XElement(Wx + "sect", Paragraphs(W2003, text, runProperties)))).ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// The text of the runs of the XML's body (either kind of XML), paragraphs joined by "\r".
        /// </summary>
        internal static string TextOf(string xml)
        {
            XElement body = XDocument.Parse(xml).Descendants().First(e => e.Name.LocalName == "body");
            // Only text, tab, break and non-breaking-hyphen children of runs are kept, so unlike
            // Word's InsertXML, formatting, fields and table structure in the XML are dropped.
            return string.Join("\r", body.Descendants().Where(e => e.Name.LocalName == "p").Select(p => string.Concat(p.Descendants()
                .Where(e => e.Parent.Name.LocalName == "r")
                .Select(e => e.Name.LocalName == "t" ? e.Value : string.Concat(_dictionaryRunElements.Where(pair => pair.Value == e.Name.LocalName).Select(pair => pair.Key))))));
        }

        private static XElement Part(string name, string contentType, XElement xml)
        {
            return new XElement(Pkg + "part", new XAttribute(Pkg + "name", name), new XAttribute(Pkg + "contentType", contentType), new XElement(Pkg + "xmlData", xml));
        }

        private static IEnumerable<XElement> Paragraphs(XNamespace w, string text, XElement runProperties)
        {
            List<string> listTexts = text.Split('\r').ToList();
            if (listTexts.Count > 1 && text.EndsWith("\r"))
            {
                listTexts.RemoveAt(listTexts.Count - 1);
            }
            return listTexts.Select(stringText => new XElement(w + "p", stringText.Length == 0 ? null : new XElement(w + "r", runProperties, RunContent(w, stringText))));
        }

        private static IEnumerable<XElement> RunContent(XNamespace w, string text)
        {
            int intStart = 0;
            for (int i = 0; i <= text.Length; i++)
            {
                string stringElement = null;
                if (i == text.Length || _dictionaryRunElements.TryGetValue(text[i], out stringElement))
                {
                    if (i > intStart)
                    {
                        yield return new XElement(w + "t", new XAttribute(XNamespace.Xml + "space", "preserve"), text.Substring(intStart, i - intStart));
                    }
                    if (stringElement != null)
                    {
                        yield return new XElement(w + stringElement);
                    }
                    intStart = i + 1;
                }
            }
        }
    }
}
