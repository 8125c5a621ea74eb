using System;
using System.Collections.Generic;
using System.Linq;

namespace Symenex.IQ.Build
{
    /// <summary>
    /// A paragraph of the model: its sentences, whose words, in order, are the paragraph's whole text
    /// including the paragraph mark (see DocumentIQ for the word partition), and the paragraph's
    /// properties read from its w:pPr.
    /// </summary>
    public class ParagraphIQ
    {
        private readonly List<SentenceIQ> _listSentences = new List<SentenceIQ>();
        private readonly List<WordIQ> _listWordsAll = new List<WordIQ>();

        internal ParagraphIQ(DocumentIQ document, PositionParagraph position)
        {
            Document = document;
            Position = position;
            Tabs = new List<TabIQ>();
            TrackChangesDeletedCorrections = new List<int[]>();
            TextIQ = new TextIQ(null, false, false, null);
        }

        #region Properties

        public PositionParagraph Position { get; private set; }

        /// <summary>
        /// The model the paragraph is in; null once it was deleted or the model disposed.
        /// </summary>
        public DocumentIQ Document { get; internal set; }

        public ParagraphIQ NextParagraph { get; internal set; }
        public ParagraphIQ PreviousParagraph { get; internal set; }

        public List<SentenceIQ> Sentences { get { return _listSentences; } }

        /// <summary>
        /// The words of all sentences, in order.
        /// </summary>
        public List<WordIQ> WordsAll { get { return _listWordsAll; } }

        public SentenceIQ LastSentence { get { return _listSentences.Count > 0 ? _listSentences[_listSentences.Count - 1] : null; } }

        /// <summary>
        /// The whole text, paragraph mark included.
        /// </summary>
        public string TextAll { get { return string.Concat(_listWordsAll.Select(w => w.Text)); } }

        /// <summary>
        /// The text without the paragraph mark.
        /// </summary>
        public string Text
        {
            get
            {
                string stringText = TextAll;
                return stringText.Length > 0 && stringText[stringText.Length - 1] == DocumentIQ.PARAGRAPH_END ? stringText.Substring(0, stringText.Length - 1) : stringText;
            }
        }

        /// <summary>
        /// The text starts with a number typed as text ("1.", "1.1", "(a)", "iv)", "Article 5" ...).
        /// </summary>
        public bool NumberingPattern { get; internal set; }

        public List<TabIQ> Tabs { get; internal set; }
        public string StyleId { get; internal set; }

        /// <summary>
        /// Left indent in points.
        /// </summary>
        public float Indent { get; internal set; }

        public eJustfication Justification { get; internal set; }
        public TableCell TableCell { get; internal set; }
        public bool InsideTable { get { return TableCell != null; } }
        public bool ForceReprocessing { get; set; }

        /// <summary>
        /// Deleted tracked text left out of the paragraph (revisions view "final"): [offset in the
        /// paragraph's text, length] of each.
        /// </summary>
        public List<int[]> TrackChangesDeletedCorrections { get; internal set; }

        /// <summary>
        /// The paragraph's content as last read from Word; empty for a paragraph not read yet.
        /// </summary>
        public TextIQ TextIQ { get; internal set; }

        #endregion

        /// <summary>
        /// Adds an empty sentence at index. storyType is the paragraph's story.
        /// </summary>
        public SentenceIQ InsertSentence(StoryType storyType, int index = 0)
        {
            SentenceIQ sentence = new SentenceIQ(this, new PositionSentence(Position, index));
            _listSentences.Insert(index, sentence);
            for (int i = index + 1; i < _listSentences.Count; i++)
            {
                _listSentences[i].Position.SentenceIndex = i;
            }
            return sentence;
        }

        internal void Clear()
        {
            _listSentences.Clear();
            _listWordsAll.Clear();
        }
    }

    /// <summary>
    /// A sentence of a paragraph.
    /// </summary>
    public class SentenceIQ
    {
        private readonly List<WordIQ> _listWords = new List<WordIQ>();

        internal SentenceIQ(ParagraphIQ paragraph, PositionSentence position)
        {
            Paragraph = paragraph;
            Position = position;
        }

        internal PositionSentence Position { get; private set; }

        public ParagraphIQ Paragraph { get; private set; }
        public List<WordIQ> Words { get { return _listWords; } }
        public WordIQ LastWord { get { return _listWords.Count > 0 ? _listWords[_listWords.Count - 1] : null; } }

        /// <summary>
        /// Number of characters of the sentence's words.
        /// </summary>
        public int Length { get { return _listWords.Sum(w => w.Length); } }

        /// <summary>
        /// Adds an empty word at index of the sentence and at paragraphWordIndex of the paragraph's WordsAll.
        /// </summary>
        public WordIQ InsertWord(int index = 0, int paragraphWordIndex = 0)
        {
            WordIQ word = new WordIQ(this, new PositionWord(Position, index));
            _listWords.Insert(index, word);
            for (int i = index + 1; i < _listWords.Count; i++)
            {
                _listWords[i].Position.WordIndex = i;
            }
            List<WordIQ> listWordsAll = Paragraph.WordsAll;
            listWordsAll.Insert(paragraphWordIndex, word);
            for (int i = paragraphWordIndex; i < listWordsAll.Count; i++)
            {
                listWordsAll[i].ParagraphWordIndex = i;
            }
            return word;
        }
    }

    /// <summary>
    /// A word of a sentence: its characters and its neighbours.
    /// </summary>
    public class WordIQ
    {
        private readonly List<CharacterIQ> _listCharacters = new List<CharacterIQ>();
        private string _stringText;

