/*
 * Marks result groups of one data type in the Word document as comments and removes them again,
 * and lets this document take in the defined terms of other open documents through a coordinator
 * message exchange. The comments rest on a marker built from the data type: CreateComment puts it
 * at the end of each comment text, and DeleteComments finds comments by that ending. For linking,
 * every open instance answers "DocumentName", "GetTerms" and "VerifyDocumentOnCorruption" requests
 * in its coordinator handler, while the requesting side sends them and keeps each linked document
 * in three stores that stay in step: the term rows, the numeric ids and the observable list shown
 * to the user. GetData, GetRecommendedSettings and CreateDocumentIQ lazily build the shared
 * DocumentIQ and filter objects that result processing needs.
 */
using System;
using System.Linq;
using Word = Microsoft.Office.Interop.Word;
using System.ComponentModel;
using System.Collections.Generic;
using Symenex.IQ.Build;
using Symenex.IQ.Build.Numbering;
using Symenex.IQ.Build.SettingsAssistant;
using System.Text;
using Symenex.Service.Coordinator.CoordinatorService;
using System.Collections.ObjectModel;
using Symenex.Service.Coordinator;
using Symenex.Helpers.Interfaces;
using Symenex.IQ.Extensions.Properties;
using Symenex.Common.WPF.ExtensionMethods;
using System.Windows.Threading;

namespace Symenex.IQ.Extensions
{
    public partial class ExtensionWord : IDisposable, INotifyPropertyChanged, ICloseable, IWordRangeHelper
    {
        /// <summary>
        /// Removes every comment whose text ends with the marker formatted for stringDataType,
        /// which is the marker CreateComment writes last. Comments for other data types and
        /// comments without the marker stay.
        /// </summary>
        public void DeleteComments(string stringDataType)
        {
            string stringContent = string.Format(Resources.SYMENEX_COMMENT, stringDataType);
            // Word's Comments collection is 1-based and shifts down after a delete, so the loop
            // runs from Count down to 1; counting upward would skip the comment after each deleted
            // one and run past the end.
            for (int intCommentLoopCounter = _document.Comments.Count; intCommentLoopCounter > 0; intCommentLoopCounter--)
            {
                Word.Comment commentIQCurrent = _document.Comments[intCommentLoopCounter];
                Word.Range commentTextRange = commentIQCurrent.Range;
                string commentText = commentTextRange.Text;
                if (!string.IsNullOrEmpty(commentText) && commentText.EndsWith(stringContent))
                {
                    commentIQCurrent.Delete();
                }
            }
        }

        /// <summary>
        /// Adds one comment per result group of a cached data type, in document order. Nothing
        /// happens when stringDataType has no cache entry yet or its result has no groups, so
        /// GetData must have filled the cache first.
        /// </summary>
        private void CreateComments(string stringDataType, bool boolMarkOnlyFirstLevelWithNavigation)
        {
            if (_dictionaryResultCache.ContainsKey(stringDataType))
            {
                DataResult dataResultToProcess = _dictionaryResultCache[stringDataType].DataResultData;
                // The comparison sorts groups by position, so comments are added from the top of
                // the document down.
                System.Comparison<GroupWordsIQ> groupComparison = DocumentIQ.GetComparisonGroupPosition();

                if (dataResultToProcess.Results != null)
                {
                    // GetComments flattens the group tree; each key is the same object as its
                    // value, so the dictionary serves as a set of distinct groups.
                    Dictionary<GroupWordsIQ, GroupWordsIQ> dictionaryFinal = ExtensionWord.GetComments(dataResultToProcess.Results, boolMarkOnlyFirstLevelWithNavigation);
                    List<GroupWordsIQ> listGroupComment = dictionaryFinal.Values.ToList();
                    listGroupComment.Sort(groupComparison);
                    for (int i = 0; i < listGroupComment.Count; i++)
                    {
                        // An abort stops the loop at once; comments added before it stay in the
                        // document.
                        if (ProcessHelpers.Abort)
                        {
                            break;
                        }
                        CreateComment(listGroupComment[i], stringDataType);
                        // Pumps the dispatcher queue on i = 0, 5, 10, and so on, keeping the UI
                        // responsive; with 12 groups it pumps three times.
                        if (i % 5 == 0)
                        {
                            Dispatcher.DoEvents();
                        }

                    }
                    dictionaryFinal.Clear();
                }
            }
        }
        /// <summary>
        /// Walks the group tree recursively and returns the groups to mark. A leaf is taken unless
        /// its Position1 is negative. A parent is taken as a whole when
        /// boolMarkOnlyFirstLevelWithNavigation is set and its PositionStart.ParagraphIndex is not
        /// negative; otherwise its children are searched in the same way. The ContainsKey checks
        /// drop a group that turns up twice, judged by GroupWordsIQ's own equality. Example: parent
        /// P with leaves A (Position1 3) and B (Position1 -1) gives {A} when the flag is off, and
        /// {P} when the flag is on and P's paragraph index is 0.
        /// </summary>
        private static Dictionary<GroupWordsIQ, GroupWordsIQ> GetComments(Dictionary<GroupWordsIQ, GroupWordsIQ> dictionaryBase, bool boolMarkOnlyFirstLevelWithNavigation)
        {
            Dictionary<GroupWordsIQ, GroupWordsIQ> dictionaryFinal = new Dictionary<GroupWordsIQ, GroupWordsIQ>();
            foreach (KeyValuePair<GroupWordsIQ, GroupWordsIQ> pair in dictionaryBase)
            {
                // A group with a null or empty Children collection counts as a leaf.
                if (pair.Value.Children == null || pair.Value.Children.Count == 0)
                {
                    if (pair.Value.Position1 < 0)
                    {
                        continue;
                    }
                    if (dictionaryFinal.ContainsKey(pair.Value))
                    {
                        continue;
                    }

                    dictionaryFinal.Add(pair.Value, pair.Value);
                    continue;
                }
                // With the flag on, a parent that has a paragraph index is not searched further,
                // so only the first level that can be navigated to gets a comment.
                if (boolMarkOnlyFirstLevelWithNavigation && pair.Value.PositionStart.ParagraphIndex >= 0)
                {
                    if (!dictionaryFinal.ContainsKey(pair.Value))
                    {
                        dictionaryFinal.Add(pair.Value, pair.Value);
                    }
                    continue;
                }

                // Groups found below this parent are merged into the result without replacing ones
                // already found.
                Dictionary<GroupWordsIQ, GroupWordsIQ> dictionarySub = ExtensionWord.GetComments(pair.Value.Children, boolMarkOnlyFirstLevelWithNavigation);
                foreach (KeyValuePair<GroupWordsIQ, GroupWordsIQ> pairSub in dictionarySub)
                {
                    if (!dictionaryFinal.ContainsKey(pairSub.Value))
                    {
                        dictionaryFinal.Add(pairSub.Value, pairSub.Value);
                    }
                }
            }
            return dictionaryFinal;
        }
        /// <summary>
        /// Finds the Word range of the group, starting from its first word's story position, and
        /// adds a comment there. Ranges outside the main text story, and ranges inside any content
        /// control that is not rich text, get no comment and no error.
        /// </summary>
        private void CreateComment(GroupWordsIQ groupComment, string stringDataType)
        {
            Word.Range range = GetRange(groupComment.FirstWord.Position.StoryPosition, groupComment);

            if (range != null && range.StoryType == Microsoft.Office.Interop.Word.WdStoryType.wdMainTextStory && (range.ParentContentControl == null || range.ParentContentControl.Type == Microsoft.Office.Interop.Word.WdContentControlType.wdContentControlRichText))
            {
                // The description is looked up by data type, with an empty string as the fallback.
                string stringDescription = DataObjectIQ.GetTitleDescription(DataObjectIQ.DataDescriptions, stringDataType, string.Empty);
                // The text is a line break, the description, a space and the marker. The marker
                // has to come last so that DeleteComments' EndsWith check finds the comment. The
                // interop Add call takes the text by reference as an object, hence the object
                // variable.
                object stringContent = Environment.NewLine + stringDescription + " " + string.Format(Resources.SYMENEX_COMMENT, stringDataType);
                _document.Comments.Add(range, ref stringContent);
            }
        }

