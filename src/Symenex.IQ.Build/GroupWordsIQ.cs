using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text;
using System.Windows.Threading;

namespace Symenex.IQ.Build
{
    /// <summary>
    /// CLASS: GroupWordsIQ
    /// USAGE: One result of an analysis: a run of the model's words (or, for a linked definition or a
    /// replacement text, characters only), with its children in the result tree.
    /// Position1/2/3 are the paragraph, sentence and word index of the first word, the _Last ones
    /// those of the last word; StartingCharIndexToSelect and EndingCharIndexToSelect are the first
    /// and last character of the result inside the first and last word (-1: to the word's end).
    /// </summary>
    public class GroupWordsIQ
    {
        private readonly List<WordIQ> _listWords = new List<WordIQ>();
        private readonly Dictionary<GroupWordsIQ, GroupWordsIQ> _dictionaryChildren = new Dictionary<GroupWordsIQ, GroupWordsIQ>();
        private readonly Dispatcher _dispatcher;

        #region Constructors

        /// <summary>
        /// A group of text only, such as a definition read from a linked document.
        /// </summary>
        public GroupWordsIQ(string stringText, string stringTextAll, Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
            Text = stringText;
            TextAll = string.IsNullOrEmpty(stringTextAll) ? stringText : stringTextAll;
            TextExtended = new TextExtendedIQ(stringText, eCompareTypeSpacesHyphenes.SpaceHyphen_nvt);
            TextAllExtended = new TextExtendedIQ(TextAll, eCompareTypeSpacesHyphenes.SpaceHyphen_nvt);
            EndingCharIndexToSelect = -1;
        }

        /// <summary>
        /// A group of formatted characters, such as a replacement text. The character map (text of
        /// a character → its replacement in [0]) gives the plain Text.
        /// </summary>
        public GroupWordsIQ(TextExtendedIQ textExtended, TextExtendedIQ textAllExtended, Hashtable characterMap, Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
            TextExtended = textExtended;
            TextAllExtended = textAllExtended;
            Text = MapCharacters(textExtended, characterMap);
            TextAll = MapCharacters(textAllExtended, characterMap);
            EndingCharIndexToSelect = -1;
        }

        /// <summary>
        /// A group over the model's words, from character intStartingChar of the first word to
        /// character intEndingChar of the last word.
        /// </summary>
        public GroupWordsIQ(List<WordIQ> listWords, int intStartingChar, int intEndingChar, string stringText, Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
            _listWords.AddRange(listWords);
            StartingCharIndexToSelect = intStartingChar;
            EndingCharIndexToSelect = intEndingChar;
            Text = stringText;
            TextAll = stringText;
            List<CharacterIQ> listCharacters = new List<CharacterIQ>();
            for (int i = 0; i < listWords.Count; i++)
            {
                int intFrom = i == 0 ? intStartingChar : 0;
                int intTo = i == listWords.Count - 1 && intEndingChar > -1 ? intEndingChar : listWords[i].CharactersList.Count - 1;
                for (int j = intFrom; j <= intTo && j < listWords[i].CharactersList.Count; j++)
                {
                    listCharacters.Add(listWords[i].CharactersList[j]);
                }
            }
            TextExtended = new TextExtendedIQ(listCharacters);
            TextAllExtended = TextExtended;
        }

        #endregion

        #region Properties

        public List<WordIQ> Words { get { return _listWords; } }
        public WordIQ FirstWord { get { return _listWords.Count > 0 ? _listWords[0] : null; } }
        public WordIQ LastWord { get { return _listWords.Count > 0 ? _listWords[_listWords.Count - 1] : null; } }

        public int Position1 { get { return FirstWord != null ? FirstWord.Position.ParagraphIndex : -1; } }
        public int Position2 { get { return FirstWord != null ? FirstWord.Position.SentenceIndex : -1; } }
        public int Position3 { get { return FirstWord != null ? FirstWord.Position.WordIndex : -1; } }
        public int Position1_Last { get { return LastWord != null ? LastWord.Position.ParagraphIndex : -1; } }
        public int Position2_Last { get { return LastWord != null ? LastWord.Position.SentenceIndex : -1; } }
        public int Position3_Last { get { return LastWord != null ? LastWord.Position.WordIndex : -1; } }
        public string Position_Id { get { return FirstWord != null ? FirstWord.Position.Id : null; } }
        public string Position_Last_Id { get { return LastWord != null ? LastWord.Position.Id : null; } }

