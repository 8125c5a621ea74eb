/*
 * Builds context-menu command tables for two data types and supplies the commands they point to,
 * which keep a per-tag list of ignored terms both in the shared in-memory DataObjectIQ.SideFilters
 * and in a user XML storage file. GetMenuCommands maps a menu position to a label and a
 * two-delegate array: the action first, then its enabling check or null. Adding or removing a term
 * updates the Hashtable found under filter type, tag and trigger-word key, persists the change,
 * then moves the group between tree levels zero and one. Marking complete selects the group in the
 * host extension and raises its action request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Symenex.IQ.Build;

namespace Symenex.IQ.Extensions
{
    [Obsolete]
    class MenuDelegatesFactory
    {
        /// <summary>
        /// Tag under which ignored terms are stored in the side filters and in the storage file;
        /// the level-one drop-down check also matches parents whose text starts with it.
        /// </summary>
        private const string CUSTOM_LIST_TAG = "Ignored Entries";
        private const string STRING_SHOW_MENU = "ShowMenuDropDown";
        /// <summary>
        /// Host extension that MarkComplete uses for its dispatcher, the selection and the action
        /// request.
        /// </summary>
        private ExtensionWord _extensionWord;



        public MenuDelegatesFactory(ExtensionWord extensionWord)
        {
            _extensionWord = extensionWord;
        }

        /// <summary>
        /// Matches the data type ordinally, ignoring case; any other type yields an empty
        /// dictionary. For "TermsUsedNotDefined" positions 0 and 1 get the add and remove commands,
        /// and 100 and 101 get the drop-down check under STRING_SHOW_MENU with no second delegate.
        /// For "IncompletedItems" only position 1 is filled. Each position gets its own inner
        /// dictionary, so no two positions share one.
        /// </summary>
        public Dictionary<int, Dictionary<string, Function_Bool_1P_GroupWordsIQ[]>> GetMenuCommands(string stringDataType)
        {
            Dictionary<int, Dictionary<string, Function_Bool_1P_GroupWordsIQ[]>> dictReturn;

            dictReturn = new Dictionary<int, Dictionary<string, Function_Bool_1P_GroupWordsIQ[]>>();

            if (String.Compare(stringDataType, "TermsUsedNotDefined", StringComparison.OrdinalIgnoreCase) == 0)
            {
                Dictionary<string, Function_Bool_1P_GroupWordsIQ[]> dictCommandPosition;

                dictCommandPosition = new Dictionary<string, Function_Bool_1P_GroupWordsIQ[]>();
                dictCommandPosition.Add(Symenex.IQ.Extensions.Properties.Resources.ADD_TO_CUSTOM_LIST, new Function_Bool_1P_GroupWordsIQ[2]{AddToTheCustomList, CanExecuteAddToTheCustomList});
                dictReturn.Add(0, dictCommandPosition);

                dictCommandPosition = new Dictionary<string, Function_Bool_1P_GroupWordsIQ[]>();
                dictCommandPosition.Add(STRING_SHOW_MENU, new Function_Bool_1P_GroupWordsIQ[2] { CanShowMenuDropDown_TermsUsedNotDefined, null });
                dictReturn.Add(100, dictCommandPosition);

                dictCommandPosition = new Dictionary<string, Function_Bool_1P_GroupWordsIQ[]>();
                dictCommandPosition.Add(Symenex.IQ.Extensions.Properties.Resources.REMOVE_FROM_CUSTOM_LIST, new Function_Bool_1P_GroupWordsIQ[2] { RemoveFromTheCustomList, CanExecuteRemoveFromTheCustomList });
                dictReturn.Add(1, dictCommandPosition);

                dictCommandPosition = new Dictionary<string, Function_Bool_1P_GroupWordsIQ[]>();
                dictCommandPosition.Add(STRING_SHOW_MENU, new Function_Bool_1P_GroupWordsIQ[2] { CanShowMenuDropDown_TermsUsedNotDefined, null });
                dictReturn.Add(101, dictCommandPosition);
            }
            else if (String.Compare(stringDataType, "IncompletedItems", StringComparison.OrdinalIgnoreCase) == 0)
            {
                Dictionary<string, Function_Bool_1P_GroupWordsIQ[]> dictCommandPosition;

                dictCommandPosition = new Dictionary<string, Function_Bool_1P_GroupWordsIQ[]>();
                dictCommandPosition.Add(Symenex.IQ.Extensions.Properties.Resources.MARK_AS_COMPLETE, new Function_Bool_1P_GroupWordsIQ[2] { MarkComplete, CheckIfNavigationActive });
                dictReturn.Add(1, dictCommandPosition);
            }

            return dictReturn;
        }

        public bool AddToTheCustomList(GroupWordsIQ groupWordsIQ)
        {
            bool blnReturn = true;


            // Creates each missing level of the nested filter structure in turn, so the Hashtable
            // cast below finds its container; the cast throws if anything other than a Hashtable
            // was stored there.
            if (DataObjectIQ.SideFilters.ContainsKey(eSideFilterType.SmartTagExclusionList) == false)
            {
                DataObjectIQ.SideFilters.Add(eSideFilterType.SmartTagExclusionList, new Dictionary<string, Dictionary<eSideFilterTriggersCollectionType, object>>());
            }
            if (DataObjectIQ.SideFilters[eSideFilterType.SmartTagExclusionList].ContainsKey(CUSTOM_LIST_TAG) == false)
            {
                DataObjectIQ.SideFilters[eSideFilterType.SmartTagExclusionList].Add(CUSTOM_LIST_TAG, new Dictionary<eSideFilterTriggersCollectionType, object>());
            }

            if (DataObjectIQ.SideFilters[eSideFilterType.SmartTagExclusionList][CUSTOM_LIST_TAG].ContainsKey(eSideFilterTriggersCollectionType.TriggerWord) == false)
            {
                DataObjectIQ.SideFilters[eSideFilterType.SmartTagExclusionList][CUSTOM_LIST_TAG].Add(eSideFilterTriggersCollectionType.TriggerWord, new System.Collections.Hashtable());
            }

            System.Collections.Hashtable hashTrigger;

            hashTrigger = (System.Collections.Hashtable)DataObjectIQ.SideFilters[eSideFilterType.SmartTagExclusionList][CUSTOM_LIST_TAG][eSideFilterTriggersCollectionType.TriggerWord];
            // A term that is already listed makes the call return false and changes nothing.
            if (!hashTrigger.ContainsKey(groupWordsIQ.TextAll))
            {
                hashTrigger.Add(groupWordsIQ.TextAll, new string[] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty });

                // Persists the term first, then moves the group under the tag; the method returns
                // the result of the move, not of the file write.
                blnReturn = InsertSideTrigger(eSideFilterType.SmartTagExclusionList.ToString(), CUSTOM_LIST_TAG, eSideFilterTriggersCollectionType.TriggerWord.ToString(), groupWordsIQ.TextAll);
                blnReturn = groupWordsIQ.DataResult.MoveGroupWordsIQFromLevelZeroToOne(CUSTOM_LIST_TAG, groupWordsIQ);
            }
            else
            {
                blnReturn = false;
            }

            return blnReturn;
        }

        /// <summary>
        /// Returns true without changes when no trigger-word table exists for the tag, and false
        /// when the table lacks the group's text. Otherwise it removes the term from memory and
        /// from the storage file and returns the result of moving the group back to level zero.
        /// </summary>
        public bool RemoveFromTheCustomList(GroupWordsIQ groupWordsIQ)
        {
            bool blnReturn = true;

            if (DataObjectIQ.SideFilters.ContainsKey(eSideFilterType.SmartTagExclusionList) == true && DataObjectIQ.SideFilters[eSideFilterType.SmartTagExclusionList].ContainsKey(CUSTOM_LIST_TAG) == true && DataObjectIQ.SideFilters[eSideFilterType.SmartTagExclusionList][CUSTOM_LIST_TAG].ContainsKey(eSideFilterTriggersCollectionType.TriggerWord) == true)
            {
                System.Collections.Hashtable hashTrigger;

                hashTrigger = (System.Collections.Hashtable)DataObjectIQ.SideFilters[eSideFilterType.SmartTagExclusionList][CUSTOM_LIST_TAG][eSideFilterTriggersCollectionType.TriggerWord];
                if (hashTrigger.ContainsKey(groupWordsIQ.TextAll))
                {
                    hashTrigger.Remove(groupWordsIQ.TextAll);

                    blnReturn = DeleteSideTrigger(eSideFilterType.SmartTagExclusionList.ToString(), CUSTOM_LIST_TAG, eSideFilterTriggersCollectionType.TriggerWord.ToString(), groupWordsIQ.TextAll);
                    blnReturn = groupWordsIQ.DataResult.MoveGroupWordsIQFromLevelOneToZero(groupWordsIQ);
                }
                else
                {
                    blnReturn = false;
                }
            }

            return blnReturn;
        }

        /// <summary>
        /// Fixes the data type so the check fits the one-parameter delegate used in the menu table.
        /// </summary>
        public bool CanShowMenuDropDown_TermsUsedNotDefined(GroupWordsIQ groupWordIQ)
        {
            return CanShowMenuDropDown("TermsUsedNotDefined", groupWordIQ);
        }
        /// <summary>
        /// Only the "TermsUsedNotDefined" type can show the drop-down; any other type, or a group
        /// deeper than level one, gets false.
        /// </summary>
        private bool CanShowMenuDropDown(string stringDataType, GroupWordsIQ groupWordIQ)
        {
            bool blnReturn = false;

            if (String.Compare(stringDataType, "TermsUsedNotDefined", StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (groupWordIQ.LevelDeep == 0)
                {
                    //If you find a root item, go down one level and check that its first child holds words.
                    if (groupWordIQ.Children.Values.Count > 0 && groupWordIQ.Children.Values.ToList()[0].Words.Count > 0)
                    {
                        blnReturn = true;
                    }
                    else
                    {
                        blnReturn = false;
                    }
                }
                else if (groupWordIQ.LevelDeep == 1)
                {
                    // A level-one group qualifies only when its parent holds no words and its
                    // parent's text begins with the ignored-entries tag.
                    if (groupWordIQ.Parent.Words.Count == 0 && groupWordIQ.Parent.Text.StartsWith(CUSTOM_LIST_TAG))
                    {
                        blnReturn = true;
                    }
                }
            }

            return blnReturn;
        }

        /// <summary>
        /// Returns false only when the trigger-word Hashtable exists and already holds the group's
        /// full text. A missing level, a null table or an absent text all allow adding.
        /// </summary>
        public bool CanExecuteAddToTheCustomList(GroupWordsIQ groupWordsIQ)
        {
            bool blnReturn = true;


            if (DataObjectIQ.SideFilters.ContainsKey(eSideFilterType.SmartTagExclusionList) == true)
            {
                if (DataObjectIQ.SideFilters[eSideFilterType.SmartTagExclusionList].ContainsKey(CUSTOM_LIST_TAG) == true)
                {
                    if (DataObjectIQ.SideFilters[eSideFilterType.SmartTagExclusionList][CUSTOM_LIST_TAG].ContainsKey(eSideFilterTriggersCollectionType.TriggerWord) == true)
                    {
                        System.Collections.Hashtable hashTrigger;

                        hashTrigger = (System.Collections.Hashtable)DataObjectIQ.SideFilters[eSideFilterType.SmartTagExclusionList][CUSTOM_LIST_TAG][eSideFilterTriggersCollectionType.TriggerWord];
                        if (hashTrigger == null || hashTrigger.ContainsKey(groupWordsIQ.TextAll) == false)
                        {
                            blnReturn = true;
                        }
                        else
                        {
                            blnReturn = false;
                        }
                    }
                    else
                    {
                        blnReturn = true;
                    }
                }
                else
                {
                    blnReturn = true;
                }
            }
            else
            {
                blnReturn = true;
            }

            return blnReturn;
        }

        /// <summary>
        /// Defined as the exact opposite of the add check, so for any group exactly one of add and
        /// remove is enabled; remove is enabled only when the text is already listed.
        /// </summary>
        public bool CanExecuteRemoveFromTheCustomList(GroupWordsIQ groupWordsIQ)
        {
            return !CanExecuteAddToTheCustomList(groupWordsIQ);
        }

        /// <summary>
        /// Returns false and does nothing for a group without words. Words must not be null here;
        /// CheckIfNavigationActive, its paired check in the menu table, rejects null and empty
        /// Words.
        /// </summary>
        public bool MarkComplete(GroupWordsIQ groupWordsIQ)
        {
            bool blnReturn = false;

            if (groupWordsIQ.Words.Count > 0)
            {
                // The group is selected before the request is raised, and the event arguments,
                // built with the extension's dispatcher, are disposed once the request returns.
                using (IQEventArgs iqEventArgs = new IQEventArgs("", eDocumentObject.View, eDocumentOperation.MarkAsComplete, null, null, _extensionWord.Dispatcher))
                {
                    _extensionWord.Select(groupWordsIQ);
                    _extensionWord._documentIQ_IQActionRequest(this, iqEventArgs);
                }
                blnReturn = true;
            }

            return blnReturn;
        }

        /// <summary>
        /// Returns false when the group has no word list or an empty one, and true otherwise.
        /// </summary>
        public bool CheckIfNavigationActive(GroupWordsIQ groupWordsIQ)
        {
            bool blnReturn = true;            

            if (groupWordsIQ.Words == null || groupWordsIQ.Words.Count == 0)
            {
                blnReturn = false;
            }

                
            return blnReturn;
        }

        /// <summary>
        /// Loads the whole user storage file, adds a row only when no row matches all four fields,
        /// then writes the file back. Returns false when a match exists; if the file does not exist
        /// nothing is read or written and true is returned.
        /// </summary>
        private static bool InsertSideTrigger(string stringType, string stringTag, string stringTriggerCollectionType, string stringTriggerText)
        {
            bool blnReturn = true;

            using (TermDefinitionStorage tdsFilter = new TermDefinitionStorage())
            {
                System.IO.FileInfo fiSmartTagExclusion = TermDefinitionStorage.USER_DATA_STORAGE_FILE;

                if (fiSmartTagExclusion.Exists == true)
                {
                    tdsFilter.ReadXml(fiSmartTagExclusion.FullName);
                    // Single quotes in the trigger text are doubled for the DataTable filter
                    // syntax, so don't becomes don''t. The other three values come from enum names
                    // and the tag constant.
                    if (tdsFilter.SideFilter.Select(string.Format("FilterType='{0}' AND  Tag = '{1}' AND TriggerCollectionType = '{2}' AND TriggerText = '{3}'", stringType, stringTag, stringTriggerCollectionType, stringTriggerText.Replace("'", "''"))).Length == 0)
                    {
                        // The new row gets a fresh Guid and empty strings in the six remaining
                        // columns.
                        tdsFilter.SideFilter.AddSideFilterRow(Guid.NewGuid(), stringType, stringTag, stringTriggerCollectionType, stringTriggerText, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                        tdsFilter.WriteXml(fiSmartTagExclusion.FullName);
                    }
                    else
                    {
                        blnReturn = false;
                    }
                }
            }

            return blnReturn;
        }

        /// <summary>
        /// Mirrors InsertSideTrigger: deletes every row that matches all four fields, duplicates
        /// included, and rewrites the file even when nothing matched. A missing file leaves
        /// everything untouched.
        /// </summary>
        private static bool DeleteSideTrigger(string stringType, string stringTag, string stringTriggerCollectionType, string stringTriggerText)
        {
            bool blnReturn = true;

            using (TermDefinitionStorage tdsFilter = new TermDefinitionStorage())
            {
                System.IO.FileInfo fiSmartTagExclusion = TermDefinitionStorage.USER_DATA_STORAGE_FILE;

                //There is a file containing the filters I want to modify
                if (fiSmartTagExclusion.Exists == true)
                {
                    tdsFilter.ReadXml(fiSmartTagExclusion.FullName);
                    System.Data.DataRow[] rows;

                    rows = tdsFilter.SideFilter.Select(string.Format("FilterType='{0}' AND  Tag = '{1}' AND TriggerCollectionType = '{2}' AND TriggerText = '{3}'", stringType, stringTag, stringTriggerCollectionType, stringTriggerText.Replace("'", "''")));
                    if (rows != null)
                    {
                        for (int i = 0; i < rows.Length; i++)
                        {
                            rows[i].Delete();
                        }
                    }
                    else
                    {
                        blnReturn = false;
                    }
                    // AcceptChanges drops the rows marked deleted from the table before it is
                    // written out.
                    tdsFilter.AcceptChanges();
                    tdsFilter.WriteXml(fiSmartTagExclusion.FullName);
                }
            }

            return blnReturn;
        }
    }
}