        /// <summary>
        /// Key of this document in the form "instanceId|adjustedName", for example
        /// "12345|Report.docx". It is built on first use, and the cached value is returned on every
        /// later call.
        /// </summary>
        private string CurrentDocumentKey
        {
            get
            {
                if (string.IsNullOrEmpty(_currentDocumentKey))
                {
                    string wordInstanceId = GetCurrentWordInstanceId();
                    string documentNameAdjusted = GetCurrentDocumentNameAdjusted();
                    _currentDocumentKey = CreateDocumentKey(wordInstanceId, documentNameAdjusted);
                }
                return _currentDocumentKey;
            }
        }

        /// <summary>
        /// Returns one string array per document offered for linking. It broadcasts a
        /// "DocumentName" request, and every instance that answers appends its own key to Data.
        /// Each answering document is shown with its stored id and selected if it is already
        /// linked, with id 1 and selected at the front of the list if it is this document, and
        /// otherwise with id 0 and not selected. Linked documents that did not answer are added
        /// last, selected and with their stored ids.
        /// </summary>
        public List<string[]> GetOpenDocumentsForLinking()
        {
            List<string[]> documentCollection = new List<string[]>();

            CoordinatorData coordinatorData = new CoordinatorData();
            coordinatorData.TargetApplication = Application.IQ;
            coordinatorData.TargetOperation = Operation.Initialize;
            // A new CoordinatorData may have no Data list, so one is created before the request
            // word goes in at index 0.
            if (coordinatorData.Data == null)
            {
                coordinatorData.Data = new List<string>();
            }
            coordinatorData.Data.Add("DocumentName");
            CoordinatorClient coordinatorClient = new CoordinatorClient();
            // The client subscribes before sending and unsubscribes and closes right after, so the
            // exchange is synchronous and leaves no open channel.
            coordinatorClient.Subscribe(Application.IQ, Operation.Initialize);

            coordinatorClient.SendCoordinatorEvent(ref coordinatorData);

            coordinatorClient.Unsubscribe(Application.IQ, Operation.Initialize);
            coordinatorClient.CloseCommunication();
            coordinatorClient = null;
            Dictionary<string, string> dictionaryOpenedDocumentKeys = new Dictionary<string, string>();
            // Starts at 1 because Data[0] is still the "DocumentName" request; every later entry
            // is an answer of the form "instanceId|adjustedName".
            for (int i = 1; i < coordinatorData.Data.Count; i++)
            {
                string[] coordinatorClientDataParts = coordinatorData.Data[i].Split('|');
                string wordInstanceId = coordinatorClientDataParts[0];
                string documentNameAdjusted = coordinatorClientDataParts[1];
                string documentKey = CreateDocumentKey(wordInstanceId, documentNameAdjusted);
                // Keeps the keys that answered, so the loop below can find linked documents that
                // are no longer open.
                dictionaryOpenedDocumentKeys[documentKey] = documentKey;
                if (_dictionaryLinkedTerms.ContainsKey(documentKey))
                {
                    int fileId = _dictionaryLinkedIDs[documentKey];
                    string[] linkedDocumentTmp = CreateLinkedDocument(wordInstanceId, documentNameAdjusted, fileId, true/*isSelected*/);
                    documentCollection.Add(linkedDocumentTmp);
                }
                else if (CurrentDocumentKey.CompareTo(documentKey) == 0)
                {
                    string[] linkedDocumentTmp = CreateLinkedDocument(wordInstanceId, documentNameAdjusted, 1, true/*isSelected*/);
                    documentCollection.Insert(0, linkedDocumentTmp);
                }
                else
                {
                    string[] linkedDocumentTmp = CreateLinkedDocument(wordInstanceId, documentNameAdjusted, 0, false/*isSelected*/);
                    documentCollection.Add(linkedDocumentTmp);
                }
            }
            // Linked documents missing from the answers are still listed, so the user can see and
            // unlink them.
            foreach (KeyValuePair<string, Tuple<List<int>, List<string>>> kv in _dictionaryLinkedTerms)
            {
                if (!dictionaryOpenedDocumentKeys.ContainsKey(kv.Key))
                {
                    // The stored key has the same "instanceId|name" layout that CreateDocumentKey
                    // builds.
                    var parts = kv.Key.Split('|');
                    var wordInstanceId = parts[0];
                    var fileNameAdjusted = parts[1];
                    int fileId = _dictionaryLinkedIDs[kv.Key];
                    string[] linkedDocumentTmp = CreateLinkedDocument(wordInstanceId, fileNameAdjusted, fileId, true/*isSelected*/);
                    documentCollection.Add(linkedDocumentTmp);
                }
            }
            return documentCollection;
        }

