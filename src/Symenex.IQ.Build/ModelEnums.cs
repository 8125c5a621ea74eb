using System;

namespace Symenex.IQ.Build
{
    /// <summary>
    /// The story of the document a paragraph belongs to (the key of DocumentIQ.StoriesParagraphs).
    /// The code names each story in several ways; the names of one story are aliases with the same value.
    /// </summary>
    public enum StoryType
    {
        Undefined = 0,
        Main = 1,
        Body = Main,
        MainWordBody = Main,
        Footnote = 2,
        Footnotes = Footnote,
        FootNote = Footnote,
        footnote = Footnote,
        Endnote = 3,
        Endnotes = Endnote,
        EndNote = Endnote,
        endnote = Endnote
    }

    /// <summary>
    /// The kind of a word of the model, from its first character: letters and digits (WORD), a run
    /// of spaces (SPACE), a sentence end . ! ? (SENTENCE), a tab, line break or paragraph mark
    /// (PARAGRAPH), or any other single character (PUNCTUATION).
    /// </summary>
    public enum eWordType
    {
        WORD,
        SPACE,
        PUNCTUATION,
        SENTENCE,
        PARAGRAPH
    }

    /// <summary>
    /// Font effects of a character (w:rPr strike, dstrike, vertAlign, caps, smallCaps, vanish).
    /// </summary>
    [Flags]
    public enum eFontEffect
    {
        None = 0,
        Strikethrough = 1,
        DoubleStrikethrough = 2,
        Superscript = 4,
        Subscript = 8,
        AllCaps = 16,
        SmallCaps = 32,
        Hidden = 64
    }

    /// <summary>
    /// Font style of a character (w:rPr b, i).
    /// </summary>
    [Flags]
    public enum eFontStyle
    {
        None = 0,
        Bold = 1,
        Italic = 2
    }

    /// <summary>
    /// Underline of a character, named after the w:u values; None and WORD_NONE both mean no underline.
    /// </summary>
    public enum eFontUnderlineStyle
    {
        None = 0,
        WORD_NONE = None,
        Single,
        Words,
        Double,
        Thick,
        Dotted,
        Dash,
        Wave
    }

    /// <summary>
    /// Tracked change a character is part of (w:ins / w:moveTo, w:del / w:moveFrom).
    /// </summary>
    public enum eTrackChanges
    {
        None,
        Inserted,
        Deleted
    }

    /// <summary>
    /// Whether a character belongs to a field: No, its code (shown field codes) or its result.
    /// </summary>
    public enum eFieldCode
    {
        No,
        Code,
        Result
    }

    /// <summary>
    /// Paragraph alignment (w:jc).
    /// </summary>
    public enum eJustfication
    {
        Left,
        Center,
        Right,
        Both
    }
}
