// Stand-in for the Word host: Word's Range and Paragraph objects over the stand-in's plain-text
// stories, and the collections a plain-text document has none of (tables, fields, tables of
// contents or authorities, content controls).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Word;

namespace Stubs.Word
{
    /// <summary>
    /// CLASS: WordRange
    /// USAGE: A span [Start, End) of a story. Positions count characters of the story's text, each
    /// paragraph ending with its mark "\r". Setting Text (or InsertXML) makes the range cover the
    /// new text; other edits do not move it.
    /// </summary>
    internal class WordRange : Range
    {
        private readonly Story _story;
        private int _intStart, _intEnd;

        internal WordRange(Story story, int intStart, int intEnd)
        {
            _story = story;
            SetRange(intStart, intEnd);
        }

        /// <summary>
        /// An optional COM argument as an int: intDefault when it was omitted (Type.Missing).
        /// </summary>
        internal static int IntOr(object value, int intDefault)
        {
            return value is IConvertible ? Convert.ToInt32(value) : intDefault;
        }

        #region Text and positions

        public string Text
        {
            get { return _story.Text.Substring(Start, End - Start); }
            set { _intEnd = Start + _story.Replace(Start, End, value); }
        }

        public int Start
        {
            get { return _story.Clamp(_intStart); }
            set { _intStart = _story.Clamp(value); _intEnd = Math.Max(_intStart, End); }
        }

        public int End
        {
            get { return _story.Clamp(_intEnd); }
            set { _intEnd = _story.Clamp(value); _intStart = Math.Min(_intStart, _intEnd); }
        }

        public void SetRange(int Start, int End)
        {
            _intStart = _story.Clamp(Start);
            _intEnd = Math.Max(_intStart, _story.Clamp(End));
        }

        /// <summary>
        /// Collapses the range (to its end when moving forward) and moves it Count characters.
        /// </summary>
        public int Move(ref object Unit, ref object Count)
        {
            int intCount = IntOr(Count, 1);
            int intFrom = intCount > 0 ? End : Start;
            int intTo = _story.Clamp(intFrom + intCount);
            SetRange(intTo, intTo);
            return intTo - intFrom;
        }

        /// <summary>
        /// Deletes the range's text, or Count characters after a collapsed range; the story's last
        /// paragraph mark stays.
        /// </summary>
        public int Delete(ref object Unit, ref object Count)
        {
            int intStart = Start;
            bool boolRange = intStart < End;
            int intEnd = Math.Min(boolRange ? End : intStart + IntOr(Count, 1), _story.Length - 1);
            if (intEnd <= intStart)
            {
                return 0;
            }
            _story.Replace(intStart, intEnd, string.Empty);
            SetRange(intStart, intStart);
            return boolRange ? 1 : intEnd - intStart;
        }

        public void InsertParagraphAfter()
        {
            _intEnd = End + _story.Replace(End, End, "\r");
        }

        /// <summary>
        /// Puts the text of the XML's runs in place of the range, which then covers it.
        /// </summary>
        public void InsertXML(string XML, ref object Transform)
        {
            _intEnd = Start + _story.Replace(Start, End, WordXml.TextOf(XML));
        }

        /// <summary>
        /// Selects the range (main text only) and so raises the window-selection-change event.
        /// </summary>
        public void Select()
        {
            _story.Document.Activate();
            ((WordSelection)Application.Selection).Move(Start, End);
        }

        #endregion

        #region What the range is in

        public WdStoryType StoryType { get { return _story.Type; } }
        public Document Document { get { return _story.Document; } }
        public Application Application { get { return _story.Document.Application; } }

        /// <summary>
        /// The paragraphs the range touches; a collapsed range is in one.
        /// </summary>
        public Paragraphs Paragraphs
        {
            get
            {
                int intFirst = _story.IndexAt(Start);
                int intLast = _story.IndexAt(Math.Max(Start, End - 1));
                return new WordParagraphs(_story.Paragraphs.GetRange(intFirst, intLast - intFirst + 1));
            }
        }

        public object get_Information(WdInformation Type)
        {
            return 1;
        }

        public string WordOpenXML { get { return WordXml.Package(Text); } }

        public string get_XML(bool DataOnly = false)
        {
            return WordXml.WordMl(Text);
        }

        public Font Font { get { return WordFormat.Instance; } }
        public ListFormat ListFormat { get { return WordFormat.Instance; } }
        public TextRetrievalMode TextRetrievalMode { get { return WordFormat.Instance; } }
        public Tables Tables { get { return Empty.Instance; } }
        public Fields Fields { get { return Empty.Instance; } }
        public Rows Rows { get { return Empty.Instance; } }
        public ContentControl ParentContentControl { get { return null; } }

