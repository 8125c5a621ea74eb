using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Threading;
using Symenex.IQ.Build.Numbering;

namespace Symenex.IQ.Build
{
    /// <summary>
    /// The model of a document: its paragraphs by story, each made of sentences, words and characters.
    /// Word partition: a paragraph's words, in order, are its whole text, spaces, tabs and the
    /// paragraph mark included, so the sum of the lengths of the words before a word is the word's
    /// character offset in the paragraph. A word is
    /// - a run of letters and digits, where an apostrophe (' or ’) or a hyphen (-, HYPHEN_H, U+2011,
    ///   Word's optional hyphen U+001F) between two letters or digits, and a '.' or ',' between two digits, belong to the word
    ///   ("don't", "well-known", "A-12", "1.1", "1,000.50");
    /// - a run of spaces (' ' or no-break space);
    /// - otherwise one character: a punctuation mark, a tab, a line break, the paragraph mark.
    /// A sentence ends after '.', '!' or '?' (and any closing quotes or brackets right after it)
    /// followed by spaces, which stay with it, and then more text than the paragraph mark; not after
    /// the number typed at the start of the paragraph ("1. Scope") nor after a '.' that follows a
    /// single letter ("e.g.", "J. Smith"). The paragraph mark is the last word of the last sentence.
    /// Paragraph Ids are numbers as strings, unique in the model and kept for the paragraph's life.
    /// </summary>
    public partial class DocumentIQ : IDisposable
    {
        #region Constants

        public const char FIELD_CODE_START = '\u0013';
        public const char FIELD_CODE_END = '\u0015';
        public const char PARAGRAPH_END = '\r';
        public const char TAB = '\t';
        public const char CHARACTER_NULL = '\0';
        public const char SPACE = ' ';
        public const char HYPHEN_H = '\u001e';
        public const string TABLE_OBJECT_END = "\r\a";

        #endregion

        private readonly Dictionary<StoryType, PositionStory> _dictionaryStoryPositions = new Dictionary<StoryType, PositionStory>();
        private List<ParagraphIQ> _listStoriesParagraphsAll;
        private int _intLastParagraphId;

        public DocumentIQ()
        {
            StoriesParagraphs = new Dictionary<StoryType, List<ParagraphIQ>>();
            DictionaryParagraphId = new Dictionary<string, ParagraphIQ>();
            NumberingEngine = new NumberingEngine();
        }

        #region Properties and events

        /// <summary>
        /// The paragraphs of each story, in order; a story is there once it has had a paragraph.
        /// </summary>
        public Dictionary<StoryType, List<ParagraphIQ>> StoriesParagraphs { get; private set; }

        /// <summary>
        /// The paragraphs of all stories (main, footnotes, endnotes), in order. The list is a snapshot:
        /// inserting, deleting or moving a paragraph makes a new one.
        /// </summary>
        public List<ParagraphIQ> StoriesParagraphsAll
        {
            get
            {
                List<ParagraphIQ> listParagraphs = _listStoriesParagraphsAll;
                if (listParagraphs == null)
                {
                    listParagraphs = StoriesParagraphs.OrderBy(pair => pair.Key).SelectMany(pair => pair.Value).ToList();
                    _listStoriesParagraphsAll = listParagraphs;
                }
                return listParagraphs;
            }
        }

        /// <summary>
        /// The paragraphs by Id. InsertTextIQ fills it; who calls InsertParagraph adds the new paragraph.
        /// </summary>
        public Dictionary<string, ParagraphIQ> DictionaryParagraphId { get; private set; }

        public NumberingEngine NumberingEngine { get; private set; }

        public DataObjectIQ DataObjectIQ { get; set; }

        public event IQ_ActionRequestInfo IQActionRequest;
        public event IQ_GuiActionRequest IQGuiActionRequest;

        #endregion

        #region Building

