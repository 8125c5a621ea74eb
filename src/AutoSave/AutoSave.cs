/*
 * Tracks whether Word's AutoRecover has written a recovery save for one document since the last
 * check, and lets callers switch AutoRecover off and on without losing the configured interval.
 * The AutoRecover setter stashes or restores the application's SaveInterval, and a stashed
 * interval still counts as enabled for detection. AutoSaveHasFired finds the document's recovery
 * file or folder under Word's AutoRecover path and compares its last write time with the time kept
 * from the previous call. When none is found, it reports a change in the document's name and full
 * path instead.
 */
using System;
using Microsoft.Office.Interop.Word;
using System.IO;
using System.Web;

namespace Symenex.IQ.Extensions.AutoSave
{
    public class AutoSave : IDisposable
    {
        private Document wordDoc;
        private Application wordApp;
        /// <summary>
        /// Interval stashed when AutoRecover is switched off through the property so switching it
        /// on can restore it; zero means nothing is stashed.
        /// </summary>
        private int _intAutoRecoverValue;
        /// <summary>
        /// Time a recovery write must exceed to count; starting at construction keeps recovery
        /// files written earlier from being reported.
        /// </summary>
        private DateTime lastCachedTime = DateTime.Now;
        /// <summary>
        /// Empty until the first check reads Word's AutoRecover path, which is then reused.
        /// </summary>
        private string autoRecoverPath = string.Empty;
        private string _lastDocumentName = string.Empty;

        public AutoSave(Document doc)
        {
            this.wordDoc = doc;
            this.wordApp = (Application)doc.Parent;
            // Name and full path joined by a bar, compared later as the fallback signal when no
            // recovery file or folder can be found.
            this._lastDocumentName = wordDoc.Name + "|" + wordDoc.FullName;
        }

        // Checking and setting if AutoRecover is ON
        public bool AutoRecover
        {
            get
            {
                if (wordApp.Options.SaveInterval != 0)
                    return true;
                else
                    return false;
            }
            set
            {
                if (value == true)
                {
                    int intValue = this.wordApp.Options.SaveInterval;
                    // Restores only when Word's interval is zero and a non-zero value is stashed:
                    // stash 10 with interval 0 becomes interval 10 and stash 0, while an interval
                    // set meanwhile is left alone.
                    if (intValue == 0 && intValue != this._intAutoRecoverValue)
                    {
                        this.wordApp.Options.SaveInterval = this._intAutoRecoverValue;
                        this._intAutoRecoverValue = 0;
                    }
                }
                else
                {
                    int intValue = this.wordApp.Options.SaveInterval;
                    // An interval already at zero is not stashed, so an earlier stashed value
                    // survives repeated switching off.
                    if (intValue != 0)
                    {
                        this._intAutoRecoverValue = intValue;
                        this.wordApp.Options.SaveInterval = 0;
                    }
                }
            }
        }

        // Getting the AutoRecover Path from Word Option
        private string getAutoRecoverPath()
        {
            return this.wordApp.Options[WdDefaultFilePath.wdAutoRecoverPath].ToString();
        }

        private bool isAutoRecoverEnabled()
        {
            // Counting the stashed interval keeps detection working while AutoRecover is
            // temporarily switched off through the property.
            if (wordApp.Options.SaveInterval > 0 || _intAutoRecoverValue > 0)
                return true;
            else
                return false;
        }

        //Getting AutoSave Information
        public bool AutoSaveHasFired
        {
            get
            {
                bool autoSaveState = false;
                if (this.isAutoRecoverEnabled())
                {
                    if (this.autoRecoverPath == string.Empty)
                    {
                        this.autoRecoverPath = this.getAutoRecoverPath();
                    }

                    string fileDirectory = getAutoRecoverDirectoryPath();

                    if (fileDirectory != string.Empty) //Compare here for date modified 
                    {
                        DateTime dateModified = default(DateTime);

                        // A folder path makes the file lookup return the default value, so the
                        // folder's own last write time is used instead.
                        dateModified = getFileModifiedDate(fileDirectory);

                        if (dateModified == default(DateTime))
                        {
                            dateModified = getDirectoryModifiedDate(fileDirectory);
                        }



                        if (dateModified > lastCachedTime)
                        {
                            autoSaveState = true;
                        }
                        // Stored even when not newer, so each call compares only against the time
                        // seen by the previous call.
                        lastCachedTime = dateModified;
                    }
                    else //If cannot found the right directory
                    {
                        // A Save As changes the name and path, so this branch reports true once
                        // per change.
                        string current = wordDoc.Name + "|" + wordDoc.FullName;
                        if (string.Compare(this._lastDocumentName, current, StringComparison.OrdinalIgnoreCase) != 0)
                        {
                            this._lastDocumentName = current;
                            autoSaveState = true;
                        }
                    }
                }
                return autoSaveState;
            }
        }

        // Getting Automatic Recover Directory Path
        private string getAutoRecoverDirectoryPath()
        {
            string path = string.Empty;
            string prefix = "AutoRecovery save of ";
            string fileName = Path.GetFileNameWithoutExtension(wordDoc.Name);
            string filePath = wordDoc.FullName;

            // Directory.GetFiles throws if the AutoRecover folder does not exist, and nothing here
            // catches it, so the exception reaches the AutoSaveHasFired caller.
            string[] asdFiles = Directory.GetFiles(this.autoRecoverPath, prefix + fileName + ".asd");
            string[] dirPath = Directory.GetDirectories(this.autoRecoverPath, fileName + "*");

            if (asdFiles.Length > 0)
            {
                // If several files match, the last one returned is kept.
                foreach (string asdFile in asdFiles)
                {
                    path = asdFile;
                }
            }
            else
            {
                fileName = HttpUtility.UrlEncode(fileName);
                foreach (string dir in dirPath)
                {
                    string[] lnkFile = Directory.GetFiles(dir, "*.lnk");
                    foreach (string lnk in lnkFile)
                    {
                        // A folder counts when one of its shortcuts targets this document's full
                        // path, compared case-insensitively; a later matching folder replaces an
                        // earlier one.
                        if (string.Compare(getLnkTarget(lnk), filePath, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            path = dir;
                        }
                    }
                }
            }
            return path;
        }

        // Getting directory Last Modified Time
        private DateTime getDirectoryModifiedDate(string dir)
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(dir);
            return directoryInfo.LastWriteTime;
        }

        // Getting File Last Modified Time
        private DateTime getFileModifiedDate(string path)
        {
            FileInfo fileInfo = new FileInfo(path);
            if (!fileInfo.Exists)
            {
                // The default value tells the caller no file exists at this path.
                return default(DateTime);
            }
            return fileInfo.LastWriteTime;
        }

        // Getting Lnk File Target Path from Lnk FIle
        private string getLnkTarget(string lnkPath)
        {
            ShellLink.ShellShortcut shortcut = new ShellLink.ShellShortcut(lnkPath);
            return shortcut.Path;
        }

        public void Dispose()
        {
            // Only clears the two references; no other cleanup happens here.
            if (this.wordDoc != null)
            {
                this.wordDoc = null;
            }
            if (this.wordApp != null)
            {
                this.wordApp = null;
            }
        }
    }

}
