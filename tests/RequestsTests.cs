/*
 * Sends requests to DocumentIQ.InformationRequest the way the model does: as IQEventArgs whose
 * Data carries the input and, for loads, the list or dictionary that the handler fills. Custom XML
 * parts are saved, loaded and deleted by namespace and by index. Ignored items go through a chain
 * of small subclasses, IgnoredList over Adapter over Factory and DocCreator, which store each item
 * in the document's parts under one namespace and read them back into a fresh list. Word page
 * information and navigation through the script controller are checked on a scanned document, and
 * each test starts from Scanned so the TermsUsedNotDefined report exists before any request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Stubs.Word;
using Symenex.Helpers.Data;
using Symenex.IQ.Build;
using Symenex.IQ.Extensions.APICommunication;
using Symenex.IQ.Extensions.IgnoredItem;
using Symenex.IQ.Extensions.IgnoredItem.Interfaces;
using Xunit;
using Word = Microsoft.Office.Interop.Word;

namespace Symenex.IQ.Extensions.Tests
{
    /// <summary>
    /// Requests from the model: custom XML parts, ignored items, Word information and the
    /// script controller, each through DocumentIQ.InformationRequest as ExtensionWord handles it.
    /// </summary>
    public class RequestsTests
    {
        /// <summary>
        /// Two paragraphs whose undefined terms "Buyer" and "Seller" give the TermsUsedNotDefined
        /// report two results.
        /// </summary>
        private const string DOCUMENT = "The Buyer pays.\nThe Seller signs.";
        /// <summary>
        /// Namespace under which the ignored items' parts are saved and looked up.
        /// </summary>
        private static readonly XNamespace Ignored = "urn:symenex.ignoredtest";

        private static ExtensionWord Scanned(WordApplication word)
        {
            ExtensionWord extensionWord = TestSupport.Open(word, DOCUMENT);
            TestSupport.Scan(extensionWord, "TermsUsedNotDefined");
            return extensionWord;
        }

        /// <summary>
        /// Handlers write their answer back into the event's Data, so the method returns that value
        /// after the call rather than the data passed in.
        /// </summary>
        private static object Request(ExtensionWord extensionWord, eDocumentOperation operation, object data)
        {
            IQEventArgs iqEventArgs = new IQEventArgs("", eDocumentObject.CustopXMLPart, operation, null, data, null);
            extensionWord.DocumentIQ.InformationRequest(iqEventArgs);
            return iqEventArgs.Data;
        }

        private static List<string> Load(ExtensionWord extensionWord, string stringNamespace)
        {
            List<string> listParts = new List<string>();
            // The handler fills the list passed in the tuple with the XML of each part in the
            // namespace, so the list itself is the result.
            Request(extensionWord, eDocumentOperation.LoadCustomXmlPartsFromWord, Tuple.Create(listParts, stringNamespace));
            return listParts;
        }

        [Fact]
        public void CustomXmlParts_AreSavedLoadedAndDeletedByIndexOrAll()
        {
            ExtensionWord extensionWord = Scanned(new WordApplication());
            // Three parts go in under urn:x and one under urn:y, each saved under the namespace of
            // its own root element.
            foreach (string stringXml in new[] { "<a xmlns=\"urn:x\">1</a>", "<b xmlns=\"urn:y\"/>", "<a xmlns=\"urn:x\">2</a>", "<a xmlns=\"urn:x\">3</a>" })
                Request(extensionWord, eDocumentOperation.SaveCustomXmlPartsToWord, Tuple.Create(stringXml, XElement.Parse(stringXml).Name.NamespaceName));
            // Loading returns the parts in the order they were saved.
            Assert.Equal(new[] { "1", "2", "3" }, Load(extensionWord, "urn:x").Select(x => XElement.Parse(x).Value));

            // The index is zero-based within the namespace: 1 removes the part holding "2",
            // leaving "1" and "3".
            Request(extensionWord, eDocumentOperation.DeleteExistingErrorsByIndex, Tuple.Create(1, "urn:x"));
            Assert.Equal(new[] { "1", "3" }, Load(extensionWord, "urn:x").Select(x => XElement.Parse(x).Value));

            Request(extensionWord, eDocumentOperation.DeleteCustomXmlParts, "urn:x");
            Assert.Empty(Load(extensionWord, "urn:x"));
            // Deleting all urn:x parts leaves the urn:y part alone.
            Assert.Single(Load(extensionWord, "urn:y"));
        }

        #region Ignored items as a caller writes them: one part an item, the fields entity-escaped

        private class Factory : IgnoredItemFactory
        {
            public override IgnoredItem.IgnoredItem GetIgnoredItem(string ignoredErrorXml)
            {
                // The id and the positioned paragraph id are cut out of the item's serialized XML
                // between the base class's tags. The date and user are not stored, so every item
                // read back gets the current time and "user".
                return new IgnoredItem.IgnoredItem(new Guid(GetValue(ignoredErrorXml, IdStartTag, IdEndTag)), GetValue(ignoredErrorXml, PositionedParagraphIdStartTag, PositionedParagraphIdEndTag), DateTime.Now, "user");
            }

            public override IEnumerable<IgnoredItem.IgnoredItem> GetIgnoredItems(string ignoredItemXml)
            {
                // Each child of the root is handed to GetIgnoredItem as its own XML string.
                return XElement.Parse(ignoredItemXml).Elements().Select(x => GetIgnoredItem(x.ToString()));
            }

            /// <summary>
            /// Exposes the base class's protected date parsing to the test.
            /// </summary>
            public DateTime ReadDate(string date) { return GetDateTime(date); }
        }

        private class DocCreator : IIgnoredItemXmlDocCreator
        {
            public XmlDocument GetXmlDoc() { return GetXmlDoc(new IgnoredItem.IgnoredItem[0]); }
            public XmlDocument GetXmlDoc(IgnoredItem.IgnoredItem ignoredTerm) { return GetXmlDoc(new[] { ignoredTerm }); }

            public XmlDocument GetXmlDoc(IEnumerable<IgnoredItem.IgnoredItem> ignoredTerms)
            {
                XmlDocument xmlDocument = new XmlDocument();
                // The Id and PositionedParagraphId tags go in as a string, so XElement escapes
                // them into the Item's text rather than making child elements; Factory reads them
                // back from that same serialized form.
                xmlDocument.LoadXml(new XElement(Ignored + "Items", ignoredTerms.Select(i => new XElement(Ignored + "Item",
                    string.Format("<Id>{0}</Id><PositionedParagraphId>{1}</PositionedParagraphId>", i.Id, i.SerializedPositionedParagraphId)))).ToString());
                return xmlDocument;
            }
        }

        private class Adapter : IgnoredItemListAdapter
        {
            public Adapter(DocumentIQ documentIQ) : base(documentIQ, Ignored, new Factory(), new DocCreator()) { }
            /// <summary>
            /// Two items count as the same when their ids match, whatever their position.
            /// </summary>
            protected override bool IgnoredItemMatches(IgnoredItem.IgnoredItem ignoredItem, IgnoredItem.IgnoredItem otherIgnoredItem) { return ignoredItem.Id == otherIgnoredItem.Id; }
            /// <summary>
            /// Both overloads serialize through the creator passed to the base constructor, so
            /// saving and loading share one format.
            /// </summary>
            protected override string GetXmlString(IEnumerable<IgnoredItem.IgnoredItem> ignoredTerms) { return IgnoredItemXmlDocCreator.GetXmlDoc(ignoredTerms).OuterXml; }
            protected override string GetXmlString(IgnoredItem.IgnoredItem ignoredItem) { return IgnoredItemXmlDocCreator.GetXmlDoc(ignoredItem).OuterXml; }
        }

        private class IgnoredList : IgnoredItemList
        {
            public IgnoredList(DocumentIQ documentIQ) : base(new Adapter(documentIQ)) { }
            /// <summary>
            /// Membership is decided by id, the same rule the Adapter uses.
            /// </summary>
            public override bool ThereIsIgnoredItemInIgnoredItemList(IgnoredItem.IgnoredItem ignoredItem) { return IgnoredItems.Any(i => i.Id == ignoredItem.Id); }
            /// <summary>
            /// Deleting an item deletes by the group it is attached to, so the item must carry its
            /// GroupWordsIQ.
            /// </summary>
            public override void Delete(IgnoredItem.IgnoredItem ignoredItem) { Delete(ignoredItem.GroupWordsIQ); }
        }

        #endregion

        [Fact]
        public void IgnoredItems_AreKeptInTheDocumentsParts()
        {
            ExtensionWord extensionWord = Scanned(new WordApplication());
            // Takes the first occurrence of each result, giving one group for "Buyer" and one for
            // "Seller".
            List<GroupWordsIQ> listGroups = extensionWord.GetData("TermsUsedNotDefined").Results.Keys.Select(g => g.Children.Keys.First()).ToList();
            IgnoredList listIgnored = new IgnoredList(extensionWord.DocumentIQ);
            // Each item records the group's Position_Id and keeps the group itself so that Delete
            // can use it.
            List<IgnoredItem.IgnoredItem> listItems = listGroups.Select(g => new IgnoredItem.IgnoredItem(Guid.NewGuid(), g.Position_Id, DateTime.Now, "user") { GroupWordsIQ = g }).ToList();
            listItems.ForEach(listIgnored.Add);
            // Adds the first item a second time; the load below still expects each item once, in
            // the order it was first added.
            listIgnored.Add(listItems[0]);

            // A second list over the same DocumentIQ sees only what was written to the document's
            // parts.
            IgnoredList listLoaded = new IgnoredList(extensionWord.DocumentIQ);
            listLoaded.LoadIgnoredItems();
            Assert.Equal(listItems.Select(i => i.Id + i.SerializedPositionedParagraphId), listLoaded.IgnoredItems.Select(i => i.Id + i.SerializedPositionedParagraphId));

            // Deletes through the first list, and the second list reloads to see the change in the
            // parts.
            listIgnored.Delete(listItems[0]);
            listLoaded.LoadIgnoredItems();
            Assert.Equal(new[] { listItems[1].Id }, listLoaded.IgnoredItems.Select(i => i.Id));
            // A date stored in the old "MM/dd/yyyy hh:mm:ss tt" form keeps its day.
            Assert.Equal(new DateTime(2020, 12, 25), new Factory().ReadDate("12/25/2020 01:30:00 PM"));
        }

        [Fact]
        public void GetMSWordInfo_FillsTheRequestedParagraphs()
        {
            ExtensionWord extensionWord = Scanned(new WordApplication());
            Word.Document document = (Word.Document)extensionWord.Document;
            // One request per paragraph ID: the second paragraph's real ID, and one that no
            // paragraph has.
            Dictionary<string, MSWordInfoRequest> dictionaryRequests = new[] { document.Paragraphs[2].ID, "999999" }.ToDictionary(s => s, s => new MSWordInfoRequest());

            Request(extensionWord, eDocumentOperation.getMSWordInfo, dictionaryRequests);

            // The known paragraph gets page 1, relative page 1 and section 1, while the request
            // for the unknown ID keeps its zeros.
            Assert.Equal(new[] { "1 1 1", "0 0 0" }, dictionaryRequests.Values.Select(r => r.Page + " " + r.PageRelative + " " + r.Section));
        }

        private class Controller : EagleEyeController
        {
            public Controller(ExtensionWord extension) : base(extension) { }
        }

        [Fact]
        public void Controller_NavigatesToAResult_AndSelectsIt()
        {
            WordApplication word = new WordApplication();
            ExtensionWord extensionWord = Scanned(word);
            Controller controller = new Controller(extensionWord);

            // Single also proves that "Seller" occurs once in the document.
            controller.NavigateToObject(extensionWord.GetData("TermsUsedNotDefined").Results.Keys.Single(g => g.Text == "Seller").Children.Keys.Single());
            controller.FocusDocument();

            Assert.Equal("Seller", ((WordSelection)word.Selection).Text);
            // The controller exposes the very same document object as the extension.
            Assert.Same(extensionWord.Document, controller.Document);
            // The controller's lookups cache a result of type "": a run leaves it out of first load.
            TestSupport.Scan(extensionWord);
            Assert.False(extensionWord.GetData("").FirstLoad);
        }
    }
}
