namespace Symenex.IQ.Extensions
{
    /// <summary>
    /// Properties of linked document.
    /// </summary>
    public enum LinkedDocumentPropertiesEnum
    {
        /// <summary>
        /// Word instance id.
        /// </summary>
        WordInstanceId,

        /// <summary>
        /// Adjusted file name.
        /// </summary>
        FileNameAdjusted,

        /// <summary>
        /// File id.
        /// </summary>
        FileId,

        /// <summary>
        /// Determines is the document row was part of multi-select when ui is rebuilt.
        /// </summary>
        Selected,
    }
}
