/*
 * Edits a fragment of Word 2003 XML runs (w:r elements) in memory and gives it back as a string.
 * The constructor wraps the fragment in a root element that declares the w and wx prefixes, turns
 * DocumentIQ.HYPHEN_H into the Unicode non-breaking hyphen and parses it. The public methods then
 * change the one shared XDocument in place: splitting text at those hyphens into w:noBreakHyphen
 * elements, copying font size or font family from a sample run, and marking text whose edge
 * whitespace must be kept. GetResult serializes the tree and cuts the wrapper off again, so it
 * should be called after the other edits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Linq;
using Symenex.IQ.Build;

namespace Symenex.IQ.Extensions
{
    public class WordMlRunsReplacer
    {
        /// <summary>
        /// Bound to the w: prefix in TemplatePrefix; Wx is bound to wx:.
        /// </summary>
        private static readonly XNamespace W = "http://schemas.microsoft.com/office/word/2003/wordml";
        private static readonly XNamespace Wx = "http://schemas.microsoft.com/office/word/2003/auxHint";

        private static readonly XName Wt = W + "t";
        private static readonly XName Wr = W + "r";
        private static readonly XName WrPr = W + "rPr";
        private static readonly XName Wsz = W + "sz";
        private static readonly XName Wszcs = W + "sz-cs";
        private static readonly XName Wval = W + "val";
        private static readonly XName WxVal = Wx + "val";
        private static readonly XName WrFonts = W + "rFonts";
        private static readonly XName WxFont = Wx + "font";
        private static readonly XName Wascii = W + "ascii";
        private static readonly XName WhAnsi = W + "h-ansi";
        private static readonly XName Wcs = W + "cs";

        /// <summary>
        /// Declares both prefixes, so fragments that use w: and wx: without their own declarations
        /// still parse.
        /// </summary>
        private static readonly string TemplatePrefix = string.Format("<root xmlns:w=\"{0}\" xmlns:wx=\"{1}\">", W, Wx);
        private static readonly string TemplatePostfix = "</root>";

        /// <summary>
        /// The Unicode non-breaking hyphen, the character ReplaceNonBreakingHyphen splits on.
        /// </summary>
        private const char NonBreakingHyphen = '‑';

        /// <summary>
        /// The wrapped fragment; every public method edits it in place.
        /// </summary>
        private XDocument _doc;

        public WordMlRunsReplacer(string runsXml)
        {
            // The wrapper lets several top-level runs form one well-formed document.
            var wrappedXml = string.Format(TemplatePrefix + "{0}" + TemplatePostfix, runsXml);
            // Runs over the whole wrapped string before parsing, so ReplaceNonBreakingHyphen later
            // finds each converted character.
            wrappedXml = wrappedXml.Replace(DocumentIQ.HYPHEN_H, NonBreakingHyphen);
            // PreserveWhitespace keeps spaces in w:t text; a malformed fragment makes Parse throw
            // XmlException.
            _doc = XDocument.Parse(wrappedXml, LoadOptions.PreserveWhitespace);
        }

        public void ReplaceNonBreakingHyphen()
        {
            // ToList takes a snapshot, since the loop inserts and removes elements next to each
            // w:t.
            var texts = _doc.Root.Descendants(Wr).Descendants(Wt).ToList();
            foreach (var t in texts)
            {
                if (t.Value.Contains(NonBreakingHyphen))
                {
                    // Example: text x, hyphen, y, hyphen splits into x, y and an empty piece,
                    // giving w:t x, noBreakHyphen, w:t y, noBreakHyphen; empty pieces add no w:t.
                    var pieces = t.Value.Split(new[] { NonBreakingHyphen }, StringSplitOptions.None);
                    for (int i = 0; i < pieces.Length; i++)
                    {
                        if (pieces[i] != string.Empty)
                        {
                            var newT = new XElement(Wt, pieces[i]);
                            SetXmlSpacePreserve(newT);
                            // Pieces take the original w:t's place, ahead of any siblings that
                            // followed it.
                            t.AddBeforeSelf(newT);
                        }

                        if (i != pieces.Length - 1)
                        {
                            t.AddBeforeSelf(new XElement(W + "noBreakHyphen"));
                        }
                    }
                    // The new elements stay in the same run; the original w:t, with any attributes
                    // it had, is removed.
                    t.Remove();
                }
            }
        }

        public void CopyFontSizeFrom(string xml)
        {
            var sampleX = XDocument.Parse(xml);
            // Only the first w:sz value under a run of the sample is used; a sample without one
            // leaves every run untouched.
            var size = sampleX.Descendants(Wr).Descendants(WrPr).Descendants(Wsz).Attributes(Wval).FirstOrDefault();
            if (size != null)
            {
                var runList = _doc.Descendants(Wr).ToList();
                foreach (var r in runList)
                {
                    var rPr = r.Descendants(WrPr).FirstOrDefault();
                    if (rPr == null)
                    {
                        rPr = new XElement(WrPr);
                        // A run lacking rPr gets an empty one as its first child.
                        r.AddFirst(rPr);
                    }

                    // Both calls insert with AddFirst, so in a new rPr sz ends up ahead of sz-cs.
                    CheckIfExistAndSetVal(rPr, Wszcs, Wval, size.Value);
                    CheckIfExistAndSetVal(rPr, Wsz, Wval, size.Value);
                }
            }
        }

        public void CopyFontFamilyFrom(string xml)
        {
            var sampleX = XDocument.Parse(xml);
            // Collects the ascii, h-ansi and cs attributes of every rFonts in the sample; for each
            // kind the first one in document order is copied.
            var rfont = sampleX.Descendants(Wr).Descendants(WrPr).Descendants(WrFonts).Attributes().Where(a => a.Name == Wascii || a.Name == WhAnsi || a.Name == Wcs).ToList();
            if (rfont.Any())
            {
                var runList = _doc.Descendants(Wr).ToList();
                foreach (var r in runList)
                {
                    var rPr = r.Descendants(WrPr).FirstOrDefault();
                    if (rPr == null)
                    {
                        rPr = new XElement(WrPr);
                        r.AddFirst(rPr);
                    }

                    var ascii = rfont.FirstOrDefault(a => a.Name == Wascii);
                    var hAnsi = rfont.FirstOrDefault(a => a.Name == WhAnsi);
                    var cs = rfont.FirstOrDefault(a => a.Name == Wcs);
                    var rFonts = rPr.Descendants(WrFonts).FirstOrDefault();
                    if (rFonts == null)
                    {
                        rFonts = new XElement(WrFonts);
                        rPr.AddFirst(rFonts);
                    }

                    // A kind missing from the sample leaves the run's existing value of that kind
                    // as it was.
                    if (ascii != null)
                    {
                        SetAttribute(rFonts, Wascii, ascii.Value);
                    }

                    if (hAnsi != null)
                    {
                        SetAttribute(rFonts, WhAnsi, hAnsi.Value);
                    }

                    if (cs != null)
                    {
                        SetAttribute(rFonts, Wcs, cs.Value);
                    }
                }
            }
        }

        private void CheckIfExistAndSetVal(XElement parent, XName childName, XName childAttrName, string childAttrVal)
        {
            // Searches all descendants, not only direct children, and adds the child as the first
            // element when none exists.
            var child = parent.Descendants(childName).FirstOrDefault();
            if (child == null)
            {
                child = new XElement(childName);
                parent.AddFirst(child);
            }
            SetAttribute(child, childAttrName, childAttrVal);
        }

        private void SetAttribute(XElement xElement, XName attrName, string attrValue)
        {
            var attr = xElement.Attribute(attrName);
            if (attr != null)
            {
                attr.Remove();
            }
            // Removing and then adding replaces any old value and puts the attribute last among
            // the element's attributes.
            xElement.Add(new XAttribute(attrName, attrValue));
        }

        public void SetXmlSpacePreserve()
        {
            var texts = _doc.Descendants(Wr).Descendants(Wt);
            foreach (var t in texts)
            {
                SetXmlSpacePreserve(t);
            }
        }

        private void SetXmlSpacePreserve(XElement textElement)
        {
            // Text with edge whitespace, such as a leading space, gets xml:space="preserve" so the
            // space is kept; an existing attribute is never removed.
            if (textElement.Value.Trim() != textElement.Value)
            {
                textElement.SetAttributeValue(XNamespace.Xml + "space", "preserve");
            }
        }

        public string GetResult()
        {
            var result = _doc.ToString(SaveOptions.DisableFormatting);
            // Cuts the root tags off by length, which relies on the root serializing exactly as
            // TemplatePrefix and TemplatePostfix.
            return result.Substring(TemplatePrefix.Length, result.Length - TemplatePrefix.Length - TemplatePostfix.Length);
        }
    }
}