        #endregion
    }

    /// <summary>
    /// CLASS: WordParagraph
    /// USAGE: One paragraph of a story. The same object stands for the paragraph while it exists;
    /// once its text is gone it is detached and its Range and Next/Previous fail as in Word.
    /// </summary>
    internal class WordParagraph : Paragraph
    {
        private string _stringId = string.Empty;

        internal WordParagraph(Story story)
        {
            Story = story;
        }

        internal Story Story { get; set; }
        internal string Text { get; set; }

        private Story Attached
        {
            get
            {
                if (Story == null)
                {
                    throw new COMException("The object has been deleted.");
                }
                return Story;
            }
        }

        public string ID
        {
            get { return _stringId; }
            set { _stringId = value ?? string.Empty; Attached.Document.Saved = false; }
        }

        public Range Range
        {
            get
            {
                int intStart = Attached.StartOf(this);
                return new WordRange(Story, intStart, intStart + Text.Length + 1);
            }
        }

        public Paragraph Next(ref object Count)
        {
            return Neighbour(WordRange.IntOr(Count, 1));
        }

        public Paragraph Previous(ref object Count)
        {
            return Neighbour(-WordRange.IntOr(Count, 1));
        }

        private Paragraph Neighbour(int intOffset)
        {
            int intIndex = Attached.Paragraphs.IndexOf(this) + intOffset;
            return intIndex >= 0 && intIndex < Story.Paragraphs.Count ? Story.Paragraphs[intIndex] : null;
        }
    }

    internal class WordParagraphs : Paragraphs
    {
        private readonly List<WordParagraph> _listParagraphs;

        internal WordParagraphs(List<WordParagraph> listParagraphs)
        {
            _listParagraphs = listParagraphs.ToList();
        }

        public int Count { get { return _listParagraphs.Count; } }
        public Paragraph First { get { return this[1]; } }
        public Paragraph this[int Index] { get { return Empty.Item(_listParagraphs, Index); } }

        public IEnumerator GetEnumerator()
        {
            return _listParagraphs.GetEnumerator();
        }
    }

    /// <summary>
    /// The formatting of plain text: not hidden, not in a list; numbering cannot be applied.
    /// </summary>
    internal class WordFormat : Font, ListFormat, TextRetrievalMode
    {
        internal static readonly WordFormat Instance = new WordFormat();

        public int Hidden { get { return 0; } }
        public ListTemplate ListTemplate { get { return null; } }
        public WdListType ListType { get { return WdListType.wdListNoNumbering; } }
        public bool IncludeFieldCodes { set { } }

        public void RemoveNumbers(ref object NumberType) { }
        public void ApplyBulletDefault(ref object DefaultListBehavior) { }
        public void ApplyNumberDefault(ref object DefaultListBehavior) { }
        public void ApplyOutlineNumberDefault(ref object DefaultListBehavior) { }
        public void ApplyListTemplate(ListTemplate ListTemplate, ref object ContinuePreviousList, ref object ApplyTo, ref object DefaultListBehavior) { }
    }

    /// <summary>
    /// The collections a plain-text document has nothing in.
    /// </summary>
    internal class Empty : Tables, Fields, Rows, TablesOfContents, TablesOfAuthorities, ContentControls
    {
        internal static readonly Empty Instance = new Empty();

        internal static COMException Missing()
        {
            return new COMException("The requested member of the collection does not exist.");
        }

        /// <summary>
        /// Item intIndex (from 1) of a Word collection.
        /// </summary>
        internal static T Item<T>(List<T> list, int intIndex)
        {
            if (intIndex < 1 || intIndex > list.Count)
            {
                throw Missing();
            }
            return list[intIndex - 1];
        }

        public int Count { get { return 0; } }
        Table Tables.this[int Index] { get { throw Missing(); } }
        Field Fields.this[int Index] { get { throw Missing(); } }
        Row Rows.this[int Index] { get { throw Missing(); } }
        TableOfContents TablesOfContents.this[int Index] { get { throw Missing(); } }
        ContentControl ContentControls.this[object Index] { get { throw Missing(); } }

        public Row Add(ref object BeforeRow)
        {
            throw new COMException("The range is not in a table.");
        }

        public IEnumerator GetEnumerator()
        {
            return Enumerable.Empty<object>().GetEnumerator();
        }
    }
}
