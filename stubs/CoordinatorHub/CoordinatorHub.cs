// Stand-in for the Symenex coordinator service, the separate program that passes requests between
// the add-ins of the open documents (it cannot be had here). Loopback only; the port comes from the
// environment variable SYMENEX_COORDINATOR_PORT (default 48620), which CoordinatorClient reads too.
// Wire format (the client's, Symenex.Service.Coordinator.CoordinatorClient): each message is one
// BinaryWriter block: kind, id, application, operation, target id, data count, data strings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Stubs.Coordinator
{
    /// <summary>
    /// A small coordinator: clients subscribe as (application, operation) over their connection
    /// (SUB, answered by OK; UNSUB); a request (SEND) is passed as ASK to every other connection
    /// subscribed as its target, in subscription order, and the data they append (ANSWER) comes
    /// back in one REPLY. An Initialize request, the IQ side's gathering call, goes to the
    /// AddInWord Get subscribers.
    /// </summary>
    public sealed class CoordinatorHub : IDisposable
    {
        public const string PortSettingName = "SYMENEX_COORDINATOR_PORT";
        public const int DefaultPort = 48620;
        private const int TimeoutMilliseconds = 4000;

        private readonly object _lock = new object();
        private readonly List<TcpClient> _listConnections = new List<TcpClient>();
        private readonly List<KeyValuePair<TcpClient, string>> _listSubscriptions = new List<KeyValuePair<TcpClient, string>>();
        private readonly Dictionary<int, Message> _dictionaryAnswers = new Dictionary<int, Message>();
        private TcpListener _tcpListener;
        private int _intLastId;

        private class Message
        {
            public string Kind, Application, Operation, TargetId;
            public int Id;
            public List<string> Data;
        }

        public CoordinatorHub()
        {
            int intPort;
            Port = int.TryParse(Environment.GetEnvironmentVariable(PortSettingName), out intPort) ? intPort : DefaultPort;
        }

        public int Port { get; private set; }

        public void Start()
        {
            _tcpListener = new TcpListener(IPAddress.Loopback, Port);
            _tcpListener.Start();
            new Thread(Accept) { IsBackground = true, Name = "CoordinatorHub" }.Start(_tcpListener);
        }

        /// <summary>
        /// Stops listening and closes every connection.
        /// </summary>
        public void Stop()
        {
            lock (_lock)
            {
                if (_tcpListener != null)
                {
                    _tcpListener.Stop();
                    _tcpListener = null;
                }
                _listConnections.ForEach(c => c.Close());
                _listConnections.Clear();
                _listSubscriptions.Clear();
                Monitor.PulseAll(_lock);
            }
        }

        public void Dispose()
        {
            Stop();
        }

        private void Accept(object state)
        {
            try
            {
                while (true)
                {
                    TcpClient tcpClient = ((TcpListener)state).AcceptTcpClient();
                    tcpClient.NoDelay = true;
                    lock (_lock)
                    {
                        _listConnections.Add(tcpClient);
                    }
                    new Thread(Read) { IsBackground = true, Name = "CoordinatorHub connection" }.Start(tcpClient);
                }
            }
            catch (Exception)
            {
                // the listener was stopped
            }
        }

        private void Read(object state)
        {
            TcpClient tcpClient = (TcpClient)state;
            try
            {
                BinaryReader binaryReader = new BinaryReader(tcpClient.GetStream());
                while (true)
                {
                    Message message = new Message { Kind = binaryReader.ReadString(), Id = binaryReader.ReadInt32(), Application = binaryReader.ReadString(), Operation = binaryReader.ReadString(), TargetId = binaryReader.ReadString() };
                    int intCount = binaryReader.ReadInt32();
                    message.Data = Enumerable.Range(0, intCount).Select(i => binaryReader.ReadString()).ToList();
                    string stringKey = message.Application + "/" + message.Operation;
                    lock (_lock)
                    {
                        if (message.Kind == "SUB")
                        {
                            _listSubscriptions.Add(new KeyValuePair<TcpClient, string>(tcpClient, stringKey));
                            Write(tcpClient, "OK", message);
                        }
                        else if (message.Kind == "UNSUB")
                        {
                            _listSubscriptions.RemoveAll(s => s.Key == tcpClient && s.Value == stringKey);
                        }
                        else if (message.Kind == "ANSWER")
                        {
                            _dictionaryAnswers[message.Id] = message;
                            Monitor.PulseAll(_lock);
                        }
                        else if (message.Kind == "SEND")
                        {
                            ThreadPool.QueueUserWorkItem(o => Forward(tcpClient, message));
                        }
                    }
                }
            }
            catch (Exception)
            {
                lock (_lock)
                {
                    tcpClient.Close();
                    _listConnections.Remove(tcpClient);
                    _listSubscriptions.RemoveAll(s => s.Key == tcpClient);
                    Monitor.PulseAll(_lock);
                }
            }
        }

        /// <summary>
        /// Passes a request to the subscribers of its target and replies with the request's data as
        /// they changed it and each one's appended data in subscription order; a subscriber that
        /// does not answer in time adds nothing.
        /// </summary>
        private void Forward(TcpClient tcpClientSender, Message message)
        {
            string stringKey = message.Operation == "Initialize" ? "AddInWord/Get" : message.Application + "/" + message.Operation;
            List<string> listAnswers = new List<string>(message.Data);
            lock (_lock)
            {
                List<TcpClient> listTargets = _listSubscriptions.Where(s => s.Value == stringKey && s.Key != tcpClientSender).Select(s => s.Key).Distinct().ToList();
                List<int> listIds = new List<int>();
                foreach (TcpClient tcpClient in listTargets)
                {
                    listIds.Add(++_intLastId);
                    Write(tcpClient, "ASK", new Message { Id = _intLastId, Application = message.Application, Operation = message.Operation, TargetId = message.TargetId, Data = message.Data });
                }
                DateTime dateTimeDeadline = DateTime.UtcNow.AddMilliseconds(TimeoutMilliseconds);
                for (int i = 0; i < listIds.Count; i++)
                {
                    Message messageAnswer;
                    while (!_dictionaryAnswers.TryGetValue(listIds[i], out messageAnswer) && _listConnections.Contains(listTargets[i]) && DateTime.UtcNow < dateTimeDeadline)
                    {
                        Monitor.Wait(_lock, Math.Max(1, (int)(dateTimeDeadline - DateTime.UtcNow).TotalMilliseconds));
                    }
                    if (messageAnswer != null)
                    {
                        for (int j = 0; j < message.Data.Count && j < messageAnswer.Data.Count; j++)
                        {
                            if (messageAnswer.Data[j] != message.Data[j]) listAnswers[j] = messageAnswer.Data[j];
                        }
                        listAnswers.AddRange(messageAnswer.Data.Skip(message.Data.Count));
                        _dictionaryAnswers.Remove(listIds[i]);
                    }
                }
                message.Data = listAnswers;
                Write(tcpClientSender, "REPLY", message);
            }
        }

        /// <summary>
        /// Writes one message in a single block; callers hold _lock. A failed write is left to the
        /// connection's reader to notice.
        /// </summary>
        private static void Write(TcpClient tcpClient, string stringKind, Message message)
        {
            MemoryStream memoryStream = new MemoryStream();
            BinaryWriter binaryWriter = new BinaryWriter(memoryStream);
            binaryWriter.Write(stringKind);
            binaryWriter.Write(message.Id);
            binaryWriter.Write(message.Application);
            binaryWriter.Write(message.Operation);
            binaryWriter.Write(message.TargetId ?? "");
            binaryWriter.Write(message.Data.Count);
            message.Data.ForEach(binaryWriter.Write);
            try
            {
                tcpClient.GetStream().Write(memoryStream.GetBuffer(), 0, (int)memoryStream.Length);
            }
            catch (Exception)
            {
            }
        }
    }
}
