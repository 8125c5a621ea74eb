using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using Microsoft.Office.Interop.Word;

namespace Symenex.IQ.Extensions.ApplicationEvents
{
    /// <summary>
    /// CLASS: WordApplicationEvents
    /// USAGE: Word's events for the extension: selection changes (Word's WindowSelectionChange) and
    /// the keys typed in Word's window (a Win32 keyboard hook on the thread that connects, which is
    /// Word's). Each event with ApplicationEventArgs carries the current selection and the one of
    /// the previous event; the current selection then becomes the previous one, with its paragraph
    /// ids taken from the model through the Func given (first paragraph id, paragraph count).
    /// </summary>
    public class WordApplicationEvents : IApplicationEvents
    {
        #region Win32

        private const int WH_KEYBOARD = 2;
        private const int HC_ACTION = 0;
        private const int VK_RETURN = 0x0D, VK_SHIFT = 0x10, VK_CONTROL = 0x11, VK_MENU = 0x12, VK_CAPITAL = 0x14, VK_SPACE = 0x20;
        private const int VK_F1 = 0x70, VK_F7 = 0x76, VK_F9 = 0x78, VK_F12 = 0x7B;

        private delegate IntPtr KeyboardProc(int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "SetWindowsHookExW", SetLastError = true)]
        private static extern IntPtr SetWindowsHookEx(int idHook, KeyboardProc lpfn, IntPtr hMod, int dwThreadId);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool UnhookWindowsHookEx(IntPtr hhk);

        [DllImport("user32.dll")]
        private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern short GetKeyState(int nVirtKey);

        [DllImport("user32.dll")]
        private static extern int GetForegroundWindow();

        #endregion

        private readonly _Application _word;
        private readonly Dispatcher _dispatcher;
        private readonly int _activeWindowHandle;
        private readonly Func<string, int, List<string>> _getParagraphIdsByRange;
        /// <summary>
        /// Held in a field for as long as the hook is set, so the collector keeps the delegate that
        /// Windows calls.
        /// </summary>
        private readonly KeyboardProc _keyboardProc;
        private IntPtr _hookHandle = IntPtr.Zero;
        private bool _isConnected;
        private bool _isBlocked;
        private bool _wasKeyOutsideDocument;

        public WordApplicationEvents(_Application word, Dispatcher dispatcher, int activeWindowHandle, Func<string, int, List<string>> getParagraphIdsByRange)
        {
            _word = word;
            _dispatcher = dispatcher;
            _activeWindowHandle = activeWindowHandle;
            _getParagraphIdsByRange = getParagraphIdsByRange;
            _keyboardProc = OnKeyboardHook;
        }

        /// <summary>
        /// Text the add-in selected itself, with PreviouslySelectedParagraphsRange as its bounds; a
        /// selection event for exactly that text and range is the echo of it and is not raised.
        /// </summary>
        public string TextSelectedByApplication { get; set; }
        public List<string> PreviouslySelectedParagraphs { get; set; }
        public int PreviouslySelectedParagraphsRangeStart { get; set; }
        public int PreviouslySelectedParagraphsRangeEnd { get; set; }
        /// <summary>
        /// Kept by the subscriber, which compares it with each event's story; never set here.
        /// </summary>
        public WdStoryType PreviouslySelectedStoryType { get; set; }
        /// <summary>
        /// Set by callers around the edits and selections they make themselves; while true no event
        /// is raised and nothing is recorded.
        /// </summary>
        public bool IsIgnoreEvents { get; set; }

        public event EventHandler<ApplicationEventArgs> SelectionChanged;
        public event EventHandler<ApplicationEventArgs> TextFormatted;
        public event EventHandler CtrlVPressed;
        public event EventHandler<ApplicationEventArgs> CtrlZPressed;
        public event EventHandler<ApplicationEventArgs> CtrlYPressed;
        public event EventHandler CtrlAPressed;
        public event EventHandler<ApplicationEventArgs> EnterKeyPressed;
        public event EventHandler<ApplicationEventArgs> LiteralKeyDown;
        public event EventHandler<ApplicationEventArgs> OtherKeyPressed;
        public event EventHandler KeyPressedOutsideDocument;
        public event EventHandler KeyboardTrackingRestarted;
        public event EventHandler WindowOrPanelOpened;
        public event EventHandler BreakingEventOccured;

