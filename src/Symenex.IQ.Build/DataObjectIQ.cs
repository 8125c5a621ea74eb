/*
 * Keeps the analysis settings in static tables shared by every instance, plus per-instance run
 * data. Each constructor call rebuilds those tables in LoadSettings: rows of the embedded default
 * resource go in first, then rows of the user storage file, and a later row with the same filter
 * type, tag, collection and trigger text overwrites the earlier value array, so user rows replace
 * default ones. The report properties read the Reports tag of Application_Settings, and settings
 * come from the UserSettings tag. Run data is keyed by string and locked; Reset clears it and the
 * run descriptions before a new run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace Symenex.IQ.Build
{
    /// <summary>
    /// CLASS: DataObjectIQ
    /// USAGE: The analysis settings and the data of the current run. The settings (reports, their
    /// descriptions, side filters) are read from the default settings data that ships with the
    /// add-in (DefaultSettings.xml) and then from the user settings file, whose rows add to or
    /// replace the default ones. The run data and run descriptions belong to one document.
    /// </summary>
    public class DataObjectIQ
    {
        public const string DEFAULT_SETTINGS_RESOURCE = "Symenex.IQ.Build.DefaultSettings.xml";
        public const string TAG_REPORTS = "Reports";
        public const string TAG_USER_SETTINGS = "UserSettings";
        public const string SETTING_DEFAULT_REPORTS = "DefaultReports";
        public const string SETTING_SETTINGS_ASSISTANT_ENABLED = "SettingsAssistantEnabled";

        /// <summary>
        /// Nested by filter type, then tag, then collection type; each collection is a Hashtable
        /// from trigger text to that row's value array, as AddRows builds it.
        /// </summary>
        private static Dictionary<eSideFilterType, Dictionary<string, Dictionary<eSideFilterTriggersCollectionType, object>>> _sideFilters;
        /// <summary>
        /// A flat view per tag from trigger text to the first value; rows with the same tag and
        /// trigger replace earlier ones whatever their filter type or collection.
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> _dictionaryData;
        /// <summary>
        /// Report names in first-seen order; a user row for a report already listed is not appended
        /// again, so the report keeps its default position.
        /// </summary>
        private static List<string> _listReports;
        /// <summary>
        /// Static, so a path given to the second constructor also becomes the path that later
        /// parameterless constructions pass on.
        /// </summary>
        private static string _stringUserSettingsFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Symenex", "Symenex.UserData.xml");

        private readonly Dictionary<string, object> _dictionaryRunData = new Dictionary<string, object>();
        private readonly Dictionary<eDescriptionType, List<DescriptionIQ>> _dictionaryRunDescriptions = new Dictionary<eDescriptionType, List<DescriptionIQ>>();

        #region Constructors

        public DataObjectIQ()
            : this(_stringUserSettingsFilePath)
        {
        }

        public DataObjectIQ(string stringUserSettingsFilePath)
        {
            // Assigns the shared static path, so UserSettingsFilePath shows the most recent value
            // to every instance.
            _stringUserSettingsFilePath = stringUserSettingsFilePath;
            // Rebuilds all static tables, so each new instance drops the settings loaded before
            // and picks up the current user file.
            LoadSettings();
        }

        #endregion

        #region Settings

        public static string UserSettingsFilePath
        {
            get { return _stringUserSettingsFilePath; }
        }

        public static Dictionary<eSideFilterType, Dictionary<string, Dictionary<eSideFilterTriggersCollectionType, object>>> SideFilters
        {
            get { return _sideFilters; }
        }

        /// <summary>
        /// PROPERTY: DefaultReports
        /// USAGE: The reports that run by default: the user's list when the user settings hold one, else those the default data marks.
        /// </summary>
        public static List<string> DefaultReports
        {
            get
            {
                string stringUserReports = GetSetting(SETTING_DEFAULT_REPORTS);
                // A user value of "A,,B" yields ["A", "B"], because RemoveEmptyEntries drops the
                // empty piece; an empty string yields an empty list rather than the default
                // reports.
                if (stringUserReports != null)
                {
                    return stringUserReports.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                }
                Hashtable hashtableReports = GetTriggers(eSideFilterType.Application_Settings, TAG_REPORTS);
                // Keeps the order of _listReports and takes the reports whose second value equals
                // "true" in any letter case; each listed name came from a row of this same tag, so
                // the lookup finds its value array.
                return _listReports.Where(r => string.Equals(((string[])hashtableReports[r])[1], "true", StringComparison.OrdinalIgnoreCase)).ToList();
            }
        }

        /// <summary>
        /// PROPERTY: DataDescriptions
        /// USAGE: The description of each report.
        /// </summary>
        public static Dictionary<string, string> DataDescriptions
        {
            get
            {
                Hashtable hashtableReports = GetTriggers(eSideFilterType.Application_Settings, TAG_REPORTS);
                // Index 0 of each value array is the description; keys cannot collide because
                // _listReports holds no duplicates.
                return _listReports.ToDictionary(r => r, r => ((string[])hashtableReports[r])[0]);
            }
        }

        /// <summary>
        /// PROPERTY: Reports
        /// USAGE: Every report of the settings data, in its order.
        /// </summary>
        public static List<string> Reports
        {
            // Returns a copy, so callers may change the list without touching the shared one.
            get { return new List<string>(_listReports); }
        }

        public bool SettingsAssistantEnabled
        {
            // A missing setting gives null, which never equals "true", so the assistant stays off
            // unless the setting is present and true.
            get { return string.Equals(GetSetting(SETTING_SETTINGS_ASSISTANT_ENABLED), "true", StringComparison.OrdinalIgnoreCase); }
        }

        /// <summary>
        /// FUNCTION: GetDataDictionary_StringString
        /// USAGE: The settings rows of the tag as text to value; empty when there are none.
        /// </summary>
        public static Dictionary<string, string> GetDataDictionary_StringString(string stringName)
        {
            Dictionary<string, string> dictionary;
            // Returns a copy, so edits by the caller do not reach the shared table.
            return _dictionaryData.TryGetValue(stringName, out dictionary) ? new Dictionary<string, string>(dictionary) : new Dictionary<string, string>();
        }

        public static string GetTitleDescription(Dictionary<string, string> dictionaryDescriptions, string stringDataType, string stringDefault)
        {
            string stringDescription;
            return dictionaryDescriptions.TryGetValue(stringDataType, out stringDescription) ? stringDescription : stringDefault;
        }

        private static string GetSetting(string stringName)
        {
            // An unknown tag gives an empty Hashtable, whose indexer returns null for any key, so
            // the as cast gives null and the caller reads the setting as absent.
            string[] arrayValues = GetTriggers(eSideFilterType.Application_Settings, TAG_USER_SETTINGS)[stringName] as string[];
            return arrayValues != null ? arrayValues[0] : null;
        }

        private static Hashtable GetTriggers(eSideFilterType filterType, string stringTag)
        {
            Dictionary<string, Dictionary<eSideFilterTriggersCollectionType, object>> dictionaryTags;
            Dictionary<eSideFilterTriggersCollectionType, object> dictionaryCollections;
            // All three levels must exist and the tag must hold an IQGuiAction collection; any
            // other collection type under the same tag is ignored here.
            if (_sideFilters.TryGetValue(filterType, out dictionaryTags) && dictionaryTags.TryGetValue(stringTag, out dictionaryCollections)
                && dictionaryCollections.ContainsKey(eSideFilterTriggersCollectionType.IQGuiAction))
            {
                return (Hashtable)dictionaryCollections[eSideFilterTriggersCollectionType.IQGuiAction];
            }
            // A new empty table each time, so nothing a caller writes into it reaches the shared
            // settings.
            return new Hashtable();
        }

        /// <summary>
        /// Reads the default data, then the user file (made empty when missing), into the side filters.
        /// </summary>
        private static void LoadSettings()
        {
            // Fresh tables replace the old ones, so rows from an earlier load do not linger.
            _sideFilters = new Dictionary<eSideFilterType, Dictionary<string, Dictionary<eSideFilterTriggersCollectionType, object>>>();
            _dictionaryData = new Dictionary<string, Dictionary<string, string>>();
            _listReports = new List<string>();
            using (TermDefinitionStorage storage = new TermDefinitionStorage())
            {
                using (Stream stream = typeof(DataObjectIQ).Assembly.GetManifestResourceStream(DEFAULT_SETTINGS_RESOURCE))
                {
                    storage.ReadXml(stream);
                }
                // Default rows are added before user rows; the overwrite in AddRows depends on
                // this order.
                AddRows(storage.SideFilter);
            }
            FileInfo fileUserSettings = TermDefinitionStorage.USER_DATA_STORAGE_FILE;
            using (TermDefinitionStorage storage = new TermDefinitionStorage())
            {
                if (fileUserSettings.Exists)
                {
                    storage.ReadXml(fileUserSettings.FullName);
                    AddRows(storage.SideFilter);
                }
                else
                {
                    // With no user file, an empty storage is written so the folder and file exist
                    // for the next load; no user rows are added this time.
                    Directory.CreateDirectory(fileUserSettings.DirectoryName);
                    storage.WriteXml(fileUserSettings.FullName);
                }
            }
        }

        private static void AddRows(DataTable tableSideFilter)
        {
            foreach (DataRow row in tableSideFilter.Rows)
            {
                // Enum.Parse matches the enum names with case and throws on any other text, which
                // stops the load at that row.
                eSideFilterType filterType = (eSideFilterType)Enum.Parse(typeof(eSideFilterType), (string)row["FilterType"]);
                eSideFilterTriggersCollectionType collectionType = (eSideFilterTriggersCollectionType)Enum.Parse(typeof(eSideFilterTriggersCollectionType), (string)row["TriggerCollectionType"]);
                string stringTag = (string)row["Tag"];
                string stringTrigger = (string)row["TriggerText"];
                // One string per value column; a column holding DBNull or a non-string value
                // becomes an empty string, so later index reads get text rather than null.
                string[] arrayValues = TermDefinitionStorage.SideFilterDataTable.VALUE_COLUMNS.Select(c => row[c] as string ?? string.Empty).ToArray();

                if (!_sideFilters.ContainsKey(filterType))
                {
                    _sideFilters.Add(filterType, new Dictionary<string, Dictionary<eSideFilterTriggersCollectionType, object>>());
                }
                if (!_sideFilters[filterType].ContainsKey(stringTag))
                {
                    _sideFilters[filterType].Add(stringTag, new Dictionary<eSideFilterTriggersCollectionType, object>());
                }
                if (!_sideFilters[filterType][stringTag].ContainsKey(collectionType))
                {
                    _sideFilters[filterType][stringTag].Add(collectionType, new Hashtable());
                }
                ((Hashtable)_sideFilters[filterType][stringTag][collectionType])[stringTrigger] = arrayValues;

                if (!_dictionaryData.ContainsKey(stringTag))
                {
                    _dictionaryData.Add(stringTag, new Dictionary<string, string>());
                }
                // The first value of the array goes here; if the same tag and trigger appear under
                // two filter types, the row read last wins.
                _dictionaryData[stringTag][stringTrigger] = arrayValues[0];
                // Only Application_Settings rows under the Reports tag define the report list.
                if (filterType == eSideFilterType.Application_Settings && stringTag == TAG_REPORTS && !_listReports.Contains(stringTrigger))
                {
                    _listReports.Add(stringTrigger);
                }
            }
        }

        #endregion

        #region Run data

        public bool RefreshViewDueToIgnoreOrReview { get; set; }

        public object GetRunData(string stringKey)
        {
            object value;
            // Reads and writes of run data take the same lock as Reset, so none of them sees the
            // table in the middle of a change.
            lock (_dictionaryRunData)
            {
                return _dictionaryRunData.TryGetValue(stringKey, out value) ? value : null;
            }
        }

        public void SetRunData(string stringKey, object value)
        {
            lock (_dictionaryRunData)
            {
                _dictionaryRunData[stringKey] = value;
            }
        }

        /// <summary>
        /// FUNCTION: GetRunDescriptions
        /// USAGE: The run's descriptions of the type; the list is kept, so callers add to it.
        /// </summary>
        public List<DescriptionIQ> GetRunDescriptions(eDescriptionType descriptionType)
        {
            List<DescriptionIQ> listDescriptions;
            // The list is made on first request and kept, so later calls for the same type return
            // the same live list until Reset.
            if (!_dictionaryRunDescriptions.TryGetValue(descriptionType, out listDescriptions))
            {
                listDescriptions = new List<DescriptionIQ>();
                _dictionaryRunDescriptions.Add(descriptionType, listDescriptions);
            }
            return listDescriptions;
        }

        /// <summary>
        /// FUNCTION: Reset
        /// USAGE: Forgets the run data and descriptions, so the next run starts over.
        /// </summary>
        public void Reset()
        {
            lock (_dictionaryRunData)
            {
                // Clearing and re-adding under one lock means no reader of run data finds the
                // table without the changed-paragraph key.
                _dictionaryRunData.Clear();
                // The changed-paragraph set is read by ProcessData, which does not create it.
                _dictionaryRunData["rd_hashtable_paragraphs_changed"] = new Hashtable();
            }
            // Only drops the dictionary entries; lists handed out earlier by GetRunDescriptions
            // keep their contents but are no longer returned.
            _dictionaryRunDescriptions.Clear();
            RefreshViewDueToIgnoreOrReview = false;
        }

        #endregion
    }
}