        /// <summary>
        /// Appends a paragraph to the TextIQ's story for each entry of its MapText, in order, and
        /// takes the TextIQ's numbering and styles definitions. The model is built on the calling
        /// thread; dispatcher is not used and may be null.
        /// </summary>
        public void InsertTextIQ(TextIQ textIQ, Dispatcher dispatcher)
        {
            StoryType storyType = textIQ.StoryType == StoryType.Undefined ? StoryType.Main : textIQ.StoryType;
            NumberingEngine.NumberingFactory = textIQ.NumberingFactory;
            foreach (int intIndex in textIQ.MapText.Keys.OrderBy(k => k).ToList())
            {
                textIQ.SetParagraphIndex(intIndex, storyType);
                List<ParagraphIQ> listParagraphs;
                ParagraphIQ paragraph = InsertParagraph(storyType, StoriesParagraphs.TryGetValue(storyType, out listParagraphs) ? listParagraphs.Count : 0);
                DictionaryParagraphId.Add(paragraph.Position.Id, paragraph);
                BuildParagraph(paragraph, textIQ);
            }
        }

        /// <summary>
        /// Rebuilds the paragraph from the paragraph textIQ is set to (SetParagraphIndex); returns the
        /// paragraphs changed. dispatcher is not used and may be null.
        /// </summary>
        public IEnumerable<ParagraphIQ> ChangeParagraphTextIQ(ParagraphIQ paragraph, TextIQ textIQ, Dispatcher dispatcher)
        {
            if (paragraph == null || paragraph.Document != this || textIQ.ParagraphText == null)
            {
                return new ParagraphIQ[0];
            }
            BuildParagraph(paragraph, textIQ);
            return new[] { paragraph };
        }

        private void BuildParagraph(ParagraphIQ paragraph, TextIQ textIQ)
        {
            string stringText = textIQ.ParagraphText;
            if (stringText.Length == 0 || stringText[stringText.Length - 1] != PARAGRAPH_END)
            {
                stringText += PARAGRAPH_END;
            }
            paragraph.Clear();
            paragraph.TextIQ = textIQ.CreateParagraphTextIQ();
            paragraph.TableCell = textIQ.ParagraphTableCell;
            paragraph.Tabs = textIQ.ParagraphTabs;
            paragraph.StyleId = textIQ.ParagraphStyleId;
            paragraph.Indent = textIQ.ParagraphIndent;
            paragraph.Justification = textIQ.ParagraphJustification;
            paragraph.TrackChangesDeletedCorrections = textIQ.ParagraphDeletedCorrections;
            NumberingElement numberingElement = textIQ.ParagraphNumberingElement;
            if (numberingElement != null)
            {
                NumberingEngine.NumberingElements[paragraph] = numberingElement;
            }
            else
            {
                NumberingEngine.NumberingElements.Remove(paragraph);
            }

            int intTokenLength = TextIQ.GetNumberingTokenLength(stringText, textIQ.NumberingKeyWords);
            paragraph.NumberingPattern = intTokenLength > 0;
            SentenceIQ sentence = paragraph.InsertSentence(paragraph.Position.StoryType, 0);
            List<int[]> listWords = SplitWords(stringText);
            bool boolSentenceEnd = false, boolSpaced = false;
            for (int i = 0; i < listWords.Count; i++)
            {
                int intStart = listWords[i][0], intLength = listWords[i][1];
                char c = stringText[intStart];
                if (c == SPACE || c == '\u00a0')
                {
                    boolSpaced = boolSentenceEnd;
                }
                else
                {
                    if (boolSentenceEnd && boolSpaced && i < listWords.Count - 1)
                    {
                        sentence = paragraph.InsertSentence(paragraph.Position.StoryType, paragraph.Sentences.Count);
                    }
                    boolSentenceEnd = boolSentenceEnd && !boolSpaced && "\"')]\u201d\u2019".IndexOf(c) >= 0;
                    boolSpaced = false;
                }
                WordIQ word = sentence.InsertWord(sentence.Words.Count, paragraph.WordsAll.Count);
                for (int j = intStart; j < intStart + intLength; j++)
                {
                    textIQ.AddCharacter(word, stringText[j], j);
                }
                eWordType wordType = word.WordType;
                word.NumberingPattern = intStart < intTokenLength && wordType != eWordType.SPACE && wordType != eWordType.PARAGRAPH;
                if (wordType == eWordType.SENTENCE && intStart >= intTokenLength
                    && !(c == '.' && i > 0 && listWords[i - 1][1] == 1 && char.IsLetter(stringText[intStart - 1])))
                {
                    boolSentenceEnd = true;
                }
            }
        }