        #region Connection

        /// <summary>
        /// Subscribes to Word's WindowSelectionChange and sets the keyboard hook on the calling
        /// thread. A second call while connected does nothing.
        /// </summary>
        public void Connect()
        {
            if (_isConnected)
                return;
            ((ApplicationEvents2_Event)_word).WindowSelectionChange += Word_WindowSelectionChange;
            _hookHandle = SetWindowsHookEx(WH_KEYBOARD, _keyboardProc, IntPtr.Zero, AppDomain.GetCurrentThreadId());
            _isConnected = true;
        }

        public void Disconnect()
        {
            if (!_isConnected)
                return;
            ((ApplicationEvents2_Event)_word).WindowSelectionChange -= Word_WindowSelectionChange;
            if (_hookHandle != IntPtr.Zero)
                UnhookWindowsHookEx(_hookHandle);
            _hookHandle = IntPtr.Zero;
            _isConnected = false;
        }

        /// <summary>
        /// Connects afresh and tells subscribers that key tracking starts over.
        /// </summary>
        public void Reconnect()
        {
            Disconnect();
            Connect();
            _wasKeyOutsideDocument = false;
            Raise(KeyboardTrackingRestarted, false);
        }

        /// <summary>
        /// Stops raising events (sync switched off) until UnblockRaisingEvents; calls do not nest.
        /// </summary>
        public void BlockRaisingEvents()
        {
            _isBlocked = true;
        }

        public void UnblockRaisingEvents()
        {
            _isBlocked = false;
        }

        public void ResetPreviouslySelectedParagraphs()
        {
            PreviouslySelectedParagraphs = null;
        }

        /// <summary>
        /// Forgets everything recorded about earlier selections (a new document is being edited),
        /// as when new: no story either, so the next selection only records its story. The ignore
        /// and block flags stay as their owners set them.
        /// </summary>
        public void Reset()
        {
            TextSelectedByApplication = null;
            PreviouslySelectedParagraphs = null;
            PreviouslySelectedParagraphsRangeStart = 0;
            PreviouslySelectedParagraphsRangeEnd = 0;
            PreviouslySelectedStoryType = default(WdStoryType);
            _wasKeyOutsideDocument = false;
        }

        #endregion

        #region Word and keyboard

        private void Word_WindowSelectionChange(Selection Sel)
        {
            if (IsIgnoreEvents || _isBlocked)
                return;
            Range rangeSelection = Sel.Range;
            if (TextSelectedByApplication != null && rangeSelection.Start == PreviouslySelectedParagraphsRangeStart &&
                rangeSelection.End == PreviouslySelectedParagraphsRangeEnd && rangeSelection.Text == TextSelectedByApplication)
            {
                TextSelectedByApplication = null;
                return;
            }
            Dispatch(() => Raise(SelectionChanged, rangeSelection), false);
        }

        /// <summary>
        /// A thread keyboard hook: HC_ACTION with bit 31 of lParam clear is a key going down (auto
        /// repeats included), wParam its virtual-key code. The chain always continues, so Word
        /// gets every key.
        /// </summary>
        private IntPtr OnKeyboardHook(int nCode, IntPtr wParam, IntPtr lParam)
        {
            if (nCode == HC_ACTION && (lParam.ToInt64() & 0x80000000L) == 0)
            {
                try
                {
                    OnKeyDown(wParam.ToInt32());
                }
                catch (Exception)
                {
                    // An exception must not travel back into Word's message loop; the key is
                    // simply not tracked.
                }
            }
            return CallNextHookEx(_hookHandle, nCode, wParam, lParam);
        }

