using System.Collections.Generic;

namespace Symenex.Service.Coordinator.CoordinatorService
{
    /// <summary>
    /// Applications that take part in the coordinator's exchanges.
    /// </summary>
    public enum Application
    {
        /// <summary>
        /// The Word add-in of one open document.
        /// </summary>
        AddInWord,

        /// <summary>
        /// The IQ side, which gathers data from the open documents' add-ins.
        /// </summary>
        IQ,
    }

    /// <summary>
    /// Operations of a coordinator subscription or request.
    /// </summary>
    public enum Operation
    {
        Get,
        Set,

        /// <summary>
        /// The IQ side's gathering request; the coordinator passes it to the add-ins subscribed as
        /// AddInWord Get.
        /// </summary>
        Initialize,
    }

    /// <summary>
    /// One coordinator request: Data[0] is the request token ("DocumentName", "GetTerms", ...);
    /// every answer is appended after it.
    /// </summary>
    public class CoordinatorData
    {
        public Application TargetApplication { get; set; }

        public Operation TargetOperation { get; set; }

        public List<string> Data { get; set; }

        /// <summary>
        /// Key ("instanceId|documentName") of the document a request is meant for, or null for all.
        /// </summary>
        public string TargetId { get; set; }
    }
}