        /// <summary>
        /// Returns 0 when there is no Word application object, otherwise the number of documents
        /// open in it.
        /// </summary>
        public int GetOpenedDocumentsCount()
        {
            if (_word == null)
            {
                return 0;
            }
            else
            {
                return _word.Documents.Count;
            }
        }

        /// <summary>
        /// Returns the smallest free id above 1. The pre-increment makes 2 the first candidate,
        /// because 1 marks the current document and 0 an unlinked one. Example: with stored ids {2,
        /// 3} it tests 2 and 3, finds both taken and returns 4; with {2, 4} it returns 3, so gaps
        /// are reused.
        /// </summary>
        private int CreateDocumentId()
        {
            int intReturn = 1;
            while (_dictionaryLinkedIDs.ContainsValue(++intReturn)) ;
            return intReturn;
        }
        /// <summary>
        /// The '|' separator is what GetOpenDocumentsForLinking splits on to get the instance id
        /// and the name back.
        /// </summary>
        private string CreateDocumentKey(string wordInstanceId, string documentNameAdjusted)
        {
            return string.Format("{0}|{1}", wordInstanceId, documentNameAdjusted);
        }

        /// <summary>
        /// The hash code of the Word application object, as a string, serves as the instance part
        /// of document keys.
        /// </summary>
        private string GetCurrentWordInstanceId()
        {
            return _word.GetHashCode().ToString();
        }

        /// <summary>
        /// The document's name with the split token taken out, as it stands in document keys.
        /// </summary>
        private string GetCurrentDocumentNameAdjusted()
        {
            // Computed on first call and cached; replacing the split token with '_' keeps the name
            // from adding fields to the term rows that GetLinkedTermsDefinitions splits.
            if (string.IsNullOrEmpty(_stringDocumentNameAdjusted))
            {
                _stringDocumentNameAdjusted = _document.Name.Replace(Filters.LINK_TERM_DEFINITION_SPLIT_TOKEN, '_');
            }
            return _stringDocumentNameAdjusted;
        }

