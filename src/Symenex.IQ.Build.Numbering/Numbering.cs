using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Symenex.IQ.Build.Numbering
{
    /// <summary>
    /// ListElement: a paragraph of a Word list (w:numPr) whose list is defined in the numbering part;
    /// Legal: the same, on a level with legal-style numbers (w:isLgl); rebuildOriginal: the paragraph
    /// names a list the numbering part does not define, so its number cannot be rebuilt and the
    /// original is left as it is.
    /// </summary>
    public enum eNumberingType
    {
        ListElement,
        Legal,
        rebuildOriginal
    }

    /// <summary>
    /// The Word list numbering of one paragraph: list (NumId, Word's "ilfo"), level (Ilvl) and the
    /// level's left indent in points. FirstWord is the first word of a number typed in the text; a
    /// Word list's number is not part of the text, so it is null for the elements read from w:numPr.
    /// </summary>
    public class NumberingElement
    {
        internal NumberingElement(string numId, int ilvl)
        {
            NumId = numId;
            Ilvl = ilvl;
        }

        public eNumberingType Type { get; internal set; }
        public float Indent { get; set; }
        public string NumId { get; set; }
        public int Ilvl { get; internal set; }
        public WordIQ FirstWord { get; internal set; }
    }

    /// <summary>
    /// The numbering of the model's paragraphs.
    /// </summary>
    public class NumberingEngine
    {
        private static readonly Hashtable _hashtableNumberingKeyWords = CreateKeyWords(
            "article", "section", "clause", "schedule", "exhibit", "annex", "appendix", "attachment", "chapter", "part", "paragraph", "rule", "title", "recital", "item");

        public NumberingEngine()
        {
            NumberingElements = new Dictionary<ParagraphIQ, NumberingElement>();
            NumberingFactory = new NumberingFactory();
        }

        /// <summary>
        /// Words (lower case; the value is the same word) that start a numbered heading typed as
        /// text, such as "Article 5" or "Schedule A".
        /// </summary>
        public static Hashtable HashtableNumberingKeyWords { get { return _hashtableNumberingKeyWords; } }

        public Dictionary<ParagraphIQ, NumberingElement> NumberingElements { get; private set; }

        /// <summary>
        /// The numbering and styles definitions of the document.
        /// </summary>
        public NumberingFactory NumberingFactory { get; internal set; }

        /// <summary>
        /// The paragraph's numbering; null when it has none.
        /// </summary>
        public NumberingElement GetNumberingElement(ParagraphIQ paragraph)
        {
            NumberingElement numberingElement;
            return paragraph != null && NumberingElements.TryGetValue(paragraph, out numberingElement) ? numberingElement : null;
        }

        /// <summary>
        /// Resolves the element's list (ilfo) and level (ilvl) in the factory's numbering definitions
        /// and sets its Type from them.
        /// </summary>
        public static void Assign_Ilvl_Ilfo_List(NumberingElement element, NumberingFactory factory)
        {
            element.Ilvl = Math.Max(0, Math.Min(8, element.Ilvl));
            XElement level = factory != null ? factory.GetLevel(element.NumId, element.Ilvl) : null;
            if (level == null)
            {
                element.Type = eNumberingType.rebuildOriginal;
            }
            else
            {
                element.Type = NumberingFactory.IsOn(level.Element(NumberingFactory.W + "isLgl")) ? eNumberingType.Legal : eNumberingType.ListElement;
            }
        }

        private static Hashtable CreateKeyWords(params string[] keyWords)
        {
            Hashtable hashtable = new Hashtable();
            foreach (string keyWord in keyWords)
            {
                hashtable[keyWord] = keyWord;
            }
            return hashtable;
        }
    }

    /// <summary>
    /// A paragraph style of styles.xml: its tab stops and paragraph properties.
    /// </summary>
    public class StyleIQ
    {
        internal StyleIQ(string styleId, string basedOn, XElement paragraphProperties, List<TabIQ> tabs)
        {
            StyleId = styleId;
            BasedOn = basedOn;
            ParagraphProperties = paragraphProperties;
            Tabs = tabs;
        }

        public string StyleId { get; private set; }
        public List<TabIQ> Tabs { get; private set; }
        internal string BasedOn { get; private set; }
        internal XElement ParagraphProperties { get; private set; }
    }

    /// <summary>
    /// The definitions of the package's numbering part (/word/numbering.xml) and styles part
    /// (/word/styles.xml). Empty when the package has none.
    /// </summary>
    public class NumberingFactory
    {
        /// <summary>
        /// The list name given to centred paragraphs numbered as typed text.
        /// </summary>
        public const string NAME_LIST_TYPED_CENTERED = "ListTypedCentered";

        internal static readonly XNamespace W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";

        private readonly Dictionary<string, XElement> _dictionaryNums = new Dictionary<string, XElement>();
        private readonly Dictionary<string, XElement> _dictionaryAbstractNums = new Dictionary<string, XElement>();

        public NumberingFactory()
        {
            Styles = new Dictionary<string, StyleIQ>();
        }

        /// <summary>
        /// Paragraph styles by style id.
        /// </summary>
        public Dictionary<string, StyleIQ> Styles { get; private set; }

        /// <summary>
        /// The id of the default paragraph style; null without styles.
        /// </summary>
        internal string DefaultStyleId { get; private set; }

        /// <summary>
        /// The left indent (w:ind/@w:left or @w:start, twips / 20) of level ilvl of list numId; 0 when not defined.
        /// </summary>
        public float GetLeftIndentByIlfoAndIlvlInPoints(string numId, int ilvl)
        {
            XElement level = GetLevel(numId, ilvl);
            XElement pPr = level != null ? level.Element(W + "pPr") : null;
            return GetIndent(pPr != null ? pPr.Element(W + "ind") : null) ?? 0f;
        }

        internal void Load(XElement numbering, XElement styles)
        {
            if (numbering != null)
            {
                foreach (XElement num in numbering.Elements(W + "num"))
                {
                    _dictionaryNums[(string)num.Attribute(W + "numId") ?? string.Empty] = num;
                }
                foreach (XElement abstractNum in numbering.Elements(W + "abstractNum"))
                {
                    _dictionaryAbstractNums[(string)abstractNum.Attribute(W + "abstractNumId") ?? string.Empty] = abstractNum;
                }
            }
            if (styles != null)
            {
                foreach (XElement style in styles.Elements(W + "style").Where(s => (string)s.Attribute(W + "type") == "paragraph"))
                {
                    string stringStyleId = (string)style.Attribute(W + "styleId") ?? string.Empty;
                    XElement pPr = style.Element(W + "pPr");
                    Styles[stringStyleId] = new StyleIQ(stringStyleId, (string)style.Element(W + "basedOn")?.Attribute(W + "val"), pPr, GetTabs(pPr));
                    if (IsOn(style.Attribute(W + "default")) && DefaultStyleId == null)
                    {
                        DefaultStyleId = stringStyleId;
                    }
                }
            }
        }

        /// <summary>
        /// The w:lvl of level ilvl of list numId (a w:lvlOverride's level first); null when not defined.
        /// </summary>
        internal XElement GetLevel(string numId, int ilvl)
        {
            XElement num, abstractNum;
            if (string.IsNullOrEmpty(numId) || !_dictionaryNums.TryGetValue(numId, out num))
            {
                return null;
            }
            Func<XElement, XElement> findLevel = parent => parent.Elements(W + "lvl").FirstOrDefault(l => (int?)l.Attribute(W + "ilvl") == ilvl);
            XElement levelOverride = num.Elements(W + "lvlOverride").Where(o => (int?)o.Attribute(W + "ilvl") == ilvl).Select(findLevel).FirstOrDefault(l => l != null);
            if (levelOverride != null)
            {
                return levelOverride;
            }
            string stringAbstractId = (string)num.Element(W + "abstractNumId")?.Attribute(W + "val");
            return stringAbstractId != null && _dictionaryAbstractNums.TryGetValue(stringAbstractId, out abstractNum) ? findLevel(abstractNum) : null;
        }

        /// <summary>
        /// The first paragraph property element named name, from the direct properties pPr, then the
        /// paragraph's style and the styles it is based on.
        /// </summary>
        internal XElement GetParagraphProperty(XElement pPr, string styleId, string name)
        {
            XElement element = pPr != null ? pPr.Element(W + name) : null;
            StyleIQ style;
            for (int i = 0; element == null && styleId != null && i < 10 && Styles.TryGetValue(styleId, out style); i++)
            {
                element = style.ParagraphProperties != null ? style.ParagraphProperties.Element(W + name) : null;
                styleId = style.BasedOn;
            }
            return element;
        }

        /// <summary>
        /// The left indent of a w:ind in points; null without one.
        /// </summary>
        internal static float? GetIndent(XElement ind)
        {
            string stringLeft = ind != null ? (string)ind.Attribute(W + "left") ?? (string)ind.Attribute(W + "start") : null;
            float floatTwips;
            return float.TryParse(stringLeft, NumberStyles.Float, CultureInfo.InvariantCulture, out floatTwips) ? floatTwips / 20f : (float?)null;
        }

        internal static List<TabIQ> GetTabs(XElement pPr)
        {
            XElement tabs = pPr != null ? pPr.Element(W + "tabs") : null;
            if (tabs == null)
            {
                return new List<TabIQ>();
            }
            return tabs.Elements(W + "tab").Where(t => (string)t.Attribute(W + "val") != "clear")
                .Select(t => new TabIQ((string)t.Attribute(W + "val"), ((float?)t.Attribute(W + "pos") ?? 0f) / 20f)).ToList();
        }

        /// <summary>
        /// An OOXML on/off element or attribute: present and not "0", "false" or "off".
        /// </summary>
        internal static bool IsOn(XObject onOff)
        {
            XElement element = onOff as XElement;
            string stringValue = element != null ? (string)element.Attribute(W + "val") : (onOff as XAttribute)?.Value;
            return onOff != null && stringValue != "0" && stringValue != "false" && stringValue != "off";
        }
    }
}
