using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using Extensibility;
using Stubs.Word;
using Symenex.Common.WPF.ExtensionMethods;
using Symenex.IQ.Extensions.WordAddIn;
using Xunit;
using Word = Microsoft.Office.Interop.Word;

namespace Symenex.IQ.Extensions.Tests
{
    /// <summary>
    /// The start: Word loads the add-in, which sets ExtensionWord going on the active
    /// document. In the coordinator's collection, since the add-in subscribes to the hub's port.
    /// </summary>
    [Collection("Coordinator")]
    public class AddInStartTests
    {
        [Fact]
        public void StartGivesWordsParagraphsTheIdsOfTheModelsParagraphs()
        {
            WordApplication word = new WordApplication();
            Word.Document document = word.OpenText("\"Agreement\" means this agreement.\nThe Supplier signs this Agreement.\nThe Fees are [ ].");
            IDTExtensibility2 addIn = new AddIn();
            Array custom = new object[0];
            addIn.OnConnection(word, ext_ConnectMode.ext_cm_Startup, null, ref custom);
            addIn.OnStartupComplete(ref custom);
            List<string> listModelIds = ((AddIn)addIn).ExtensionWord.DocumentIQ.StoriesParagraphsAll.Select(p => p.Position.Id).ToList();

            // As the host does: Word's message loop runs while the first scan goes on.
            Stopwatch stopwatch = Stopwatch.StartNew();
            while (stopwatch.Elapsed < TimeSpan.FromSeconds(2))
            {
                Dispatcher.CurrentDispatcher.DoEvents();
                Thread.Sleep(50);
            }
            addIn.OnBeginShutdown(ref custom);
            addIn.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);

            List<string> listWordIds = document.Paragraphs.Cast<Word.Paragraph>().Select(p => p.ID).ToList();
            Assert.Equal(3, listWordIds.Count);
            Assert.DoesNotContain(string.Empty, listWordIds);
            Assert.Equal(listModelIds, listWordIds);
        }
    }
}
