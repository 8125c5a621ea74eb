/*
 * Routes keyboard, selection and formatting events from the Word application event source into
 * selection processing and timer control for ExtensionWord. ConnectApplicationEvents subscribes a
 * fixed set of handlers, and DisconnectApplicationEvents removes the same set before
 * disconnecting. Most handlers funnel into RunProcessSelectionChange, which runs
 * ProcessSelectionChange on a captured Dispatcher. Others only set the CtrlA, CtrlV or CtrlZ
 * flags, stop _timerProcessData, or turn off IsSynchActive. UntieParagraphs and its undo and redo
 * helpers edit the document while _appEvents.IsIgnoreEvents is true, so their own edits do not
 * re-enter these handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Office.Interop.Word;
using Symenex.Helpers;
using Symenex.Helpers.Events.Arguments;
using Symenex.Helpers.Interfaces;
using Symenex.IQ.Build;
using Symenex.IQ.Extensions.ApplicationEvents;
using Application = Microsoft.Office.Interop.Word.Application;
using DataObject = System.Windows.DataObject;
using Document = Microsoft.Office.Interop.Word.Document;
using MessageBox = System.Windows.MessageBox;
using Rectangle = Microsoft.Office.Interop.Word.Rectangle;

namespace Symenex.IQ.Extensions
{
    public partial class ExtensionWord : IWordRangeHelper, IDisposable, INotifyPropertyChanged, ICloseable
    {
        private static int _intMaxLengthDescription = 150;
        public static int MAX_ADDRESS_WIDTH = 40;
        public static string WORDS_IGNORED = @"Words Ignored";
        private static int _linkedId = 1;

        private delegate void DelegateSetIsSynchActive(bool boolValue);

        private delegate void SynchronizePanelDelegate(int intMilliseconds);


        #region Events Methods

        private void UntieParagraphs(Range range)
        {
            // Set before editing so that the Ctrl+Z and Ctrl+Y handlers know to replay this edit
            // through Undo and Redo.
            _hadUntiedParagraph = true;
            // Events are suppressed while the paragraph mark is inserted and removed, so these
            // edits do not trigger the selection handlers.
            _appEvents.IsIgnoreEvents = true;
            // When the version string contains "12.", the two edits are made without a custom undo
            // record.
            if (_word.Version.Contains("12."))
                UntieParagraphsBlinkParagraph(range);
            else
            {
                // Otherwise the insert and delete are grouped into one custom undo record named
                // "New paragraph". StartCustomRecord and EndCustomRecord must stay paired around
                // both edits.
                UndoRecord undoRecord = _word.UndoRecord;
                undoRecord.StartCustomRecord("New paragraph");
                UntieParagraphsBlinkParagraph(range);
                undoRecord.EndCustomRecord();
            }
            _appEvents.IsIgnoreEvents = false;
        }

        /// <summary>
        /// Inserts a paragraph mark after the range, then deletes the whole range of the paragraph
        /// that follows the range's first paragraph.
        /// </summary>
        private static void UntieParagraphsBlinkParagraph(Range range)
        {
            range.InsertParagraphAfter();
            Paragraph paragraph = range.Paragraphs.First;
            Paragraph paragraphNext = paragraph.Next();
            Range rangeOfNextParagraph = paragraphNext.Range;
            rangeOfNextParagraph.Delete();
        }

        private delegate void DelegateCreateNavigationMapsBasedOnParagraphIds(Document document, DocumentIQ documentIQ, Dictionary<string, Paragraph> dictionaryWordParagraphById, Dispatcher dispatcher);
        private void UndoUntieParagraphs()
        {
            _appEvents.IsIgnoreEvents = true;
            _document.Undo();
            // Without the custom record, the insert and delete sit in separate undo entries, so a
            // second Undo is needed to revert both.
            if (_word.Version.Contains("12."))
                _document.Undo();
            _appEvents.IsIgnoreEvents = false;

        }

        private void RedoUntieParagraphs()
        {
            _appEvents.IsIgnoreEvents = true;
            _document.Redo();
            // Mirrors the undo path: the second Redo replays the other of the two separately
            // recorded edits.
            if (_word.Version.Contains("12."))
                _document.Redo();
            _appEvents.IsIgnoreEvents = false;
        }

        /// <summary>
        /// Drops null arguments and does nothing while the document is protected. The first call
        /// captures Dispatcher.CurrentDispatcher, so the thread of that call becomes the one
        /// ProcessSelectionChange runs on. Later calls from other threads are marshalled with a
        /// blocking Invoke, so the caller waits until processing ends.
        /// </summary>
        private void RunProcessSelectionChange(ApplicationEventArgs args)
        {
            if (args == null)
                return;
            if (IsDocumentProtected)
                return;
            if (_dispatcher == null)
                _dispatcher = Dispatcher.CurrentDispatcher;
            if (_dispatcher.CheckAccess())
                ProcessSelectionChange(args);
            else _dispatcher.Invoke(new Action(() => ProcessSelectionChange(args)));
        }


        /// <summary>
        /// Calls to this method are compiled out unless the DEBUG symbol is defined.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        private void DebugPrintParagraphs(List<string> paragraphs)
        {
            foreach (string paragraph in paragraphs)
            {
            }
        }

        private void _appEvents_OnSelectionChanged(object sender, ApplicationEventArgs e)
        {
            // A pending Ctrl+A suppresses exactly one selection change, because the flag is
            // cleared whether or not processing ran.
            if (!CtrlA) RunProcessSelectionChange(e);
            CtrlA = false;
        }

        private void _appEvents_OnTextFormatted(object sender, ApplicationEventArgs e)
        {
            // RunProcessSelectionChange runs synchronously, either directly or through Invoke. So
            // the force flag is still true while ProcessSelectionChange executes, and false again
            // afterwards.
            _boolParagraphForceProcessing = true;
            RunProcessSelectionChange(e);
            _boolParagraphForceProcessing = false;
        }

        private void _appEvents_OnEnterKeyPressed(object sender, ApplicationEventArgs e)
        {
            RunProcessSelectionChange(e);
        }


        private void _appEvents_OnLiteralKeyDown(object sender, ApplicationEventArgs e)
        {
            RunProcessSelectionChange(e);
        }

        private void _appEvents_OnOtherKeyPressed(object sender, ApplicationEventArgs e)
        {
            RunProcessSelectionChange(e);
        }

        private void _appEvents_OnKeyPressedOutsideDocument(object sender, EventArgs eventArgs)
        {
            if (_timerProcessData != null)
                _timerProcessData.Stop();
        }

        private void _appEvents_OnKeyboardTrackingRestarted(object sender, EventArgs eventArgs)
        {
            // The timer is stopped unless a Ctrl+A is pending, and CtrlA is cleared either way.
            // The Ctrl+A flag is therefore consumed by whichever arrives first, this event or
            // SelectionChanged.
            if (_timerProcessData != null && !CtrlA)
                _timerProcessData.Stop();
            CtrlA = false;
        }

        private void _appEvents_OnCtrlVPressed(object sender, EventArgs e)
        {
            CtrlV = true;
        }

        /// <summary>
        /// When a paragraph was untied, Ctrl+Z also reverts that edit. The flag is never cleared
        /// once set.
        /// </summary>
        private void _appEvents_OnCtrlZPressed(object sender, ApplicationEventArgs e)
        {
            CtrlZ = true;
            if (_hadUntiedParagraph)
                UndoUntieParagraphs();
        }

        /// <summary>
        /// Replays the untie edit with Redo only if an untie has happened at least once in this
        /// instance.
        /// </summary>
        private void _appEvents_OnCtrlYPressed(object sender, ApplicationEventArgs e)
        {
            if (_hadUntiedParagraph)
                RedoUntieParagraphs();
        }

        private void _appEvents_OnCtrlAPressed(object sender, EventArgs e)
        {
            CtrlA = true;
        }

        private void _appEvents_OnWindowOrPanelOpened(object sender, EventArgs e)
        {
            if (_timerProcessData != null)
                _timerProcessData.Stop();
        }

        private void _appEvents_OnBreakingEventOccured(object sender, EventArgs e)
        {
            // Turns synchronization off; nothing in these handlers turns it back on.
            IsSynchActive = false;
        }
        #endregion
        /// <summary>
        /// Does nothing when _appEvents is null, which leaves _isConnectedToApplicationEvents
        /// unchanged. Connect runs before the handlers are attached. Calling this twice without a
        /// disconnect in between attaches each handler a second time, so each event would then be
        /// handled twice.
        /// </summary>
        private void ConnectApplicationEvents()
        {
            if (_appEvents != null)
            {
                _appEvents.Connect();
                _appEvents.SelectionChanged += _appEvents_OnSelectionChanged;
                _appEvents.TextFormatted += _appEvents_OnTextFormatted;
                _appEvents.CtrlVPressed += _appEvents_OnCtrlVPressed;
                _appEvents.CtrlZPressed += _appEvents_OnCtrlZPressed;
                _appEvents.CtrlYPressed += _appEvents_OnCtrlYPressed;
                _appEvents.CtrlAPressed += _appEvents_OnCtrlAPressed;
                _appEvents.EnterKeyPressed += _appEvents_OnEnterKeyPressed;
                _appEvents.LiteralKeyDown += _appEvents_OnLiteralKeyDown;
                _appEvents.OtherKeyPressed += _appEvents_OnOtherKeyPressed;

                _appEvents.KeyPressedOutsideDocument += _appEvents_OnKeyPressedOutsideDocument;
                _appEvents.KeyboardTrackingRestarted += _appEvents_OnKeyboardTrackingRestarted;

                _appEvents.WindowOrPanelOpened += _appEvents_OnWindowOrPanelOpened;
                _appEvents.BreakingEventOccured += _appEvents_OnBreakingEventOccured;

                _isConnectedToApplicationEvents = true;
            }
        }

        /// <summary>
        /// Removes exactly the handlers ConnectApplicationEvents added. It then clears the
        /// connected flag and only afterwards calls Disconnect, so no handler is attached when the
        /// source disconnects.
        /// </summary>
        private void DisconnectApplicationEvents()
        {
            if (_appEvents != null)
            {

                if (_appEvents != null)
                {
                    _appEvents.SelectionChanged -= _appEvents_OnSelectionChanged;
                    _appEvents.TextFormatted -= _appEvents_OnTextFormatted;
                    _appEvents.CtrlVPressed -= _appEvents_OnCtrlVPressed;
                    _appEvents.CtrlZPressed -= _appEvents_OnCtrlZPressed;
                    _appEvents.CtrlYPressed -= _appEvents_OnCtrlYPressed;
                    _appEvents.CtrlAPressed -= _appEvents_OnCtrlAPressed;
                    _appEvents.EnterKeyPressed -= _appEvents_OnEnterKeyPressed;
                    _appEvents.LiteralKeyDown -= _appEvents_OnLiteralKeyDown;
                    _appEvents.OtherKeyPressed -= _appEvents_OnOtherKeyPressed;

                    _appEvents.KeyPressedOutsideDocument -= _appEvents_OnKeyPressedOutsideDocument;
                    _appEvents.KeyboardTrackingRestarted -= _appEvents_OnKeyboardTrackingRestarted;

                    _appEvents.WindowOrPanelOpened -= _appEvents_OnWindowOrPanelOpened;
                    _appEvents.BreakingEventOccured -= _appEvents_OnBreakingEventOccured;

                    _isConnectedToApplicationEvents = false;
                    _appEvents.Disconnect();
                }

            }
        }
    }

}
