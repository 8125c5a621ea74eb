/*
 * Stores ignored items as custom XML parts identified by the namespace name. Each operation sends
 * an IQEventArgs request to DocumentIQ.InformationRequest and disposes the request afterwards.
 * Reading collects every part for the namespace and parses each one with the injected
 * IgnoredItemFactory, while writing takes XML text from the subclass's GetXmlString overloads.
 * Saving a whole list first deletes the namespace's existing parts and then writes the items in
 * batches. Single items are appended, and deletions go by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Symenex.IQ.Build;
using System.Windows.Threading;

namespace Symenex.IQ.Extensions.IgnoredItem
{
    public abstract class IgnoredItemListAdapter
    {
        protected DocumentIQ DocumentIQ;
        protected XNamespace NamespaceToUse;
        protected IgnoredItemFactory IgnoredItemFactory;
        protected Interfaces.IIgnoredItemXmlDocCreator IgnoredItemXmlDocCreator;
        protected readonly string FilterTag;
        protected abstract bool IgnoredItemMatches(IgnoredItem ignoredItem, IgnoredItem otherIgnoredItem);
        protected abstract string GetXmlString(IEnumerable<IgnoredItem> ignoredTerms);
        protected abstract string GetXmlString(IgnoredItem ignoredItem);
        protected IgnoredItemListAdapter(DocumentIQ documentIQ, XNamespace namespaceToUse, IgnoredItemFactory ignoredItemFactory,
            Symenex.IQ.Extensions.IgnoredItem.Interfaces.IIgnoredItemXmlDocCreator ignoredItemXmlDocCreator)
        {
            DocumentIQ = documentIQ;
            NamespaceToUse = namespaceToUse;
            IgnoredItemFactory = ignoredItemFactory;
            IgnoredItemXmlDocCreator = ignoredItemXmlDocCreator;
            // FilterTag is the second dot-separated segment of the namespace name: "a.b.c" gives
            // "b", and with no dot it stays null.
            var splitNamespace = NamespaceToUse.NamespaceName.Split(new[] { '.' });
            if (splitNamespace.Count() > 1)
                FilterTag = splitNamespace[1];
        }

        /// <summary>
        /// Items from all stored parts are concatenated in the order the parts are returned; with
        /// no parts the result is empty.
        /// </summary>
        public IEnumerable<IgnoredItem> GetIgnoredItems()
        {
            IList<IgnoredItem> ignoredItems = new List<IgnoredItem>();
            var savedCustomXmls = GetSavedCustomXmls();
            foreach (var savedCustomXml in savedCustomXmls)
            {
                var ignoredItemsToAdd = IgnoredItemFactory.GetIgnoredItems(savedCustomXml);
                foreach (var ignoredTerm in ignoredItemsToAdd)
                    ignoredItems.Add(ignoredTerm);
            }
            return ignoredItems;
            
        }

        /// <summary>
        /// Results come back only through the list passed inside the tuple. Nothing else is read
        /// from the request, so the list is returned as InformationRequest left it.
        /// </summary>
        private IEnumerable<string> GetSavedCustomXmls()
        {
            var customXmlParts = new List<string>();
            var tupleToSend = new Tuple<List<string>, string>(customXmlParts, NamespaceToUse.NamespaceName);
            using (
            var iqEventArgs =
                new IQEventArgs("", eDocumentObject.CustopXMLPart,
                                eDocumentOperation.GetSpecificCustomXmlPart, null, tupleToSend, null))
            {
                DocumentIQ.InformationRequest(iqEventArgs);
            }
            return customXmlParts;
        }

        public void SaveIgnoredItem(IgnoredItem ignoredItem)
        {
            var xmlString = GetXmlString(ignoredItem);
            var tuple = new Tuple<string, string>(xmlString, NamespaceToUse.NamespaceName);
            using (
                var iqEventArgs =
                    new IQEventArgs("", eDocumentObject.CustopXMLPart,
                                    eDocumentOperation.SetCustomXmlDocument, null, tuple, null))
            {
                DocumentIQ.InformationRequest(iqEventArgs);
            }
        }

        public void SaveIgnoredItems(List<IgnoredItem> ignoredErrors)
        {
            // Existing parts are removed first, so the batches below replace the stored items
            // rather than add to them.
            DeleteExistingItems();
            int i = ignoredErrors.Count();
            var listToSave = new List<IgnoredItem>();
            for (int j = 0; j < i; j++)
            {
                listToSave.Add(ignoredErrors[j]);
                // A batch is flushed whenever j is a multiple of 100, so the first flush holds
                // only the item at index 0. With 250 items the batches hold 1, 100 and 100 items,
                // and the last 49 are saved after the loop.
                if (j % 100 == 0)
                {
                    SaveItems(listToSave);
                    listToSave = new List<IgnoredItem>();
                }
            }
            if (listToSave.Count > 0)
            {
                SaveItems(listToSave);
            }
        }

        /// <summary>
        /// Each batch becomes one XML string written with SetCustomXmlDocument, the same operation
        /// used for a single item.
        /// </summary>
        private void SaveItems(IEnumerable<IgnoredItem> ignoredItems)
        {
            var xmlString = GetXmlString(ignoredItems);
            var tuple = new Tuple<string, string>(xmlString, NamespaceToUse.NamespaceName);
            using (
                var iqEventArgs =
                    new IQEventArgs("", eDocumentObject.CustopXMLPart,
                                    eDocumentOperation.SetCustomXmlDocument, null, tuple, null))
            {
                DocumentIQ.InformationRequest(iqEventArgs);
            }
        }

        public void DeleteExistingItems()
        {
            using (
                var iqEventArgs =
                    new IQEventArgs("", eDocumentObject.CustopXMLPart,
                                    eDocumentOperation.DeleteCustomXmlDocument, null, NamespaceToUse.NamespaceName, null))
            {
                DocumentIQ.InformationRequest(iqEventArgs);
            }
        }

        /// <summary>
        /// Sends the index together with the namespace name. The index refers to the stored order,
        /// which IgnoredItemList.Delete assumes matches its own list.
        /// </summary>
        public void DeleteIgnoredItem(int indexToDelete)
        {
            var tupleToSend = new Tuple<int, string>(indexToDelete, NamespaceToUse.NamespaceName);
            using (
                var iqEventArgs =
                new IQEventArgs("", eDocumentObject.CustopXMLPart,
                                eDocumentOperation.DeleteCustomXmlDocumentAtIndex, null, tupleToSend, null))
            {
                DocumentIQ.InformationRequest(iqEventArgs);
            }
        }
    }
}