        /// <summary>
        /// The paragraph position of the first word; a group without words has paragraph index -1.
        /// </summary>
        public PositionParagraph PositionStart
        {
            get { return FirstWord != null ? FirstWord.Position.SentencePosition.ParagraphPosition : new PositionParagraph(null, -1); }
        }

        public int StartingCharIndexToSelect { get; private set; }
        public int EndingCharIndexToSelect { get; private set; }

        public string Text { get; private set; }
        public string TextAll { get; private set; }

        /// <summary>
        /// The whole text of the group's words.
        /// </summary>
        public string TextFromWords
        {
            get { return string.Concat(_listWords.Select(w => w.Text)); }
        }

        public Dictionary<GroupWordsIQ, GroupWordsIQ> Children { get { return _dictionaryChildren; } }
        public GroupWordsIQ Parent { get; private set; }
        public int LevelDeep { get; private set; }
        public DataResult DataResult { get; set; }

        public eGroupWordsIQType Type { get; set; }
        public string TextSuffix { get; set; }
        public string Identifier { get; set; }
        public int LinkedId { get; set; }
        public TextExtendedIQ TextExtended { get; set; }
        public TextExtendedIQ TextAllExtended { get; set; }
        public int DocumentNumber { get; set; }
        public string DocumentName { get; set; }

        /// <summary>
        /// The group's characters as runs of equal formatting.
        /// </summary>
        public IEnumerable<RunIQ> Runs
        {
            get
            {
                List<RunIQ> listRuns = new List<RunIQ>();
                foreach (CharacterIQ character in TextExtended.CharacterList)
                {
                    RunIQ run = listRuns.LastOrDefault();
                    if (run == null || !run.HasFormattingOf(character))
                    {
                        run = new RunIQ(character);
                        listRuns.Add(run);
                    }
                    run.Characters.Add(character);
                }
                return listRuns;
            }
        }

        /// <summary>
        /// The runs as WordprocessingML 2003 w:r elements, without namespace declarations.
        /// </summary>
        public string RunsWordMLRaw
        {
            get
            {
                StringBuilder stringBuilder = new StringBuilder();
                foreach (RunIQ run in Runs)
                {
                    stringBuilder.Append(run.ToWordML());
                }
                return stringBuilder.ToString();
            }
        }

        #endregion

        #region Tree

        /// <summary>
        /// FUNCTION: AddChild
        /// USAGE: Puts the group one level under this one.
        /// </summary>
        public void AddChild(GroupWordsIQ child)
        {
            child.Parent = this;
            child.LevelDeep = LevelDeep + 1;
            child.DataResult = DataResult;
            _dictionaryChildren[child] = child;
        }

        /// <summary>
        /// FUNCTION: RemoveChild
        /// USAGE: Takes the group out from under this one, back to the top level.
        /// </summary>
        public void RemoveChild(GroupWordsIQ child)
        {
            _dictionaryChildren.Remove(child);
            child.Parent = null;
            child.LevelDeep = 0;
        }

        #endregion

