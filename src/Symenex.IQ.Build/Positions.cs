namespace Symenex.IQ.Build
{
    /// <summary>
    /// The story a position is in.
    /// </summary>
    public class PositionStory
    {
        public PositionStory(StoryType storyType)
        {
            StoryType = storyType;
        }

        public StoryType StoryType { get; private set; }
    }

    /// <summary>
    /// A paragraph's place: its story, its index in the story and its Id. A model paragraph keeps
    /// one PositionParagraph for its life (its index follows inserts, deletes and moves); its
    /// sentences' and words' positions point at it.
    /// </summary>
    public class PositionParagraph
    {
        public PositionParagraph(PositionStory storyPosition, int paragraphIndex)
        {
            StoryPosition = storyPosition;
            ParagraphIndex = paragraphIndex;
        }

        public PositionStory StoryPosition { get; private set; }

        /// <summary>
        /// The paragraph's Id (the key of DocumentIQ.DictionaryParagraphId and the Word paragraph's ID).
        /// </summary>
        public string Id { get; internal set; }

        public int ParagraphIndex { get; internal set; }

        public StoryType StoryType
        {
            get { return StoryPosition != null ? StoryPosition.StoryType : StoryType.Undefined; }
        }

        /// <summary>
        /// A number for the position, unique over the stories: the story in the high bits and the index.
        /// </summary>
        public int ParagraphPositionHash
        {
            get { return ((int)StoryType << 24) + ParagraphIndex; }
        }
    }

    /// <summary>
    /// A sentence's place: its paragraph and its index in the paragraph.
    /// </summary>
    public class PositionSentence
    {
        public PositionSentence(PositionParagraph paragraphPosition, int sentenceIndex)
        {
            ParagraphPosition = paragraphPosition;
            SentenceIndex = sentenceIndex;
        }

        public PositionParagraph ParagraphPosition { get; private set; }

        public int SentenceIndex { get; internal set; }
    }

    /// <summary>
    /// A word's place: its sentence and its index in the sentence. Id, StoryType, StoryPosition,
    /// SentenceIndex and ParagraphIndex are those of the sentence and paragraph positions; setting
    /// Id sets the paragraph position's Id.
    /// </summary>
    public class PositionWord
    {
        public PositionWord(PositionSentence sentencePosition, int wordIndex)
        {
            SentencePosition = sentencePosition;
            WordIndex = wordIndex;
        }

        public PositionSentence SentencePosition { get; private set; }

        public int WordIndex { get; internal set; }

        public string Id
        {
            get { return SentencePosition.ParagraphPosition.Id; }
            set { SentencePosition.ParagraphPosition.Id = value; }
        }

        public StoryType StoryType
        {
            get { return SentencePosition.ParagraphPosition.StoryType; }
        }

        public PositionStory StoryPosition
        {
            get { return SentencePosition.ParagraphPosition.StoryPosition; }
        }

        public int SentenceIndex
        {
            get { return SentencePosition.SentenceIndex; }
        }

        public int ParagraphIndex
        {
            get { return SentencePosition.ParagraphPosition.ParagraphIndex; }
        }
    }

    /// <summary>
    /// The table cell a paragraph is in: the table's number in the document (from 1, in order) and
    /// the cell's row and column (from 0).
    /// </summary>
    public class TableCell
    {
        public TableCell(int tableId, int row, int column)
        {
            TableId = tableId;
            Row = row;
            Column = column;
        }

        public int TableId { get; private set; }
        public int Row { get; private set; }
        public int Column { get; private set; }
    }

    /// <summary>
    /// A tab stop (w:tabs/w:tab): its alignment as Word writes it ("left", "center", "right",
    /// "decimal", "bar") and its position in points.
    /// </summary>
    public class TabIQ
    {
        public TabIQ(string adjustment, float position)
        {
            Adjustment = adjustment;
            Position = position;
        }

        public string Adjustment { get; private set; }
        public float Position { get; private set; }
    }
}
