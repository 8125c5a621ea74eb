// Stand-in for the Word host: Word's Application object, the part of Microsoft Word that an add-in
// is given on connection (Word itself cannot be had here). Documents are plain text, one paragraph a
// line, held in memory; only the members that src/Microsoft/ declares are implemented.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Office.Interop.Word;

namespace Stubs.Word
{
    /// <summary>
    /// CLASS: WordApplication
    /// USAGE: The Word application: its open documents, the active one, the selection in it, the
    /// options and the window-selection-change event, raised whenever the selection moves.
    /// </summary>
    public class WordApplication : Application
    {
        private readonly List<WordDocument> _listDocuments = new List<WordDocument>();
        private readonly WordOptions _options = new WordOptions();
        private WordDocument _documentActive;

        public WordApplication()
        {
            Selection = new WordSelection(this);
        }

        public event ApplicationEvents2_WindowSelectionChangeEventHandler WindowSelectionChange;

        /// <summary>
        /// The built-in dialogs shown so far, in order.
        /// </summary>
        public List<WdWordDialog> DialogsShown { get; } = new List<WdWordDialog>();

        #region Opening documents

        /// <summary>
        /// Opens a UTF-8 text file, one paragraph a line, as the active document.
        /// </summary>
        public Document Open(string path)
        {
            return Add(File.ReadAllText(path, Encoding.UTF8), Path.GetFileName(path), Path.GetFullPath(path));
        }

        /// <summary>
        /// Opens a new, unsaved document (Name and FullName "DocumentN") holding the text's lines.
        /// </summary>
        public Document OpenText(string text)
        {
            string stringName = "Document" + (_listDocuments.Count + 1);
            return Add(text, stringName, stringName);
        }

        private Document Add(string text, string name, string fullName)
        {
            List<string> listLines = text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n').ToList();
            if (listLines.Count > 1 && listLines[listLines.Count - 1].Length == 0)
            {
                listLines.RemoveAt(listLines.Count - 1);
            }
            WordDocument document = new WordDocument(this, string.Join("\r", listLines) + "\r", name, fullName);
            _listDocuments.Add(document);
            document.Activate();
            return document;
        }

        #endregion

        /// <summary>
        /// Makes the document the active one; the selection goes to its start.
        /// </summary>
        internal void Activate(WordDocument document)
        {
            if (_documentActive != document)
            {
                _documentActive = document;
                ((WordSelection)Selection).Move(0, 0);
            }
        }

        internal void RaiseWindowSelectionChange()
        {
            ApplicationEvents2_WindowSelectionChangeEventHandler handler = WindowSelectionChange;
            if (handler != null)
            {
                handler(Selection);
            }
        }

        #region _Application

        public Document ActiveDocument
        {
            get
            {
                if (_documentActive == null)
                {
                    throw new System.Runtime.InteropServices.COMException("This command is not available because no document is open.");
                }
                return _documentActive;
            }
        }

        public Window ActiveWindow { get { return ActiveDocument.ActiveWindow; } }
        public Selection Selection { get; private set; }
        public Documents Documents { get { return new WordDocuments(_listDocuments.ToList<Document>()); } }
        public Dialogs Dialogs { get { return new WordDialogs(this); } }
        public string Version { get { return "16.0"; } }
        public bool ScreenUpdating { get; set; } = true;
        public string UserName { get { return Environment.UserName; } }
        public Options Options { get { return _options; } }
        public UndoRecord UndoRecord { get { return new WordUndoRecord(_documentActive); } }

        public void ScreenRefresh()
        {
        }

        #endregion
    }

    /// <summary>
    /// The selection in the active document's main text, from Start to End.
    /// </summary>
    public class WordSelection : Selection
    {
        private readonly WordApplication _word;
        private int _intStart, _intEnd;

        internal WordSelection(WordApplication word)
        {
            _word = word;
        }

        private Story Story { get { return ((WordDocument)_word.ActiveDocument).Main; } }
        public Range Range { get { return new WordRange(Story, Start, End); } }
        public int Start { get { return Story.Clamp(_intStart); } }
        public int End { get { return Story.Clamp(_intEnd); } }

        /// <summary>
        /// Setting replaces the selected text; the selection then covers the new text.
        /// </summary>
        public string Text
        {
            get { return Story.Text.Substring(Start, End - Start); }
            set { Move(Start, Start + Story.Replace(Start, End, value)); }
        }

        /// <summary>
        /// Moves the selection and raises Word's window-selection-change event.
        /// </summary>
        internal void Move(int start, int end)
        {
            _intStart = start;
            _intEnd = end;
            _word.RaiseWindowSelectionChange();
        }

        /// <summary>
        /// Direction wdCollapseEnd (0) collapses to the end, anything else to the start.
        /// </summary>
        public void Collapse(ref object Direction)
        {
            int intPosition = WordRange.IntOr(Direction, 1) == 0 ? End : Start;
            Move(intPosition, intPosition);
        }

        public int Delete(ref object Unit, ref object Count)
        {
            WordRange range = new WordRange(Story, Start, End);
            int intDeleted = range.Delete(ref Unit, ref Count);
            Move(range.Start, range.Start);
            return intDeleted;
        }
    }

    /// <summary>
    /// Word's options, kept as plain values. The AutoRecover path defaults to the temp folder.
    /// </summary>
    internal class WordOptions : Options
    {
        private readonly Dictionary<WdDefaultFilePath, string> _dictionaryPaths = new Dictionary<WdDefaultFilePath, string>
        {
            { WdDefaultFilePath.wdAutoRecoverPath, Path.GetTempPath() }
        };

        public bool ConfirmConversions { get; set; }
        public int SaveInterval { get; set; } = 10;
        public bool WarnBeforeSavingPrintingSendingMarkup { get; set; }

        public string this[WdDefaultFilePath Path]
        {
            get { string stringPath; return _dictionaryPaths.TryGetValue(Path, out stringPath) ? stringPath : string.Empty; }
            set { _dictionaryPaths[Path] = value; }
        }
    }

    internal class WordDocuments : Documents
    {
        private readonly List<Document> _listDocuments;

        internal WordDocuments(List<Document> listDocuments)
        {
            _listDocuments = listDocuments;
        }

        public int Count { get { return _listDocuments.Count; } }

        public IEnumerator GetEnumerator()
        {
            return _listDocuments.GetEnumerator();
        }
    }

    /// <summary>
    /// Word's built-in dialogs. There is no user here, so every dialog is cancelled (Show gives 0);
    /// the application notes each one shown.
    /// </summary>
    internal class WordDialogs : Dialogs, Dialog
    {
        private readonly WordApplication _word;
        private WdWordDialog _dialog;

        internal WordDialogs(WordApplication word)
        {
            _word = word;
        }

        public Dialog this[WdWordDialog Index] { get { _dialog = Index; return this; } }

        public int Show(ref object TimeOut)
        {
            _word.DialogsShown.Add(_dialog);
            return 0;
        }

        public IEnumerator GetEnumerator()
        {
            return Enumerable.Empty<Dialog>().GetEnumerator();
        }
    }

    /// <summary>
    /// A custom undo record: the edits made between Start and End undo as one.
    /// </summary>
    internal class WordUndoRecord : UndoRecord
    {
        private readonly WordDocument _document;

        internal WordUndoRecord(WordDocument document)
        {
            _document = document;
        }

        public void StartCustomRecord(string Name = "")
        {
            _document.CustomRecord(true);
        }

        public void EndCustomRecord()
        {
            _document.CustomRecord(false);
        }
    }
}
