using System;
using System.Data;
using System.IO;

namespace Symenex.IQ.Build
{
    /// <summary>
    /// CLASS: TermDefinitionStorage
    /// USAGE: The user's stored settings and side filters (such as the ignored entries), one
    /// SideFilter row each, read from and written to USER_DATA_STORAGE_FILE. The default settings
    /// data that ships with the add-in has the same form.
    /// </summary>
    public class TermDefinitionStorage : DataSet
    {
        public TermDefinitionStorage()
        {
            DataSetName = "TermDefinitionStorage";
            SideFilter = new SideFilterDataTable();
            Tables.Add(SideFilter);
        }

        /// <summary>
        /// PROPERTY: USER_DATA_STORAGE_FILE
        /// USAGE: The user settings file that DataObjectIQ reads.
        /// </summary>
        public static FileInfo USER_DATA_STORAGE_FILE
        {
            get { return new FileInfo(DataObjectIQ.UserSettingsFilePath); }
        }

        public SideFilterDataTable SideFilter { get; private set; }

        /// <summary>
        /// CLASS: SideFilterDataTable
        /// USAGE: FilterType, Tag, TriggerCollectionType and TriggerText place a trigger in
        /// DataObjectIQ.SideFilters; Value1 to Value6 are its values.
        /// </summary>
        public class SideFilterDataTable : DataTable
        {
            public static readonly string[] VALUE_COLUMNS = { "Value1", "Value2", "Value3", "Value4", "Value5", "Value6" };

            public SideFilterDataTable() : base("SideFilter")
            {
                Columns.Add("ID", typeof(Guid));
                foreach (string stringColumn in new[] { "FilterType", "Tag", "TriggerCollectionType", "TriggerText" })
                {
                    Columns.Add(stringColumn, typeof(string));
                }
                foreach (string stringColumn in VALUE_COLUMNS)
                {
                    Columns.Add(stringColumn, typeof(string));
                }
            }

            public void AddSideFilterRow(Guid id, string stringFilterType, string stringTag, string stringTriggerCollectionType, string stringTriggerText, string stringValue1, string stringValue2, string stringValue3, string stringValue4, string stringValue5, string stringValue6)
            {
                Rows.Add(id, stringFilterType, stringTag, stringTriggerCollectionType, stringTriggerText, stringValue1, stringValue2, stringValue3, stringValue4, stringValue5, stringValue6);
            }
        }
    }

    /// <summary>
    /// CLASS: ParentChildren
    /// USAGE: Result tables of a parent and its children.
    /// </summary>
    public class ParentChildren : DataSet
    {
    }
}
