using Symenex.Service.Coordinator.CoordinatorService;

namespace Symenex.Service.Coordinator
{
    /// <summary>
    /// Delegates of the coordinator client.
    /// </summary>
    public static class CoordinatorClientDelegates
    {
        /// <summary>
        /// Raised for a request passed on by the coordinator; the handler appends its answer to
        /// coordinatorData.Data.
        /// </summary>
        public delegate void CoordinatorCommunicationEvent(ref CoordinatorData coordinatorData);
    }
}
