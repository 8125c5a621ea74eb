/*
 * Runs the three analysis reports over documents opened in a stub Word application and checks what
 * each report holds. Report turns a report into a map from each result's text to the texts of its
 * children. The first four tests all work on one ExtensionWord over DOCUMENT: they scan it, edit
 * its third paragraph and rerun, reset the data object and ask for reruns, or select a result. The
 * last three open a new document for each case through ScanReport, to fix which words count as
 * undefined terms, which uses count for a defined term and which forms count as placeholders.
 */
using System.Collections.Generic;
using System.Linq;
using Stubs.Word;
using Symenex.IQ.Build;
using Xunit;
using Word = Microsoft.Office.Interop.Word;

namespace Symenex.IQ.Extensions.Tests
{
    /// <summary>
    /// The analysis: reports, reruns and selecting a result, through ExtensionWord as the
    /// program joins it; then the rules the reports rest on.
    /// </summary>
    public class AnalysisTests
    {
        /// <summary>
        /// Three paragraphs split at "\n": the first defines Agreement by quoting it, the second
        /// uses Buyer, Agreement and Closing Date, and the third holds the placeholder "[ ]" and
        /// one more use of Agreement.
        /// </summary>
        private const string DOCUMENT = "\"Agreement\" means this agreement between the Parties.\nThe Buyer shall sign the Agreement before the Closing Date.\nPrice: [ ] under this Agreement.";

        private static Dictionary<string, List<string>> Report(ExtensionWord extensionWord, string stringReport)
        {
            // ToDictionary throws when two results share a text, so a report read here must not
            // repeat a top-level text. The asserts compare Keys as sequences, so the order of the
            // results matters.
            return extensionWord.GetData(stringReport).Results.Keys.ToDictionary(g => g.Text, g => g.Children.Keys.Select(c => c.Text).ToList());
        }

        [Fact]
        public void Scan_FillsTheThreeReports()
        {
            ExtensionWord extensionWord = TestSupport.Open(new WordApplication(), DOCUMENT);
            TestSupport.Scan(extensionWord, "TermsDefined", "TermsUsedNotDefined", "IncompletedItems");

            // Three entries for Agreement: the quoted definition and the two later capitalized
            // uses. The lowercase "agreement" in paragraph one is not counted.
            Assert.Equal(new[] { "Agreement", "Agreement", "Agreement" }, Report(extensionWord, "TermsDefined")["Agreement"]);
            // "The" and "Price" start sentences and Agreement is defined, so only Parties, Buyer
            // and Closing Date remain.
            Assert.Equal(new[] { "Parties", "Buyer", "Closing Date" }, Report(extensionWord, "TermsUsedNotDefined").Keys);
            Assert.Equal(new[] { "[ ]" }, Report(extensionWord, "IncompletedItems").Keys);
        }

        [Fact]
        public void Rerun_AfterTheTextChanges_GivesTheNewResults()
        {
            WordApplication word = new WordApplication();
            ExtensionWord extensionWord = TestSupport.Open(word, DOCUMENT);
            TestSupport.Scan(extensionWord, "IncompletedItems");
            Word.Range range = ((Word.Document)extensionWord.Document).Paragraphs[3].Range;
            // End - 1 stops before the paragraph mark, so the new text replaces the third
            // paragraph's text without joining it to what follows.
            range.SetRange(range.Start, range.End - 1);
            range.Text = "Price: [TBD] and [insert date].";

            extensionWord.ResetAndRerunResults();
            // The first scan left the current dispatcher, whose Invoke Mono lacks: the model is
            // made again directly, then the timer's rescan runs over it.
            extensionWord.Dispatcher = null;
            extensionWord.InitializeDocumentIQ(System.DateTime.Now);
            TestSupport.Scan(extensionWord);

            Assert.Equal(new[] { "[TBD]", "[insert date]" }, Report(extensionWord, "IncompletedItems").Keys);
        }

        [Fact]
        public void RerunsAfterResetDataObjectIQ_GiveTheResultsAgain()
        {
            ExtensionWord extensionWord = TestSupport.Open(new WordApplication(), DOCUMENT);
            TestSupport.Scan(extensionWord, "IncompletedItems");

            // The data object is reset before each request, so both the full rerun and the reload
            // of the last run must rebuild the results from nothing.
            foreach (eActionDataRequest request in new[] { eActionDataRequest.rerunAllAnalyzers, eActionDataRequest.reloadLastRun })
            {
                extensionWord.ResetDataObjectIQ();
                extensionWord._documentIQ_IQGuiActionRequest(extensionWord, new IQGuiOperation(request));
                Assert.Equal(new[] { "[ ]" }, Report(extensionWord, "IncompletedItems").Keys);
            }
        }

        [Fact]
        public void Select_LeavesTheSelectionOnTheResultsText()
        {
            WordApplication word = new WordApplication();
            ExtensionWord extensionWord = TestSupport.Open(word, DOCUMENT);
            TestSupport.Scan(extensionWord, "TermsUsedNotDefined");
            // Single throws unless Closing Date is one result with exactly one child.
            GroupWordsIQ groupClosingDate = extensionWord.GetData("TermsUsedNotDefined").Results.Keys.Single(g => g.Text == "Closing Date").Children.Keys.Single();

            extensionWord.Select(groupClosingDate);

            Assert.Equal("Closing Date", ((WordSelection)word.Selection).Text);
        }
    
        private static Dictionary<string, List<string>> ScanReport(string stringDocument, string stringReport)
        {
            ExtensionWord extensionWord = TestSupport.Open(new WordApplication(), stringDocument);
            TestSupport.Scan(extensionWord, stringReport);
            return Report(extensionWord, stringReport);
        }

        [Fact]
        public void TermsUsedNotDefined_LeavesOutSentenceStartsQuotesAndDefinedTerms()
        {
            // Traced: "Seller" in quotes is defined, "Seller agrees" and "Then" start sentences,
            // "the Other Side" is quoted and "the Seller" is defined, which leaves only Big
            // Company.
            Dictionary<string, List<string>> dictionaryTerms = ScanReport("\"Seller\" means the seller. Seller agrees. Then Big Company met \"the Other Side\" and the Seller.", "TermsUsedNotDefined");

            Assert.Equal(new[] { "Big Company" }, dictionaryTerms.Keys);
        }

        [Fact]
        public void TermsDefined_CountsOnlyLaterWholeWordCaseSensitiveUses()
        {
            // "A Fee" comes before the definition, "Fees" and "Feel" are not whole words, and
            // "fee" differs in case. So only the closing "Fee" joins the definition's own entry.
            Dictionary<string, List<string>> dictionaryTerms = ScanReport("A Fee is due.\n\"Fee\" means a fee. Fees, Feel, fee and Fee apply.", "TermsDefined");

            Assert.Equal(new[] { "Fee", "Fee" }, dictionaryTerms["Fee"]);
        }

        [Fact]
        public void IncompletedItems_FindsEachPlaceholderForm()
        {
            // The text also holds "__" and "[name]", which the expected list leaves out. "____" is
            // found as a bare run of underscores.
            Dictionary<string, List<string>> dictionaryItems = ScanReport("Pay [ ] or [] or [___] or [...] or [\u2022] to [Insert name], [tbc] and [TBD later] by ____ not __ nor [name].", "IncompletedItems");

            Assert.Equal(new[] { "[ ]", "[]", "[___]", "[...]", "[\u2022]", "[Insert name]", "[tbc]", "[TBD later]", "____" }, dictionaryItems.Keys);
        }
    }
}