        private static string MapCharacters(TextExtendedIQ textExtended, Hashtable characterMap)
        {
            StringBuilder stringBuilder = new StringBuilder();
            foreach (CharacterIQ character in textExtended.CharacterList)
            {
                string stringCharacter = character.Character.ToString();
                string[] arrayMapped = characterMap != null ? characterMap[stringCharacter] as string[] : null;
                stringBuilder.Append(arrayMapped != null && arrayMapped.Length > 0 ? arrayMapped[0] : stringCharacter);
            }
            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// CLASS: RunIQ
    /// USAGE: Characters that share one formatting, as Word keeps them in a w:r.
    /// </summary>
    public class RunIQ
    {
        public RunIQ(CharacterIQ first)
        {
            Characters = new List<CharacterIQ>();
            Font = first.Font;
            FontHighlight = first.FontHighlight;
            FontEffect = first.FontEffect;
            FontStyle = first.FontStyle;
            FontUnderlineStyle = first.FontUnderlineStyle;
        }

        public List<CharacterIQ> Characters { get; private set; }
        public string Font { get; private set; }
        public string FontHighlight { get; private set; }
        public eFontEffect FontEffect { get; private set; }
        public eFontStyle FontStyle { get; private set; }
        public eFontUnderlineStyle FontUnderlineStyle { get; private set; }

        public bool HasFormattingOf(CharacterIQ character)
        {
            return character.Font == Font && character.FontHighlight == FontHighlight && character.FontEffect == FontEffect
                && character.FontStyle == FontStyle && character.FontUnderlineStyle == FontUnderlineStyle;
        }

        /// <summary>
        /// FUNCTION: ToWordML
        /// USAGE: The run as a WordprocessingML 2003 w:r with its properties.
        /// </summary>
        public string ToWordML()
        {
            StringBuilder stringBuilder = new StringBuilder("<w:r><w:rPr>");
            if (!string.IsNullOrEmpty(Font))
            {
                stringBuilder.AppendFormat("<w:rFonts w:ascii=\"{0}\" w:h-ansi=\"{0}\" w:cs=\"{0}\"/>", SecurityElement.Escape(Font));
            }
            foreach (string stringProperty in WordMLProperties.Where(p => p.Item1(this)).Select(p => p.Item2))
            {
                stringBuilder.Append(stringProperty);
            }
            if (!string.IsNullOrEmpty(FontHighlight))
            {
                stringBuilder.AppendFormat("<w:highlight w:val=\"{0}\"/>", SecurityElement.Escape(FontHighlight));
            }
            stringBuilder.Append("</w:rPr><w:t>");
            stringBuilder.Append(SecurityElement.Escape(new string(Characters.Select(c => c.Character).ToArray())));
            stringBuilder.Append("</w:t></w:r>");
            return stringBuilder.ToString();
        }

        private static readonly List<Tuple<Func<RunIQ, bool>, string>> WordMLProperties = new List<Tuple<Func<RunIQ, bool>, string>>
        {
            Tuple.Create<Func<RunIQ, bool>, string>(r => (r.FontStyle & eFontStyle.Bold) != 0, "<w:b/>"),
            Tuple.Create<Func<RunIQ, bool>, string>(r => (r.FontStyle & eFontStyle.Italic) != 0, "<w:i/>"),
            Tuple.Create<Func<RunIQ, bool>, string>(r => (r.FontEffect & eFontEffect.Strikethrough) != 0, "<w:strike/>"),
            Tuple.Create<Func<RunIQ, bool>, string>(r => (r.FontEffect & eFontEffect.SmallCaps) != 0, "<w:smallCaps/>"),
            Tuple.Create<Func<RunIQ, bool>, string>(r => (r.FontEffect & eFontEffect.AllCaps) != 0, "<w:caps/>"),
            Tuple.Create<Func<RunIQ, bool>, string>(r => (r.FontEffect & eFontEffect.Superscript) != 0, "<w:vertAlign w:val=\"superscript\"/>"),
            Tuple.Create<Func<RunIQ, bool>, string>(r => (r.FontEffect & eFontEffect.Subscript) != 0, "<w:vertAlign w:val=\"subscript\"/>"),
            Tuple.Create<Func<RunIQ, bool>, string>(r => r.FontUnderlineStyle != eFontUnderlineStyle.None && r.FontUnderlineStyle != eFontUnderlineStyle.WORD_NONE, "<w:u w:val=\"single\"/>")
        };
    }

    /// <summary>
    /// CLASS: TextExtendedIQ
    /// USAGE: A text as formatted characters.
    /// </summary>
    public class TextExtendedIQ
    {
        public TextExtendedIQ(string stringText, eCompareTypeSpacesHyphenes compareType)
        {
            CharacterList = (stringText ?? string.Empty).Select(c => new CharacterIQ(c, string.Empty, string.Empty, string.Empty, string.Empty, eFontEffect.None, eFontStyle.None, eFontUnderlineStyle.None)).ToList();
        }

        public TextExtendedIQ(List<CharacterIQ> listCharacters)
        {
            CharacterList = listCharacters;
        }

        public List<CharacterIQ> CharacterList { get; private set; }
    }
}
