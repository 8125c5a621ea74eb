/*
 * Wraps an ExtensionWord so callers can reach functions that other extensions registered in its
 * data, and it relays the extension's synch state. Each public action looks up a delegate through
 * a nested index (data name, integer key, function name, array position), casts it to a known
 * signature and invokes it. A failed lookup yields null rather than throwing. Source's
 * PropertyChanged feeds SynchStatusChanged, and the settings-enabled answer is fetched once, then
 * cached.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Symenex.IQ.Build;
using Microsoft.Office.Interop.Word;
using System.ComponentModel;

namespace Symenex.IQ.Extensions.APICommunication
{
    /// <summary>
    ///  This class is a wrapper class for IQ's communication with other extensions. It is easy to use but it throws
    ///  some exceptions if it is not used properly
    /// </summary>
    public class EagleEyeController : IEagleEyeController
    {
        /// <summary>
        /// This is the Extansion data that this extension has access to
        /// </summary>
        protected readonly ExtensionWord Source;
        /// <summary>
        /// Holds the cached answer of the settings query. It is null until GetAreSettingsEnabled
        /// first asks, then it is kept for the lifetime of the instance.
        /// </summary>
        private bool? _settingEnabled;

        protected EagleEyeController(ExtensionWord extension)
        {
            Source = extension;

            if (null == Source)
                throw new ArgumentNullException("extension");

            // Subscribing here lets SynchStatusChanged follow changes to the extension's
            // IsSynchActive property.
            Source.PropertyChanged += OnSourceChanged;
        }

        /// <summary>
        /// Get the synch status of the extension
        /// </summary>
        public bool SynchStatus
        {
            get { return Source.IsSynchActive; }
        }

        /// <summary>
        /// Occurs when the Synch was enabled or disabled
        /// </summary>
        public event Action<bool> SynchStatusChanged;

        /// <summary>
        /// Get access to the active document
        /// </summary>
        public Document Document
        {
            get
            {
                return (Document)Source.Document;

            }
        }

        private void OnSourceChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsSynchActive")
            {
                // Copying the handler to a local stops a subscriber removed between the null check
                // and the call from causing a NullReferenceException.
                var handler = SynchStatusChanged;
                if (null != handler)
                    handler(Source.IsSynchActive);
            }
        }

        public void ShowSettings(string param)
        {
            // Look for the settings function:
            var settingsFunc = GetDelegate<Function_Void_1P_String>("", 99, "Settings", 0);

            settingsFunc.Invoke(param);
        }

        public bool GetAreSettingsEnabled()
        {
            if (!_settingEnabled.HasValue)
            {
                // Index 1 of the Settings entries is the enabled query, while ShowSettings uses
                // index 0 of the same array.
                var areSettingsEnabled = GetDelegate<Function_Bool_1P_String>("", 99, "Settings", 1);
                _settingEnabled = areSettingsEnabled("");
            }

            return _settingEnabled.Value;
        }


        public void SwitchChangesWatching(object param)
        {
            var synchActive = GetDelegate<Function_Void_1P_Bool>("", 99, "SetIsSynchActive", 0);
            synchActive((bool)param);

        }

        public void NavigateToObject(object param)
        {
            var selectInTheDocument = GetDelegate<Function_Void_1P_GroupWordsIQ>("", 99, "SelectInTheDocument", 0);
            selectInTheDocument((GroupWordsIQ)param);
        }


        public void FocusDocument()
        {
            var focusDocFunc = GetDelegate<Function_Void_NP>("", 99, "FocusDocument", 0);
            focusDocFunc();
        }

        public void Replace(object replaceThis, object replaceWith)
        {
            // ConnectWordEvents is switched off only for the duration of the replacement call and
            // turned back on afterward.
            Source.ConnectWordEvents = false;
            var replaceFunct= GetDelegate<Function_Void_2P_GroupWordsIQ_GroupWordsIQ>("", 99, "ReplaceInTheDocument", 0);
            replaceFunct((GroupWordsIQ)replaceThis, (GroupWordsIQ)replaceWith);
            Source.ConnectWordEvents = true;
        }

        protected ObservableCollection<GroupWordsIQ> GetCollection(string collectionName)
        {
            ObservableCollection<GroupWordsIQ> output = null;
            var source = Source.GetData(collectionName);

            if (null != source)
            {
                // The as cast gives null when ResultsWatch is not an ObservableCollection of
                // GroupWordsIQ, so callers must handle a null result as well as missing data.
                output = source.ResultsWatch as ObservableCollection<GroupWordsIQ>;
            }


            return output;

        }

        /// <summary>
        /// Walks four levels: the data named indexStr1, its DataDelegates entry keyed indexInt1,
        /// that dictionary's array named indexStr2, then position indexInt2. For example, ("", 99,
        /// "Settings", 1) needs a Settings array of at least two items. Any missing or null level
        /// returns null.
        /// </summary>
        private object GetDelegate(string indexStr1, int indexInt1, string indexStr2, int indexInt2)
        {
            var source = Source.GetData(indexStr1);

            if (null == source)
                return null;


            Dictionary<string, object[]> extensionSource;
            if (!source.DataDelegates.TryGetValue(indexInt1, out extensionSource))
                return null;

            if (null == extensionSource)
                return null;

            object[] extensionMethods;
            if (!extensionSource.TryGetValue(indexStr2, out extensionMethods))
                return null;

            if (null == extensionMethods)
                return null;

            if (extensionMethods.Length > indexInt2)
                return extensionMethods[indexInt2];

            return null;

        }

        protected TDelegate GetDelegate<TDelegate>(string indexStr1, int indexInt1, string indexStr2, int indexInt2)
        {
            // A null lookup becomes a null delegate, which throws NullReferenceException when
            // invoked. A stored object of another type throws InvalidCastException here.
            return (TDelegate)GetDelegate(indexStr1, indexInt1, indexStr2, indexInt2);
        }
    }
}
