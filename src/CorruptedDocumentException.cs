/*
 * Exception type that carries, besides the message and inner exception, the name of the affected
 * document.
 */
using System;

namespace Symenex.IQ.Extensions
{
    public class CorruptedDocumentException : Exception
    {
        public CorruptedDocumentException() { }
        public CorruptedDocumentException(string message) : base(message) { }
        public CorruptedDocumentException(string message, Exception inner) : base(message, inner) { }

        /// <summary>
        /// Not set by any constructor; callers assign it separately.
        /// </summary>
        public string DocumentName { get; set; }
    }
}
