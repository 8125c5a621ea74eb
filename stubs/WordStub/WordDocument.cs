// Stand-in for the Word host: a Word document (its main text story, comments, custom XML parts,
// window and undo history), held in memory as plain text with one paragraph per "\r".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;

namespace Stubs.Word
{
    /// <summary>
    /// CLASS: WordDocument
    /// USAGE: A document of the stand-in. Edits of the main text are kept in an undo history of
    /// whole texts; a custom undo record makes its edits one entry.
    /// </summary>
    internal class WordDocument : Document
    {
        private readonly WordApplication _word;
        private readonly List<WordComment> _listComments = new List<WordComment>();
        private readonly List<WordCustomXMLPart> _listParts = new List<WordCustomXMLPart>();
        private readonly Stack<string> _stackUndo = new Stack<string>();
        private readonly Stack<string> _stackRedo = new Stack<string>();
        private readonly WordWindow _window = new WordWindow();
        private bool _boolInCustomRecord, _boolCustomRecordKept;

        internal WordDocument(WordApplication word, string text, string name, string fullName)
        {
            _word = word;
            Name = name;
            FullName = fullName;
            Main = new Story(this, WdStoryType.wdMainTextStory, text);
            Saved = true;
        }

        internal Story Main { get; private set; }

        /// <summary>
        /// Called before each edit of the main text with the text it had.
        /// </summary>
        internal void BeforeEdit(string textBefore)
        {
            Saved = false;
            if (!_boolInCustomRecord || !_boolCustomRecordKept)
            {
                _stackUndo.Push(textBefore);
                _stackRedo.Clear();
                _boolCustomRecordKept = _boolInCustomRecord;
            }
        }

        internal void CustomRecord(bool boolStart)
        {
            _boolInCustomRecord = boolStart;
            _boolCustomRecordKept = false;
        }

        private bool Step(Stack<string> stackFrom, Stack<string> stackTo, object times)
        {
            bool boolDone = false;
            for (int i = WordRange.IntOr(times, 1); i > 0 && stackFrom.Count > 0; i--)
            {
                stackTo.Push(Main.Text);
                Main.SetText(stackFrom.Pop());
                Saved = false;
                boolDone = true;
            }
            return boolDone;
        }

        #region Document

        public string Name { get; private set; }
        public string FullName { get; private set; }
        public Application Application { get { return _word; } }
        public object Parent { get { return _word; } }
        public Comments Comments { get { return new WordComments(this, _listComments); } }
        public Paragraphs Paragraphs { get { return new WordParagraphs(Main.Paragraphs); } }
        public TablesOfContents TablesOfContents { get { return Empty.Instance; } }
        public TablesOfAuthorities TablesOfAuthorities { get { return Empty.Instance; } }
        public bool Saved { get; set; }
        public Window ActiveWindow { get { return _window; } }
        public StoryRanges StoryRanges { get { return new WordStoryRanges(Main); } }
        public WdProtectionType ProtectionType { get { return WdProtectionType.wdNoProtection; } }
        public ContentControls ContentControls { get { return Empty.Instance; } }
        public CustomXMLParts CustomXMLParts { get { return new WordCustomXMLParts(_listParts, _listParts); } }
        public bool Final { get { return false; } }
        public string WordOpenXML { get { return WordXml.Package(Main.Text); } }

        public void Activate()
        {
            _word.Activate(this);
        }

        public bool Undo(ref object Times)
        {
            return Step(_stackUndo, _stackRedo, Times);
        }

        public bool Redo(ref object Times)
        {
            return Step(_stackRedo, _stackUndo, Times);
        }

        public Range Range(ref object Start, ref object End)
        {
            return new WordRange(Main, WordRange.IntOr(Start, 0), WordRange.IntOr(End, Main.Length));
        }

        #endregion
    }

    /// <summary>
    /// CLASS: Story
    /// USAGE: The text of one story (the main text, or a comment's text) as its paragraphs. A
    /// change of text keeps the Paragraph objects of the paragraphs that are still there: those
    /// before and after the changed part, then, in order, those of the changed part; the others
    /// are detached, and new ones have no ID.
    /// </summary>
    internal class Story
    {
        internal Story(WordDocument document, WdStoryType storyType, string text)
        {
            Document = document;
            Type = storyType;
            Paragraphs = new List<WordParagraph>();
            SetText(Normalize(text));
        }