        internal WordIQ(SentenceIQ sentence, PositionWord position)
        {
            Sentence = sentence;
            Position = position;
        }

        internal int ParagraphWordIndex { get; set; }

        public PositionWord Position { get; private set; }
        public SentenceIQ Sentence { get; private set; }
        public List<CharacterIQ> CharactersList { get { return _listCharacters; } }
        public int Length { get { return _listCharacters.Count; } }

        public string Text
        {
            get { return _stringText ?? (_stringText = new string(_listCharacters.Select(c => c.Character).ToArray())); }
        }

        /// <summary>
        /// The text in lower case, as the numbering keywords are kept.
        /// </summary>
        public string TextNormalized { get { return Text.ToLowerInvariant(); } }

        /// <summary>
        /// The word is part of the number typed at the start of its paragraph.
        /// </summary>
        public bool NumberingPattern { get; internal set; }

        /// <summary>
        /// Digits, possibly with inner '.' or ',' ("5", "1.2", "1,000").
        /// </summary>
        public bool Numeric
        {
            get
            {
                string stringText = Text;
                return stringText.Length > 0 && char.IsDigit(stringText[0]) && char.IsDigit(stringText[stringText.Length - 1])
                    && stringText.All(c => char.IsDigit(c) || c == '.' || c == ',');
            }
        }

        public eWordType WordType
        {
            get
            {
                char c = Length > 0 ? _listCharacters[0].Character : DocumentIQ.CHARACTER_NULL;
                if (char.IsLetterOrDigit(c))
                {
                    return eWordType.WORD;
                }
                if (c == DocumentIQ.SPACE || c == '\u00a0')
                {
                    return eWordType.SPACE;
                }
                if (c == '.' || c == '!' || c == '?')
                {
                    return eWordType.SENTENCE;
                }
                return c == DocumentIQ.TAB || c == DocumentIQ.PARAGRAPH_END || c == '\v' || c == '\f' ? eWordType.PARAGRAPH : eWordType.PUNCTUATION;
            }
        }

        /// <summary>
        /// The previous word of the sentence.
        /// </summary>
        public WordIQ PreviousWord { get { return Position.WordIndex > 0 ? Sentence.Words[Position.WordIndex - 1] : null; } }

        /// <summary>
        /// The previous word of the paragraph, across sentences.
        /// </summary>
        public WordIQ PreviousParagraphWord { get { return ParagraphWordIndex > 0 ? Sentence.Paragraph.WordsAll[ParagraphWordIndex - 1] : null; } }

        /// <summary>
        /// The next word of the paragraph, across sentences.
        /// </summary>
        public WordIQ NextParagraphWord
        {
            get { return ParagraphWordIndex + 1 < Sentence.Paragraph.WordsAll.Count ? Sentence.Paragraph.WordsAll[ParagraphWordIndex + 1] : null; }
        }

        /// <summary>
        /// Inserts a character at index. symbolCodeHex and font describe a w:sym symbol, characterStyle
        /// is not kept, fontHighlight is the w:highlight colour.
        /// </summary>
        public void InsertCharacter(int index, char character, string symbolCodeHex = null, string font = null, string characterStyle = null, string fontHighlight = null,
            eFontEffect fontEffect = eFontEffect.None, eFontStyle fontStyle = eFontStyle.None, eFontUnderlineStyle fontUnderlineStyle = eFontUnderlineStyle.None,
            eTrackChanges trackChanges = eTrackChanges.None, eFieldCode fieldCode = eFieldCode.No)
        {
            CharacterIQ characterIQ = new CharacterIQ(character, symbolCodeHex, font, characterStyle, fontHighlight, fontEffect, fontStyle, fontUnderlineStyle)
            {
                TrackChanges = trackChanges,
                FieldCode = fieldCode
            };
            _listCharacters.Insert(index, characterIQ);
            _stringText = null;
        }
    }

    /// <summary>
    /// A character with its formatting. Character is the character as Word's text has it; for a
    /// w:sym symbol (Word's text shows '(') CharacterRaw is the symbol's code from symbolCodeHex,
    /// otherwise CHARACTER_NULL.
    /// </summary>
    public class CharacterIQ
    {
        public CharacterIQ(char character, string symbolCodeHex, string font, string characterStyle, string fontHighlight,
            eFontEffect fontEffect, eFontStyle fontStyle, eFontUnderlineStyle fontUnderlineStyle)
        {
            int intCode;
            Character = character;
            CharacterRaw = int.TryParse(symbolCodeHex, System.Globalization.NumberStyles.HexNumber, null, out intCode) ? (char)intCode : DocumentIQ.CHARACTER_NULL;
            SymbolCodeHex = symbolCodeHex ?? string.Empty;
            Font = font ?? string.Empty;
            FontHighlight = fontHighlight ?? string.Empty;
            FontEffect = fontEffect;
            FontStyle = fontStyle;
            FontUnderlineStyle = fontUnderlineStyle;
        }

        public char Character { get; private set; }
        public char CharacterRaw { get; private set; }
        public string SymbolCodeHex { get; private set; }
        public string Font { get; private set; }
        public string FontHighlight { get; private set; }
        public eFontEffect FontEffect { get; private set; }
        public eFontStyle FontStyle { get; private set; }
        public eFontUnderlineStyle FontUnderlineStyle { get; private set; }
        public eTrackChanges TrackChanges { get; internal set; }
        public eFieldCode FieldCode { get; internal set; }
    }
}