        /// <summary>
        /// [start, length] of each word of text (see the class summary).
        /// </summary>
        private static List<int[]> SplitWords(string text)
        {
            List<int[]> listWords = new List<int[]>();
            int i = 0;
            while (i < text.Length)
            {
                int intStart = i;
                char c = text[i++];
                if (char.IsLetterOrDigit(c))
                {
                    while (i < text.Length && (char.IsLetterOrDigit(text[i])
                        || (i + 1 < text.Length && char.IsLetterOrDigit(text[i + 1]) && ("'\u2019-\u2011\u001f" + HYPHEN_H).IndexOf(text[i]) >= 0)
                        || (i + 1 < text.Length && char.IsDigit(text[i + 1]) && char.IsDigit(text[i - 1]) && (text[i] == '.' || text[i] == ','))))
                    {
                        i += char.IsLetterOrDigit(text[i]) ? 1 : 2;
                    }
                }
                else if (c == SPACE || c == '\u00a0')
                {
                    while (i < text.Length && (text[i] == SPACE || text[i] == '\u00a0'))
                    {
                        i++;
                    }
                }
                listWords.Add(new[] { intStart, i - intStart });
            }
            return listWords;
        }

        #endregion

        #region Paragraphs

        public ParagraphIQ InsertParagraph(StoryType storyType, int index)
        {
            return InsertParagraph(storyType, index, null);
        }

        /// <summary>
        /// Adds an empty paragraph at index of the story, with the Id given or a new one, and links it
        /// to its neighbours. It is not added to DictionaryParagraphId.
        /// </summary>
        public ParagraphIQ InsertParagraph(StoryType storyType, int index, string id)
        {
            storyType = storyType == StoryType.Undefined ? StoryType.Main : storyType;
            List<ParagraphIQ> listParagraphs;
            PositionStory positionStory;
            if (!StoriesParagraphs.TryGetValue(storyType, out listParagraphs))
            {
                StoriesParagraphs.Add(storyType, listParagraphs = new List<ParagraphIQ>());
            }
            if (!_dictionaryStoryPositions.TryGetValue(storyType, out positionStory))
            {
                _dictionaryStoryPositions.Add(storyType, positionStory = new PositionStory(storyType));
            }
            int intId;
            if (string.IsNullOrEmpty(id))
            {
                do
                {
                    id = (++_intLastParagraphId).ToString(CultureInfo.InvariantCulture);
                }
                while (DictionaryParagraphId.ContainsKey(id));
            }
            else if (int.TryParse(id, NumberStyles.None, CultureInfo.InvariantCulture, out intId) && intId > _intLastParagraphId)
            {
                _intLastParagraphId = intId;
            }
            index = Math.Max(0, Math.Min(index, listParagraphs.Count));
            ParagraphIQ paragraph = new ParagraphIQ(this, new PositionParagraph(positionStory, index) { Id = id });
            listParagraphs.Insert(index, paragraph);
            Reindex(listParagraphs, index - 1, index);
            return paragraph;
        }

        /// <summary>
        /// Takes the paragraph at paragraphIndex out of the story and of DictionaryParagraphId and
        /// links its neighbours; the paragraph's Document becomes null.
        /// </summary>
        public void DeleteParagraph(StoryType storyType, int paragraphIndex)
        {
            List<ParagraphIQ> listParagraphs;
            ParagraphIQ paragraphById;
            if (!StoriesParagraphs.TryGetValue(storyType, out listParagraphs) || paragraphIndex < 0 || paragraphIndex >= listParagraphs.Count)
            {
                return;
            }
            ParagraphIQ paragraph = listParagraphs[paragraphIndex];
            listParagraphs.RemoveAt(paragraphIndex);
            Reindex(listParagraphs, paragraphIndex - 1, paragraphIndex - 1);
            if (DictionaryParagraphId.TryGetValue(paragraph.Position.Id, out paragraphById) && paragraphById == paragraph)
            {
                DictionaryParagraphId.Remove(paragraph.Position.Id);
            }
            NumberingEngine.NumberingElements.Remove(paragraph);
            paragraph.Document = null;
            paragraph.PreviousParagraph = null;
            paragraph.NextParagraph = null;
        }

