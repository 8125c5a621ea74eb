/*
 * Drives ExtensionWord over a two-paragraph document opened through TestSupport, scans it, and
 * then checks Word's state directly: paragraph text, the selection and the comment collection. The
 * replace test goes through a Controller, while the comments test calls ExtensionWord itself. Both
 * depend on Scan having filled the named reports before the action runs. The run-splitting test
 * works on a WordprocessingML string alone, with no document.
 */
using System.Linq;
using System.Xml.Linq;
using Stubs.Word;
using Symenex.IQ.Build;
using Symenex.IQ.Extensions.APICommunication;
using Xunit;
using Word = Microsoft.Office.Interop.Word;

namespace Symenex.IQ.Extensions.Tests
{
    /// <summary>
    /// Replacing a result's text and review comments, through ExtensionWord as the
    /// program joins it; the script controller is a subclass as a script host makes one.
    /// </summary>
    public class ReplaceAndCommentsTests
    {
        /// <summary>
        /// The "\n" splits the text into two paragraphs, and the assertions read each one back
        /// ending in "\r", Word's paragraph mark.
        /// </summary>
        private const string DOCUMENT = "The Buyer shall pay [ ] before the Closing Date.\nThe Seller signs on [insert date].";

        private class Controller : EagleEyeController
        {
            public Controller(ExtensionWord extension) : base(extension)
            {
            }
        }

        private static GroupWordsIQ Result(ExtensionWord extensionWord, string stringReport, string stringText)
        {
            // Picks the one top-level result of the report whose text matches and returns its
            // first child group, which is its occurrence in the document; Single throws when the
            // text matches no result or several.
            return extensionWord.GetData(stringReport).Results.Keys.Single(g => g.Text == stringText).Children.Keys.First();
        }

        [Fact]
        public void Replace_PutsTheNewTextInPlaceOfTheGroupsWords_AndSelectsIt()
        {
            WordApplication word = new WordApplication();
            ExtensionWord extensionWord = TestSupport.Open(word, DOCUMENT);
            TestSupport.Scan(extensionWord, "TermsUsedNotDefined");

            // The new group carries only its text, with null for its other two arguments.
            new Controller(extensionWord).Replace(Result(extensionWord, "TermsUsedNotDefined", "Closing Date"), new GroupWordsIQ("Completion Date", null, null));

            Word.Document document = (Word.Document)extensionWord.Document;
            Assert.Equal("The Buyer shall pay [ ] before the Completion Date.\r", document.Paragraphs[1].Range.Text);
            // The second paragraph is unchanged, so the replacement touched only the words of the
            // chosen group.
            Assert.Equal("The Seller signs on [insert date].\r", document.Paragraphs[2].Range.Text);
            Assert.Equal("Completion Date", ((WordSelection)word.Selection).Text);
        }

        [Fact]
        public void ReplaceNonBreakingHyphen_KeepsThePiecesInTheRunsOrder()
        {
            WordMlRunsReplacer runs = new WordMlRunsReplacer("<w:r><w:t>A\u2011B</w:t><w:tab/><w:t>C</w:t></w:r>");

            runs.ReplaceNonBreakingHyphen();

            // GetResult keeps the w: prefix without declaring it, and XElement.Parse rejects an
            // undeclared prefix, so the root gets a binding to a placeholder namespace; only local
            // names and values are compared, so its URI does not matter.
            Assert.Equal(new[] { "t:A", "noBreakHyphen:", "t:B", "tab:", "t:C" }, XElement.Parse(runs.GetResult().Replace("<w:r>", "<w:r xmlns:w=\"urn:w\">")).Elements().Select(e => e.Name.LocalName + ":" + e.Value));
        }

        private static string[] Scopes(Word.Document document)
        {
            // Word collections start at 1, hence Range(1, Count); Scope.Text is the text each
            // comment is anchored to.
            return Enumerable.Range(1, document.Comments.Count).Select(i => document.Comments[i].Scope.Text).ToArray();
        }

        [Fact]
        public void DeleteComments_RemovesOnlyThatTypesComments()
        {
            WordApplication word = new WordApplication();
            ExtensionWord extensionWord = TestSupport.Open(word, DOCUMENT);
            Word.Document document = (Word.Document)extensionWord.Document;
            object stringUserComment = "Check the price.";
            // "The Buyer " takes indexes 0 to 9, so the range from 10 to 19, end exclusive, is
            // exactly "shall pay".
            document.Comments.Add(document.Range(10, 19), ref stringUserComment);
            TestSupport.Scan(extensionWord, "TermsUsedNotDefined", "IncompletedItems");
            // A comment added by the user does not count as a Symenex comment.
            Assert.False(extensionWord.IsSymenexCommentsExist());

            extensionWord.CreateComments(new[] { "TermsUsedNotDefined", "IncompletedItems" });
            // Comments come back in document order, with the user's "shall pay" sitting between
            // the TermsUsedNotDefined and IncompletedItems ones.
            Assert.Equal(new[] { "Buyer", "shall pay", "[ ]", "Closing Date", "Seller", "[insert date]" }, Scopes(document));
            Assert.EndsWith("Terms Used Not Defined (Symenex review: TermsUsedNotDefined)", document.Comments[1].Range.Text);
            Assert.True(extensionWord.IsSymenexCommentsExist());

            extensionWord.DeleteComments("IncompletedItems");
            // Only the two bracketed IncompletedItems comments are removed.
            Assert.Equal(new[] { "Buyer", "shall pay", "Closing Date", "Seller" }, Scopes(document));
            extensionWord.DeleteComments("TermsUsedNotDefined");

            Assert.Equal(new[] { "shall pay" }, Scopes(document));
            // The user's comment survives both deletions with its text intact.
            Assert.Equal("Check the price.", document.Comments[1].Range.Text);
            Assert.False(extensionWord.IsSymenexCommentsExist());
        }
    }
}
