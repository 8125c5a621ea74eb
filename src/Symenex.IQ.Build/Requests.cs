using System;
using System.Windows.Threading;

namespace Symenex.IQ.Build
{
    /// <summary>
    /// ENUM: eDocumentObject
    /// USAGE: The part of the document a request is about.
    /// </summary>
    public enum eDocumentObject
    {
        Document = 0,
        CustopXMLPart = 1,
        View = 2
    }

    /// <summary>
    /// ENUM: eDocumentOperation
    /// USAGE: What a request asks of the host. The custom XML part requests are raised under the
    /// names of the ignored-item adapter and handled under the names of the extension; each pair
    /// has one value.
    /// </summary>
    public enum eDocumentOperation
    {
        selectGroupStorageWordsIQ = 0,
        getMSWordInfo = 1,
        deleteGroupStorageWordsIQ = 2,
        setSelectionText = 3,
        addParagraphsTermsDefined = 4,
        addParagraphsTouched = 5,
        ignoreParagraph = 6,
        SaveCustomXmlPartsToWord = 7,
        SetCustomXmlDocument = SaveCustomXmlPartsToWord,
        LoadCustomXmlPartsFromWord = 8,
        GetSpecificCustomXmlPart = LoadCustomXmlPartsFromWord,
        DeleteCustomXmlParts = 9,
        DeleteCustomXmlDocument = DeleteCustomXmlParts,
        DeleteExistingErrorsByIndex = 10,
        DeleteCustomXmlDocumentAtIndex = DeleteExistingErrorsByIndex,
        MarkAsComplete = 11
    }

    /// <summary>
    /// ENUM: eActionDataRequest
    /// USAGE: Reload or rerun requests. Refresh is the reload of the last run.
    /// </summary>
    public enum eActionDataRequest
    {
        reloadLastRun = 0,
        Refresh = reloadLastRun,
        rerunAllAnalyzers = 1,
        rerunSingleAnalyzer = 2
    }

    /// <summary>
    /// CLASS: IQEventArgs
    /// USAGE: A request from the model to its host. The handler writes its answer into Data (or into
    /// the object Data holds), so the same instance must reach the handler.
    /// </summary>
    public class IQEventArgs : EventArgs, IDisposable
    {
        public IQEventArgs(string stringName, eDocumentObject documentObject, eDocumentOperation documentOperation, object sender, object data, Dispatcher dispatcher)
        {
            Name = stringName;
            DocumentObject = documentObject;
            DocumentOperation = documentOperation;
            Sender = sender;
            Data = data;
            Dispatcher = dispatcher;
        }

        public string Name { get; private set; }
        public eDocumentObject DocumentObject { get; private set; }
        public eDocumentOperation DocumentOperation { get; private set; }
        public object Sender { get; private set; }
        public object Data { get; set; }
        public Dispatcher Dispatcher { get; private set; }

        public void Dispose()
        {
            Data = null;
            Sender = null;
            Dispatcher = null;
        }
    }

    /// <summary>
    /// CLASS: IQGuiOperation
    /// USAGE: A reload or rerun request.
    /// </summary>
    public class IQGuiOperation : EventArgs
    {
        public IQGuiOperation(eActionDataRequest operation)
        {
            Operation = operation;
        }

        public eActionDataRequest Operation { get; private set; }
    }
}
