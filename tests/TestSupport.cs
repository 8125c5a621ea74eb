using System;
using System.IO;
using System.Reflection;
using System.Timers;
using Stubs.Word;
using Symenex.IQ.Extensions.WordAddIn;

namespace Symenex.IQ.Extensions.Tests
{
    /// <summary>
    /// Joins ExtensionWord to a stand-in document as the start does, through the unit-test
    /// constructor (no timer, no dispatcher), and lets the processing timer tick.
    /// </summary>
    internal static class TestSupport
    {
        public static readonly string UserSettingsFile = Path.Combine(Path.GetTempPath(), "Symenex.Tests", "Symenex.UserData.xml");

        public static ExtensionWord Open(WordApplication word, string stringText)
        {
            AddIn.RegisterServices();
            if (File.Exists(UserSettingsFile))
            {
                File.Delete(UserSettingsFile);
            }
            return new ExtensionWord(UserSettingsFile) { Word = word, Document = word.OpenText(stringText) };
        }

        /// <summary>
        /// The requested reports, then the timer's tick that scans the document (the unit-test
        /// constructor leaves the timer unhooked).
        /// </summary>
        public static void Scan(ExtensionWord extensionWord, params string[] arrayReports)
        {
            foreach (string stringReport in arrayReports)
            {
                extensionWord.GetData(stringReport);
            }
            Timer timer = (Timer)typeof(ExtensionWord).GetField("_timerProcessData", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(extensionWord);
            typeof(ExtensionWord).GetMethod("_timerProcessData_Elapsed", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(extensionWord, new object[] { timer, null });
        }
    }
}
