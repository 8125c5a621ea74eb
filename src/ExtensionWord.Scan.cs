/*
 * Scans a Word document model for changed paragraphs and runs the preprocessing and filtering
 * stages over them. InitialScan and ProcessData call RunPreProcessors in a loop until no paragraph
 * id turns up that was not already seen. They then pass a paragraph list to RunFilters through the
 * run-data key "rd_list_paragraphs_to_process". RunPreProcessors builds the DocumentIQ model on
 * first use, so it must run before filtering, and it reads and empties the shared
 * changed-paragraph hashtable kept in run data under a lock. The static ProcessHelpers.Abort flag
 * is set by the cancel handlers and polled throughout, so a scan can stop early; further helpers
 * read the revisions view through late-bound calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using Microsoft.Office.Interop.Word;
using Symenex.Common.WPF.Dialogs;
using Symenex.GlobalResources;
using Symenex.Helpers.Events;
using Symenex.Helpers.Events.Arguments;
using Symenex.IQ.Extensions.Properties;
using Symenex.Ribbon.Common;
using Document = Microsoft.Office.Interop.Word.Document;
using ExportType = Symenex.GlobalResources.Strings.ExportType;
using Timer = System.Timers.Timer;
using System.Windows.Threading;
using Symenex.IQ.Build;
using Symenex.Helpers.Interfaces;

namespace Symenex.IQ.Extensions
{
    public partial class ExtensionWord : IDisposable, INotifyPropertyChanged, ICloseable, IWordRangeHelper
    {
        /// <summary>
        /// Performs the first full scan and then wires up Word application events. A full
        /// preprocess runs first. The loop then repeats incremental preprocessing while
        /// BL-requested or changed paragraphs keep appearing that were not seen before, and finally
        /// the whole document goes to the filters.
        /// </summary>
        private void InitialScan(System.Collections.Hashtable hashtableParagraphsChanged)
        {
            // The calling thread's dispatcher is captured only when none is set yet. It is later
            // used to marshal ConnectApplicationEvents and is handed to the preprocess and filter
            // stages.
            if (this._dispatcher == null)
            {
                this._dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
            }
            this.RunPreProcessors(true);
            this._boolFirstTime = false;
            // Shared with CheckIfParagraphsChangedExists across iterations; it accumulates every
            // processed paragraph id, so the loop ends once a pass brings no new id.
            System.Collections.Generic.List<string> paragraphsChangedPreviously = new System.Collections.Generic.List<string>();
            this.AddToParagraphsChangedParagraphsBLRequested(hashtableParagraphsChanged);
            bool boolParagraphsChanged = ExtensionWord.CheckIfParagraphsChangedExists(hashtableParagraphsChanged, paragraphsChangedPreviously);
            while (boolParagraphsChanged)
            {
                // Stops without running filters or connecting events when the scan is cancelled or
                // the document has been released.
                if (Symenex.IQ.Build.ProcessHelpers.Abort || this._document == null)
                {
                    return;
                }
                this.RunPreProcessors(false);
                this.AddToParagraphsChangedParagraphsBLRequested(hashtableParagraphsChanged);
                boolParagraphsChanged = ExtensionWord.CheckIfParagraphsChangedExists(hashtableParagraphsChanged, paragraphsChangedPreviously);
            }
            // After the loop the whole document is filtered, not only the changed paragraphs.
            this._dataObjectIQ.SetRunData("rd_list_paragraphs_to_process", this._documentIQ.StoriesParagraphsAll);
            this.RunFilters();
            if (this._appEvents == null)
            {
                // Created once; it receives GetParagraphIdsByRange as a callback that maps a
                // starting paragraph id and a count to a list of ids.
                this._appEvents = new Symenex.IQ.Extensions.ApplicationEvents.WordApplicationEvents(this._word, this._dispatcher, this._activeWindowHandle, new System.Func<string, int, List<string>>(this.GetParagraphIdsByRange));
            }
            if (!this._isConnectedToApplicationEvents)
            {
                // Dispatcher.Invoke runs the connection synchronously on the captured dispatcher's
                // thread rather than on the scanning thread.
                this._dispatcher.Invoke(new System.Action(this.ConnectApplicationEvents), new object[0]);
            }
        }

        public void ShowDefaultProgressBar()
        {
            this.ProgressBarStart(Symenex.IQ.Extensions.Properties.Resources.STATUS_OUTPUT_PROCESSING, new System.EventHandler(this.progressContext_defaultCancelClicked));
        }

        public void ShowMergeDocumentsProgressBar()
        {
            this.ProgressBarStart(Symenex.IQ.Extensions.Properties.Resources.STATUS_PROCESSING_LINKED_DOCUMENT, new System.EventHandler(this.progressContext_mergeDocumentsCancelClicked));
        }

        /// <summary>
        /// Runs an incremental scan, or a full one when boolForceAllParagraphs is set, then filters
        /// the result. ScanCompleted is raised from the finally block whether the method finishes,
        /// returns on abort or throws.
        /// </summary>
        private void ProcessData(bool boolForceAllParagraphs)
        {
            try
            {
                Hashtable hashtableParagraphsChanged = (Hashtable)this._dataObjectIQ.GetRunData("rd_hashtable_paragraphs_changed");
                List<string> paragraphsChangedPreviously = new List<string>();

                bool boolParagraphsChanged = CheckIfParagraphsChangedExists(hashtableParagraphsChanged, paragraphsChangedPreviously);
                // Forcing makes the loop run at least once even when nothing is marked changed, so
                // a full rescan happens on demand.
                if (!boolParagraphsChanged && boolForceAllParagraphs)
                {
                    boolParagraphsChanged = true;
                }

                while (boolParagraphsChanged)
                {
                    if (ProcessHelpers.Abort)
                    {
                        return;
                    }

                    this._dataObjectIQ.RefreshViewDueToIgnoreOrReview = false;

                    this.RunPreProcessors(boolForceAllParagraphs);
                    this.AddToParagraphsChangedParagraphsBLRequested(hashtableParagraphsChanged);
                    boolParagraphsChanged = CheckIfParagraphsChangedExists(hashtableParagraphsChanged, paragraphsChangedPreviously);
                }

                // Example for the incremental branch: if the passes saw ids "p4" and then "p9",
                // the previous list holds both. Each id is resolved back to its ParagraphIQ and
                // re-added to the table if missing, so the filter list covers paragraphs changed
                // in every pass, not just the last. Ids no longer in DictionaryParagraphId are
                // skipped.
                if (boolForceAllParagraphs)
                {
                    this._dataObjectIQ.SetRunData("rd_list_paragraphs_to_process", this._documentIQ.StoriesParagraphsAll);
                }
                else
                {
                    foreach (string paragraphId in paragraphsChangedPreviously)
                    {
                        if (this._documentIQ.DictionaryParagraphId.ContainsKey(paragraphId) && !hashtableParagraphsChanged.ContainsKey(this._documentIQ.DictionaryParagraphId[paragraphId]))
                        {
                            hashtableParagraphsChanged.Add(this._documentIQ.DictionaryParagraphId[paragraphId],
                                this._documentIQ.DictionaryParagraphId[paragraphId]);
                        }
                    }

                    List<ParagraphIQ> paragraphChangedList = new List<ParagraphIQ>();
                    // Keys and values are the same ParagraphIQ, so the keys alone give the list.
                    foreach (ParagraphIQ paragraph in hashtableParagraphsChanged.Keys)
                    {
                        paragraphChangedList.Add(paragraph);
                    }
                    this._dataObjectIQ.SetRunData("rd_list_paragraphs_to_process", paragraphChangedList);
                }

                hashtableParagraphsChanged.Clear(); // We do not need the contents any more, clear it for next time.

                this.RunFilters();
            }
            catch (Exception)
            {
            }
            finally
            {
                RaiseScanCompleted();
            }
        }

        /// <summary>
        /// Hands the cached results, document model, run data and dispatcher to the filter set. The
        /// paragraphs it works on come from the "rd_list_paragraphs_to_process" run data set
        /// beforehand.
        /// </summary>
        private void RunFilters()
        {
            this._filters.Process(this._dictionaryResultCache, this._documentIQ, this._dataObjectIQ, this._dispatcher);
        }

        /// <summary>
        /// Removes every paragraph whose id is already in paragraphsChangedPreviously, reports
        /// whether any entries remain, and records the remaining ids in that list. Example: table
        /// {A "a", B "b"} with previous ["a"] drops A, returns true and makes previous ["a","b"]. A
        /// later call with only B in the table drops B and returns false. Entries with a null
        /// Position are neither removed nor recorded.
        /// </summary>
        private static bool CheckIfParagraphsChangedExists(Hashtable hashtableParagraphsChanged,
            List<string> paragraphsChangedPreviously)
        {
            bool boolParagraphsChanged = false;
            // Locking SyncRoot keeps other code that marks changed paragraphs from altering the
            // table while it is read and pruned.
            lock (hashtableParagraphsChanged.SyncRoot)
            {
                // Ids are gathered into a separate dictionary first because a Hashtable cannot be
                // modified while its enumerator is in use.
                Dictionary<string, ParagraphIQ> currentParagraphIds = new Dictionary<string, ParagraphIQ>();
                IDictionaryEnumerator enumerator = hashtableParagraphsChanged.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    DictionaryEntry dictionaryEntry = (DictionaryEntry)enumerator.Current;
                    ParagraphIQ paragraph = (ParagraphIQ)dictionaryEntry.Key;
                    if (paragraph.Position != null)
                    {
                        currentParagraphIds.Add(paragraph.Position.Id, paragraph);
                    }
                }
                foreach (string id in currentParagraphIds.Keys)
                {
                    if (paragraphsChangedPreviously.Contains(id))
                    {
                        hashtableParagraphsChanged.Remove(currentParagraphIds[id]);
                    }
                }

                if (hashtableParagraphsChanged.Count > 0)
                {
                    boolParagraphsChanged = true;
                }

                enumerator = hashtableParagraphsChanged.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    ParagraphIQ paragraph = (ParagraphIQ)((DictionaryEntry)enumerator.Current).Key;
                    if (paragraph.Position != null)
                    {
                        paragraphsChangedPreviously.Add(paragraph.Position.Id);
                    }
                }
            }
            return boolParagraphsChanged;
        }

        /// <summary>
        /// Returns true as soon as any cached result has FirstLoad set; a null or empty cache gives
        /// false.
        /// </summary>
        private static bool CheckIfAnyFirstLoad(Dictionary<string, DataResultDated> dictionaryResultCache)
        {
            if (dictionaryResultCache == null)
            {
                return false;
            }

            bool result = false;
            foreach (var dataResult in dictionaryResultCache)
            {
                if (dataResult.Value.DataResultData.FirstLoad)
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        // Whatever paragraphs sent BL loadparagraph request are included
        private void AddToParagraphsChangedParagraphsBLRequested(Hashtable hashtableParagraphsChanged)
        {
            // Merges paragraphs queued by BL load requests into the changed table under the
            // queue's lock. Paragraphs with a null Document and ones already present are skipped.
            // The queue is then cleared, so each request is merged only once.
            lock (this._hashtableParagraphsBLRequested.SyncRoot)
            {
                if (this._hashtableParagraphsBLRequested.Count > 0)
                {
                    IDictionaryEnumerator enumerator = this._hashtableParagraphsBLRequested.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        if (((ParagraphIQ)enumerator.Value).Document != null && !hashtableParagraphsChanged.ContainsKey(enumerator.Value))
                        {
                            hashtableParagraphsChanged.Add(enumerator.Value, enumerator.Value);
                        }
                    }
                    this._hashtableParagraphsBLRequested.Clear();
                }
            }
        }

        /// <summary>
        /// Widens listToCompare across Word tables. Starting from its first paragraph, it walks
        /// backward while the Word paragraph lies in a table and prepends each known model
        /// paragraph. It then walks forward the same way from the last paragraph, appending, and
        /// finally appends the first paragraph after the table. The first and last ids must be keys
        /// of dictionaryWordParagraphById, or the indexer throws.
        /// </summary>
        private static void UpdateTableObjectsParagraphs(Microsoft.Office.Interop.Word.Document document,
            DocumentIQ documentIQ, Dictionary<string, Paragraph> dictionaryWordParagraphById,
            Hashtable hashtableParagraphsChanged, List<ParagraphIQ> listToCompare)
        {
            Paragraph paragraphWord = dictionaryWordParagraphById[listToCompare[0].Position.Id];
            Paragraph paragraphWordWithKnownId = null;
            while (paragraphWord != null && paragraphWord.Range.Tables.Count > 0)
            {
                string id = paragraphWord.ID;
                // A Word paragraph with no ID gets a new model paragraph placed before the
                // neighbour visited just before it, which lies after it in the document. On the
                // first step there is no neighbour yet, so nothing is inserted.
                if (String.IsNullOrEmpty(id) && paragraphWordWithKnownId != null)
                {
                    id = InsertNewParagraph(documentIQ, dictionaryWordParagraphById, ref paragraphWord,
                        paragraphWordWithKnownId, true);
                }
                if (documentIQ.DictionaryParagraphId.ContainsKey(id))
                {
                    listToCompare.Insert(0, documentIQ.DictionaryParagraphId[id]);
                }
                // Remembers the paragraph just handled, so an unnumbered paragraph reached next
                // can be positioned relative to it.
                paragraphWordWithKnownId = paragraphWord;
                paragraphWord = paragraphWord.Previous(Missing.Value);
            }
            bool boolCheckForEndOfTableOnParagraph = false;
            paragraphWord = dictionaryWordParagraphById[listToCompare[listToCompare.Count - 1].Position.Id];
            paragraphWordWithKnownId = null;
            while (paragraphWord != null && paragraphWord.Range.Tables.Count > 0)
            {
                string strNextParagraphId = paragraphWord.ID;
                // On the forward walk the known neighbour precedes the current paragraph, so the
                // new model paragraph goes after it.
                if (String.IsNullOrEmpty(strNextParagraphId) && paragraphWordWithKnownId != null)
                {
                    strNextParagraphId = InsertNewParagraph(documentIQ, dictionaryWordParagraphById, ref paragraphWord,
                        paragraphWordWithKnownId, false);
                }
                if (documentIQ.DictionaryParagraphId.ContainsKey(strNextParagraphId))
                {
                    listToCompare.Add(documentIQ.DictionaryParagraphId[strNextParagraphId]);
                }
                paragraphWordWithKnownId = paragraphWord;
                paragraphWord = paragraphWord.Next(Missing.Value);
                // Set only when at least one table paragraph was walked forward, so the trailing
                // paragraph is added only when the list ended inside a table.
                boolCheckForEndOfTableOnParagraph = true;
            }
            // paragraphWord is now the first paragraph after the table, or null when the table
            // ends the document.
            if (boolCheckForEndOfTableOnParagraph && paragraphWord != null)
            {
                string id = paragraphWord.ID;
                // An unnumbered trailing paragraph gets an id only when its predecessor, the last
                // table paragraph, has one to anchor the insert.
                if (String.IsNullOrEmpty(id) && !String.IsNullOrEmpty(paragraphWord.Previous(Missing.Value).ID))
                {
                    paragraphWordWithKnownId = paragraphWord.Previous(Missing.Value);
                    id = InsertNewParagraph(documentIQ, dictionaryWordParagraphById, ref paragraphWord,
                        paragraphWordWithKnownId, false);
                }
                if (!String.IsNullOrEmpty(id) && documentIQ.DictionaryParagraphId.ContainsKey(id))
                {
                    listToCompare.Add(documentIQ.DictionaryParagraphId[id]);
                }
            }
        }

        /// <summary>
        /// Creates a model paragraph next to the one whose ID Word reports for
        /// paragraphWordWithKnownId. It writes the new id back into the Word paragraph, registers
        /// it in both lookups and returns it. Both Dictionary.Add calls throw if the id is already
        /// registered.
        /// </summary>
        private static string InsertNewParagraph(DocumentIQ documentIQ, Dictionary<string, Paragraph> dictionaryWordParagraphById,
            ref Paragraph paragraphWord, Paragraph paragraphWordWithKnownId, bool boolAddBefore)
        {
            // Example: with the known paragraph at ParagraphIndex 7 in its story, boolAddBefore
            // gives index 7, placing the new one in front; otherwise the index is 8, right after
            // it.
            int intIndexOffset = 0;
            if (boolAddBefore)
            {
                intIndexOffset = 0;
            }
            else
            {
                intIndexOffset = 1;
            }
            ParagraphIQ paragraphNew = documentIQ.InsertParagraph(
                documentIQ.DictionaryParagraphId[paragraphWordWithKnownId.ID].Position.StoryType,
                documentIQ.DictionaryParagraphId[paragraphWordWithKnownId.ID].Position.ParagraphIndex + intIndexOffset);
            // The new paragraph gets one sentence holding one word, and three characters are each
            // inserted at index 0 of that word, so the model paragraph is not empty.
            SentenceIQ sentenceNew = paragraphNew.InsertSentence(paragraphNew.Position.StoryType, 0);
            WordIQ wordNew = sentenceNew.InsertWord(0, 0);
            wordNew.InsertCharacter(0, 'W', string.Empty, string.Empty, string.Empty, string.Empty, eFontEffect.None,
                eFontStyle.None, eFontUnderlineStyle.None, eTrackChanges.None, eFieldCode.No);
            wordNew.InsertCharacter(0, 'E', string.Empty, string.Empty, string.Empty, string.Empty, eFontEffect.None,
                eFontStyle.None, eFontUnderlineStyle.None, eTrackChanges.None, eFieldCode.No);
            wordNew.InsertCharacter(0, 'N', string.Empty, string.Empty, string.Empty, string.Empty, eFontEffect.None,
                eFontStyle.None, eFontUnderlineStyle.None, eTrackChanges.None, eFieldCode.No);
            // Setting ID on the Word paragraph ties it to the new model paragraph, so later
            // lookups by Word ID resolve.
            paragraphWord.ID = paragraphNew.Position.Id;
            documentIQ.DictionaryParagraphId.Add(paragraphNew.Position.Id, paragraphNew);
            dictionaryWordParagraphById.Add(paragraphNew.Position.Id, paragraphWord);
            return paragraphNew.Position.Id;
        }

        /// <summary>
        /// Raises the scan-requested domain event with the document path and the Word user name,
        /// then builds the DocumentIQ model. It then resolves list numbering for each paragraph
        /// that has a numbering element. Abort is checked between steps, so _documentIQ may be set
        /// while numbering is only partly assigned.
        /// </summary>
        public void InitializeDocumentIQ(DateTime dateTimeGetDataStart)
        {
            var domainEventsManager = _domainEvents.Value;
            domainEventsManager.Raise(new DocumentScanRequestedArgs(_document.FullName, ((Microsoft.Office.Interop.Word.Application)_document.Parent).UserName));

            if (ProcessHelpers.Abort)
            {
                return;
            }

            this._documentIQ = this.CreateDocumentIQ();

            if (ProcessHelpers.Abort)
            {
                return;
            }

            for (int i = 0; i < this._documentIQ.StoriesParagraphsAll.Count; i++)
            {
                if (ProcessHelpers.Abort)
                {
                    return;
                }
                ParagraphIQ par = this._documentIQ.StoriesParagraphsAll[i];
                if (this._documentIQ.NumberingEngine.NumberingElements.ContainsKey(par))
                {
                    Symenex.IQ.Build.Numbering.NumberingElement numberingElement =
                        this._documentIQ.NumberingEngine.NumberingElements[par];
                    Symenex.IQ.Build.Numbering.NumberingEngine.Assign_Ilvl_Ilfo_List(numberingElement,
                        this._documentIQ.NumberingEngine.NumberingFactory);
                    // Only list elements get an indent, computed in points from their numbering id
                    // and level once Assign_Ilvl_Ilfo_List has set them.
                    if (numberingElement.Type == Symenex.IQ.Build.Numbering.eNumberingType.ListElement)
                    {
                        numberingElement.Indent = this._documentIQ.NumberingEngine.NumberingFactory.GetLeftIndentByIlfoAndIlvlInPoints(numberingElement.NumId, numberingElement.Ilvl);
                    }
                }
            }
        }

        /// <summary>
        /// Returns up to countToGet ids, starting at firstParagraphId and following NextParagraph.
        /// Example: "p1" with count 3 yields p1, p2, p3, or fewer when the chain ends. An unknown
        /// or null id, no model, or a count below 1 yields an empty list.
        /// </summary>
        private List<string> GetParagraphIdsByRange(string firstParagraphId, int countToGet)
        {
            if (this._documentIQ == null || firstParagraphId == null)
            {
                return new List<string>();
            }

            var paragraphIds = new List<string>();
            ParagraphIQ currParagraph;
            if (this._documentIQ.DictionaryParagraphId.TryGetValue(firstParagraphId, out currParagraph))
            {
                for (int i = 1; i <= countToGet && currParagraph != null; currParagraph = currParagraph.NextParagraph, i++)
                {
                    paragraphIds.Add(currParagraph.Position.Id);
                }
            }

            return paragraphIds;
        }

        /// <summary>
        /// Resets the data of every cached result. Keys are copied to a list first, so the loop
        /// runs over a fixed snapshot. Entries with an empty key, a missing or null value, or null
        /// data are skipped.
        /// </summary>
        private void ClearDataResults()
        {
            List<string> listResultKeys = _dictionaryResultCache.Keys.ToList();
            if (listResultKeys.Count <= 0) return;
            for (int i = 0; i < listResultKeys.Count; i++)
            {
                if (!string.IsNullOrEmpty(listResultKeys[i]) && _dictionaryResultCache.ContainsKey(listResultKeys[i])
                    && _dictionaryResultCache[listResultKeys[i]] != null && _dictionaryResultCache[listResultKeys[i]].DataResultData != null)
                {
                    _dictionaryResultCache[listResultKeys[i]].DataResultData.Reset();
                }
            }
        }

        /// <summary>
        /// Cancels the main scan: raises the Abort flag polled by the scan loops, shows a canceling
        /// status, and stops the process-data timer. It detaches the timer's Elapsed handler before
        /// closing it, so no later tick starts a scan, then resets cached results and raises Close.
        /// </summary>
        private void progressContext_defaultCancelClicked(object sender, EventArgs e)
        {
            ProcessHelpers.Abort = true;
            if (_progressContext != null)
            {
                _progressContext.UpdateStatus(Symenex.IQ.Extensions.Properties.Resources.STATUS_CANCELING);
            }
            _timerProcessData.Stop();
            _timerProcessData.Elapsed -= this._timerProcessData_Elapsed;
            _timerProcessData.Close();
            ClearDataResults();
            SetCloseEventIssued();
        }

        /// <summary>
        /// Raises Close once for the life of this instance.
        /// </summary>
        private void SetCloseEventIssued()
        {
            if (!_closeEventIssued)
            {
                _closeEventIssued = true;
                // Copying the delegate to a local keeps the null check and the call on the same
                // set of subscribers, even if one unsubscribes in between.
                CloseEventHandler handler = Close;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Cancels linked-document merging by raising Abort and updating the status only; the
        /// process-data timer keeps running.
        /// </summary>
        private void progressContext_mergeDocumentsCancelClicked(object sender, EventArgs e)
        {
            ProcessHelpers.Abort = true;
            if (_progressContext != null)
            {
                _progressContext.UpdateStatus(Symenex.IQ.Extensions.Properties.Resources.STATUS_CANCELING);
            }
        }

        /// <summary>
        /// Ignored once comments have been added. Otherwise it raises Abort and stops and closes
        /// the timer, without detaching its Elapsed handler.
        /// </summary>
        private void progressContext_commentCancelClicked(object sender, EventArgs e)
        {
            if (_isCommentsAddCompleted)
            {
                return;
            }

            ProcessHelpers.Abort = true;
            if (_progressContext != null)
            {
                _progressContext.UpdateStatus(Symenex.IQ.Extensions.Properties.Resources.STATUS_CANCELING);
            }
            _timerProcessData.Stop();
            _timerProcessData.Close();
        }

        /// <summary>
        /// Chooses the paragraphs to scan, publishes them and related data into run data, and runs
        /// the preprocess stage. A full scan covers every story paragraph; otherwise only
        /// paragraphs now in the changed table are taken. The table is emptied in both cases.
        /// </summary>
        public void RunPreProcessors(bool boolForceAllParagraphs)
        {
            string licenseErrorMessage;
            if (!EvalLicenseIsValid(out licenseErrorMessage))
            {
                return;
            }

            // When the document has TOC or TOA entries, field codes are switched off in the active
            // window before the table paragraphs are located below.
            if (_intTOCTOACount > 0)
            {
                if (_document != null && this._document.ActiveWindow.View.ShowFieldCodes)
                {
                    this._document.ActiveWindow.View.ShowFieldCodes = false;
                }
            }

            DateTime dateTimeGetDataStart = DateTime.Now;

            // The call that first builds the model is forced to a full scan, and so is the first
            // timer-driven call after that, whatever the argument.
            if (this._documentIQ == null)
            {
                this.InitializeDocumentIQ(dateTimeGetDataStart);
                boolForceAllParagraphs = true;
            }
            else if (this._boolTimerProcessedDataFirstTime)
            {
                boolForceAllParagraphs = true;
            }
            // Cleared here, so only one timer-driven call is promoted to a full scan.
            this._boolTimerProcessedDataFirstTime = false;

            if (ProcessHelpers.Abort)
            {
                return;
            }

            Hashtable hashtableParagraphsChanged = (Hashtable)this._dataObjectIQ.GetRunData("rd_hashtable_paragraphs_changed");

            List<ParagraphIQ> paragraphsToScan = null;
            #region STORIES_COMPLETE_SCAN_FULL

            if (boolForceAllParagraphs)
            {
                paragraphsToScan = this._documentIQ.StoriesParagraphsAll;
                #region CLEAR_PARAGRAPH_CHANGED_LIST_ALL

                // A full scan covers every paragraph, so pending change marks are dropped.
                lock (hashtableParagraphsChanged.SyncRoot)
                {
                    if (hashtableParagraphsChanged.Count > 0)
                    {
                        hashtableParagraphsChanged.Clear();
                    }
                }

                #endregion
                #region LINKED_DOCUMENT_INFO
                // Get the list of definitions of all linked terms. This list will be existing to the readingtips
                if (this._dictionaryLinkedTerms != null)
                {
                    var listLinkedTermDescriptions = new List<DescriptionIQ>();
                    var dictionaryLinkedDefinitionsByText = new Dictionary<string, List<GroupWordsIQ>>();
                    // Each linked-term key is split on LINK_TERM_DEFINITION_SPLIT_TOKEN, and its
                    // second part is passed as the definition text. A key without the token makes
                    // index [1] throw.
                    var keys = this._dictionaryLinkedTerms.Keys.ToList();
                    foreach (var key in keys)
                    {
                        if (ProcessHelpers.Abort)
                        {
                            return;
                        }

                        var listOfDefinitions = GetLinkedTermsDefinitions(this._dictionaryLinkedTerms[key].Item2, this._dictionaryLinkedTerms[key].Item1,
                            dictionaryLinkedDefinitionsByText, this._dictionaryLinkedIDs[key], key.Split(Filters.LINK_TERM_DEFINITION_SPLIT_TOKEN)[1], this._dataObjectIQ, this._dispatcher);
                        listLinkedTermDescriptions.AddRange(listOfDefinitions);
                    }

                    this._dataObjectIQ.GetRunDescriptions(eDescriptionType.LinkedDocumentTerms).AddRange(listLinkedTermDescriptions);

                    // Will be used to report the number of linked documents involved with those terms
                    var linkedDocumentNumbers = new List<string>();
                    foreach (var kvp in this._dictionaryLinkedIDs)
                    {
                        if (ProcessHelpers.Abort)
                        {
                            return;
                        }

                        var definition = kvp.Key.Split(Filters.LINK_TERM_DEFINITION_SPLIT_TOKEN)[1];
                        var fileId = kvp.Value;
                        linkedDocumentNumbers.Add(string.Format("{0}: {1}", fileId, definition));
                    }

                    this._dataObjectIQ.SetRunData("rd_list_linked_documents_Ids", linkedDocumentNumbers);
                    this._dataObjectIQ.SetRunData("rd_linked_definitions_by_text", dictionaryLinkedDefinitionsByText);
                }
                #endregion
            }
            #endregion
                #region STORIES_INSERT_SCAN_CHANGE
            else
            {
                // Returning on abort inside this lock still releases it, but leaves the table
                // uncleared.
                lock (hashtableParagraphsChanged.SyncRoot)
                {
                    paragraphsToScan = new List<ParagraphIQ>();
                    if (hashtableParagraphsChanged.Count > 0)
                    {
                        IDictionaryEnumerator itemsEnumerator = hashtableParagraphsChanged.GetEnumerator();
                        while (itemsEnumerator.MoveNext())
                        {
                            if (ProcessHelpers.Abort)
                            {
                                return;
                            }
                            // Paragraphs whose Document is null are dropped from the scan.
                            if (((ParagraphIQ)itemsEnumerator.Value).Document != null)
                                paragraphsToScan.Add((ParagraphIQ)itemsEnumerator.Value);
                        }
                        hashtableParagraphsChanged.Clear();
                    }
                }
            }
            #endregion
            if (ProcessHelpers.Abort)
            {
                return;
            }

            // TOC TOA
            System.Collections.Generic.Dictionary<int, bool> dictionaryTocParagraphIds = this.GetTocParagraphsPositionsIds(this._documentIQ, this._document, this._dictionaryWordParagraphById);
            // The TOC and TOA paragraph maps are recomputed on every call, full or incremental,
            // and stored for the later stages.
            this._dataObjectIQ.SetRunData("rd_dictionary_toc_paragraphs", dictionaryTocParagraphIds);

            System.Collections.Generic.Dictionary<int, bool> dictionaryToaParagraphIds = GetToaParagraphsPositionsIds(this._documentIQ, this._document, this._dictionaryWordParagraphById);
            this._dataObjectIQ.SetRunData("rd_dictionary_toa_paragraphs", dictionaryToaParagraphIds);

            this._dataObjectIQ.SetRunData("rd_documentfullname", this._document.FullName);
            this._dataObjectIQ.SetRunData("rd_list_paragraphs_to_process", paragraphsToScan);

            // Created once with the temp path and reused across calls.
            if (this._preProcess == null)
            {
                this._preProcess = new PreProcess(_stringTmpPath);
            }

            if (!boolForceAllParagraphs)
            {
                _preProcess.ResetCycle();
            }

            // The preprocess stage receives the filters' filtering objects along with the cache,
            // model, run data, Word instance and dispatcher. It reads its paragraph list from the
            // run data set above.
            this._preProcess.Process(this._dictionaryResultCache, this._filters.FilteringObjects, this._documentIQ, this._dataObjectIQ, this._word, this._dispatcher); 
        }

        public bool EvalLicenseIsValid(out string licenseErrorMessage)
        {
            licenseErrorMessage = String.Empty;
            return true;
        }

        /// <summary>
        /// Reports whether Word shows the final document without markup. When the version equals
        /// Office2013 it reads the RevisionsFilter object; other versions are read from the view
        /// directly.
        /// </summary>
        private static bool RevisionsViewIsSetToFinal(Microsoft.Office.Interop.Word.Document document)
        {
            if (document.Application.Version == Office2013)
            {
                return RevisionsViewIsSetToFinalForOffice2013(document);
            }
            else
            {
                return RevisionsViewIsSetToFinalForVersionsNotOffice2013(document);
            }
        }

        private static bool RevisionsViewIsSetToFinalForVersionsNotOffice2013(Document document)
        {
            try
            {
                // Properties are read by name through late-bound InvokeMember. Any failure, such
                // as a missing property or no active window, falls through to false.
                object objectView = document.ActiveWindow.View;
                WdRevisionsView revisionsView = (WdRevisionsView)objectView.GetType().InvokeMember("RevisionsView",
                    BindingFlags.GetProperty, null, objectView, null);
                bool revisionsViewIsFinal = (revisionsView == WdRevisionsView.wdRevisionsViewFinal);
                bool showRevisionsAndComments = (bool)objectView.GetType().InvokeMember("ShowRevisionsAndComments",
                    BindingFlags.GetProperty, null, objectView, null);
                // True only when the view is Final and revisions and comments are hidden.
                return (revisionsViewIsFinal && !showRevisionsAndComments);
            }
            catch (Exception)
            {
                // Just return FALSE
            }

            return false;
        }

        private static bool RevisionsViewIsSetToFinalForOffice2013(Document document)
        {
            try
            {
                object objectView = document.ActiveWindow.View;
                object objectRevisionsFilter = objectView.GetType().InvokeMember("RevisionsFilter",
                    BindingFlags.GetProperty, null, objectView, null);

                // Markup is read as an int and compared with wdRevisionsMarkupNone, so the result
                // is true only for Final view with no markup shown.
                int markup = (int)objectRevisionsFilter.GetType().InvokeMember("Markup", BindingFlags.GetProperty, null, objectRevisionsFilter, null);
                bool revisionsMarkupIsHidden = (markup == (int)WdRevisionsMarkup.wdRevisionsMarkupNone);

                WdRevisionsView revisionsView = (WdRevisionsView)objectRevisionsFilter.GetType().InvokeMember("View",
                    BindingFlags.GetProperty, null, objectRevisionsFilter, null);
                bool revisionsViewIsFinal = (revisionsView == WdRevisionsView.wdRevisionsViewFinal);

                return (revisionsMarkupIsHidden && revisionsViewIsFinal);
            }
            catch (Exception)
            {
                // Just return FALSE
            }

            return false;
        }
    }
}
