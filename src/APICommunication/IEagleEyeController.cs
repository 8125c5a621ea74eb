namespace Symenex.IQ.Extensions.APICommunication
{
    using System;

    using Microsoft.Office.Interop.Word;

    /// <summary>
    /// Interface for a controller that is used from JavaScript.
    /// </summary>
    public interface IEagleEyeController
    {
        /// <summary>
        /// Raised when teh synchronized status changed.
        /// </summary>
        event Action<bool> SynchStatusChanged;

        /// <summary>
        /// Switches the document changes watching mode.
        /// </summary>
        /// <param name="param">
        /// JSON containing commat-delimited "true" or "false" flags (for example, "true,false,false";
        /// turns watching changes on in synch doc, leaves other modes as they are)
        /// </param>
        void SwitchChangesWatching(object param);

        /// <summary>
        /// Gets the status of the synchronization between js layers.
        /// </summary>
        bool SynchStatus { get; }

        /// <summary>
        /// Gets the document.
        /// </summary>
        Document Document { get; }

        /// <summary>
        /// Shows the settings.
        /// </summary>
        /// <param name="param">
        /// The parameter.
        /// </param>
        void ShowSettings(string param);

        /// <summary>
        /// Gets whether the settings are enabled.
        /// </summary>
        /// <returns>
        /// True if the settings are enabled.
        /// </returns>
        bool GetAreSettingsEnabled();

        /// <summary>
        /// Navigates to an object.
        /// </summary>
        /// <param name="param">
        /// The parameter.
        /// </param>
        void NavigateToObject(object param);

        /// <summary>
        /// Focuses the document.
        /// </summary>
        void FocusDocument();

        /// <summary>
        /// Replaces one value with another.
        /// </summary>
        /// <param name="replaceThis">
        /// The value to replace.
        /// </param>
        /// <param name="replaceWith">
        /// The replacement value.
        /// </param>
        void Replace(object replaceThis, object replaceWith);
    }
}
