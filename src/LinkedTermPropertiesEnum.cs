namespace Symenex.IQ.Extensions
{
    /// <summary>
    /// Properties of linked term that determine ui view of terms in Linked Documents panel.
    /// </summary>
    public enum LinkedTermPropertiesEnum
    {
        /// <summary>
        /// <see cref="LinkedDocumentPropertiesEnum.WordInstanceId"/>
        /// </summary>
        WordInstanceId,

        /// <summary>
        /// <see cref="LinkedDocumentPropertiesEnum.FileNameAdjusted"/>
        /// </summary>
        FileNameAdjusted,

        /// <summary>
        /// Represent the term backing's <see cref="IQ.Build.Document.Caption"/>.
        /// </summary>
        FileCaption,

        /// <summary>
        /// Determines is the document row was part of multi-select when ui is rebuilt.
        /// </summary>
        Selected,

        /// <summary>
        /// Represent the term backing's Document.Filename.
        /// </summary>
        FileID,

        /// <summary>
        /// Represent the term backing's <see cref="IQ.Build.TermIQ.TermPrefix"/>.
        /// </summary>
        TermPrefix,

        /// <summary>
        /// Represent the term backing's <see cref="IQ.Build.TermIQ.TermText"/>.
        /// </summary>
        TermText,

        /// <summary>
        /// Determines is that text is the only term in the row.
        /// </summary>
        TermTextAll,

        /// <summary>
        /// Represent the term backing's <see cref="IQ.Build.TermIQ.TermSuffix"/>.
        /// </summary>
        TermSuffix,

        /// <summary>
        /// Represent the term backing's <see cref="IQ.Build.DocumentTerm.Identifier"/>.
        /// </summary>
        Identifier,

        /// <summary>
        /// Values are implicit and follow declaration order, so TermTextRun is 10 and
        /// TermTextRunAll is 11; inserting a member above shifts every later value.
        /// </summary>
        TermTextRun,

        /// <summary>
        /// Add new members after this one, so WordInstanceId 0, FileNameAdjusted 1 and Selected 3
        /// keep matching LinkedDocumentPropertiesEnum.
        /// </summary>
        TermTextRunAll
    }
}
