/*
 * Turns a range's WordOpenXML into per-paragraph maps and serves them one paragraph at a time. The
 * constructors store the package and options and call Parse, which finds the story's container,
 * numbers its paragraphs from 0 and hands each to ParseParagraph for text and per-character
 * formatting, then to ParseParagraphProperties for style, tabs, list numbering, indent, alignment,
 * spacing and table cell. Every map is keyed by that paragraph index, and the private cursor set
 * by SetParagraphIndex picks the entry that the paragraph members, AddCharacter and
 * CreateParagraphTextIQ read. GetNumberingTokenLength is a separate static check for a number
 * typed at the start of a text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Symenex.IQ.Build.Numbering;

namespace Symenex.IQ.Build
{
    /// <summary>
    /// The text of a range read from its WordOpenXML (Word's flat-OPC package: the pkg:part
    /// "/word/document.xml" and, when present, "/word/numbering.xml" and "/word/styles.xml"; for a
    /// footnote or endnote range the notes of "/word/footnotes.xml" or "/word/endnotes.xml" when there are any).
    /// Every w:p of the story, table cells included, becomes one entry of MapText, in order: its text
    /// as Word's Range.Text has it, ending with the paragraph mark. w:tab is '\t', w:br and w:cr
    /// '\v' (a page break '\f', a column break '\u000e'), w:noBreakHyphen HYPHEN_H, w:softHyphen
    /// '\u001f', w:sym '(' (as Word's text shows a symbol), a note reference '\u0002' and a drawing or
    /// object '\u0001'. Hidden text (w:vanish) is kept only with showHiddenText. A field gives its
    /// result, or FIELD_CODE_START + code + FIELD_CODE_END with showFieldCodes. Deleted tracked text
    /// is kept unless RevisionsViewIsSetToFinal, then it is left out and recorded as a correction.
    /// Setting RevisionsViewIsSetToFinal after construction reads the package again.
    /// SetParagraphIndex chooses the paragraph that the paragraph members (ParagraphText,
    /// ParagraphNumberingElement) describe; == compares those.
    /// </summary>
    public class TextIQ : IDisposable
    {
        /// <summary>
        /// Element names are built as W + local name; taking the namespace from NumberingFactory
        /// keeps this class and the factory matching the same names.
        /// </summary>
        private static readonly XNamespace W = NumberingFactory.W;
        /// <summary>
        /// The flat-OPC package namespace of pkg:part, pkg:name and pkg:xmlData; getPart in Parse
        /// searches the root's children with it.
        /// </summary>
        private static readonly XNamespace Pkg = "http://schemas.microsoft.com/office/2006/xmlPackage";
        /// <summary>
        /// Alternatives, tried in order: a number, a letter (or doubled letter) or a roman numeral
        /// closed by '.' or ')' with an optional '(' before it; a dotted number such as "1.1" or
        /// "2.3.4." without that closer; a bare number followed by a tab. After the token a blank,
        /// tab, no-break space, paragraph mark, line break or the end must follow. Example: "1.1
        /// Scope" fails the first (after "1." comes "1") and matches the second, length 3; "(b)
        /// text" matches the first, length 3.
        /// </summary>
        private static readonly Regex _regexNumberingToken = new Regex(
            @"^[ \t]*(?:\(?(?:\d+(?:\.\d+)*|([a-zA-Z])\1?|[ivxlcdm]+|[IVXLCDM]+)[.)]|\d+(?:\.\d+)+\.?|\d+(?=\t))(?=[ \t\u00a0\r\v]|$)");
        /// <summary>
        /// A word of letters, blanks or no-break spaces, then a number, letter or roman numeral
        /// with an optional '.', followed by a separator such as a blank, colon, dash or the end;
        /// group 1 is the word. Example: "Article 5: Term" matches "Article 5", length 9, group 1
        /// "Article". Whether that word counts is left to the keyword lookup.
        /// </summary>
        private static readonly Regex _regexKeyWordToken = new Regex(
            @"^[ \t]*(\p{L}+)[ \u00a0]+(?:\d+(?:\.\d+)*\.?|[A-Za-z]\.?|[ivxlcdm]+\.?|[IVXLCDM]+\.?)(?=[ \t\u00a0\r\v:.\-\u2013\u2014]|$)");

        /// <summary>
        /// The parsed package; null when no XML was given, for a text built from maps, or after
        /// Dispose, and Parse then only clears the maps.
        /// </summary>
        private XElement _root;
        /// <summary>
        /// Starts false, so the constructors read deleted tracked text as kept; only the property
        /// setter changes it, and that reparses.
        /// </summary>
        private bool _boolRevisionsViewIsSetToFinal;
        /// <summary>
        /// Fixed at construction; decides what ParseParagraph writes for fields and which
        /// eFieldCode AddCharacter reports.
        /// </summary>
        private readonly bool _boolShowFieldCodes;
        /// <summary>
        /// Tested in ParseParagraph against the w:vanish of each run's own w:rPr.
        /// </summary>
        private readonly bool _boolShowHiddenText;
        /// <summary>
        /// Only together with a Footnote or Endnote story does it make Parse look at the notes part
        /// instead of the body.
        /// </summary>
        private readonly bool _boolRangeHasFootnotesOrEndnotes;
        /// <summary>
        /// Passed in by the constructor and exposed as NumberingKeyWords; this class only stores
        /// it.
        /// </summary>
        private Hashtable _hashtableNumberingKeyWords;
        /// <summary>
        /// Recorded for each parsed paragraph in _mapStoryType and used by Parse to pick the notes
        /// part; SetParagraphIndex may change it, which affects later parses and
        /// CreateParagraphTextIQ.
        /// </summary>
        private StoryType _storyType;
        /// <summary>
        /// The cursor of every paragraph member; 0 until SetParagraphIndex is called, so a fresh
        /// text describes its first paragraph.
        /// </summary>
        private int _intParagraphIndex;

        #region Maps (by paragraph index, then by character index in the paragraph's text)

        /// <summary>
        /// Outer keys are paragraph indexes from 0 in reading order; inner keys are character
        /// positions in that paragraph's MapText entry, so At(map, i) gives the value for
        /// MapText[p][i]. Parse writes only non-default values, so a missing key means the default.
        /// </summary>
        private Dictionary<int, string> _mapText = new Dictionary<int, string>();
        private Dictionary<int, StoryType> _mapStoryType = new Dictionary<int, StoryType>();
        private Dictionary<int, Dictionary<int, List<int>>> _mapCommentsBookmarks = new Dictionary<int, Dictionary<int, List<int>>>();
        private Dictionary<int, Dictionary<int, string[]>> _mapLegalElement = new Dictionary<int, Dictionary<int, string[]>>();
        /// <summary>
        /// Per-character flags from GetFontEffect; hidden characters appear here only when hidden
        /// text is shown.
        /// </summary>
        private Dictionary<int, Dictionary<int, eFontEffect>> _textEffect = new Dictionary<int, Dictionary<int, eFontEffect>>();
        private Dictionary<int, Dictionary<int, eFontStyle>> _textStyle = new Dictionary<int, Dictionary<int, eFontStyle>>();
        private Dictionary<int, Dictionary<int, eFontUnderlineStyle>> _underlineStyle = new Dictionary<int, Dictionary<int, eFontUnderlineStyle>>();
        /// <summary>
        /// Per character Inserted or Deleted; Deleted can only appear while the final view is off,
        /// since that view drops deleted text.
        /// </summary>
        private Dictionary<int, Dictionary<int, eTrackChanges>> _mapTrackChanges = new Dictionary<int, Dictionary<int, eTrackChanges>>();
        /// <summary>
        /// Only paragraphs with a numId other than "0" get an entry; ParagraphNumberingElement and
        /// NumberingKey read it.
        /// </summary>
        private Dictionary<int, NumberingElement> _paragraphNumberingElement = new Dictionary<int, NumberingElement>();
        private Dictionary<int, Dictionary<int, NumberingElement>> _tableNumberingElement = new Dictionary<int, Dictionary<int, NumberingElement>>();
        private Dictionary<int, Hashtable> _paragraphNumberingElementEdited = new Dictionary<int, Hashtable>();
        private Dictionary<int, Hashtable> _tableNumberingElementEdited = new Dictionary<int, Hashtable>();
        /// <summary>
        /// Only paragraphs inside a w:tc get an entry.
        /// </summary>
        private Dictionary<int, TableCell> _mapTableCell = new Dictionary<int, TableCell>();
        /// <summary>
        /// Replaced by a new instance on every Parse, so a factory taken earlier from the property
        /// is a different object after a reparse.
        /// </summary>
        private NumberingFactory _numberingFactory = new NumberingFactory();
        private Dictionary<int, Dictionary<int, string>> _mapUserLink = new Dictionary<int, Dictionary<int, string>>();
        private Dictionary<int, Dictionary<int, string>> _mapTooltip = new Dictionary<int, Dictionary<int, string>>();
        /// <summary>
        /// Characters of a field carry its trimmed code; with codes shown, the characters of the
        /// code carry the code gathered so far.
        /// </summary>
        private Dictionary<int, Dictionary<int, string>> _mapFieldCodeText = new Dictionary<int, Dictionary<int, string>>();
        /// <summary>
        /// Only centered, right and justified paragraphs get an entry; the others read as
        /// eJustfication's default.
        /// </summary>
        private Dictionary<int, eJustfication> _mapParagraphJustification = new Dictionary<int, eJustfication>();
        /// <summary>
        /// Points: w:after divided by 20; only paragraphs where a w:after is found get an entry.
        /// </summary>
        private Dictionary<int, float> _mapParagraphSpaceAfter = new Dictionary<int, float>();
        // { symbol code hex, symbol font, highlight } of a character
        private Dictionary<int, Dictionary<int, string[]>> _mapCharacterFormat = new Dictionary<int, Dictionary<int, string[]>>();
        /// <summary>
        /// Every parsed paragraph gets an entry: its w:pStyle or the factory's DefaultStyleId.
        /// </summary>
        private Dictionary<int, string> _mapStyleId = new Dictionary<int, string>();
        /// <summary>
        /// Every parsed paragraph gets an entry, possibly an empty list, from
        /// NumberingFactory.GetTabs.
        /// </summary>
        private Dictionary<int, List<TabIQ>> _mapTabs = new Dictionary<int, List<TabIQ>>();
        /// <summary>
        /// Every parsed paragraph gets an entry; ParseParagraphProperties picks the source.
        /// </summary>
        private Dictionary<int, float> _mapIndent = new Dictionary<int, float>();
        /// <summary>
        /// Per paragraph, pairs of { start in the kept text, length } of deleted text left out in
        /// the final view.
        /// </summary>
        private Dictionary<int, List<int[]>> _mapDeletedCorrections = new Dictionary<int, List<int[]>>();

        #endregion

        #region Constructors

        /// <summary>
        /// The main story's text of a range's WordOpenXML.
        /// </summary>
        public TextIQ(string wordOpenXml, bool showFieldCodes, bool showHiddenText, Hashtable numberingKeyWords)
            : this(wordOpenXml, showFieldCodes, showHiddenText, numberingKeyWords, false, StoryType.Main)
        {
        }

        /// <summary>
        /// The text of a range of the story storyType; a footnote or endnote range is read from the
        /// package's notes part when rangeHasFootnotesOrEndnotes and the part is there.
        /// </summary>
        public TextIQ(string wordOpenXml, bool showFieldCodes, bool showHiddenText, Hashtable numberingKeyWords, bool rangeHasFootnotesOrEndnotes, StoryType storyType)
        {
            // Null or empty XML leaves _root null, so Parse only clears the maps; malformed XML
            // makes XElement.Parse throw out of the constructor.
            _root = string.IsNullOrEmpty(wordOpenXml) ? null : XElement.Parse(wordOpenXml);
            _boolShowFieldCodes = showFieldCodes;
            _boolShowHiddenText = showHiddenText;
            _hashtableNumberingKeyWords = numberingKeyWords;
            _boolRangeHasFootnotesOrEndnotes = rangeHasFootnotesOrEndnotes;
            _storyType = storyType;
            // Called last because it reads the flags and the story set above.
            Parse();
        }

        /// <summary>
        /// A text given as its maps.
        /// </summary>
        public TextIQ(Dictionary<int, string> mapText, Dictionary<int, StoryType> mapStoryType, Dictionary<int, Dictionary<int, List<int>>> mapCommentsBookmarks,
            Dictionary<int, Dictionary<int, string[]>> mapLegalElement, Dictionary<int, Dictionary<int, eFontEffect>> textEffect, Dictionary<int, Dictionary<int, eFontStyle>> textStyle,
            Dictionary<int, Dictionary<int, eFontUnderlineStyle>> underlineStyle, Dictionary<int, Dictionary<int, eTrackChanges>> mapTrackChanges,
            Dictionary<int, NumberingElement> paragraphNumberingElement, Dictionary<int, Dictionary<int, NumberingElement>> tableNumberingElement,
            Dictionary<int, Hashtable> paragraphNumberingElementEdited, Dictionary<int, Hashtable> tableNumberingElementEdited, Dictionary<int, TableCell> mapTableCell,
            NumberingFactory numberingFactory, Dictionary<int, Dictionary<int, string>> mapUserLink, Dictionary<int, Dictionary<int, string>> mapTooltip,
            Dictionary<int, Dictionary<int, string>> mapFieldCodeText, Dictionary<int, eJustfication> mapParagraphJustification, Dictionary<int, float> mapParagraphSpaceAfter)
        {
            // Not read from a package: _root stays null and no Parse runs, so the given
            // dictionaries are used as they are, not copied.
            _storyType = StoryType.Main;
            _mapText = mapText;
            _mapStoryType = mapStoryType;
            _mapCommentsBookmarks = mapCommentsBookmarks;
            _mapLegalElement = mapLegalElement;
            _textEffect = textEffect;
            _textStyle = textStyle;
            _underlineStyle = underlineStyle;
            _mapTrackChanges = mapTrackChanges;
            _paragraphNumberingElement = paragraphNumberingElement;
            _tableNumberingElement = tableNumberingElement;
            _paragraphNumberingElementEdited = paragraphNumberingElementEdited;
            _tableNumberingElementEdited = tableNumberingElementEdited;
            _mapTableCell = mapTableCell;
            _numberingFactory = numberingFactory;
            _mapUserLink = mapUserLink;
            _mapTooltip = mapTooltip;
            _mapFieldCodeText = mapFieldCodeText;
            _mapParagraphJustification = mapParagraphJustification;
            _mapParagraphSpaceAfter = mapParagraphSpaceAfter;
        }

        #endregion

        #region Public members

        /// <summary>
        /// Word shows the document as "final", without deleted tracked text.
        /// </summary>
        public bool RevisionsViewIsSetToFinal
        {
            get { return _boolRevisionsViewIsSetToFinal; }
            set
            {
                // Only a real change reparses; setting the same value again does nothing.
                if (value != _boolRevisionsViewIsSetToFinal)
                {
                    _boolRevisionsViewIsSetToFinal = value;
                    // Rebuilds every parsed map and the NumberingFactory from _root; the cursor
                    // index is kept.
                    Parse();
                }
            }
        }

        /// <summary>
        /// Paragraph index → the paragraph's text, ending with the paragraph mark.
        /// </summary>
        public Dictionary<int, string> MapText { get { return _mapText; } }

        /// <summary>
        /// Paragraph index → character index → code of the field the character belongs to; only
        /// paragraphs with fields have an entry.
        /// </summary>
        public Dictionary<int, Dictionary<int, string>> MapFieldCodeText { get { return _mapFieldCodeText; } }

        public NumberingFactory NumberingFactory { get { return _numberingFactory; } }

        /// <summary>
        /// Chooses the paragraph the paragraph members describe; storyType (unless Undefined) becomes the text's story.
        /// </summary>
        public void SetParagraphIndex(int index, StoryType storyType)
        {
            // No range check: an index without an entry makes ParagraphText and the other
            // paragraph members return null or their default.
            _intParagraphIndex = index;
            // Undefined keeps the current story, so the cursor can move without naming one.
            if (storyType != StoryType.Undefined)
            {
                _storyType = storyType;
            }
        }

        /// <summary>
        /// The chosen paragraph's text, paragraph mark included; null when there is no such paragraph.
        /// </summary>
        public string ParagraphText { get { return Current(MapText); } }

        /// <summary>
        /// The chosen paragraph's Word list numbering; null when it has none.
        /// </summary>
        public NumberingElement ParagraphNumberingElement { get { return Current(_paragraphNumberingElement); } }

        /// <summary>
        /// Lets go of the package text; what was read stays readable.
        /// </summary>
        public void Dispose()
        {
            // Only _root is released; the maps stay, but a later change of
            // RevisionsViewIsSetToFinal then reparses nothing and leaves them empty.
            _root = null;
        }

        /// <summary>
        /// Same chosen paragraph: same text, list numbering and style.
        /// </summary>
        public static bool operator ==(TextIQ textIQ1, TextIQ textIQ2)
        {
            // The same instance, or two nulls, are equal without reading any map.
            if (ReferenceEquals(textIQ1, textIQ2))
            {
                return true;
            }
            if (ReferenceEquals(textIQ1, null) || ReferenceEquals(textIQ2, null))
            {
                return false;
            }
            // Compares the cursor paragraph of each text: its text, its list as "numId/ilvl"
            // (empty without numbering) and its style Id; per-character formatting is not
            // compared. Example: two "Scope" paragraphs of one style differ when one is in list 3
            // at level 1 ("3/1") and the other is unnumbered ("").
            return textIQ1.ParagraphText == textIQ2.ParagraphText && textIQ1.NumberingKey == textIQ2.NumberingKey && textIQ1.ParagraphStyleId == textIQ2.ParagraphStyleId;
        }

        public static bool operator !=(TextIQ textIQ1, TextIQ textIQ2)
        {
            return !(textIQ1 == textIQ2);
        }

        public override bool Equals(object obj)
        {
            // A non-TextIQ becomes null through as, which never equals this instance.
            return this == obj as TextIQ;
        }

        public override int GetHashCode()
        {
            // Hashing the text alone agrees with ==, which needs equal texts; a missing paragraph
            // hashes as the empty string.
            return (ParagraphText ?? string.Empty).GetHashCode();
        }

        #endregion

        #region Members the model reads

        internal StoryType StoryType { get { return _storyType; } }
        internal Hashtable NumberingKeyWords { get { return _hashtableNumberingKeyWords; } }
        internal TableCell ParagraphTableCell { get { return Current(_mapTableCell); } }
        /// <summary>
        /// A new empty list when the paragraph has none, so adding to the result does not change
        /// this text.
        /// </summary>
        internal List<TabIQ> ParagraphTabs { get { return Current(_mapTabs) ?? new List<TabIQ>(); } }
        internal string ParagraphStyleId { get { return Current(_mapStyleId); } }
        /// <summary>
        /// 0 when the cursor paragraph has no entry.
        /// </summary>
        internal float ParagraphIndent { get { return Current(_mapIndent); } }
        internal eJustfication ParagraphJustification { get { return Current(_mapParagraphJustification); } }
        /// <summary>
        /// A new empty list when nothing was deleted, so callers need no null check.
        /// </summary>
        internal List<int[]> ParagraphDeletedCorrections { get { return Current(_mapDeletedCorrections) ?? new List<int[]>(); } }

        private string NumberingKey
        {
            get
            {
                NumberingElement numberingElement = ParagraphNumberingElement;
                // Invariant culture keeps the level digits stable, e.g. "3/1"; an unnumbered
                // paragraph gives the empty string.
                return numberingElement == null ? string.Empty : numberingElement.NumId + "/" + numberingElement.Ilvl.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Appends the chosen paragraph's character at index of its text, with its formatting, to word.
        /// </summary>
        internal void AddCharacter(WordIQ word, char character, int index)
        {
            // index is a position in ParagraphText; without a format array all three of its slots
            // are passed as null.
            string[] arrayFormat = At(_mapCharacterFormat, index);
            string stringFieldCode = At(_mapFieldCodeText, index);
            // Always appends at word's end. Characters outside fields get No; field characters get
            // Code when this text was read with showFieldCodes, else Result.
            word.InsertCharacter(word.Length, character, arrayFormat != null ? arrayFormat[0] : null, arrayFormat != null ? arrayFormat[1] : null, null,
                arrayFormat != null ? arrayFormat[2] : null, At(_textEffect, index), At(_textStyle, index), At(_underlineStyle, index), At(_mapTrackChanges, index),
                stringFieldCode == null ? eFieldCode.No : _boolShowFieldCodes ? eFieldCode.Code : eFieldCode.Result);
        }

        /// <summary>
        /// A text holding only the chosen paragraph (as paragraph 0), kept by the model's paragraph.
        /// </summary>
        internal TextIQ CreateParagraphTextIQ()
        {
            // Every per-paragraph map is cut down to the cursor's entry, moved to key 0; the new
            // text's cursor starts at 0, so its paragraph members describe that paragraph. The
            // object initializer adds the story, keywords and the maps the map constructor does
            // not take; the NumberingFactory and the inner dictionaries and lists are shared, not
            // copied.
            return new TextIQ(One(_mapText), One(_mapStoryType), One(_mapCommentsBookmarks), One(_mapLegalElement), One(_textEffect), One(_textStyle),
                One(_underlineStyle), One(_mapTrackChanges), One(_paragraphNumberingElement), One(_tableNumberingElement), One(_paragraphNumberingElementEdited),
                One(_tableNumberingElementEdited), One(_mapTableCell), _numberingFactory, One(_mapUserLink), One(_mapTooltip), One(_mapFieldCodeText),
                One(_mapParagraphJustification), One(_mapParagraphSpaceAfter))
            {
                _storyType = _storyType,
                _hashtableNumberingKeyWords = _hashtableNumberingKeyWords,
                _mapCharacterFormat = One(_mapCharacterFormat),
                _mapStyleId = One(_mapStyleId),
                _mapTabs = One(_mapTabs),
                _mapIndent = One(_mapIndent),
                _mapDeletedCorrections = One(_mapDeletedCorrections)
            };
        }

        /// <summary>
        /// Length of the number typed at the start of text ("1.", "1.1", "(a)", "iv)", "1" before a
        /// tab, or a keyword of numberingKeyWords followed by a number, as "Article 5"), leading
        /// blanks included; 0 when the text does not start with one.
        /// </summary>
        internal static int GetNumberingTokenLength(string text, Hashtable numberingKeyWords)
        {
            // text must not be null, since Regex.Match throws on null. The typed-number pattern is
            // tried first; a keyword is only considered when it fails.
            Match match = _regexNumberingToken.Match(text);
            if (match.Success)
            {
                return match.Length;
            }
            match = _regexKeyWordToken.Match(text);
            // The matched word is lowercased with ToLowerInvariant before lookup, so with a
            // default Hashtable only lowercase keys match; a null table means no keyword counts.
            // Example: "Article 5: Term" with key "article" gives 9.
            return match.Success && numberingKeyWords != null && numberingKeyWords.ContainsKey(match.Groups[1].Value.ToLowerInvariant()) ? match.Length : 0;
        }

        #endregion

        #region Reading the package

        private void Parse()
        {
            // A fresh factory, so numbering and styles of an earlier parse do not carry over; Load
            // below fills it.
            _numberingFactory = new NumberingFactory();
            // Every map Parse fills is cleared first: values are written only when not default, so
            // a reparse would otherwise keep a stale entry wherever the new value is the default.
            foreach (IDictionary map in new IDictionary[] { _mapText, _mapStoryType, _textEffect, _textStyle, _underlineStyle, _mapTrackChanges, _paragraphNumberingElement,
                _mapTableCell, _mapFieldCodeText, _mapParagraphJustification, _mapParagraphSpaceAfter, _mapCharacterFormat, _mapStyleId, _mapTabs, _mapIndent, _mapDeletedCorrections })
            {
                map.Clear();
            }
            // Captured in a local for the getPart lambda.
            XElement root = _root;
            if (root == null)
            {
                return;
            }
            // Returns the first element in the pkg:xmlData of the pkg:part with that pkg:name, for
            // example the w:document of "/word/document.xml", or null when the part or its data is
            // missing.
            Func<string, XElement> getPart = name => root.Elements(Pkg + "part").Where(p => (string)p.Attribute(Pkg + "name") == name)
                .Select(p => p.Element(Pkg + "xmlData")).Where(x => x != null).Select(x => x.Elements().FirstOrDefault()).FirstOrDefault();
            // A root that is itself w:document is read directly; getPart then finds no parts, so
            // Load receives null for numbering and styles.
            XElement document = root.Name == W + "document" ? root : getPart("/word/document.xml");
            _numberingFactory.Load(getPart("/word/numbering.xml"), getPart("/word/styles.xml"));
            // Without a document or its w:body the text stays empty.
            XElement container = document != null ? document.Element(W + "body") : null;
            if (_boolRangeHasFootnotesOrEndnotes && (_storyType == StoryType.Footnote || _storyType == StoryType.Endnote))
            {
                XElement notes = getPart(_storyType == StoryType.Footnote ? "/word/footnotes.xml" : "/word/endnotes.xml");
                // The notes part is used only when it holds a note without w:type, that is a real
                // note and not only separators; otherwise the body is read.
                container = notes != null && notes.Elements().Any(n => n.Attribute(W + "type") == null) ? notes : container;
            }
            if (container == null)
            {
                return;
            }
            // Shared across the paragraphs of this parse so each w:tbl keeps one number.
            Dictionary<XElement, int> dictionaryTableIds = new Dictionary<XElement, int>();
            int intIndex = 0;
            // Paragraphs of text boxes are another story; separator notes have a w:type.
            foreach (XElement paragraph in container.Descendants(W + "p").Where(p => !p.Ancestors().Any(a => a.Name == W + "txbxContent"
                || ((a.Name == W + "footnote" || a.Name == W + "endnote") && a.Attribute(W + "type") != null))))
            {
                // Descendants yields document order, so paragraphs in table cells get indexes in
                // reading order, between the paragraphs around the table.
                ParseParagraph(paragraph, intIndex++, dictionaryTableIds);
            }
        }

        private void ParseParagraph(XElement paragraph, int index, Dictionary<XElement, int> dictionaryTableIds)
        {
            StringBuilder stringBuilder = new StringBuilder();
            Dictionary<int, eFontEffect> dictionaryEffect = new Dictionary<int, eFontEffect>();
            Dictionary<int, eFontStyle> dictionaryStyle = new Dictionary<int, eFontStyle>();
            Dictionary<int, eFontUnderlineStyle> dictionaryUnderline = new Dictionary<int, eFontUnderlineStyle>();
            Dictionary<int, eTrackChanges> dictionaryTrackChanges = new Dictionary<int, eTrackChanges>();
            Dictionary<int, string> dictionaryFieldCode = new Dictionary<int, string>();
            Dictionary<int, string[]> dictionaryFormat = new Dictionary<int, string[]>();
            // Each entry is { start in the kept text, length } of deleted text left out.
            List<int[]> listDeleted = new List<int[]>();
            // Open complex fields, innermost last: code so far, and whether the result has started.
            List<StringBuilder> listFieldCodes = new List<StringBuilder>();
            List<bool> listFieldSeparated = new List<bool>();

            // Walks every descendant in document order; element.Parent is taken as its run and
            // checked further down.
            foreach (XElement element in paragraph.Descendants())
            {
                XElement run = element.Parent;
                // Skips elements of other namespaces and anything whose nearest w:p is another
                // paragraph, such as a paragraph nested inside a run, so its text is not mixed
                // into this one.
                if (element.Name.Namespace != W || element.Ancestors(W + "p").First() != paragraph)
                {
                    continue;
                }
                string stringName = element.Name.LocalName;
                string stringText = null;
                string stringFieldCode = null;
                // Nearest enclosing w:fldSimple, if any; its runs are that field's result.
                XElement fieldSimple = element.Ancestors(W + "fldSimple").FirstOrDefault();
                // In a result when every open complex field has passed its separate mark, or
                // inside a w:fldSimple.
                bool boolInResult = (listFieldSeparated.Count > 0 && listFieldSeparated.All(s => s)) || fieldSimple != null;
                string[] arrayFormat = null;
                switch (stringName)
                {
                    case "fldSimple":
                        // The fldSimple itself yields its bracketed code only when codes are shown
                        // and it is not nested in another fldSimple; otherwise it gives no text
                        // and its runs give the result.
                        if (_boolShowFieldCodes && fieldSimple == null)
                        {
                            stringFieldCode = (string)element.Attribute(W + "instr") ?? string.Empty;
                            stringText = DocumentIQ.FIELD_CODE_START + stringFieldCode + DocumentIQ.FIELD_CODE_END;
                            // A fldSimple has no w:r parent, so it stands as its own run for the
                            // run check and formatting lookup below.
                            run = element;
                        }
                        break;
                    case "fldChar":
                        string stringType = (string)element.Attribute(W + "fldCharType");
                        if (stringType == "begin")
                        {
                            // Opens a field whose code starts empty and which stays in its code
                            // part until its separate mark.
                            listFieldCodes.Add(new StringBuilder());
                            listFieldSeparated.Add(false);
                            // Empty rather than null, so the start mark is tagged as field text.
                            stringFieldCode = string.Empty;
                            stringText = _boolShowFieldCodes ? DocumentIQ.FIELD_CODE_START.ToString() : null;
                        }
                        else if (stringType == "separate" && listFieldSeparated.Count > 0)
                        {
                            // From here the innermost field is in its result part.
                            listFieldSeparated[listFieldSeparated.Count - 1] = true;
                        }
                        else if (stringType == "end" && listFieldCodes.Count > 0)
                        {
                            // The end mark carries the complete code; the field is then closed.
                            stringFieldCode = listFieldCodes[listFieldCodes.Count - 1].ToString();
                            listFieldCodes.RemoveAt(listFieldCodes.Count - 1);
                            listFieldSeparated.RemoveAt(listFieldSeparated.Count - 1);
                            stringText = _boolShowFieldCodes ? DocumentIQ.FIELD_CODE_END.ToString() : null;
                        }
                        // Field marks never count as result, so with codes shown they are not
                        // skipped with the result text.
                        boolInResult = false;
                        break;
                    case "instrText":
                    case "delInstrText":
                        if (listFieldCodes.Count > 0)
                        {
                            // A code may be split over several instrText elements; each adds to
                            // the innermost field, and its characters carry the code gathered up
                            // to it.
                            listFieldCodes[listFieldCodes.Count - 1].Append(element.Value);
                            stringFieldCode = listFieldCodes[listFieldCodes.Count - 1].ToString();
                        }
                        // Code text enters the visible text only when codes are shown.
                        stringText = _boolShowFieldCodes ? element.Value : null;
                        break;
                    case "t":
                    case "delText":
                        stringText = element.Value;
                        break;
                    case "tab":
                        stringText = DocumentIQ.TAB.ToString();
                        break;
                    case "br":
                        string stringBreak = (string)element.Attribute(W + "type");
                        stringText = stringBreak == "page" ? "\f" : stringBreak == "column" ? "\u000e" : "\v";
                        break;
                    case "cr":
                        stringText = "\v";
                        break;
                    case "noBreakHyphen":
                        stringText = DocumentIQ.HYPHEN_H.ToString();
                        break;
                    case "softHyphen":
                        stringText = "\u001f";
                        break;
                    case "sym":
                        stringText = "(";
                        // Symbol code and font fill format slots 0 and 1 for AddCharacter; slot 2
                        // may get the highlight below.
                        arrayFormat = new[] { (string)element.Attribute(W + "char"), (string)element.Attribute(W + "font"), null };
                        break;
                    case "footnoteReference":
                    case "endnoteReference":
                        stringText = "\u0002";
                        break;
                    case "drawing":
                    case "pict":
                    case "object":
                        stringText = "\u0001";
                        break;
                }
                // Text must come from an element directly inside a w:r, or the fldSimple standing
                // as its own run; this drops the w:tab stops under w:pPr/w:tabs and elements that
                // give no text.
                if (stringText == null || run == null || (run.Name != W + "r" && run != element))
                {
                    continue;
                }
                if (boolInResult)
                {
                    // A field's result: hidden while its code is shown.
                    if (_boolShowFieldCodes)
                    {
                        continue;
                    }
                    // Result characters carry the code of the field that owns them: the
                    // fldSimple's instr, or the innermost complex field's code.
                    stringFieldCode = fieldSimple != null ? (string)fieldSimple.Attribute(W + "instr") : listFieldCodes[listFieldCodes.Count - 1].ToString();
                }
                else if (stringName != "fldSimple" && stringName != "fldChar" && stringName != "instrText" && stringName != "delInstrText" && listFieldSeparated.Any(s => !s))
                {
                    // Other content between a begin mark and its separate belongs to the code part
                    // and is dropped.
                    continue;
                }
                // Formatting comes only from this run's own w:rPr, not from its style.
                XElement rPr = run.Element(W + "rPr");
                eFontEffect fontEffect = GetFontEffect(rPr);
                // Hidden runs are dropped without any record, unlike deleted text.
                if ((fontEffect & eFontEffect.Hidden) != 0 && !_boolShowHiddenText)
                {
                    continue;
                }
                // Elements named "del..." and runs under w:del or w:moveFrom count as deleted,
                // runs under w:ins or w:moveTo as inserted; deletion wins when both apply.
                eTrackChanges trackChanges = stringName.StartsWith("del", StringComparison.Ordinal) || run.Ancestors().Any(a => a.Name == W + "del" || a.Name == W + "moveFrom")
                    ? eTrackChanges.Deleted : run.Ancestors().Any(a => a.Name == W + "ins" || a.Name == W + "moveTo") ? eTrackChanges.Inserted : eTrackChanges.None;
                if (trackChanges == eTrackChanges.Deleted && _boolRevisionsViewIsSetToFinal)
                {
                    // Only the place of deleted text is kept, and deletions at the same kept
                    // position merge: "ab", deleted "xy", deleted "z", then "c" give the text
                    // "abc" plus the mark and the entry { 2, 3 }.
                    if (listDeleted.Count > 0 && listDeleted[listDeleted.Count - 1][0] == stringBuilder.Length)
                    {
                        listDeleted[listDeleted.Count - 1][1] += stringText.Length;
                    }
                    else
                    {
                        listDeleted.Add(new[] { stringBuilder.Length, stringText.Length });
                    }
                    continue;
                }
                eFontStyle fontStyle = (NumberingFactory.IsOn(Property(rPr, "b")) ? eFontStyle.Bold : eFontStyle.None) | (NumberingFactory.IsOn(Property(rPr, "i")) ? eFontStyle.Italic : eFontStyle.None);
                eFontUnderlineStyle fontUnderlineStyle = GetUnderline(Property(rPr, "u"));
                // A highlight goes into slot 2, reusing the sym array when there is one.
                string stringHighlight = (string)Property(rPr, "highlight")?.Attribute(W + "val");
                if (stringHighlight != null)
                {
                    arrayFormat = arrayFormat ?? new string[3];
                    arrayFormat[2] = stringHighlight;
                }
                // The bound is fixed during the loop because the builder grows only after it; each
                // character gets entries at its own position in the final text.
                for (int i = stringBuilder.Length; i < stringBuilder.Length + stringText.Length; i++)
                {
                    Put(dictionaryEffect, i, fontEffect, eFontEffect.None);
                    Put(dictionaryStyle, i, fontStyle, eFontStyle.None);
                    Put(dictionaryUnderline, i, fontUnderlineStyle, eFontUnderlineStyle.None);
                    Put(dictionaryTrackChanges, i, trackChanges, eTrackChanges.None);
                    // Codes are trimmed; the empty code of a begin mark is still stored, as it is
                    // not null.
                    Put(dictionaryFieldCode, i, stringFieldCode != null ? stringFieldCode.Trim() : null, null);
                    Put(dictionaryFormat, i, arrayFormat, null);
                }
                stringBuilder.Append(stringText);
            }
            // Every paragraph ends with the mark, so even an empty one has a one-character text.
            stringBuilder.Append(DocumentIQ.PARAGRAPH_END);

            _mapText[index] = stringBuilder.ToString();
            _mapStoryType[index] = _storyType;
            // Put skips empty dictionaries, so a paragraph without such values gets no entry and
            // At returns the default.
            Put(_textEffect, index, dictionaryEffect, null);
            Put(_textStyle, index, dictionaryStyle, null);
            Put(_underlineStyle, index, dictionaryUnderline, null);
            Put(_mapTrackChanges, index, dictionaryTrackChanges, null);
            Put(_mapCharacterFormat, index, dictionaryFormat, null);
            Put(_mapFieldCodeText, index, dictionaryFieldCode.Count > 0 ? dictionaryFieldCode : null, null);
            Put(_mapDeletedCorrections, index, listDeleted.Count > 0 ? listDeleted : null, null);
            // Properties are read after the text, under the same index.
            ParseParagraphProperties(paragraph, index, dictionaryTableIds);
        }

        private void ParseParagraphProperties(XElement paragraph, int index, Dictionary<XElement, int> dictionaryTableIds)
        {
            XElement pPr = paragraph.Element(W + "pPr");
            // Without w:pStyle the factory's DefaultStyleId is used, so the style-based lookups
            // below still have a style.
            string stringStyleId = (string)Property(pPr, "pStyle")?.Attribute(W + "val") ?? _numberingFactory.DefaultStyleId;
            _mapStyleId[index] = stringStyleId;
            _mapTabs[index] = NumberingFactory.GetTabs(pPr);

            NumberingElement numberingElement = null;
            // Read through the factory, which is given both the paragraph's w:pPr and its style
            // Id.
            XElement numPr = _numberingFactory.GetParagraphProperty(pPr, stringStyleId, "numPr");
            string stringNumId = (string)Property(numPr, "numId")?.Attribute(W + "val");
            // A numId of "0" or none means the paragraph is not numbered; a missing ilvl is level
            // 0.
            if (!string.IsNullOrEmpty(stringNumId) && stringNumId != "0")
            {
                numberingElement = new NumberingElement(stringNumId, (int?)Property(numPr, "ilvl")?.Attribute(W + "val") ?? 0);
                NumberingEngine.Assign_Ilvl_Ilfo_List(numberingElement, _numberingFactory);
                // The level's left indent in points, used below when the paragraph has no w:ind of
                // its own.
                numberingElement.Indent = _numberingFactory.GetLeftIndentByIlfoAndIlvlInPoints(stringNumId, numberingElement.Ilvl);
                _paragraphNumberingElement[index] = numberingElement;
            }
            // Direct indent, then the list level's, then the style's.
            float? floatIndent = NumberingFactory.GetIndent(Property(pPr, "ind"));
            // A list of type rebuildOriginal is passed over, so its paragraph falls back to the
            // style's indent or 0. Example: no own w:ind and a level indent of 36 give 36.
            if (floatIndent == null && numberingElement != null && numberingElement.Type != eNumberingType.rebuildOriginal)
            {
                floatIndent = numberingElement.Indent;
            }
            _mapIndent[index] = floatIndent ?? NumberingFactory.GetIndent(_numberingFactory.GetParagraphProperty(null, stringStyleId, "ind")) ?? 0f;

            // Read through the factory from the paragraph and its style; "left", "start" and other
            // values get no entry.
            switch ((string)_numberingFactory.GetParagraphProperty(pPr, stringStyleId, "jc")?.Attribute(W + "val"))
            {
                case "center":
                    _mapParagraphJustification[index] = eJustfication.Center;
                    break;
                case "right":
                case "end":
                    _mapParagraphJustification[index] = eJustfication.Right;
                    break;
                case "both":
                case "distribute":
                    _mapParagraphJustification[index] = eJustfication.Both;
                    break;
            }
            // w:after is in twentieths of a point: 240 becomes 12 points.
            float? floatSpaceAfter = (float?)_numberingFactory.GetParagraphProperty(pPr, stringStyleId, "spacing")?.Attribute(W + "after");
            if (floatSpaceAfter != null)
            {
                _mapParagraphSpaceAfter[index] = floatSpaceAfter.Value / 20f;
            }

            // The nearest w:tc, so a paragraph in a nested table belongs to the inner table.
            XElement cell = paragraph.Ancestors(W + "tc").FirstOrDefault();
            if (cell != null)
            {
                XElement row = cell.Ancestors(W + "tr").First();
                XElement table = row.Ancestors(W + "tbl").First();
                int intTableId;
                if (!dictionaryTableIds.TryGetValue(table, out intTableId))
                {
                    // Numbers from 1 in the order tables are first met: the first table is 1, the
                    // next one met, nested or later, is 2.
                    dictionaryTableIds[table] = intTableId = dictionaryTableIds.Count + 1;
                }
                // Row and column count the w:tr and w:tc siblings before the row and cell: the
                // third cell of the second row is row 1, column 2. A cell spanning several grid
                // columns counts once.
                _mapTableCell[index] = new TableCell(intTableId, table.Elements(W + "tr").TakeWhile(r => r != row).Count(), row.Elements(W + "tc").TakeWhile(c => c != cell).Count());
            }
        }

        /// <summary>
        /// Builds the flags from the run's w:rPr alone; on/off toggles are decided by
        /// NumberingFactory.IsOn.
        /// </summary>
        private static eFontEffect GetFontEffect(XElement rPr)
        {
            eFontEffect fontEffect = eFontEffect.None;
            string stringVerticalAlign = (string)Property(rPr, "vertAlign")?.Attribute(W + "val");
            fontEffect |= NumberingFactory.IsOn(Property(rPr, "strike")) ? eFontEffect.Strikethrough : eFontEffect.None;
            fontEffect |= NumberingFactory.IsOn(Property(rPr, "dstrike")) ? eFontEffect.DoubleStrikethrough : eFontEffect.None;
            fontEffect |= NumberingFactory.IsOn(Property(rPr, "caps")) ? eFontEffect.AllCaps : eFontEffect.None;
            fontEffect |= NumberingFactory.IsOn(Property(rPr, "smallCaps")) ? eFontEffect.SmallCaps : eFontEffect.None;
            fontEffect |= NumberingFactory.IsOn(Property(rPr, "vanish")) ? eFontEffect.Hidden : eFontEffect.None;
            // Only w:vertAlign "superscript" or "subscript" sets a flag; other values add none.
            fontEffect |= stringVerticalAlign == "superscript" ? eFontEffect.Superscript : stringVerticalAlign == "subscript" ? eFontEffect.Subscript : eFontEffect.None;
            return fontEffect;
        }

        private static eFontUnderlineStyle GetUnderline(XElement underline)
        {
            eFontUnderlineStyle fontUnderlineStyle;
            // No w:u means no underline.
            if (underline == null)
            {
                return eFontUnderlineStyle.None;
            }
            // w:val is matched to eFontUnderlineStyle's names with case ignored; a w:u without
            // w:val is read as "single", and a value with no matching name also becomes Single.
            return Enum.TryParse((string)underline.Attribute(W + "val") ?? "single", true, out fontUnderlineStyle) ? fontUnderlineStyle : eFontUnderlineStyle.Single;
        }

        /// <summary>
        /// Null in gives null out, so callers can chain ?. without checks.
        /// </summary>
        private static XElement Property(XElement properties, string name)
        {
            return properties != null ? properties.Element(W + name) : null;
        }

        private static void Put<T>(Dictionary<int, T> map, int index, T value, T none)
        {
            // A value equal to none, or an empty collection, is not stored, so readers see the
            // default; an existing entry is never removed, which is why Parse clears the maps
            // first.
            if (!EqualityComparer<T>.Default.Equals(value, none) && !(value is ICollection && ((ICollection)value).Count == 0))
            {
                map[index] = value;
            }
        }

        #endregion

        #region Map access

        /// <summary>
        /// A null map or a missing key gives default(T): null for references, zero for numbers and
        /// enums.
        /// </summary>
        private T Current<T>(Dictionary<int, T> map)
        {
            T value;
            return map != null && map.TryGetValue(_intParagraphIndex, out value) ? value : default(T);
        }

        /// <summary>
        /// Looks up one character of the cursor paragraph; a missing paragraph or character gives
        /// default(T).
        /// </summary>
        private T At<T>(Dictionary<int, Dictionary<int, T>> map, int index)
        {
            Dictionary<int, T> dictionary = Current(map);
            T value;
            return dictionary != null && dictionary.TryGetValue(index, out value) ? value : default(T);
        }

        /// <summary>
        /// A new map holding the cursor's entry at key 0, or empty when there is none; the value
        /// itself is shared, not copied.
        /// </summary>
        private Dictionary<int, T> One<T>(Dictionary<int, T> map)
        {
            Dictionary<int, T> dictionary = new Dictionary<int, T>();
            T value;
            if (map != null && map.TryGetValue(_intParagraphIndex, out value))
            {
                dictionary.Add(0, value);
            }
            return dictionary;
        }

        #endregion
    }
}