        /// <summary>
        /// Answers the requests that other documents send through the coordinator: "DocumentName"
        /// (this document's key), and, when this document is the target, "GetTerms" (a
        /// "[DocumentName]" row in place of the request, then a row for each defined term, in the
        /// order GetLinkedTermsDefinitions reads them) and "VerifyDocumentOnCorruption".
        /// </summary>
        private void _coordinatorClient_CoordinatorCommunicate(ref CoordinatorData coordinatorData)
        {
            // A disposed instance, a missing document or an empty request is ignored, because
            // Data[0] names the request.
            if (_isDisposed || _document == null || coordinatorData.Data == null || coordinatorData.Data.Count == 0)
            {
                return;
            }
            switch (coordinatorData.Data[0])
            {
                case "DocumentName":
                    // Every instance appends its key, so the requester gets one answer per open
                    // document that receives the broadcast.
                    _stringWordInstanceId = GetCurrentWordInstanceId();
                    _getDocumentNameResult = CreateDocumentKey(_stringWordInstanceId, GetCurrentDocumentNameAdjusted());
                    coordinatorData.Data.Add(_getDocumentNameResult);
                    break;
                case "GetTerms":
                    // Only the document whose key matches TargetId answers; the others leave Data
                    // unchanged.
                    if (coordinatorData.TargetId == CurrentDocumentKey)
                    {
                        string split = Filters.LINK_TERM_DEFINITION_SPLIT_TOKEN.ToString();
                        // Falls back to an empty dictionary when the run data is missing or of
                        // another type; the answer is then just the header row.
                        Dictionary<string, GroupWordsIQ> dictionaryDefinitions = _dataObjectIQ.GetRunData(PreProcess.RUN_DATA_TERMS_DEFINED) as Dictionary<string, GroupWordsIQ> ?? new Dictionary<string, GroupWordsIQ>();
                        // Each row has twelve fields joined by the split token: 0 full path, 1
                        // adjusted name, 2 to 4 empty, 5 an opening quote, 6 and 7 the term, 8 a
                        // closing quote, 9 "SE", and 10 and 11 empty. These are the indexes
                        // GetLinkedTermsDefinitions reads; the empty fields 10 and 11 make it skip
                        // the short text forms.
                        _getDefinedTermsResult = dictionaryDefinitions.Keys.Select(stringTerm => string.Join(split, _document.FullName, GetCurrentDocumentNameAdjusted(), string.Empty, string.Empty, string.Empty,
                            "\"", stringTerm, stringTerm, "\"", "SE", string.Empty, string.Empty)).ToList();
                        // The request word is replaced by the "[name]" header, which is why
                        // GetLinkedTermsDefinitions starts its loop at index 1.
                        coordinatorData.Data[0] = string.Format("[{0}]", GetCurrentDocumentNameAdjusted());
                        coordinatorData.Data.AddRange(_getDefinedTermsResult);
                    }
                    break;
                case "VerifyDocumentOnCorruption":
                    if (coordinatorData.TargetId == CurrentDocumentKey)
                    {
                        try
                        {
                            // The XML is read only to provoke CorruptedDocumentException; the
                            // returned text is not used.
                            TryGetDocumentXML(_document);
                        }
                        catch (CorruptedDocumentException)
                        {
                            // The requester looks for this exact message in Data to detect
                            // corruption.
                            coordinatorData.Data.Add(_coordinatorCorruptedDocumentExceptionMessage);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Asks an unlinked document whether it is corrupted and returns false only when that
        /// document answers with the corruption message. An already linked document is not asked
        /// and counts as sound. So does one that gives no answer.
        /// </summary>
        public bool VerifyLinkedDocumentOnCorruption(string stringWordInstanceId, string stringDocumentNameAdjusted, string stringDocumentID)
        {
            string linkedDocumentKey = CreateDocumentKey(stringWordInstanceId, stringDocumentNameAdjusted);
            if (!_dictionaryLinkedTerms.ContainsKey(linkedDocumentKey))
            {
                CoordinatorData coordinatorData = new CoordinatorData();
                coordinatorData.TargetApplication = Application.IQ;
                coordinatorData.TargetOperation = Operation.Initialize;
                coordinatorData.TargetId = linkedDocumentKey;
                coordinatorData.Data = new List<string>();
                coordinatorData.Data.Add("VerifyDocumentOnCorruption");
                CoordinatorClient coordinatorClient = new CoordinatorClient();
                coordinatorClient.Subscribe(Application.IQ, Operation.Initialize);
                coordinatorClient.SendCoordinatorEvent(ref coordinatorData);

                // do not continue if document is not open any more
                coordinatorClient.Unsubscribe(Application.IQ, Operation.Initialize);
                coordinatorClient.CloseCommunication();
                coordinatorClient = null;
                // When no instance holds the target key, Data still holds only the request word,
                // so the result is true.
                if (coordinatorData.Data.Contains(_coordinatorCorruptedDocumentExceptionMessage))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Fetches the defined terms of another document and records it as linked, unless its key
        /// is already linked, so a repeated call adds nothing.
        /// </summary>
        public void MergeLinkedDocumentTerms(string stringWordInstanceId, string stringDocumentNameAdjusted, string stringDocumentID)
        {
            // Send to Coordinator to get linked terms
            string linkedDocumentKey = CreateDocumentKey(stringWordInstanceId, stringDocumentNameAdjusted);
            if (!_dictionaryLinkedTerms.ContainsKey(linkedDocumentKey))
            {
                CoordinatorData coordinatorData = new CoordinatorData();
                coordinatorData.TargetApplication = Application.IQ;
                coordinatorData.TargetOperation = Operation.Initialize;
                coordinatorData.TargetId = linkedDocumentKey;
                coordinatorData.Data = new List<string>();
                coordinatorData.Data.Add("GetTerms");
                CoordinatorClient coordinatorClient = new CoordinatorClient();
                coordinatorClient.Subscribe(Application.IQ, Operation.Initialize);
                coordinatorClient.SendCoordinatorEvent(ref coordinatorData);
                coordinatorClient.Unsubscribe(Application.IQ, Operation.Initialize);
                coordinatorClient.CloseCommunication();
                coordinatorClient = null;

                // Whatever came back is stored as is, including the case where no document
                // answered and Data holds only the "GetTerms" row, which leaves no term rows.
                AddLinkedDocument(stringWordInstanceId, stringDocumentNameAdjusted, coordinatorData.Data);
            }
        }

        /// <summary>
        /// Unlinks the document only if its key is linked; otherwise nothing happens.
        /// </summary>
        public void UnMergeLinkedDocumentTerms(string stringWordInstanceId, string stringDocumentNameAdjusted, string stringDocumentID)

        {
            string linkedDocumentKey = CreateDocumentKey(stringWordInstanceId, stringDocumentNameAdjusted);
            if (_dictionaryLinkedTerms.ContainsKey(linkedDocumentKey))
            {
                RemoveLinkedDocument(stringWordInstanceId, stringDocumentNameAdjusted);
            }
        }

        /// <summary>
        /// Records a linked document in all three stores. The id is taken before the key is added,
        /// so CreateDocumentId does not count this document. Dictionary.Add throws on a duplicate
        /// key, which is why the callers check ContainsKey first. The id list in the tuple starts
        /// empty.
        /// </summary>
        private void AddLinkedDocument(string wordInstanceId, string fileNameAdjusted, List<string> data)
        {
            string key = CreateDocumentKey(wordInstanceId, fileNameAdjusted);
            int fileId = CreateDocumentId();
            _dictionaryLinkedTerms.Add(key, new Tuple<List<int>, List<string>>(new List<int>(), data));
            _dictionaryLinkedIDs.Add(key, fileId);
            string[] linkedDocument = CreateLinkedDocument(wordInstanceId, fileNameAdjusted, fileId, false);
            _linkedDocumentsObservableCollection.Add(linkedDocument);
        }
        /// <summary>
        /// Removes the key from both dictionaries and the matching entry from the observable list;
        /// a missing entry leaves that store unchanged.
        /// </summary>
        private void RemoveLinkedDocument(string wordInstanceId, string fileNameAdjusted)
        {
            string key = CreateDocumentKey(wordInstanceId, fileNameAdjusted);
            _dictionaryLinkedTerms.Remove(key);
            _dictionaryLinkedIDs.Remove(key);
            var linkedDocument = FindDocumentAmongLinked(wordInstanceId, fileNameAdjusted);
            _linkedDocumentsObservableCollection.Remove(linkedDocument);
        }

        /// <summary>
        /// Matches on instance id and adjusted name with ordinal string equality and returns null
        /// when nothing matches.
        /// </summary>
        private string[] FindDocumentAmongLinked(string wordInstanceId, string fileNameAdjusted)
        {
            return _linkedDocumentsObservableCollection.FirstOrDefault(linkedDocument => linkedDocument[(int)LinkedDocumentPropertiesEnum.WordInstanceId] == wordInstanceId && linkedDocument[(int)LinkedDocumentPropertiesEnum.FileNameAdjusted] == fileNameAdjusted);
        }

        /// <summary>
        /// Builds the string array that represents a document in the linking lists, with one slot
        /// per LinkedDocumentPropertiesEnum value; slots not set here stay null. Numbers and flags
        /// are stored as text, for example id 3 as "3" and true as "True".
        /// </summary>
        private string[] CreateLinkedDocument(string wordInstanceId, string fileNameAdjusted, int fileId, bool isSelected)
        {
            string[] linkedDocument = new string[Enum.GetValues(typeof(LinkedDocumentPropertiesEnum)).Length];
            linkedDocument[(int)LinkedDocumentPropertiesEnum.WordInstanceId] = wordInstanceId;
            linkedDocument[(int)LinkedDocumentPropertiesEnum.FileNameAdjusted] = fileNameAdjusted;
            linkedDocument[(int)LinkedDocumentPropertiesEnum.FileId] = fileId.ToString();
            linkedDocument[(int)LinkedDocumentPropertiesEnum.Selected] = isSelected.ToString();
            return linkedDocument;
        }

        /// <summary>
        /// Returns the live collection, not a copy, so linking and unlinking show up through its
        /// change notifications.
        /// </summary>
        public ObservableCollection<string[]> GetLinkedDocuments()
        {
            return _linkedDocumentsObservableCollection;
        }

        /// <summary>
        /// The current document always gets the reserved id 1 and is marked selected, as in
        /// GetOpenDocumentsForLinking.
        /// </summary>
        public string[] GetCurrentDocument()
        {
            string wordInstanceId = GetCurrentWordInstanceId();
            string documentNameAdjusted = GetCurrentDocumentNameAdjusted();
            return CreateLinkedDocument(wordInstanceId, documentNameAdjusted, 1, true);
        }

        /// <summary>
        /// Reloads the terms of every linked document. The list is copied first because unlinking
        /// removes entries from the collection being read. All documents are unlinked before any is
        /// linked again, so new ids are handed out from 2 in the copied order; linked ids 3 and 5
        /// become 2 and 3.
        /// </summary>
        public void ResetMergedDocuments()
        {
            if (_linkedDocumentsObservableCollection.Any())
            {
                ProgressBarStart(Resources.STATUS_PROCESSING_LINKED_DOCUMENT, progressContext_defaultCancelClicked);
                var items = _linkedDocumentsObservableCollection.ToList();
                foreach (var linkedDocument in items)
                {
                    UnMergeLinkedDocumentTerms(linkedDocument[(int)LinkedDocumentPropertiesEnum.WordInstanceId], linkedDocument[(int)LinkedDocumentPropertiesEnum.FileNameAdjusted], linkedDocument[(int)LinkedDocumentPropertiesEnum.FileId]);
                }
                foreach (var linkedDocument in items)
                {
                    // A document that no longer answers is linked again with no term rows, since
                    // MergeLinkedDocumentTerms stores whatever reply arrives.
                    MergeLinkedDocumentTerms(linkedDocument[(int)LinkedDocumentPropertiesEnum.WordInstanceId], linkedDocument[(int)LinkedDocumentPropertiesEnum.FileNameAdjusted], linkedDocument[(int)LinkedDocumentPropertiesEnum.FileId]);
                }
                ProgressBarFinish();
            }
        }

        /// <summary>
        /// Clears the state through Reset and sets the first-run flag, so that the panel
        /// synchronisation started with 1000 runs as a first run.
        /// </summary>
        public void ResetAndRerunResults()
        {
            Reset();
            _boolFirstTime = true;
            SynchronizePanel(1000);
        }
        
        /// <summary>
        /// Turns the term rows of one linked document into DescriptionIQ entries and term groups.
        /// The row index i is part of each dictionary key, so every row gets its own DescriptionIQ.
        /// listLinkedTermsIds keeps a stable id for each row: index 0 holds the placeholder -1, and
        /// row i takes the id at index i. New ids come from the static counter _linkedId only for
        /// rows not seen before. Example: with an empty list, _linkedId at 7 and three rows, the
        /// list becomes [-1, 7, 8, 9] and the counter 10; a later call with the same list reuses 7,
        /// 8 and 9.
        /// </summary>
        private static List<DescriptionIQ> GetLinkedTermsDefinitions(List<string> listLinkedTermsDefinitions, List<int> listLinkedTermsIds, Dictionary<string, List<GroupWordsIQ>> dictionaryLinkedDefinitionsByText, int intDocumentGuiNumber, string stringDocumentFullPath, DataObjectIQ dataObjectIq, Dispatcher dispatcher)
        {
            Dictionary<string, DescriptionIQ> dictionaryLinkedDefinitions = new Dictionary<string, DescriptionIQ>();

            //Start from 1 because the first is just the [DocumentName]
            for (int i = 1; i < listLinkedTermsDefinitions.Count; i++)
            {
                // Row layout as written by the "GetTerms" answer; indexes 0, 1 and 5 to 11 are
                // read below.
                string[] dataParts = listLinkedTermsDefinitions[i].Split(Filters.LINK_TERM_DEFINITION_SPLIT_TOKEN);

                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.Append(dataParts[0]); //***//DocumentPath
                stringBuilder.Append(Filters.LINK_TERM_DEFINITION_SPLIT_TOKEN);
                stringBuilder.Append(dataParts[1]); // ***//DocumentName
                stringBuilder.Append(Filters.LINK_TERM_DEFINITION_SPLIT_TOKEN);
                stringBuilder.Append(dataParts[5]); //***//PatternPrefix
                stringBuilder.Append(Filters.LINK_TERM_DEFINITION_SPLIT_TOKEN);
                stringBuilder.Append(dataParts[8]); //***//PatternSuffix
                stringBuilder.Append(Filters.LINK_TERM_DEFINITION_SPLIT_TOKEN);
                stringBuilder.Append(dataParts[9]); //***//Identifier
                stringBuilder.Append(Filters.LINK_TERM_DEFINITION_SPLIT_TOKEN);
                stringBuilder.Append(i);
                string stringDefinitionDictionaryKey = stringBuilder.ToString();

                if (!dictionaryLinkedDefinitions.ContainsKey(stringDefinitionDictionaryKey))
                {
                    DescriptionIQ descriptionIQ = new DescriptionIQ
                    {
                        DataObjectIQ = dataObjectIq,
                        PatternPrefix = dataParts[5],
                        PatternSuffix = dataParts[8],
                        Linked = true,
                        DocumentId = intDocumentGuiNumber + ": " + dataParts[1]
                    };
                    string stringIdentifier = dataParts[9]; //***//Identifier
                    // "SE" maps to SourceWithEdition, "TB" to a table body, and any other
                    // identifier to a table description with an undefined subtype.
                    if (stringIdentifier == "SE")
                    {
                        descriptionIQ.DescriptionType = eDescriptionType.SourceWithEdition;
                        descriptionIQ.DescriptionSubtype = eDescriptionSubType.Undefined;
                    }
                    else if (stringIdentifier == "TB")
                    {
                        descriptionIQ.DescriptionType = eDescriptionType.TableWithSourceWithEdition;
                        descriptionIQ.DescriptionSubtype = eDescriptionSubType.TableBody;
                    }
                    else
                    {
                        descriptionIQ.DescriptionType = eDescriptionType.TableWithSourceWithEdition;
                        descriptionIQ.DescriptionSubtype = eDescriptionSubType.Undefined;
                    }

                    dictionaryLinkedDefinitions.Add(stringDefinitionDictionaryKey, descriptionIQ);
                }

                if (listLinkedTermsIds.Count == 0)
                {
                    listLinkedTermsIds.Add(-1); //-1 instead of 0 to avoid confusion
                }
                if (listLinkedTermsIds.Count == i)
                {
                    listLinkedTermsIds.Add(_linkedId);
                    _linkedId++;
                }
                bool boolDefinitionLock = false;
                string stringDefinitionText = dataParts[6]; //Text							
                // The group carries the document's GUI number in its text suffix and the row's
                // stable LinkedId, so matches can be traced back to the linked document and row.
                GroupWordsIQ groupWordsIQ = new GroupWordsIQ(stringDefinitionText, dataParts[7], dispatcher)
                {
                    Type = eGroupWordsIQType.NotAssigned,
                    TextSuffix = string.Format(Filters.DOCUMENT_ID_MASK, string.Format("{0}{1}", Filters.DOCUMENT_ID_SUFFIX_PREFIX_GUI, intDocumentGuiNumber)),
                    Identifier = dataParts[9],
                    LinkedId = listLinkedTermsIds[i]
                };
                // AddDefinitionLock reports through the ref flag; a locked definition gets no
                // short texts and is not added to the by-text map.
                dictionaryLinkedDefinitions[stringDefinitionDictionaryKey].AddDefinitionLock(groupWordsIQ, ref boolDefinitionLock);
                if (!boolDefinitionLock)
                {
                    string stringTextShort = dataParts[10]; //***//TextShort
                    string stringTextShortest = dataParts[11]; //***//TextShortest
                    if (!string.IsNullOrEmpty(stringTextShort))
                    {
                        groupWordsIQ.TextExtended = new TextExtendedIQ(stringTextShort, eCompareTypeSpacesHyphenes.SpaceHyphen_nvt);
                    }
                    if (!string.IsNullOrEmpty(stringTextShortest))
                    {
                        groupWordsIQ.TextAllExtended = new TextExtendedIQ(stringTextShortest, eCompareTypeSpacesHyphenes.SpaceHyphen_nvt);
                    }
                    groupWordsIQ.DocumentNumber = intDocumentGuiNumber;
                    groupWordsIQ.DocumentName = dataParts[1]; //***//DocumentName
                    // The by-text map is passed in and shared between calls, so the same term text
                    // from several linked documents collects in one list.
                    if (!dictionaryLinkedDefinitionsByText.ContainsKey(stringDefinitionText))
                    {
                        dictionaryLinkedDefinitionsByText[stringDefinitionText] = new List<GroupWordsIQ>()
                        {
                            groupWordsIQ
                        };
                    }
                    else
                    {
                        dictionaryLinkedDefinitionsByText[stringDefinitionText].Add(groupWordsIQ);
                    }
                }
            }
            return dictionaryLinkedDefinitions.Values.ToList();
        }

        /// <summary>
        /// Returns the full path of every document open in this Word application.
        /// </summary>
        public List<string> GetOpenDocuments()
        {
            return _word.Documents.OfType<Word.Document>().Select(doc => doc.FullName).ToList();
        }

        /// <summary>
        /// An empty name shows Word's File Open dialog. Otherwise every open document whose
        /// FullName equals the name exactly is activated; if none matches, nothing happens.
        /// </summary>
        public void OpenDocument(string fullName)
        {
            if (string.IsNullOrEmpty(fullName))
            {
                _word.Dialogs[Microsoft.Office.Interop.Word.WdWordDialog.wdDialogFileOpen].Show();
            }
            else
            {
                _word.Documents.OfType<Word.Document>().Where(doc => doc.FullName == fullName).ToList().ForEach(doc => doc.Activate());
            }
        }

        /// <summary>
        /// Runs each settings assistant registered in the service locator and collects the non-null
        /// recommendations. In autorun mode an empty list comes back at once when the assistant
        /// feature is off, and an assistant whose IsRun says no is skipped. The DocumentIQ is built
        /// once, before the first assistant that runs. An abort returns an empty list. The progress
        /// bar is finished only on abort or when there are results.
        /// </summary>
        public List<IRecommendedSettings> GetRecommendedSettings(bool isAutorun)
        {
            List<IRecommendedSettings> listRecommendedSettings = new List<IRecommendedSettings>();
            try
            {
                if (isAutorun && !_dataObjectIQ.SettingsAssistantEnabled)
                {
                    return listRecommendedSettings; //no results to return
                }
                // The document's full path goes into the run data before any assistant runs.
                _dataObjectIQ.SetRunData("rd_documentfullname", _document.FullName);
                IEnumerable<ISettingsAssistant> settingsAssistants = Symenex.Helpers.ServiceLocator.Current.GetAllInstances<ISettingsAssistant>();
                foreach (ISettingsAssistant settingsAssistant in settingsAssistants)
                {
                    if (isAutorun && !settingsAssistant.IsRun(_dataObjectIQ))
                    {
                        continue; //no result for this iteration
                    }
                    if (_documentIQ == null)
                    {
                        InitializeDocumentIQ(DateTime.Now);
                    }
                    ShowDefaultProgressBar();
                    IRecommendedSettings recommendedSetting = settingsAssistant.Run(_dataObjectIQ, _documentIQ);
                    if (recommendedSetting != null)
                    {
                        listRecommendedSettings.Add(recommendedSetting);
                    }
                }
            }
            catch (CorruptedDocumentException ex)
            {
                // CorruptedDocumentExceptionOccured rethrows, so the abort and result checks below
                // are not reached in that case.
                CorruptedDocumentExceptionOccured(ex);
            }
            if (ProcessHelpers.Abort)
            {
                ProgressBarFinish();
                return new List<IRecommendedSettings>();
            }
            if (listRecommendedSettings.Any())
            {
                ProgressBarFinish();
            }
            return listRecommendedSettings;
        }

        /// <summary>
        /// Stops the progress display and flags the close event before the exception propagates to
        /// the caller.
        /// </summary>
        private void CorruptedDocumentExceptionOccured(CorruptedDocumentException ex)
        {
            ProgressBarFinish();
            SetCloseEventIssued();
            throw ex;
        }

        /// <summary>
        /// Returns the cached result for a data type, or creates one. A miss builds the filter
        /// objects on first use and creates the result through the filters. For a non-empty type it
        /// also makes sure the DocumentIQ exists and restarts the processing timer. Any exception
        /// other than corruption becomes a "NoData" result with the exception message as header.
        /// </summary>
        public Symenex.IQ.Build.DataResult GetData(string stringDataType)
        {
            Symenex.IQ.Build.DataResult dataReturn = null;
            try
            {
                if (_dictionaryResultCache == null)
                {
                    _dictionaryResultCache = new Dictionary<string, DataResultDated>();
                }
                if (!_dictionaryResultCache.ContainsKey(stringDataType))
                {
                    string stringFunctionDescription = string.Empty;
                    // The description falls back to the data type name itself when none is
                    // registered.
                    if (Symenex.IQ.Build.DataObjectIQ.DataDescriptions.ContainsKey(stringDataType))
                    {
                        stringFunctionDescription = Symenex.IQ.Build.DataObjectIQ.DataDescriptions[stringDataType];
                    }
                    else
                    {
                        stringFunctionDescription = stringDataType;
                    }
                    if (_filters == null)
                    {
                        _filters = new Filters(_document, _documentIQ, _stringTmpPath);
                    }
                    if (_preProcess == null)
                    {
                        _preProcess = new PreProcess(_stringTmpPath);
                    }
                    dataReturn = _filters.CreateDataResult(_dictionaryResultCache, stringDataType, stringFunctionDescription, _dispatcher);
                    // The action delegates go into slot 99 of the result's delegate table.
                    dataReturn.DataDelegates[99] = _actionDelegates;

                    if (!string.IsNullOrEmpty(stringDataType))
                    {
                        if (_documentIQ == null)
                        {
                            InitializeDocumentIQ(DateTime.Now);
                        }
                        // Stop followed by Start restarts the timer's countdown, so several
                        // requests in quick succession lead to one processing run after the last
                        // of them.
                        lock (_timerProcessData)
                        {
                            _timerProcessData.Stop();
                            _timerProcessData.Start();

                            IsSynchActive = true;
                        }
                    }
                }
                else
                {
                    dataReturn = _dictionaryResultCache[stringDataType].DataResultData;
                }
            }
            catch (CorruptedDocumentException ex)
            {
                CorruptedDocumentExceptionOccured(ex);
            }
            catch (Exception ex)
            {
                dataReturn = new Symenex.IQ.Build.DataResult("NoData", _dispatcher);
                dataReturn.Header = ex.Message;
            }
            return dataReturn;
        }

        /// <summary>
        /// Picks the word at the edge of the group that the scope refers to and gets its text from
        /// DocumentIQ. The two right-side ending scopes use intEndIndex. The other four rule scopes
        /// use intStartIndex. The two proximity scopes pick no word, so wordIQ is null when it is
        /// passed on. Both indexes must lie within groupWordsIQ.Words for the scopes that use them.
        /// </summary>
        private static string GetTextForProcessing(GroupWordsIQ groupWordsIQ, int intStartIndex, int intEndIndex, eSideFilterRegexProcessingScope scope)
        {
            WordIQ wordIQ = null;
            switch (scope)
            {
                case eSideFilterRegexProcessingScope.Rule_Left_Beginning_Pattern: //Start of Rule at Left side
                    //Apply Filter beginning from the region (start of region Left-to-Right) which is the side of the scope
                    wordIQ = groupWordsIQ.Words[intStartIndex];
                    break;
                case eSideFilterRegexProcessingScope.Rule_Right_Ending_Pattern: //End of Rule at Right side
                    //Apply Filter beginning from the region (end of region Right-to-Left) which is the side of the scope
                    wordIQ = groupWordsIQ.Words[intEndIndex];
                    break;
                case eSideFilterRegexProcessingScope.Rule_Left_Ending_Pattern: //End of Rule at Left side
                    wordIQ = groupWordsIQ.Words[intStartIndex];
                    break;
                case eSideFilterRegexProcessingScope.Rule_Right_Beginning_Pattern: //Start of Rule at Right side
                    wordIQ = groupWordsIQ.Words[intStartIndex];
                    break;
                case eSideFilterRegexProcessingScope.Rule_Right_Ending_Phrase: //End of Right side at Right side
                    wordIQ = groupWordsIQ.Words[intEndIndex];
                    break;
                case eSideFilterRegexProcessingScope.Rule_Left_Beginning_Phrase: //Start of Right side at Left side
                    wordIQ = groupWordsIQ.Words[intStartIndex];
                    break;
                case eSideFilterRegexProcessingScope.Proximity_Left:
                    break;
                case eSideFilterRegexProcessingScope.Proximity_Right:
                    break;
            }
            return DocumentIQ.GetTextForProcessing(wordIQ, scope);
        }
        #region Word Document
        /// <summary>
        /// Builds the document model from the document's XML, reusing an existing DocumentIQ
        /// instance, and then builds the paragraph navigation maps. TryGetDocumentXML can throw
        /// CorruptedDocumentException, which then propagates from here.
        /// </summary>
        private DocumentIQ CreateDocumentIQ()
        {
            if (_documentIQ == null)
            {
                _documentIQ = new DocumentIQ();
                _documentIQ.DataObjectIQ = _dataObjectIQ;
            }
            // Stores how many tables of contents and tables of authorities the document has.
            _intTOCTOACount = _document.TablesOfContents.Count + _document.TablesOfAuthorities.Count;

            // Field codes are switched off in the active window, and the flag is read back
            // afterwards, so the text is parsed with field results as Word now shows them.
            _document.ActiveWindow.View.ShowFieldCodes = false;
            _boolShowFieldCodes = _document.ActiveWindow.View.ShowFieldCodes;
            _boolShowHiddenText = IsShowHiddenTextForDocument(_document);
            // Show All makes hidden text visible, so it counts as shown even when the document
            // setting says otherwise.
            if (_document.ActiveWindow.View.ShowAll)
            {
                _boolShowHiddenText = true;
            }

            _documentIQ.IQActionRequest += new IQ_ActionRequestInfo(_documentIQ_IQActionRequest);
            _documentIQ.IQGuiActionRequest += new IQ_GuiActionRequest(_documentIQ_IQGuiActionRequest);
            //When user has all revisions mode set to "final" then we should ignore text in "deleted" mode as it does not show up there
            //and even the character positions would not match. The same for moved text - since it is "deleted" in its original position
            //(but shown as "final" because all revisions are math to final and even moved text is shown as final).
            bool revisionsViewIsSetToFinal = RevisionsViewIsSetToFinal(_document);
            string xmlText = TryGetDocumentXML(_document);
            // The TextIQ is disposed once its text has been inserted into the DocumentIQ.
            using (TextIQ textIQ = new TextIQ(xmlText,_boolShowFieldCodes, _boolShowHiddenText, NumberingEngine.HashtableNumberingKeyWords))
            {
                textIQ.RevisionsViewIsSetToFinal = revisionsViewIsSetToFinal;
                _documentIQ.InsertTextIQ(textIQ, _dispatcher);
            }
            if (_dispatcher != null)
            {

                // Dispatcher.Invoke is synchronous, so the maps exist on the dispatcher's thread
                // before this method returns; without a dispatcher they are built on the calling
                // thread.
                _dispatcher.Invoke(new DelegateCreateNavigationMapsBasedOnParagraphIds(ExtensionWord.CreateNavigationMapsBasedOnParagraphIds), new object[] { _document, _documentIQ, _dictionaryWordParagraphById, _dispatcher });

            }
            else
            {
                CreateNavigationMapsBasedOnParagraphIds(_document, _documentIQ, _dictionaryWordParagraphById, _dispatcher);
            }
            return _documentIQ;

        }

        #endregion

    }
}