        /// <summary>
        /// Moves the paragraph at fromIndex so that it comes right after the paragraph now at
        /// toIndex - 1 (toIndex counts the paragraph itself when it is before), then links the
        /// paragraphs again.
        /// </summary>
        public void MoveParagraph(StoryType storyType, int fromIndex, int toIndex)
        {
            List<ParagraphIQ> listParagraphs;
            if (!StoriesParagraphs.TryGetValue(storyType, out listParagraphs) || fromIndex < 0 || fromIndex >= listParagraphs.Count)
            {
                return;
            }
            int intTarget = Math.Max(0, Math.Min(fromIndex < toIndex ? toIndex - 1 : toIndex, listParagraphs.Count - 1));
            if (intTarget == fromIndex)
            {
                return;
            }
            ParagraphIQ paragraph = listParagraphs[fromIndex];
            listParagraphs.RemoveAt(fromIndex);
            listParagraphs.Insert(intTarget, paragraph);
            Reindex(listParagraphs, Math.Min(fromIndex, intTarget) - 1, Math.Max(fromIndex, intTarget));
        }

        /// <summary>
        /// Makes next follow previous; either may be null (start or end of the story).
        /// </summary>
        public static void LinkParagraphs(ParagraphIQ previous, ParagraphIQ next)
        {
            if (previous != null)
            {
                previous.NextParagraph = next;
            }
            if (next != null)
            {
                next.PreviousParagraph = previous;
            }
        }

        /// <summary>
        /// Sets the indexes from firstLink + 1 on and links each paragraph i to i + 1 for i from
        /// firstLink to lastLink (outside the list: null); the StoriesParagraphsAll snapshot is renewed.
        /// </summary>
        private void Reindex(List<ParagraphIQ> listParagraphs, int firstLink, int lastLink)
        {
            for (int i = Math.Max(0, firstLink + 1); i < listParagraphs.Count; i++)
            {
                listParagraphs[i].Position.ParagraphIndex = i;
            }
            for (int i = firstLink; i <= lastLink; i++)
            {
                LinkParagraphs(i >= 0 && i < listParagraphs.Count ? listParagraphs[i] : null, i + 1 >= 0 && i + 1 < listParagraphs.Count ? listParagraphs[i + 1] : null);
            }
            _listStoriesParagraphsAll = null;
        }

        /// <summary>
        /// Orders paragraphs by story, then by index in the story.
        /// </summary>
        public static Comparison<ParagraphIQ> GetCompareParagraphsPosition()
        {
            Func<ParagraphIQ, int> key = p => p == null || p.Position == null ? -1 : p.Position.ParagraphPositionHash;
            return (paragraph1, paragraph2) => key(paragraph1).CompareTo(key(paragraph2));
        }

        /// <summary>
        /// From word, goes through the paragraph's words towards its start (direction &gt; 0) or its
        /// end (direction &lt;= 0), over spaces, punctuation and marks, to the first numeric word; null
        /// when a word of letters comes first. The words gone over are added to words.
        /// </summary>
        public static WordIQ SlideToNumberSameParagraph(WordIQ word, List<WordIQ> words, int direction)
        {
            for (WordIQ wordCurrent = word; wordCurrent != null; wordCurrent = direction > 0 ? wordCurrent.PreviousParagraphWord : wordCurrent.NextParagraphWord)
            {
                if (wordCurrent.Numeric)
                {
                    return wordCurrent;
                }
                if (wordCurrent.WordType == eWordType.WORD)
                {
                    return null;
                }
                words.Add(wordCurrent);
            }
            return null;
        }

        #endregion

        /// <summary>
        /// Hands the request to the IQActionRequest handlers; they answer in e.Data.
        /// </summary>
        public void InformationRequest(IQEventArgs e)
        {
            IQ_ActionRequestInfo handler = IQActionRequest;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public void Dispose()
        {
            foreach (ParagraphIQ paragraph in StoriesParagraphs.Values.SelectMany(l => l))
            {
                paragraph.Document = null;
            }
            StoriesParagraphs.Clear();
            DictionaryParagraphId.Clear();
            NumberingEngine.NumberingElements.Clear();
            _listStoriesParagraphsAll = null;
            IQActionRequest = null;
            IQGuiActionRequest = null;
        }
    }
}