        /// <summary>
        /// Keys count only while the document window is the foreground window; others are
        /// reported as outside the document, and the next key inside restarts the tracking.
        /// Ctrl or Alt alone make a command key; Ctrl+Alt (AltGr) types a character.
        /// </summary>
        private void OnKeyDown(int intKey)
        {
            if (IsIgnoreEvents || _isBlocked)
                return;
            if (GetForegroundWindow() != _activeWindowHandle)
            {
                _wasKeyOutsideDocument = true;
                Raise(KeyPressedOutsideDocument, true);
                return;
            }
            if (_wasKeyOutsideDocument)
            {
                _wasKeyOutsideDocument = false;
                Raise(KeyboardTrackingRestarted, true);
            }
            if (intKey == VK_SHIFT || intKey == VK_CONTROL || intKey == VK_MENU || intKey == VK_CAPITAL || (intKey >= 0xA0 && intKey <= 0xA5))
                return; // a modifier alone changes nothing
            bool boolControl = GetKeyState(VK_CONTROL) < 0;
            bool boolCommand = boolControl != (GetKeyState(VK_MENU) < 0);
            if (boolCommand && boolControl)
            {
                switch (intKey)
                {
                    case 'V': Raise(CtrlVPressed, true); return;
                    case 'A': Raise(CtrlAPressed, true); return;
                    case 'Z': RaiseOnSelection(CtrlZPressed); return;
                    case 'Y': RaiseOnSelection(CtrlYPressed); return;
                    case 'B': case 'I': case 'U': RaiseOnSelection(TextFormatted); return; // bold, italic, underline
                    case 'F': case 'H': case 'O': case 'P': Raise(WindowOrPanelOpened, true); return; // find, replace, open, print
                }
            }
            if (intKey == VK_F1 || intKey == VK_F7 || intKey == VK_F12) // help, spelling, save as
                Raise(WindowOrPanelOpened, true);
            else if (intKey == VK_F9) // updates fields, which can rewrite text anywhere
                Raise(BreakingEventOccured, true);
            else if (intKey == VK_RETURN)
                RaiseOnSelection(EnterKeyPressed);
            else if (!boolCommand && IsLiteralKey(intKey))
                RaiseOnSelection(LiteralKeyDown);
            else
                RaiseOnSelection(OtherKeyPressed);
        }

        /// <summary>
        /// Space, digits, letters, the numeric pad and the OEM punctuation keys.
        /// </summary>
        private static bool IsLiteralKey(int intKey)
        {
            return intKey == VK_SPACE || (intKey >= 0x30 && intKey <= 0x39) || (intKey >= 0x41 && intKey <= 0x5A) || (intKey >= 0x60 && intKey <= 0x6F)
                   || (intKey >= 0xBA && intKey <= 0xC0) || (intKey >= 0xDB && intKey <= 0xDF) || intKey == 0xE2;
        }

        #endregion

        #region Raising

        /// <summary>
        /// Raises on the dispatcher's thread. Key events are queued behind the key (dispatcher
        /// given), so handlers see the document as the key left it; other events run at once when
        /// already on that thread. Without a dispatcher everything runs at once.
        /// </summary>
        private void Dispatch(Action action, bool boolAfterKey)
        {
            if (_dispatcher == null || (!boolAfterKey && _dispatcher.CheckAccess()))
                action();
            else
                _dispatcher.BeginInvoke(DispatcherPriority.Background, action);
        }

        private void Raise(EventHandler handler, bool boolAfterKey)
        {
            if (handler != null)
                Dispatch(() => handler(this, EventArgs.Empty), boolAfterKey);
        }

        private void RaiseOnSelection(EventHandler<ApplicationEventArgs> handler)
        {
            Dispatch(() => Raise(handler, _word.Selection.Range), true);
        }

        /// <summary>
        /// Builds the arguments from the selection and the previous one, records the selection as
        /// the new previous one (its paragraph ids through the Func: the selection's first
        /// paragraph id and its paragraph count), then calls the handlers, which may refine that
        /// record. The flags are read again, as a queued event may run after they changed.
        /// </summary>
        private void Raise(EventHandler<ApplicationEventArgs> handler, Range rangeSelection)
        {
            if (IsIgnoreEvents || _isBlocked)
                return;
            var args = new ApplicationEventArgs(rangeSelection.Start, rangeSelection.End, PreviouslySelectedParagraphsRangeStart,
                PreviouslySelectedParagraphsRangeEnd, rangeSelection.StoryType, PreviouslySelectedParagraphs);
            PreviouslySelectedParagraphsRangeStart = args.SelectionStart;
            PreviouslySelectedParagraphsRangeEnd = args.SelectionEnd;
            Paragraphs paragraphs = rangeSelection.Paragraphs;
            PreviouslySelectedParagraphs = _getParagraphIdsByRange(paragraphs.First.ID, paragraphs.Count);
            if (handler != null)
                handler(this, args);
        }

        #endregion
    }
}