        internal WordDocument Document { get; private set; }
        internal WdStoryType Type { get; private set; }
        internal List<WordParagraph> Paragraphs { get; private set; }

        internal string Text
        {
            get
            {
                StringBuilder stringBuilder = new StringBuilder();
                foreach (WordParagraph paragraph in Paragraphs)
                {
                    stringBuilder.Append(paragraph.Text).Append('\r');
                }
                return stringBuilder.ToString();
            }
        }

        internal int Length { get { return Paragraphs.Sum(p => p.Text.Length + 1); } }

        internal int Clamp(int intPosition)
        {
            return Math.Max(0, Math.Min(intPosition, Length));
        }

        internal int StartOf(WordParagraph paragraph)
        {
            return Paragraphs.TakeWhile(p => p != paragraph).Sum(p => p.Text.Length + 1);
        }

        /// <summary>
        /// The index of the paragraph holding the character at intPosition (the last at the end).
        /// </summary>
        internal int IndexAt(int intPosition)
        {
            int intEnd = 0;
            for (int i = 0; i < Paragraphs.Count; i++)
            {
                intEnd += Paragraphs[i].Text.Length + 1;
                if (intPosition < intEnd)
                {
                    return i;
                }
            }
            return Paragraphs.Count - 1;
        }

        /// <summary>
        /// Puts text (line breaks become paragraph marks) in place of [start, end); returns its length.
        /// As in Word, the story's last paragraph mark stays.
        /// </summary>
        internal int Replace(int intStart, int intEnd, string text)
        {
            string stringText = Normalize(text);
            string stringOld = Text;
            intStart = Clamp(intStart);
            intEnd = Math.Max(intStart, Math.Min(intEnd, Length - 1));
            if (Type == WdStoryType.wdMainTextStory)
            {
                Document.BeforeEdit(stringOld);
            }
            SetText(stringOld.Substring(0, intStart) + stringText + stringOld.Substring(intEnd));
            return stringText.Length;
        }

        private static string Normalize(string text)
        {
            return (text ?? string.Empty).Replace("\r\n", "\r").Replace('\n', '\r');
        }

        internal void SetText(string text)
        {
            if (!text.EndsWith("\r"))
            {
                text += "\r";
            }
            string[] arrayTexts = text.Substring(0, text.Length - 1).Split('\r');
            int intSame = 0, intSameAtEnd = 0;
            while (intSame < arrayTexts.Length && intSame < Paragraphs.Count && Paragraphs[intSame].Text == arrayTexts[intSame])
            {
                intSame++;
            }
            while (intSameAtEnd < arrayTexts.Length - intSame && intSameAtEnd < Paragraphs.Count - intSame
                && Paragraphs[Paragraphs.Count - 1 - intSameAtEnd].Text == arrayTexts[arrayTexts.Length - 1 - intSameAtEnd])
            {
                intSameAtEnd++;
            }
            List<WordParagraph> listOld = Paragraphs.GetRange(intSame, Paragraphs.Count - intSame - intSameAtEnd);
            List<WordParagraph> listNew = new List<WordParagraph>();
            for (int i = 0; i < arrayTexts.Length - intSame - intSameAtEnd; i++)
            {
                WordParagraph paragraph = i < listOld.Count ? listOld[i] : new WordParagraph(this);
                paragraph.Text = arrayTexts[intSame + i];
                listNew.Add(paragraph);
            }
            foreach (WordParagraph paragraph in listOld.Skip(listNew.Count))
            {
                paragraph.Story = null;
            }
            Paragraphs.RemoveRange(intSame, listOld.Count);
            Paragraphs.InsertRange(intSame, listNew);
        }
    }

    /// <summary>
    /// The document's window and its view: field codes can be switched; all else is shown plainly.
    /// </summary>
    internal class WordWindow : Window, View
    {
        public View View { get { return this; } }
        public bool ShowAll { get { return false; } }
        public bool ShowFieldCodes { get; set; }
        public bool ShowHiddenText { get { return false; } }
        public bool ReadingLayout { get { return false; } }

        public void SetFocus()
        {
        }

        public void ScrollIntoView(object obj, ref object Start)
        {
        }
    }

    /// <summary>
    /// The stories of the document; only the main text exists.
    /// </summary>
    internal class WordStoryRanges : StoryRanges
    {
        private readonly Story _storyMain;

