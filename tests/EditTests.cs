/*
 * Follows edits through a stub Word application and the add-in's event, model and auto-save
 * classes. One test selects paragraphs and checks that the selection event reports what the
 * previous selection covered. Another re-reads a changed paragraph into the model so that a reload
 * of the last run shows the new result. A third switches sync off and on, and the last toggles the
 * auto-save wrapper's auto-recover setting and then fakes a recovery save. Each instance makes its
 * own temporary folder in the constructor and deletes it, with its contents, in Dispose. Only the
 * auto-save test writes there, using WriteShortcut to build the recovery folder's link byte by
 * byte.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Stubs.Word;
using Symenex.IQ.Build;
using Symenex.IQ.Extensions.APICommunication;
using Symenex.IQ.Extensions.ApplicationEvents;
using Xunit;
using Word = Microsoft.Office.Interop.Word;

namespace Symenex.IQ.Extensions.Tests
{
    /// <summary>
    /// Edits: Word's events, re-reading changed paragraphs, sync on and off, auto-save.
    /// </summary>
    public class EditTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits, and xUnit makes one instance per test, so no two
        /// tests share a folder.
        /// </summary>
        private readonly string _stringFolder = Path.Combine(Path.GetTempPath(), "EditTests." + Guid.NewGuid().ToString("N"));

        public EditTests()
        {
            Directory.CreateDirectory(_stringFolder);
        }

        public void Dispose()
        {
            Directory.Delete(_stringFolder, true);
        }

        /// <summary>
        /// Adds nothing to EagleEyeController; the sync test builds its controller over an
        /// extension through this subclass.
        /// </summary>
        private class Controller : EagleEyeController
        {
            public Controller(ExtensionWord extension) : base(extension)
            {
            }
        }

        /// <summary>
        /// Selects from the start of the first paragraph up to, but not including, the last
        /// paragraph's mark. While events are connected, each call raises one selection change.
        /// </summary>
        private static void Select(Word.Document document, int intFirstParagraph, int intLastParagraph)
        {
            Word.Range range = document.Paragraphs[intFirstParagraph].Range;
            range.SetRange(range.Start, document.Paragraphs[intLastParagraph].Range.End - 1);
            range.Select();
        }

        [Fact]
        public void SelectionMoves_RaiseSelectionChangedWithThePreviousParagraphs_NothingWhileIgnored()
        {
            WordApplication word = new WordApplication();
            Word.Document document = word.OpenText("One.\nTwo.\nThree.\nFour.");
            // Ids are set on Word's paragraphs so that the lookup below can turn a first id and a
            // count into the ids that follow, for example "12" with 2 gives "12", "13".
            List<string> listIds = new List<string> { "11", "12", "13", "14" };
            for (int i = 0; i < listIds.Count; i++)
                document.Paragraphs[i + 1].ID = listIds[i];
            // As ExtensionWord's model answers: count ids following the chain from the first id.
            IApplicationEvents appEvents = new WordApplicationEvents(word, null, 1, (id, n) => listIds.Skip(listIds.IndexOf(id)).Take(n).ToList());
            List<ApplicationEventArgs> listArgs = new List<ApplicationEventArgs>();
            appEvents.SelectionChanged += (sender, e) => listArgs.Add(e);
            appEvents.Connect();

            Select(document, 2, 3);
            Select(document, 4, 4);
            // While IsIgnoreEvents is set the third selection raises nothing, so only two events
            // are recorded.
            appEvents.IsIgnoreEvents = true;
            Select(document, 1, 1);
            appEvents.Disconnect();

            Assert.Equal(2, listArgs.Count);
            // The second event reports what the first selection covered: paragraphs two and three,
            // with ids "12" and "13".
            Assert.Equal(new[] { "12", "13" }, listArgs[1].PreviouslySelectedParagraphs);
            Assert.Equal(new[] { listArgs[0].SelectionStart, listArgs[0].SelectionEnd }, new[] { listArgs[1].PreviousSelectionStart, listArgs[1].PreviousSelectionEnd });
            Assert.Equal(document.Paragraphs[4].Range.Start, listArgs[1].SelectionStart);
        }

        [Fact]
        public void ChangedParagraph_IsReReadIntoTheModel_AndTheNextReportRunShowsIt()
        {
            ExtensionWord extension = TestSupport.Open(new WordApplication(), "The Supplier signs.\nThe Fees are [ ].");
            Word.Document document = (Word.Document)extension.Document;
            TestSupport.Scan(extension, "IncompletedItems");
            DataResult dataResult = extension.GetData("IncompletedItems");
            Assert.Single(dataResult.Results);

            Word.Range range = document.Paragraphs[1].Range;
            range.SetRange(range.Start, range.End - 1);
            range.Text = "The Price is [ ].";
            // The paragraph object taken from the model before the re-read is the one asserted on
            // afterwards.
            ParagraphIQ paragraphIQ = extension.DocumentIQ.StoriesParagraphs[StoryType.Main][0];
            // The changed paragraph goes in the second table as both key and value, and the first
            // table is empty.
            new TouchedParagraphsHelper(extension).ProcessTouchedParagraphs(new Hashtable(), new Hashtable { { paragraphIQ, paragraphIQ } }, extension.DocumentIQ, null, false, false);
            extension._documentIQ_IQGuiActionRequest(null, new IQGuiOperation(eActionDataRequest.reloadLastRun));

            Assert.Equal("The Price is [ ].", extension.DocumentIQ.StoriesParagraphs[StoryType.Main][0].Text);
            // dataResult was fetched before the edit and now counts two results, so the reload
            // fills that same object.
            Assert.Equal(2, dataResult.Results.Count);
        }

        [Fact]
        public void SyncOffThenOn_RaisesSynchStatusChangedTwice()
        {
            WordApplication word = new WordApplication();
            ExtensionWord extension = TestSupport.Open(word, "The Fees are [ ].");
            extension.GetData("IncompletedItems");
            // This lookup returns no ids, so selection events carry no previous paragraphs.
            extension.ApplicationEvents = new WordApplicationEvents(word, null, 1, (id, n) => new List<string>());
            Controller controller = new Controller(extension);
            List<bool> listStatus = new List<bool>();
            controller.SynchStatusChanged += listStatus.Add;

            controller.SwitchChangesWatching(false);
            controller.SwitchChangesWatching(true);

            // Each switch raises SynchStatusChanged once, carrying the new state.
            Assert.Equal(new[] { false, true }, listStatus);
        }

        [Fact]
        public void AutoSave_PausesAndRestoresAutoRecover_AndSeesARecoverySave()
        {
            WordApplication word = new WordApplication();
            string stringDocument = Path.Combine(_stringFolder, "Contract.txt");
            File.WriteAllText(stringDocument, "The Fees are [ ].");
            AutoSave.AutoSave autoSave = new AutoSave.AutoSave(word.Open(stringDocument));
            // Points Word's auto-recover path at the test folder, where the recovery folder is
            // made below.
            word.Options[Word.WdDefaultFilePath.wdAutoRecoverPath] = _stringFolder;
            int intInterval = word.Options.SaveInterval;

            autoSave.AutoRecover = false;
            // Turning AutoRecover off sets Word's save interval to 0, and turning it on restores
            // the interval read before.
            Assert.Equal(0, word.Options.SaveInterval);
            autoSave.AutoRecover = true;
            Assert.Equal(intInterval, word.Options.SaveInterval);

            // Word's recovery folder for the document holds a shortcut to it.
            string stringRecovery = Directory.CreateDirectory(Path.Combine(_stringFolder, "Contract~1")).FullName;
            WriteShortcut(Path.Combine(stringRecovery, "Contract.lnk"), stringDocument);
            // Sets the folder's write time a minute after now, which is later than any time taken
            // before this line.
            Directory.SetLastWriteTime(stringRecovery, DateTime.Now.AddMinutes(1));
            Assert.True(autoSave.AutoSaveHasFired);
            // The first read reports the recovery save and the second read returns false.
            Assert.False(autoSave.AutoSaveHasFired);
        }

        /// <summary>
        /// A shell link as [MS-SHLLINK] lays it out: the header (HasLinkInfo), LinkInfo with a
        /// VolumeID and the target as LocalBasePath, and the terminal block.
        /// </summary>
        private static void WriteShortcut(string stringPath, string stringTarget)
        {
            // Two nulls: the first ends LocalBasePath, and the second is the empty
            // CommonPathSuffix that the last LinkInfo offset points at.
            byte[] bytesTarget = Encoding.Default.GetBytes(stringTarget + "\0\0");
            using (BinaryWriter writer = new BinaryWriter(File.Create(stringPath)))
            {
                writer.Write(0x4C);
                writer.Write(new Guid("00021401-0000-0000-C000-000000000046").ToByteArray());
                writer.Write(0x2);
                // So far a 4-byte size, 16 GUID bytes and 4 bytes of flags have been written, 24
                // bytes in all, so the rest of the 0x4C-byte header is filled with zeros.
                writer.Write(new byte[0x4C - 24]);
                // LinkInfo header: size, header size, VolumeIDAndLocalBasePath, offsets of VolumeID,
                // LocalBasePath, (no) network link and CommonPathSuffix; VolumeID: size, fixed
                // drive, serial number, label offset, empty label.
                foreach (int intValue in new[] { 28 + 17 + bytesTarget.Length, 28, 1, 28, 28 + 17, 0, 28 + 17 + bytesTarget.Length - 1, 17, 3, 0, 16 })
                    writer.Write(intValue);
                // This zero byte is the empty label, which completes the 17 bytes of VolumeID.
                writer.Write((byte)0);
                writer.Write(bytesTarget);
                writer.Write(0);
            }
        }
    }
}
