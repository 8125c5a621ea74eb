/*
 * Declares the contract for Word application activity: selection, formatting and keyboard events,
 * plus the previously selected paragraphs with their range bounds and story type. It also has
 * calls to connect, disconnect or reconnect, to block or unblock event raising, and to reset that
 * state.
 */
namespace Symenex.IQ.Extensions.ApplicationEvents
{
    using System;
    using System.Collections.Generic;

    using Microsoft.Office.Interop.Word;

    /// <summary>
    /// Interface responsible for application wide events setting and communication.
    /// </summary>
    public interface IApplicationEvents
    {
        string TextSelectedByApplication { get; set; }

        List<string> PreviouslySelectedParagraphs { get; set; }

        int PreviouslySelectedParagraphsRangeStart { get; set; }

        int PreviouslySelectedParagraphsRangeEnd { get; set; }

        WdStoryType PreviouslySelectedStoryType { get; set; }

        bool IsIgnoreEvents { get; set; }

        /// <summary>
        /// Events typed with ApplicationEventArgs carry event data. CtrlVPressed, CtrlAPressed and
        /// every event from KeyPressedOutsideDocument onward use plain EventHandler and carry no
        /// extra data.
        /// </summary>
        event EventHandler<ApplicationEventArgs> SelectionChanged;

        event EventHandler<ApplicationEventArgs> TextFormatted;

        event EventHandler CtrlVPressed;

        event EventHandler<ApplicationEventArgs> CtrlZPressed;

        event EventHandler<ApplicationEventArgs> CtrlYPressed;

        event EventHandler CtrlAPressed;

        event EventHandler<ApplicationEventArgs> EnterKeyPressed;

        event EventHandler<ApplicationEventArgs> LiteralKeyDown;

        event EventHandler<ApplicationEventArgs> OtherKeyPressed;
         
        event EventHandler KeyPressedOutsideDocument;

        event EventHandler KeyboardTrackingRestarted;

        event EventHandler WindowOrPanelOpened;

        event EventHandler BreakingEventOccured;

        void Connect();

        void Disconnect();

        void Reconnect();

        void ResetPreviouslySelectedParagraphs();

        void BlockRaisingEvents();

        void UnblockRaisingEvents();

        void Reset();
    }
}