        internal WordStoryRanges(Story storyMain)
        {
            _storyMain = storyMain;
        }

        public Range this[WdStoryType Index]
        {
            get
            {
                if (Index != WdStoryType.wdMainTextStory)
                {
                    throw Empty.Missing();
                }
                return new WordRange(_storyMain, 0, _storyMain.Length);
            }
        }

        public IEnumerator GetEnumerator()
        {
            yield return this[WdStoryType.wdMainTextStory];
        }
    }

    #region Comments

    /// <summary>
    /// The document's comments, in the order of their places in the text.
    /// </summary>
    internal class WordComments : Comments
    {
        private readonly WordDocument _document;
        private readonly List<WordComment> _listComments;

        internal WordComments(WordDocument document, List<WordComment> listComments)
        {
            _document = document;
            _listComments = listComments;
        }

        public int Count { get { return _listComments.Count; } }
        public Comment this[int Index] { get { return Empty.Item(_listComments, Index); } }

        public Comment Add(Range Range, ref object Text)
        {
            WordComment comment = new WordComment(_listComments, new WordRange(_document.Main, Range.Start, Range.End), new Story(_document, (WdStoryType)4, Text as string ?? string.Empty));
            _listComments.Insert(_listComments.Count(c => c.Scope.Start <= Range.Start), comment);
            _document.Saved = false;
            return comment;
        }

        public IEnumerator GetEnumerator()
        {
            return _listComments.ToList().GetEnumerator();
        }
    }

    /// <summary>
    /// A comment: the text it is on (Scope) and its own text (Range, wdCommentsStory).
    /// </summary>
    internal class WordComment : Comment
    {
        private readonly List<WordComment> _listComments;
        private readonly Story _story;

        internal WordComment(List<WordComment> listComments, Range scope, Story story)
        {
            _listComments = listComments;
            Scope = scope;
            _story = story;
        }

        public Range Scope { get; private set; }
        public Range Range { get { return new WordRange(_story, 0, _story.Length - 1); } }

        public void Delete()
        {
            _listComments.Remove(this);
            _story.Document.Saved = false;
        }
    }

    #endregion

    #region Custom XML parts

    /// <summary>
    /// The document's custom XML parts, or those of one namespace (SelectByNamespace).
    /// </summary>
    internal class WordCustomXMLParts : CustomXMLParts
    {
        private readonly List<WordCustomXMLPart> _listDocumentParts;
        private readonly List<WordCustomXMLPart> _listParts;

        internal WordCustomXMLParts(List<WordCustomXMLPart> listDocumentParts, List<WordCustomXMLPart> listParts)
        {
            _listDocumentParts = listDocumentParts;
            _listParts = listParts;
        }

        public int Count { get { return _listParts.Count; } }
        public CustomXMLPart this[object Index] { get { return Empty.Item(_listParts, Convert.ToInt32(Index)); } }

        public CustomXMLPart Add(string XML, object SchemaCollection)
        {
            WordCustomXMLPart part = new WordCustomXMLPart(_listDocumentParts, XML ?? string.Empty);
            _listDocumentParts.Add(part);
            return part;
        }

        public CustomXMLParts SelectByNamespace(string NamespaceURI)
        {
            return new WordCustomXMLParts(_listDocumentParts, _listDocumentParts.Where(p => p.NamespaceURI == NamespaceURI).ToList());
        }

        public IEnumerator GetEnumerator()
        {
            return _listParts.ToList().GetEnumerator();
        }
    }

    internal class WordCustomXMLPart : CustomXMLPart
    {
        private readonly List<WordCustomXMLPart> _listDocumentParts;

        /// <summary>
        /// Word refuses a part that is not well-formed XML.
        /// </summary>
        internal WordCustomXMLPart(List<WordCustomXMLPart> listDocumentParts, string xml)
        {
            _listDocumentParts = listDocumentParts;
            XML = xml;
            try
            {
                NamespaceURI = xml.Length == 0 ? string.Empty : XElement.Parse(xml).Name.NamespaceName;
            }
            catch (System.Xml.XmlException ex)
            {
                throw new COMException("The XML is not well formed: " + ex.Message);
            }
        }

        internal string NamespaceURI { get; private set; }
        public string XML { get; private set; }

        public void Delete()
        {
            _listDocumentParts.Remove(this);
        }
    }

    #endregion
}
