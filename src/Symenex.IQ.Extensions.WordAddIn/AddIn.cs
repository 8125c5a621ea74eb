using System;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using Extensibility;
using Symenex.Helpers;
using Symenex.Helpers.Events;
using Symenex.IQ.Build;
using Symenex.IQ.Build.SettingsAssistant;
using Word = Microsoft.Office.Interop.Word;

namespace Symenex.IQ.Extensions.WordAddIn
{
    /// <summary>
    /// CLASS: AddIn
    /// USAGE: The COM add-in Word loads. It keeps Word's application on connection, and once Word
    /// has started it registers the services the code asks for, creates ExtensionWord for the
    /// active document and asks for each default report, which starts the analysis.
    /// </summary>
    [ComVisible(true)]
    [Guid("BA9DCD21-B8F9-48C0-B3F9-EE4E4C0C06A9")]
    [ProgId("Symenex.IQ.Extensions.WordAddIn")]
    [ClassInterface(ClassInterfaceType.None)]
    public class AddIn : IDTExtensibility2
    {
        private Word.Application _word;

        /// <summary>
        /// The active document's ExtensionWord, from start-up until shutdown.
        /// </summary>
        public ExtensionWord ExtensionWord { get; private set; }

        public void OnConnection(object Application, ext_ConnectMode ConnectMode, object AddInInst, ref Array custom)
        {
            _word = (Word.Application)Application;
        }

        private static bool _boolServicesRegistered;

        /// <summary>
        /// FUNCTION: RegisterServices
        /// USAGE: Registers, once, the services the code asks the service locator for.
        /// </summary>
        public static void RegisterServices()
        {
            if (!_boolServicesRegistered)
            {
                _boolServicesRegistered = true;
                ServiceLocator.Register<IDomainEvents>(new DomainEvents());
                ServiceLocator.Register<ISettingsAssistant>(new ReportsSettingsAssistant());
            }
        }

        public void OnStartupComplete(ref Array custom)
        {
            RegisterServices();
            ExtensionWord = new ExtensionWord { Word = _word, Document = _word.ActiveDocument, ConnectGet = true };
            foreach (string stringReport in DataObjectIQ.DefaultReports)
            {
                ExtensionWord.GetData(stringReport);
            }
            // The dispatcher comes after the reports: the first GetData builds the model and maps
            // Word's paragraphs to it, directly when there is no dispatcher, else through
            // Dispatcher.Invoke, which Mono does not implement.
            ExtensionWord.Dispatcher = Dispatcher.CurrentDispatcher;
        }

        public void OnAddInsUpdate(ref Array custom)
        {
        }

        public void OnBeginShutdown(ref Array custom)
        {
            if (ExtensionWord != null)
            {
                ExtensionWord.Dispose();
                ExtensionWord = null;
            }
        }

        public void OnDisconnection(ext_DisconnectMode RemoveMode, ref Array custom)
        {
            OnBeginShutdown(ref custom);
            _word = null;
        }
    }
}
