/*
 * ExtensionWord ties one Word document to the analysis engine. It holds the Word application and
 * document COM objects and caches Word paragraph objects by id. Scanning runs on a 500 ms timer
 * created when Document is set. The first tick runs a full initial scan. Later ticks collect the
 * touched paragraphs, repeat the preprocessors until no paragraph changes, then run the filters
 * over either the whole document or only the changed set. The class also subscribes to the
 * coordinator for Get and Set traffic, runs action delegates and the settings dialog, and releases
 * the COM objects on Reset and Dispose. ApplicationEvents, Word and Document must be assigned
 * before events are switched on or a scan can run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.Office.Interop.Word;
using System.Xml;
using System.Windows.Threading;
using fld = Microsoft.Office.Interop.Word.WdFieldType;
using wdStory = Microsoft.Office.Interop.Word.WdStoryType;
using stl = Microsoft.Office.Interop.Word.WdBuiltinStyle;
using wdBook = Microsoft.Office.Interop.Word.WdBookmarkSortBy;
using Symenex.Service.Coordinator;
using System.Windows;
using Symenex.Helpers;
using Symenex.Helpers.Events;
using wd = Microsoft.Office.Interop.Word;
using System.IO;
using System.Runtime.InteropServices;
using System.Linq;
using System.Windows.Forms;
using Symenex.Helpers.Interfaces;
using Symenex.IQ.Build;
using Symenex.IQ.Extensions.ApplicationEvents;
using Symenex.Common.WPF.Dialogs;
using System.Threading;
using System.Collections;
using Symenex.IQ.Extensions.AutoSave;
using Symenex.Service.Coordinator.CoordinatorService;
using CoordinatorService = Symenex.Service.Coordinator.CoordinatorService;
using System.Collections.ObjectModel;

namespace Symenex.IQ.Extensions
{
    /// <summary>
    /// CLASS: ExtensionWord
    /// USAGE: Main class
    /// </summary>
    public partial class ExtensionWord : IDisposable, INotifyPropertyChanged, ICloseable, IWordRangeHelper
    {
        public event CloseEventHandler Close;

        readonly ITocParagraphFinder _tableBasedTocParagraphFinder = new TableTocParagraphFinder();
        /// <summary>
        /// Stays empty until the Document setter points it at an "IQ" folder under the system temp
        /// path and creates that folder if it is missing.
        /// </summary>
        string _stringTmpPath = string.Empty;

        /// <summary>
        /// Maps paragraph id strings to live Word Paragraph COM objects. GetRange reads from it,
        /// and ReleaseWordParagraphsCache sorts its keys with int.Parse, so every non-empty key
        /// must be an integer string.
        /// </summary>
        private Dictionary<string, Paragraph> _dictionaryWordParagraphById = new Dictionary<string, Paragraph>();
        /// <summary>
        /// Passed to the touched-paragraphs helper on every incremental timer tick, and cleared on
        /// Dispose.
        /// </summary>
        private Hashtable _hashtableParagraphsTouched = new Hashtable();
        private Hashtable _hashtableParagraphsBLRequested = new Hashtable();
        /// <summary>
        /// Keyed by action name and filled in the constructor. Element 0 of each array is the
        /// action delegate. Where there is a second element, it is an availability check:
        /// "Settings" holds ShowSettings and ShowSettingsAvailable, while "Help" holds only
        /// ShowHelp.
        /// </summary>
        private Dictionary<string, object[]> _actionDelegates = new Dictionary<string, object[]>();

        /// <summary>
        /// When this is null at the moment ConnectWordEvents is set, the setter adopts the calling
        /// thread's dispatcher and keeps it.
        /// </summary>
        public System.Windows.Threading.Dispatcher Dispatcher
        {
            get { return _dispatcher; }
            set { _dispatcher = value; }
        }

        /// <summary>
        /// Compared for exact equality with Application.Version in IsShowHiddenTextForDocument,
        /// where reading layout is then reported as hiding hidden text.
        /// </summary>
        const string Office2013 = "15.0";

        private bool _boolTimerProcessedDataFirstTime = true;
        /// <summary>
        /// Only the unit-test constructor sets this to false. The Document setter still creates the
        /// timer in that case but attaches no Elapsed handler, so no scan ever runs.
        /// </summary>
        private readonly bool _isTimerEnabled = true; //For unit testing - to stop the timer

        private IApplicationEvents _appEvents;
        private readonly TouchedParagraphsHelper _touchedParagraphsHelper;

        /// <summary>
        /// Taken from GetForegroundWindow during construction, so it is whichever top-level window
        /// had the foreground at that moment.
        /// </summary>
        private readonly int _activeWindowHandle;

        private _Application _word;
        private Microsoft.Office.Interop.Word.Document _document;
        private DocumentIQ _documentIQ;

        private string _coordinatorCorruptedDocumentExceptionMessage = "exception: corrupted document";

        /// <summary>
        /// While true, a timer tick takes the InitialScan branch instead of the incremental
        /// touched-paragraph path.
        /// </summary>
        private bool _boolFirstTime = true;

        /// <summary>
        /// Read once from the active window's view when Document is assigned, then passed to the
        /// touched-paragraphs helper on each tick.
        /// </summary>
        private bool _boolShowFieldCodes = false;
        private bool _boolShowHiddenText = false;
        private bool _boolParagraphForceProcessing = false;

        public bool IsDocumentProtected
        {
            get
            {
                // Reads ProtectionType through COM up to four times and then enumerates every
                // content control. It returns false when no document is attached, and true for
                // form-field, read-only, comment-only or revision-only protection, a document
                // marked final, or any locked content control.
                return _document != null && (_document.ProtectionType == wd.WdProtectionType.wdAllowOnlyFormFields
                    || _document.ProtectionType == wd.WdProtectionType.wdAllowOnlyReading
                    || _document.ProtectionType == wd.WdProtectionType.wdAllowOnlyComments
                    || _document.ProtectionType == wd.WdProtectionType.wdAllowOnlyRevisions
                    || _document.Final || HasLockedContentControl(_document));
            }
        }

        private System.Windows.Threading.Dispatcher _dispatcher;
        private CoordinatorClient _coordinatorClient;

        /// <summary>
        /// Each entry's DataResultData is reset and flagged FirstLoad by Reset. Each tick checks
        /// the entries through CheckIfAnyFirstLoad. Dispose and DisposeLinked dispose the entries
        /// and set the field to null.
        /// </summary>
        private Dictionary<string, DataResultDated> _dictionaryResultCache = new Dictionary<string, DataResultDated>();

        private bool _isDisposed;
        private bool _closeEventIssued;
        private DateTime _dateTimeDocumentLastChanged = DateTime.Now;
        private AutoSave.AutoSave _autoSaveWatcher;

        /// <summary>
        /// On Dispose, each tuple's string list (Item2) is cleared before the dictionary itself is
        /// cleared and set to null.
        /// </summary>
        private Dictionary<string, Tuple<List<int>, List<string>>> _dictionaryLinkedTerms = new Dictionary<string, Tuple<List<int>, List<string>>>();
        private Dictionary<string, int> _dictionaryLinkedIDs = new Dictionary<string, int>();

        readonly ObservableCollection<string[]> _linkedDocumentsObservableCollection = new ObservableCollection<string[]>();

        private string _currentDocumentKey = string.Empty;

        DataObjectIQ _dataObjectIQ;
        PreProcess _preProcess;
        Filters _filters;

        /// <summary>
        /// Resolved through the service locator only on first access to Value, so the locator does
        /// not have to be configured when the object is constructed.
        /// </summary>
        private readonly Lazy<IDomainEvents> _domainEvents;
        /// <summary>
        /// When true, the ApplicationEvents setter disconnects the current events object before it
        /// stores the new one.
        /// </summary>
        bool _isConnectedToApplicationEvents = false;
        /// <summary>
        /// Set for the length of Reset and left set once Dispose starts.
        /// </summary>
        private bool _resetInProgress = false;
        private bool _boolSettingsSaved;

        public bool ConnectWordEvents
        {
            set
            {
                // Write-only. It does nothing until ApplicationEvents is assigned. Otherwise it
                // flips IsIgnoreEvents on the dispatcher's thread, marshalling synchronously with
                // Invoke when called from another thread.
                if (_appEvents != null)
                {
                    if (_dispatcher == null) _dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

                    if (value == true)
                    {
                        if (_dispatcher.CheckAccess())
                        {
                            ConnectToEvents();
                        }
                        else
                        {
                            _dispatcher.Invoke(new Function_Void_NP(ConnectToEvents));
                        }
                    }
                    else
                    {
                        if (_dispatcher.CheckAccess())
                        {
                            DisconnectFromEvents();
                        }
                        else
                        {
                            _dispatcher.Invoke(new Function_Void_NP(DisconnectFromEvents));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Together with _boolConnectedSet, records which coordinator subscriptions are live on the
        /// single shared client. Dispose unsubscribes each one that is set, and a failed
        /// subscription closes the client only when the other flag is clear.
        /// </summary>
        private bool _boolConnectedGet = false;
        private bool _boolConnectedSet = false;

        private string _getDocumentNameResult;
        private List<String> _getDefinedTermsResult;

        private string _stringWordInstanceId;
        private string _stringDocumentNameAdjusted;

        /// <summary>
        /// Non-null only while a progress dialog is open. ProgressBarStart does nothing while one
        /// exists.
        /// </summary>
        private IProgressContext _progressContext;
        private ParagraphLocator _paragraphLocator;
        /// <summary>
        /// Replaced by a new disabled timer every time a non-null Document is assigned.
        /// </summary>
        private System.Timers.Timer _timerProcessData;
        public bool _isCommentsAddCompleted = false;

        private int _intTOCTOACount = 0;
        private bool _boolStopWordSelect = false; //Set after ctrl+v is issued - avoids word selection to the word clipboard.  Only supports for one document at a time.
        private bool _isSynchActive = true;
        private bool _isSynchronizingPanel;
        public event EventHandler SelectionChanged;
        private PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// The add and remove accessors write to the _propertyChanged field, so handlers are
        /// invoked through that field.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged { add { _propertyChanged += value; } remove { _propertyChanged -= value; } }
        private bool _hadUntiedParagraph;

        /// <summary>
        /// PROPERTY: MaxLengthDescription
        /// </summary>  
        public int MaxLengthDescription
        {
            get { return _intMaxLengthDescription; }
            set { _intMaxLengthDescription = value; }
        }

        /// <summary>
        /// FUNCTION: DisconnectFromEvents
        /// USAGE: To by pass word events
        /// </summary>
        private void DisconnectFromEvents()
        {
            // The events object stays attached and only starts ignoring Word events.
            // ConnectToEvents clears the same flag.
            _appEvents.IsIgnoreEvents = true;
        }
        /// <summary>
        /// FUNCTION: ConnectToEvents
        /// USAGE: To resume word events after being bypassed
        /// </summary>
        private void ConnectToEvents()
        {
            _appEvents.IsIgnoreEvents = false;
        }
        /// <summary>
        /// FUNCTION: HasLockedContentControl
        /// USAGE: default
        /// </summary>
        private bool HasLockedContentControl(wd.Document document)
        {
            bool result = false;
            // Stops at the first locked content control. A document with no content controls
            // yields false.
            foreach (wd.ContentControl cc in document.ContentControls)
            {
                if (cc.LockContents)
                {
                    result = true;
                    break;
                }
            }
            return result;
        }
        /// <summary>
        /// FUNCTION: Reset
        /// USAGE: A new document is being edited.  Reset the COM based values to the current instance.
        /// </summary>
        private void Reset()
        {
            // Raised first so that other code can tell a reset is under way while the document
            // state is torn down.
            _resetInProgress = true;
            DisconnectApplicationEvents();

            // Word paragraph COM objects belong to the old document, so they are released before
            // the new document is taken.
            ReleaseWordParagraphsCache(_dictionaryWordParagraphById);

            if (_documentIQ != null)
            {
                _documentIQ.Dispose();
                _documentIQ = null;
            }

            if (_dataObjectIQ != null)
            {
                _dataObjectIQ.Reset();
            }

            // Called without a null check, so ApplicationEvents must already be assigned when
            // Reset runs.
            _appEvents.Reset();
            if (_preProcess != null)
            {
                _preProcess.ResetCycle();
            }

            // Every cached result is flagged FirstLoad, so the next timer tick sees
            // CheckIfAnyFirstLoad return true and reprocesses every paragraph of the new document.
            UpdateResultsStateToFirstLoad();

            // Only when both the document and the application are known is the old document RCW
            // released and replaced by the application's ActiveDocument. Otherwise _document keeps
            // its current value.
            if (_document != null && _word != null)
            {
                if (Marshal.IsComObject(_document)) Marshal.ReleaseComObject(_document);
                _document = _word.ActiveDocument;
            }

            var keyList = _dictionaryLinkedTerms.Keys.ToList();

            _resetInProgress = false;
        }

        /// <summary>
        /// Resets only the data object. The paragraph cache, the result cache and the COM
        /// references stay as they are.
        /// </summary>
        public void ResetDataObjectIQ()
        {
            if (_dataObjectIQ != null)
            {
                _dataObjectIQ.Reset();
            }
        }

        private void ProgressBarStart(string initialStatusString, EventHandler cancelHandler)
        {
            // The cancel handler and the status text are applied only when a new dialog is
            // created. If a dialog is already open, a second call drops both arguments.
            if (_progressContext == null)
            {
                _progressContext = Symenex.Common.WPF.Dialogs.Progress.StartProgressOnSeparateThread(0, 0, true, true);
                _progressContext.CancelClicked += cancelHandler;
                _progressContext.UpdateStatus(initialStatusString);
            }
        }

        /// <summary>
        /// Does nothing to the UI when no dialog is open, but always clears the static Abort flag
        /// so that a cancel does not carry over into the next scan.
        /// </summary>
        public void ProgressBarFinish()
        {
            if (_progressContext != null)
            {
                _progressContext.Finish();
                _progressContext = null;
            }
            ProcessHelpers.Abort = false;
        }

        public wd.Range GetRange(List<ParagraphIQ> listToCompare)
        {
            // The list must be non-empty and both end ids must be in the paragraph cache;
            // otherwise the indexer throws. Only the first and last elements are used.
            Paragraph wordFirstParagraph = _dictionaryWordParagraphById[listToCompare[0].Position.Id];
            Paragraph wordLastParagraph = _dictionaryWordParagraphById[listToCompare[listToCompare.Count - 1].Position.Id];

            // The story is taken from the first paragraph, and the start and end offsets are read
            // as offsets within that story, so the first and last paragraphs are expected to share
            // it.
            wd.WdStoryType storyType = wordFirstParagraph.Range.StoryType;
            wd.Range range = _document.StoryRanges[storyType];

            // With a first paragraph at 120–180 and a last at 400–460, the returned range spans
            // 120–460. The caller should hand it back through ReleaseRange.
            range.Start = wordFirstParagraph.Range.Start;
            range.End = wordLastParagraph.Range.End;
            return range;
        }

        public void ReleaseRange(wd.Range range)
        {
            if (Marshal.IsComObject(range)) Marshal.ReleaseComObject(range);
        }

        private void ReleaseWordParagraphsCache(Dictionary<string, Paragraph> paragraphCache)
        {
            if (paragraphCache == null) return;

            // Keys are sorted by numeric value, not as text. For keys "2", "10", "1" and "", the
            // order is 1, 2, 10, and the empty key is left out of the release step. A non-numeric
            // key makes int.Parse throw here, before the try block, so the cache is not cleared.
            List<string> paragraphIds = paragraphCache.Keys.Where(x => !string.IsNullOrEmpty(x)).OrderBy(int.Parse).ToList();
            try
            {
                // Releases run from the highest id down. An exception stops the remaining
                // releases, but the cache is still cleared afterwards.
                for (int i = paragraphIds.Count - 1; i >= 0; i--)
                {
                    if (Marshal.IsComObject(paragraphCache[paragraphIds[i]])) Marshal.ReleaseComObject(paragraphCache[paragraphIds[i]]);
                }
            }
            catch (Exception)
            {

            }

            paragraphIds.Clear();
            paragraphCache.Clear();
        }

        public void Dispose()
        {
            // Both flags are set before any teardown and are never cleared again.
            _isDisposed = true;

            _resetInProgress = true;

            // Removing a new delegate for the same instance method detaches the handler added in
            // the constructor, because delegate equality compares the target and the method.
            AppDomain.CurrentDomain.UnhandledException -= new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

            ReleaseWordParagraphsCache(_dictionaryWordParagraphById);

            if (_paragraphLocator != null)
            {
                _paragraphLocator.Dispose();
                _paragraphLocator = null;
            }
            // After this block the field is null, so a second Dispose call skips it.
            if (_dictionaryResultCache != null)
            {
                foreach (var kvp in _dictionaryResultCache)
                {
                    kvp.Value.DataResultData.Dispose();
                }
                _dictionaryResultCache.Clear();
                _dictionaryResultCache = null;
            }

            if (_autoSaveWatcher != null)
            {
                _autoSaveWatcher.Dispose();
                _autoSaveWatcher = null;
            }
            if (_documentIQ != null)
            {
                _documentIQ.Dispose();
                _documentIQ = null;
            }
            // The document reference is dropped without ReleaseComObject, unlike in Reset.
            if (_document != null)
            {
                _document = null;
            }
            DisconnectApplicationEvents();
            _word = null;
            _dispatcher = null;
            // Each subscription that is still recorded is removed before the shared client is
            // closed and set to null.
            if (_coordinatorClient != null)
            {
                if (_boolConnectedGet)
                {
                    _coordinatorClient.Unsubscribe(CoordinatorService.Application.AddInWord, CoordinatorService.Operation.Get);
                    _coordinatorClient.CoordinatorCommunicate -= new CoordinatorClientDelegates.CoordinatorCommunicationEvent(_coordinatorClient_CoordinatorCommunicate);
                }
                if (_boolConnectedSet)
                {
                    _coordinatorClient.Unsubscribe(CoordinatorService.Application.AddInWord, CoordinatorService.Operation.Set);
                    _coordinatorClient.CoordinatorCommunicate -= new CoordinatorClientDelegates.CoordinatorCommunicationEvent(_coordinatorClient_CoordinatorCommunicate);
                }
                _coordinatorClient.CloseCommunication();
                _coordinatorClient = null;
            }

            // An empty dictionary is left in place. Only a populated one is cleared and set to
            // null.
            if (_dictionaryLinkedTerms != null && _dictionaryLinkedTerms.Count > 0)
            {
                foreach (var kvp in _dictionaryLinkedTerms)
                {
                    if (kvp.Value != null)
                        kvp.Value.Item2.Clear();
                }
                _dictionaryLinkedTerms.Clear();
                _dictionaryLinkedTerms = null;
            }

            if (_hashtableParagraphsTouched != null)
            {
                _hashtableParagraphsTouched.Clear();
            }
            if (_hashtableParagraphsBLRequested != null)
            {
                _hashtableParagraphsBLRequested.Clear();
            }
            if (_actionDelegates != null)
            {
                _actionDelegates.Clear();
                _actionDelegates = null;
            }
        }

        /// <summary>
        /// Covers part of Dispose only. It leaves the coordinator client, the paragraph locator,
        /// the hashtables, the action delegates and the domain exception handler in place, and it
        /// does not set _isDisposed or _resetInProgress.
        /// </summary>
        public void DisposeLinked()
        {
            ReleaseWordParagraphsCache(_dictionaryWordParagraphById);
            if (_dictionaryResultCache != null)
            {
                foreach (var kvp in _dictionaryResultCache)
                {
                    kvp.Value.DataResultData.Dispose();
                }
                _dictionaryResultCache.Clear();
                _dictionaryResultCache = null;
            }
            if (_autoSaveWatcher != null)
            {
                _autoSaveWatcher.Dispose();
                _autoSaveWatcher = null;
            }
            if (_documentIQ != null)
            {
                _documentIQ.Dispose();
                _documentIQ = null;
            }
            DisconnectApplicationEvents();
            _word = null;
            _dispatcher = null;
            if (_dictionaryLinkedTerms != null && _dictionaryLinkedTerms.Count > 0)
            {
                foreach (var kvp in _dictionaryLinkedTerms)
                {
                    if (kvp.Value != null)
                        kvp.Value.Item2.Clear();
                }
                _dictionaryLinkedTerms.Clear();
                _dictionaryLinkedTerms = null;
            }
        }

        public ExtensionWord()
        {
            // Any exception during setup is caught, and construction still finishes, possibly with
            // the later fields unset.
            try
            {
                _touchedParagraphsHelper = new TouchedParagraphsHelper(this);
                // Abort is static, so it is cleared here so that a cancel from an earlier run does
                // not stop this instance's scans.
                ProcessHelpers.Abort = false;
                _activeWindowHandle = GetForegroundWindow();
                _dataObjectIQ = new DataObjectIQ();

                // SelectInTheDocument and Settings each register an availability check next to the
                // action. The other entries register only the action.
                _actionDelegates.Add("SelectInTheDocument", new object[] { new Function_Void_1P_GroupWordsIQ(Select), new Function_Bool_1P_GroupWordsIQ(SelectAvailable) });
                _actionDelegates.Add("FocusDocument", new object[] { new Function_Void_NP(FocusDocument) });
                _actionDelegates.Add("SetIsSynchActive", new object[] { new Function_Void_1P_Bool(SetIsSynchActive) });
                _actionDelegates.Add("Settings", new object[] { new Function_Void_1P_String(ShowSettings), new Function_Bool_1P_String(ShowSettingsAvailable) });
                _actionDelegates.Add("Help", new object[] { new Function_Void_2P_String_String(ShowHelp) });
                _actionDelegates.Add("ReplaceInTheDocument", new object[] { new Function_Void_2P_GroupWordsIQ_GroupWordsIQ(Replace) });

                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
                _domainEvents = new Lazy<IDomainEvents>(() => ServiceLocator.Current.GetInstance<IDomainEvents>());
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The finalizer stops and closes only the timer, detaching the Elapsed handler so that a
        /// pending tick does not call back into the object.
        /// </summary>
        ~ExtensionWord()
        {
            if (_timerProcessData != null)
            {
                _timerProcessData.Stop();
                _timerProcessData.Elapsed -= new System.Timers.ElapsedEventHandler(_timerProcessData_Elapsed);
                _timerProcessData.Close();
            }
        }
        //Unit test constructor
        public ExtensionWord(string userSettingsFilePath)
            : this()
        {
            // Runs after the default constructor. It replaces the helper, swaps in a data object
            // built from the given user settings path, and turns off the timer handler. That flag
            // takes effect only if Document is assigned afterwards.
            _touchedParagraphsHelper = new TouchedParagraphsHelper(this);
            _dataObjectIQ = new DataObjectIQ(userSettingsFilePath);
            _isTimerEnabled = false;
        }

        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
        }
        /// <summary>
        /// The argument is ignored. The result depends only on the Administrator entry in the
        /// per-user config file.
        /// </summary>
        public bool ShowSettingsAvailable(string settings)
        {
            return UserIsAMicsrosystemsAdmin();
        }

        #region get active user

        static bool UserIsAMicsrosystemsAdmin()
        {
            var symenexConfigFilePath = GetSymenexConfigFilePath();
            // A missing config file gives false without any attempt to parse it.
            return File.Exists(symenexConfigFilePath)
                   && UserIsAMicsrosystemsAdmin(symenexConfigFilePath);
        }

        static string GetSymenexConfigFilePath()
        {
            // Resolves to a fixed two-level path under the roaming application data folder of the
            // current user.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                                            "Symenex",
                                            "Symenex.Config");
        }

        static bool UserIsAMicsrosystemsAdmin(string symenexConfigFilePath)
        {
            var doc = new XmlDocument();
            // With no resolver, Load does not fetch external DTDs or entities that the config file
            // references.
            doc.XmlResolver = null;
            doc.Load(symenexConfigFilePath);
            XmlNode node = doc.SelectSingleNode("/configuration/appSettings/add[@key='Administrator']");
            bool result = false;
            if (node != null)
            {
                // Convert.ToBoolean accepts "true" or "false" in any letter case. A value such as
                // "yes" throws FormatException, and a missing value attribute throws
                // NullReferenceException; neither is caught in this method.
                result = Convert.ToBoolean(node.Attributes["value"].Value);
            }
            return result;
        }

        #endregion

        /// <summary>
        /// The settings type has to be listed in the IQGuiAction hashtable. Elements 2 to 4 of each
        /// entry are the assembly, the type and the method name. The type can be replaced through
        /// the "pd_symenex_regexes" dictionary.
        /// </summary>
        void ShowSettings(string stringSettingsType)
        {
            // Runs outside the try block, so a missing side-filter entry or a wrong cast throws to
            // the caller instead of showing a message.
            System.Collections.Hashtable settingsHashtable = (System.Collections.Hashtable)DataObjectIQ.SideFilters[eSideFilterType.Application_Settings]["Application_Settings"][eSideFilterTriggersCollectionType.IQGuiAction];
            if (settingsHashtable.ContainsKey(stringSettingsType))
            {
                // Both options are read before the dialog runs. A setting that was true is turned
                // off while the dialog is open and turned back on in finally, and a setting that
                // was false is never touched.
                bool boolWarnBeforeSavingMarkup = _document.Application.Options.WarnBeforeSavingPrintingSendingMarkup;
                bool boolConfirmConversion = _document.Application.Options.ConfirmConversions;
                try
                {
                    string[] arraySettings = (string[])settingsHashtable[stringSettingsType];
                    Dictionary<string, string> dictionaryAlternativePath = DataObjectIQ.GetDataDictionary_StringString("pd_symenex_regexes");

                    string stringAssemblySystemName = arraySettings[2];
                    string stringTypeName = arraySettings[3];
                    if (dictionaryAlternativePath.ContainsKey(stringTypeName))
                    {
                        stringTypeName = dictionaryAlternativePath[stringTypeName];
                    }
                    string stringMethodName = arraySettings[4];

                    // The created object must implement ISettingsWindow. Otherwise the cast
                    // throws, and the catch shows the exception text.
                    object objectSettings = Symenex.Ribbon.Common.Helpers.LoadType(AppDomain.CurrentDomain, stringAssemblySystemName, stringTypeName);
                    ((Symenex.SettingsWindow.ISettingsWindow)objectSettings).SettingsSaved += new EventHandler(ExtensionWord_SettingsSaved);
                    if (boolWarnBeforeSavingMarkup)
                    {
                        _document.Application.Options.WarnBeforeSavingPrintingSendingMarkup = false;
                    }
                    if (boolConfirmConversion)
                    {
                        _document.Application.Options.ConfirmConversions = false;
                    }
                    // The document is assigned by reflection to a property named "Document", which
                    // is declared as System.Object.
                    Symenex.Ribbon.Common.Helpers.SetObjectProperty(objectSettings, "Document", "System.Object", _document);
                    // The method is called by name with no arguments. _boolSettingsSaved is read
                    // in finally only after this call has returned.
                    Symenex.Ribbon.Common.Helpers.RunMethod(objectSettings, stringMethodName, new string[] { }, new string[] { });
                }
                catch (Exception ex)
                {
                    ShowMessage(ex.ToString());
                }
                finally
                {
                    if (boolWarnBeforeSavingMarkup)
                    {
                        _document.Application.Options.WarnBeforeSavingPrintingSendingMarkup = true;
                    }
                    if (boolConfirmConversion)
                    {
                        _document.Application.Options.ConfirmConversions = true;
                    }
					// The flag is cleared before the refresh request, so a later dialog that
					// closes without saving does not trigger another refresh.
					if (_boolSettingsSaved)
					{						
						_boolSettingsSaved = false;
						_documentIQ_IQGuiActionRequest(this, new IQGuiOperation(eActionDataRequest.Refresh));
					}
                 }
            }
            else
            {
                // Settings types not listed in the table get only a placeholder message box.
                ShowMessage(string.Format("To Do: Settings for {0}", stringSettingsType));
            }
        }

        /// <summary>
        /// The WPF message box is kept out of ShowSettings, so that ShowSettings itself compiles and
        /// runs where WPF is missing (Mono); only showing the message needs it.
        /// </summary>
        static void ShowMessage(string stringMessage)
        {
            System.Windows.MessageBox.Show(stringMessage);
        }

		/// <summary>
		/// Subscribed on every newly loaded settings object. It only sets a flag that ShowSettings
		/// reads in its finally block.
		/// </summary>
		void ExtensionWord_SettingsSaved(object sender, EventArgs e)
		{
			_boolSettingsSaved = true;
		}

        /// <summary>
        /// Placeholder that shows both arguments in a message box.
        /// </summary>
        void ShowHelp(string stringHelpType, string stringHelpArea)
        {
            System.Windows.MessageBox.Show(string.Format("To Do: Help for {0}, help area {1}", stringHelpType, stringHelpArea));
        }

        public bool ConnectGet
        {
            set
            {
                // Runs only on the first true value. Get and Set share one client. If the
                // subscription fails, the flag is reset, and the client is closed and dropped
                // unless Set holds it, so a later true value tries again. The TOC is updated even
                // when the subscription fails.
                if (value == true && !_boolConnectedGet)
                {
                    _boolConnectedGet = true;
                    if (_coordinatorClient == null)
                    {
                        _coordinatorClient = new CoordinatorClient();
                        _coordinatorClient.CoordinatorCommunicate += new CoordinatorClientDelegates.CoordinatorCommunicationEvent(_coordinatorClient_CoordinatorCommunicate);
                    }
                    if (!_coordinatorClient.Subscribe(CoordinatorService.Application.AddInWord, CoordinatorService.Operation.Get))
                    {
                        _boolConnectedGet = false;
                        if (!_boolConnectedSet)
                        {
                            _coordinatorClient.CoordinatorCommunicate -= new CoordinatorClientDelegates.CoordinatorCommunicationEvent(_coordinatorClient_CoordinatorCommunicate);
                            _coordinatorClient.CloseCommunication();
                            _coordinatorClient = null;
                        }
                    }
                    Reports.UpdateTOC(_document);
                }
            }
        }

        public bool ConnectSet
        {
            set
            {
                // Mirrors ConnectGet for the Set operation. It shares the same client and the same
                // failure handling, but it does not update the TOC.
                if (value == true && !_boolConnectedSet)
                {
                    _boolConnectedSet = true;
                    if (_coordinatorClient == null)
                    {
                        _coordinatorClient = new CoordinatorClient();
                        _coordinatorClient.CoordinatorCommunicate += new CoordinatorClientDelegates.CoordinatorCommunicationEvent(_coordinatorClient_CoordinatorCommunicate);
                    }
                    if (!_coordinatorClient.Subscribe(CoordinatorService.Application.AddInWord, CoordinatorService.Operation.Set))
                    {
                        _boolConnectedSet = false;
                        if (!_boolConnectedGet)
                        {
                            _coordinatorClient.CoordinatorCommunicate -= new CoordinatorClientDelegates.CoordinatorCommunicationEvent(_coordinatorClient_CoordinatorCommunicate);
                            _coordinatorClient.CloseCommunication();
                            _coordinatorClient = null;
                        }
                    }
                }
            }
        }

        public DocumentIQ DocumentIQ
        {
            get
            {
                return _documentIQ;
            }
        }

        public IApplicationEvents ApplicationEvents
        {
            get
            {
                return _appEvents;
            }
            set
            {
                // The old events object is disconnected before the reference is replaced, so its
                // handlers are not left attached.
                if (_isConnectedToApplicationEvents)
                {
                    DisconnectApplicationEvents();
                }
                _appEvents = value;
            }
        }

        public object Word
        {
            get
            {
                return _word;
            }
            set
            {
                // A null value is ignored. An object that is not an _Application sets the field to
                // null through the "as" cast.
                if (value != null)
                {
                    _word = value as _Application;
                }
            }
        }

        public object Document
        {
            get
            {
                return _document;
            }
            set
            {
                // A null value is ignored. Each non-null assignment builds a new 500 ms timer that
                // starts disabled, prepares the temp folder, reads the field-code view state and
                // starts an AutoSave watcher. A value that is not a Word Document leaves _document
                // null, and the ActiveWindow read then throws.
                if (value != null)
                {
                    _document = value as Microsoft.Office.Interop.Word.Document;
                    _timerProcessData = new System.Timers.Timer();
                    _timerProcessData.Interval = 500;
                    _timerProcessData.Enabled = false;
                    if (_isTimerEnabled)
                    {
                        _timerProcessData.Elapsed += new System.Timers.ElapsedEventHandler(_timerProcessData_Elapsed);
                    }
                    _stringTmpPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "IQ");
                    if (!System.IO.Directory.Exists(_stringTmpPath))
                    {
                        System.IO.Directory.CreateDirectory(_stringTmpPath);
                    }
                    _boolShowFieldCodes = _document.ActiveWindow.View.ShowFieldCodes;
                    _autoSaveWatcher = new AutoSave.AutoSave(_document);
                }
            }
        }

        private bool IsShowHiddenTextForDocument(Microsoft.Office.Interop.Word.Document doc)
        {
            try
            {
                if (doc == null) return false;

                // With reading layout active and the version string equal to the constant, the
                // method reports false regardless of the view's setting. A null document or any
                // COM failure also returns false.
                if (doc.Application.Version == Office2013 && doc.ActiveWindow.View.ReadingLayout)
                {
                    return false;
                }
                else
                {
                    return doc.ActiveWindow.View.ShowHiddenText;
                }
            }
            catch
            {
                return false;
            }
        }

        #region private methods

        private void UpdateResultsStateToFirstLoad()
        {
            // Every cached result is reset and flagged FirstLoad. The timer path then treats the
            // next tick as a full-document load.
            using (var enumerator = _dictionaryResultCache.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var pair = enumerator.Current;
                    pair.Value.DataResultData.Reset();
                    enumerator.Current.Value.DataResultData.FirstLoad = true;
                }
            }
        }

        /// <summary>
        /// Only its write lock is used, and always with a zero timeout. It acts as a non-blocking
        /// guard, so an overlapping tick skips the scan instead of waiting.
        /// </summary>
        ReaderWriterLockSlim _rwLockSlim = new ReaderWriterLockSlim();
        Queue<ApplicationEventArgs> _changeSelectionQue = new Queue<ApplicationEventArgs>();

        private void _timerProcessData_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            ((System.Timers.Timer)sender).Enabled = false;
            ((System.Timers.Timer)sender).Stop();

            // Checked after the timer has been stopped. An abort therefore ends scanning until
            // something restarts the timer.
            if (ProcessHelpers.Abort) return;
            if (_rwLockSlim.TryEnterWriteLock(0))
            {
                try
                {
                    // The changed-paragraph table lives in the data object's run data between
                    // ticks and is created there on first use.
                    Hashtable hashtableparagraphsChanged = (Hashtable)_dataObjectIQ.GetRunData("rd_hashtable_paragraphs_changed");

                    if (hashtableparagraphsChanged == null)
                    {
                        hashtableparagraphsChanged = new Hashtable();
                        _dataObjectIQ.SetRunData("rd_hashtable_paragraphs_changed", hashtableparagraphsChanged);
                    }

                    if (_boolFirstTime)
                    {
                        ShowDefaultProgressBar();
                        InitialScan(hashtableparagraphsChanged);
                    }
                    else
                    {
                        bool boolParagraphsChanged = false;
                        bool boolFirstLoad = false;
                        bool isAllLoad = false;
                        // Set only while the touched-paragraphs helper runs and the requested
                        // paragraphs are merged in, then cleared.
                        _boolStopWordSelect = true;

                        _touchedParagraphsHelper.ProcessTouchedParagraphs(hashtableparagraphsChanged, _hashtableParagraphsTouched, _documentIQ, _dispatcher, _boolShowFieldCodes, _boolShowHiddenText);
                        AddToParagraphsChangedParagraphsBLRequested(hashtableparagraphsChanged);
                        _boolStopWordSelect = false;
                        List<string> listStringLastParagraphsChanged = new List<string>();
                        // Besides the boolean result, this call fills
                        // listStringLastParagraphsChanged. The same list is passed on every later
                        // call and is read after the loop.
                        boolParagraphsChanged = CheckIfParagraphsChangedExists(hashtableparagraphsChanged, listStringLastParagraphsChanged);
                        boolFirstLoad = CheckIfAnyFirstLoad(_dictionaryResultCache);
                        isAllLoad = boolFirstLoad;
                        // A pending first load forces at least one preprocessor pass even when no
                        // paragraph has changed.
                        boolParagraphsChanged = (boolParagraphsChanged || boolFirstLoad);
                        
                        if (boolFirstLoad)
                        {
                            ShowDefaultProgressBar();
                        }
                       
                        // Preprocessors can change paragraphs, so the check repeats until a pass
                        // leaves none changed. Returning on abort or a missing document skips
                        // RaiseScanCompleted, but the finally block still runs.
                        while (boolParagraphsChanged)
                        {
                            if (ProcessHelpers.Abort || _document == null) return;
                            RunPreProcessors(boolFirstLoad);
                            AddToParagraphsChangedParagraphsBLRequested(hashtableparagraphsChanged);
                            boolParagraphsChanged = CheckIfParagraphsChangedExists(hashtableparagraphsChanged, listStringLastParagraphsChanged);
                            boolFirstLoad = false; //Scan first time load.  Must be false in the loop.
                        }
                        // After a first load, the filters get every paragraph of every story
                        // instead of only the changed set.
                        if (isAllLoad)
                        {
                            _dataObjectIQ.SetRunData("rd_list_paragraphs_to_process", _documentIQ.StoriesParagraphsAll);
                        }
                        else
                        {
                            // The ids collected during the loop are mapped to ParagraphIQ objects
                            // and added to the table. Unknown ids and paragraphs already present
                            // are skipped.
                            foreach (string s in listStringLastParagraphsChanged)
                            {
                                if (_documentIQ.DictionaryParagraphId.ContainsKey(s) && !hashtableparagraphsChanged.ContainsKey(_documentIQ.DictionaryParagraphId[s]))
                                {
                                    hashtableparagraphsChanged.Add(_documentIQ.DictionaryParagraphId[s], _documentIQ.DictionaryParagraphId[s]);
                                }
                            }
                            {
                                List<ParagraphIQ> listParagraphIQ = new List<ParagraphIQ>();
                                // Every key in the table must be a ParagraphIQ, or the foreach
                                // cast throws and control goes to the catch block.
                                foreach (ParagraphIQ p in hashtableparagraphsChanged.Keys)
                                {
                                    listParagraphIQ.Add(p);
                                }
                                _dataObjectIQ.SetRunData("rd_list_paragraphs_to_process", listParagraphIQ);
                            }
                        }
                        RunFilters();
                    }
                    // Cleared so that the next tick starts from an empty change set.
                    hashtableparagraphsChanged.Clear();

                    RaiseScanCompleted();
                    if (_word != null && _word.Version.Contains("15"))
                    {
                        _word.ScreenRefresh();
                    }
                    _dataObjectIQ.RefreshViewDueToIgnoreOrReview = false;
                }
                catch (Exception)
                {
                    // On any failure the events object is told to unblock raising, and the finally
                    // block still closes the progress dialog and releases the lock.
                    _appEvents.UnblockRaisingEvents();
                }
                finally
                {
                    ProgressBarFinish();
                    _rwLockSlim.ExitWriteLock();
                }
            }
            else
            {
                // Another tick holds the lock, so the timer is restarted to retry after one more
                // interval, unless an abort is pending.
                if (!ProcessHelpers.Abort)
                {
                    ((System.Timers.Timer)sender).Start();
                }
            }
        }



        #endregion

        #region Win32
        ///<summary>
        /// GetForegroundWindow
        ///</summary>
        ///<returns></returns>
        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        static extern int GetForegroundWindow();
        #endregion
    }
}
