/*
 * Builds a fixed-size dialog with one checkbox per report in DataObjectIQ.Reports, checked when
 * the report is in the default list, plus one checkbox for the settings assistant. Save joins the
 * checked reports' tags with commas and writes both values as Application_Settings rows into the
 * user settings file. It then constructs a DataObjectIQ over that file, raises SettingsSaved and
 * closes with OK. Cancel closes through its DialogResult and writes nothing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Symenex.IQ.Build;

namespace Symenex.SettingsWindow
{
    /// <summary>
    /// CLASS: SettingsWindow
    /// USAGE: The add-in's settings window, loaded by name from the Application_Settings entry of
    /// the settings data and shown with ShowDialog. It edits the user settings that DataObjectIQ
    /// reads: the reports that run by default and whether the settings assistant runs on its own.
    /// Save writes them to the user settings file, reloads the settings and raises SettingsSaved.
    /// </summary>
    public class SettingsWindow : Form, ISettingsWindow
    {
        public event EventHandler SettingsSaved;

        /// <summary>
        /// Filled in the order of DataObjectIQ.Reports, so the saved list follows that order rather
        /// than the order the boxes were clicked; each Tag holds the raw report name that Save
        /// writes.
        /// </summary>
        private readonly List<CheckBox> _listCheckBoxReports = new List<CheckBox>();
        private readonly CheckBox _checkBoxSettingsAssistant;

        public SettingsWindow()
        {
            Text = "Settings";
            Name = "SettingsWindow";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            FlowLayoutPanel panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(10) };
            panel.Controls.Add(new Label { Text = "Reports run by default:", AutoSize = true });
            List<string> listDefaultReports = DataObjectIQ.DefaultReports;
            Dictionary<string, string> dictionaryDescriptions = DataObjectIQ.DataDescriptions;
            foreach (string stringReport in DataObjectIQ.Reports)
            {
                // The shown text comes from GetTitleDescription, with the report name passed
                // twice; Tag keeps the plain name whatever text is shown.
                CheckBox checkBoxReport = new CheckBox { Name = stringReport, Tag = stringReport, AutoSize = true, Checked = listDefaultReports.Contains(stringReport),
                    Text = DataObjectIQ.GetTitleDescription(dictionaryDescriptions, stringReport, stringReport) };
                _listCheckBoxReports.Add(checkBoxReport);
                panel.Controls.Add(checkBoxReport);
            }
            string stringAssistantEnabled;
            // When the setting is absent, TryGetValue leaves the string null, and string.Equals
            // then gives false, so the box starts unchecked; "TRUE" checks it, while "yes" or "1"
            // do not.
            DataObjectIQ.GetDataDictionary_StringString(DataObjectIQ.TAG_USER_SETTINGS).TryGetValue(DataObjectIQ.SETTING_SETTINGS_ASSISTANT_ENABLED, out stringAssistantEnabled);
            _checkBoxSettingsAssistant = new CheckBox { Name = DataObjectIQ.SETTING_SETTINGS_ASSISTANT_ENABLED, AutoSize = true, Text = "Recommend settings when a document opens",
                Checked = string.Equals(stringAssistantEnabled, "true", StringComparison.OrdinalIgnoreCase) };
            panel.Controls.Add(_checkBoxSettingsAssistant);

            FlowLayoutPanel panelButtons = new FlowLayoutPanel { AutoSize = true };
            Button buttonSave = new Button { Name = "buttonSave", Text = "Save" };
            // Only Cancel closes through its own DialogResult; Save sets DialogResult in its
            // handler after saving, so an exception in SaveSettings leaves the dialog open and
            // SettingsSaved unraised.
            Button buttonCancel = new Button { Name = "buttonCancel", Text = "Cancel", DialogResult = DialogResult.Cancel };
            buttonSave.Click += buttonSave_Click;
            panelButtons.Controls.Add(buttonSave);
            panelButtons.Controls.Add(buttonCancel);
            panel.Controls.Add(panelButtons);
            Controls.Add(panel);
            AcceptButton = buttonSave;
            CancelButton = buttonCancel;
        }

        /// <summary>
        /// PROPERTY: Document
        /// USAGE: The Word document the settings were opened for; set by the caller before ShowDialog.
        /// </summary>
        public object Document { get; set; }

        private void buttonSave_Click(object sender, EventArgs e)
        {
            // For example, checking A and C of reports A, B, C saves "A,C" and "true" or "false";
            // with none checked an empty string is still written.
            SaveSettings(string.Join(",", _listCheckBoxReports.Where(c => c.Checked).Select(c => (string)c.Tag)),
                _checkBoxSettingsAssistant.Checked ? "true" : "false");
            // Copying the delegate first means a handler removed between the check and the call
            // cannot cause a null call.
            EventHandler handler = SettingsSaved;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
            // Setting DialogResult on a modal form closes it, so SettingsSaved handlers run while
            // the window is still shown.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// FUNCTION: SaveSettings
        /// USAGE: Replaces or adds the two user settings rows in the user settings file, then has
        /// DataObjectIQ read its settings again so the change is seen at once.
        /// </summary>
        private static void SaveSettings(string stringDefaultReports, string stringSettingsAssistantEnabled)
        {
            FileInfo fileUserSettings = TermDefinitionStorage.USER_DATA_STORAGE_FILE;
            using (TermDefinitionStorage storage = new TermDefinitionStorage())
            {
                // With no file yet, storage starts empty and the file is created holding only the
                // two rows; an existing file keeps its other rows.
                if (fileUserSettings.Exists)
                {
                    storage.ReadXml(fileUserSettings.FullName);
                }
                SetUserSetting(storage.SideFilter, DataObjectIQ.SETTING_DEFAULT_REPORTS, stringDefaultReports);
                SetUserSetting(storage.SideFilter, DataObjectIQ.SETTING_SETTINGS_ASSISTANT_ENABLED, stringSettingsAssistantEnabled);
                // Creates the folder on first save; it does nothing when the folder already
                // exists.
                Directory.CreateDirectory(fileUserSettings.DirectoryName);
                storage.WriteXml(fileUserSettings.FullName);
            }
            // The new instance is not kept, so only what its constructor does with the saved file
            // takes effect.
            new DataObjectIQ(fileUserSettings.FullName);
        }

        private static void SetUserSetting(TermDefinitionStorage.SideFilterDataTable tableSideFilter, string stringName, string stringValue)
        {
            // A row counts as this setting only when all four columns match; the enum values are
            // compared by name, the same form AddSideFilterRow stores with ToString.
            DataRow[] rows = tableSideFilter.Select(string.Format("FilterType='{0}' AND Tag='{1}' AND TriggerCollectionType='{2}' AND TriggerText='{3}'",
                eSideFilterType.Application_Settings, DataObjectIQ.TAG_USER_SETTINGS, eSideFilterTriggersCollectionType.IQGuiAction, stringName));
            if (rows.Length > 0)
            {
                // Only the first matching row is changed; any further matching rows keep their old
                // Value1.
                rows[0]["Value1"] = stringValue;
            }
            else
            {
                // A new row gets a fresh Guid, the name in TriggerText, the value in Value1, and
                // empty strings for the five remaining text columns.
                tableSideFilter.AddSideFilterRow(Guid.NewGuid(), eSideFilterType.Application_Settings.ToString(), DataObjectIQ.TAG_USER_SETTINGS,
                    eSideFilterTriggersCollectionType.IQGuiAction.ToString(), stringName, stringValue, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
            }
        }
    }
}
