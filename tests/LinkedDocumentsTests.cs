/*
 * Starts a coordinator hub for each test and opens two documents in one stub Word application,
 * each through its own ExtensionWord connected to the hub. The tests check what one add-in can do
 * with the other: list open documents for linking, merge and unmerge a linked document's defined
 * terms into the undefined-terms report, fetch the merged terms again, tell whether a linked
 * document can still be read, and list and activate documents. The add-ins opened are kept in a
 * list so that Dispose releases them before the hub. The Coordinator collection stops these tests
 * from running in parallel with other tests in that collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Stubs.Coordinator;
using Stubs.Word;
using Symenex.IQ.Build;
using Symenex.Service.Coordinator;
using Xunit;
using Word = Microsoft.Office.Interop.Word;

namespace Symenex.IQ.Extensions.Tests
{
    /// <summary>
    /// Linked documents through the coordinator: two documents' add-ins, both reachable
    /// through the hub the test starts on a port of its own, link, merge and unmerge their terms.
    /// </summary>
    [Collection("Coordinator")]
    public class LinkedDocumentsTests : IDisposable
    {
        /// <summary>
        /// Before a merge, A uses Supplier without defining it, while B defines it by quoting.
        /// </summary>
        private const string DOCUMENT_A = "The Supplier shall deliver the Goods.";
        private const string DOCUMENT_B = "\"Supplier\" means Acme Ltd.";
        private readonly CoordinatorHub _coordinatorHub;
        private readonly WordApplication _word = new WordApplication();
        private readonly List<ExtensionWord> _listExtensionWords = new List<ExtensionWord>();

        public LinkedDocumentsTests()
        {
            // xUnit makes a new instance for each test, so every test writes the port setting and
            // starts a fresh hub before any add-in opens.
            Environment.SetEnvironmentVariable(CoordinatorClient.PortSettingName, "48733");
            _coordinatorHub = new CoordinatorHub();
            _coordinatorHub.Start();
        }

        public void Dispose()
        {
            // Add-ins are disposed before the hub they connect to.
            _listExtensionWords.ForEach(e => e.Dispose());
            _coordinatorHub.Dispose();
        }

        /// <summary>
        /// A document's add-in as the start leaves it: answering the coordinator, and scanned
        /// unless told otherwise.
        /// </summary>
        private ExtensionWord Open(string stringText, bool boolScan = true)
        {
            ExtensionWord extensionWord = TestSupport.Open(_word, stringText);
            _listExtensionWords.Add(extensionWord);
            // When no hub is running, the add-in ends up with no client, as the test without a hub
            // checks.
            extensionWord.ConnectGet = true;
            if (boolScan)
            {
                TestSupport.Scan(extensionWord, "TermsUsedNotDefined");
            }
            return extensionWord;
        }

        /// <summary>
        /// The next full scan, as the panel's reload asks for it.
        /// </summary>
        private static List<string> RerunTermsUsedNotDefined(ExtensionWord extensionWord)
        {
            // The report is read only after the reload, so it shows the merged terms as they stand
            // at that point.
            extensionWord._documentIQ_IQGuiActionRequest(extensionWord, new IQGuiOperation(eActionDataRequest.reloadLastRun));
            return extensionWord.GetData("TermsUsedNotDefined").Results.Keys.Select(g => g.Text).ToList();
        }

        [Fact]
        public void GetOpenDocumentsForLinking_ListsTheCurrentDocumentFirstThenTheOthers()
        {
            ExtensionWord extensionWordA = Open(DOCUMENT_A);
            ExtensionWord extensionWordB = Open(DOCUMENT_B);

            List<string[]> listDocuments = extensionWordA.GetOpenDocumentsForLinking();

            // Entries are compared on their first two fields: A's own entry comes first and B's
            // second.
            Assert.Equal(new[] { extensionWordA.GetCurrentDocument(), extensionWordB.GetCurrentDocument() }.Select(d => d[0] + "|" + d[1]), listDocuments.Select(d => d[0] + "|" + d[1]));
            // The third field is "1" for the current document and "0" for the other one.
            Assert.Equal(new[] { "1", "0" }, listDocuments.Select(d => d[2]));
        }

        [Fact]
        public void MergeThenUnMerge_TermDefinedInTheLinkedDocumentCountsAsDefinedOnlyWhileMerged()
        {
            ExtensionWord extensionWordA = Open(DOCUMENT_A);
            Open(DOCUMENT_B);
            // Index 1 is B, because the list puts the current document first.
            string[] arrayB = extensionWordA.GetOpenDocumentsForLinking()[1];
            Assert.Contains("Supplier", RerunTermsUsedNotDefined(extensionWordA));

            extensionWordA.MergeLinkedDocumentTerms(arrayB[0], arrayB[1], arrayB[2]);
            Assert.DoesNotContain("Supplier", RerunTermsUsedNotDefined(extensionWordA));
            // While merged, B is A's only linked document, matched on its second field.
            Assert.Equal(new[] { arrayB[1] }, extensionWordA.GetLinkedDocuments().Select(d => d[1]));

            extensionWordA.UnMergeLinkedDocumentTerms(arrayB[0], arrayB[1], arrayB[2]);
            Assert.Contains("Supplier", RerunTermsUsedNotDefined(extensionWordA));
            // Unmerging takes B off the linked list, and Supplier is undefined again.
            Assert.Empty(extensionWordA.GetLinkedDocuments());
        }

        [Fact]
        public void ResetMergedDocuments_FetchesTheLinkedTermsAgain()
        {
            ExtensionWord extensionWordA = Open(DOCUMENT_A);
            ExtensionWord extensionWordB = Open(DOCUMENT_B, false);
            string[] arrayB = extensionWordA.GetOpenDocumentsForLinking()[1];
            // B has not been scanned yet, so the merge brings in no definition of Supplier and it
            // is still reported.
            extensionWordA.MergeLinkedDocumentTerms(arrayB[0], arrayB[1], arrayB[2]);
            Assert.Contains("Supplier", RerunTermsUsedNotDefined(extensionWordA));
            TestSupport.Scan(extensionWordB, "TermsUsedNotDefined");

            // Once B has been scanned, the reset fetches B's terms again: the link stays and
            // Supplier is no longer reported.
            extensionWordA.ResetMergedDocuments();

            Assert.Equal(new[] { arrayB[1] }, extensionWordA.GetLinkedDocuments().Select(d => d[1]));
            Assert.DoesNotContain("Supplier", RerunTermsUsedNotDefined(extensionWordA));
        }

        [Fact]
        public void VerifyLinkedDocumentOnCorruption_IsFalseOnlyWhenTheLinkedDocumentCannotBeRead()
        {
            ExtensionWord extensionWordA = Open(DOCUMENT_A);
            ExtensionWord extensionWordB = Open(DOCUMENT_B);
            string[] arrayB = extensionWordA.GetOpenDocumentsForLinking()[1];
            Assert.True(extensionWordA.VerifyLinkedDocumentOnCorruption(arrayB[0], arrayB[1], arrayB[2]));

            // A control character has no place in XML, so Word's XML of B can no longer be made.
            Word.Range range = ((Word.Document)extensionWordB.Document).Paragraphs[1].Range;
            // Collapses the range to the start of B's first paragraph, so the character is
            // inserted without replacing anything.
            range.SetRange(range.Start, range.Start);
            range.Text = "\u0001";

            Assert.False(extensionWordA.VerifyLinkedDocumentOnCorruption(arrayB[0], arrayB[1], arrayB[2]));
        }

        [Fact]
        public void ConnectSet_AfterConnectGet_KeepsTheOneClient_SoTheDocumentIsListedOnce()
        {
            ExtensionWord extensionWordA = Open(DOCUMENT_A);
            ExtensionWord extensionWordB = Open(DOCUMENT_B, false);
            // The private field is read by reflection. If it is renamed, GetField returns null and
            // the next line throws.
            FieldInfo fieldClient = typeof(ExtensionWord).GetField("_coordinatorClient", BindingFlags.NonPublic | BindingFlags.Instance);
            object coordinatorClient = fieldClient.GetValue(extensionWordB);

            extensionWordB.ConnectSet = true;

            Assert.Same(coordinatorClient, fieldClient.GetValue(extensionWordB));
            // Two entries mean that B, still holding its one client, is listed once.
            Assert.Equal(2, extensionWordA.GetOpenDocumentsForLinking().Count);
        }

        [Fact]
        public void ConnectGet_WithoutHub_LeavesTheDocumentUnconnected()
        {
            // The hub is stopped before the open, so ConnectGet has nothing to connect to, yet
            // Open still returns normally.
            _coordinatorHub.Stop();
            ExtensionWord extensionWord = Open(DOCUMENT_A);

            Assert.Null(typeof(ExtensionWord).GetField("_coordinatorClient", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(extensionWord));
        }

        [Fact]
        public void OpenDocuments_AreListedCountedAndActivated()
        {
            ExtensionWord extensionWordA = Open(DOCUMENT_A);
            Open(DOCUMENT_B);
            List<string> listNames = extensionWordA.GetOpenDocuments();

            extensionWordA.OpenDocument(listNames[0]);

            Assert.Equal(2, extensionWordA.GetOpenedDocumentsCount());
            // The stub names documents in the order they were opened, and opening by name makes
            // Document1 the active document again.
            Assert.Equal(new[] { "Document1", "Document2" }, listNames);
            Assert.Equal("Document1", _word.ActiveDocument.FullName);
        }

        [Fact]
        public void OpenDocument_WithoutAName_ShowsWordsFileOpenDialog()
        {
            ExtensionWord extensionWord = Open(DOCUMENT_A);

            extensionWord.OpenDocument(string.Empty);

            // Assert.Single fails unless exactly one dialog was shown, and returns that dialog for
            // the comparison.
            Assert.Equal(Word.WdWordDialog.wdDialogFileOpen, Assert.Single(_word.DialogsShown));
        }
    }
}
