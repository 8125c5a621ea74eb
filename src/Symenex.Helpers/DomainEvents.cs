using System;
using System.Collections.Generic;

namespace Symenex.Helpers.Events
{
    /// <summary>
    /// INTERFACE: IDomainEvents
    /// USAGE: Raises application-wide events to whoever handles their argument type.
    /// </summary>
    public interface IDomainEvents
    {
        void Raise<T>(T args);
    }

    /// <summary>
    /// CLASS: DomainEvents
    /// USAGE: The add-in's IDomainEvents: handlers registered per argument type are called in order.
    /// </summary>
    public class DomainEvents : IDomainEvents
    {
        private readonly List<Delegate> _listHandlers = new List<Delegate>();

        public void Register<T>(Action<T> handler)
        {
            lock (_listHandlers)
            {
                _listHandlers.Add(handler);
            }
        }

        public void Raise<T>(T args)
        {
            List<Delegate> listHandlers;
            lock (_listHandlers)
            {
                listHandlers = new List<Delegate>(_listHandlers);
            }
            foreach (Delegate handler in listHandlers)
            {
                Action<T> action = handler as Action<T>;
                if (action != null)
                {
                    action(args);
                }
            }
        }
    }
}

namespace Symenex.Helpers.Events.Arguments
{
    /// <summary>
    /// CLASS: DocumentScanRequestedArgs
    /// USAGE: A scan of the document was requested by the user.
    /// </summary>
    public class DocumentScanRequestedArgs : EventArgs
    {
        public DocumentScanRequestedArgs(string documentFullName, string userName)
        {
            DocumentFullName = documentFullName;
            UserName = userName;
        }

        public string DocumentFullName { get; private set; }
        public string UserName { get; private set; }
    }
}

namespace Symenex.Helpers.Data
{
    /// <summary>
    /// CLASS: MSWordInfoRequest
    /// USAGE: Word's layout information about a paragraph, filled in by the host on getMSWordInfo.
    /// </summary>
    public class MSWordInfoRequest
    {
        public int Page { get; set; }
        public int PageRelative { get; set; }
        public int Section { get; set; }
    }
}
