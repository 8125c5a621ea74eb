using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Symenex.Service.Coordinator.CoordinatorService;

namespace Symenex.Service.Coordinator
{
    /// <summary>
    /// Client of the coordinator service, the program that passes requests between the add-ins of
    /// the open documents. It talks to the service over TCP on 127.0.0.1, on the port given by the
    /// environment variable SYMENEX_COORDINATOR_PORT (default 48620). Each message is one block
    /// written with BinaryWriter: kind, id, application, operation, target id, data count, data.
    /// Kinds sent: SUB (answered by OK), UNSUB, SEND (answered by REPLY holding the answers) and
    /// ANSWER (to an ASK, a request the service passes on to this client's subscriptions).
    /// </summary>
    public class CoordinatorClient
    {
        /// <summary>
        /// Name of the environment variable holding the coordinator's port.
        /// </summary>
        public const string PortSettingName = "SYMENEX_COORDINATOR_PORT";
        public const int DefaultPort = 48620;
        private const int TimeoutMilliseconds = 5000;

        private readonly object _lock = new object();
        private readonly Dictionary<int, CoordinatorData> _dictionaryReplies = new Dictionary<int, CoordinatorData>();
        private TcpClient _tcpClient;
        private int _intLastId;

        /// <summary>
        /// Raised on a background thread for each request passed on to this client's subscriptions;
        /// what the handler appends to Data is sent back.
        /// </summary>
        public event CoordinatorClientDelegates.CoordinatorCommunicationEvent CoordinatorCommunicate;

        /// <summary>
        /// The coordinator's port: SYMENEX_COORDINATOR_PORT, or DefaultPort when it is not set.
        /// </summary>
        public static int Port
        {
            get
            {
                int intPort;
                return int.TryParse(Environment.GetEnvironmentVariable(PortSettingName), out intPort) ? intPort : DefaultPort;
            }
        }

        /// <summary>
        /// Subscribes this client as the given application and operation; false when no coordinator
        /// answers.
        /// </summary>
        public bool Subscribe(Application application, Operation operation)
        {
            CoordinatorData coordinatorData = new CoordinatorData { TargetApplication = application, TargetOperation = operation };
            return Request("SUB", coordinatorData, TimeoutMilliseconds) != null;
        }

        public void Unsubscribe(Application application, Operation operation)
        {
            lock (_lock)
            {
                if (_tcpClient != null)
                {
                    Request("UNSUB", new CoordinatorData { TargetApplication = application, TargetOperation = operation }, 0);
                }
            }
        }

        /// <summary>
        /// Sends a request and waits for the subscribers' answers: coordinatorData.Data becomes the
        /// request's data as the subscribers changed it, with what they added appended. Without a
        /// coordinator the data stays as it is.
        /// </summary>
        public void SendCoordinatorEvent(ref CoordinatorData coordinatorData)
        {
            CoordinatorData coordinatorDataReply = Request("SEND", coordinatorData, 2 * TimeoutMilliseconds);
            if (coordinatorDataReply != null)
            {
                coordinatorData.Data = coordinatorDataReply.Data;
            }
        }

        public void CloseCommunication()
        {
            Close(null);
        }

        #region Connection

        /// <summary>
        /// Writes a message (connecting first if needed) and, for a timeout above 0, waits for the
        /// message with the same id; null when there is no connection or no reply in time.
        /// </summary>
        private CoordinatorData Request(string stringKind, CoordinatorData coordinatorData, int intTimeoutMilliseconds)
        {
            lock (_lock)
            {
                if (!Connect())
                {
                    return null;
                }
                int intId = ++_intLastId;
                if (!Write(stringKind, intId, coordinatorData) || intTimeoutMilliseconds <= 0)
                {
                    return null;
                }
                DateTime dateTimeDeadline = DateTime.UtcNow.AddMilliseconds(intTimeoutMilliseconds);
                CoordinatorData coordinatorDataReply;
                while (!_dictionaryReplies.TryGetValue(intId, out coordinatorDataReply) && _tcpClient != null)
                {
                    int intRemaining = (int)(dateTimeDeadline - DateTime.UtcNow).TotalMilliseconds;
                    if (intRemaining <= 0)
                    {
                        break;
                    }
                    Monitor.Wait(_lock, intRemaining);
                }
                _dictionaryReplies.Remove(intId);
                return coordinatorDataReply;
            }
        }

        private bool Connect()
        {
            if (_tcpClient != null)
            {
                return true;
            }
            TcpClient tcpClient = new TcpClient { NoDelay = true };
            try
            {
                tcpClient.Connect(IPAddress.Loopback, Port);
            }
            catch (SocketException)
            {
                tcpClient.Close();
                return false;
            }
            _tcpClient = tcpClient;
            new Thread(Read) { IsBackground = true, Name = "CoordinatorClient" }.Start(tcpClient);
            return true;
        }

        /// <summary>
        /// Closes the connection (only if it is still tcpClient, when that is given).
        /// </summary>
        private void Close(TcpClient tcpClient)
        {
            lock (_lock)
            {
                if (_tcpClient != null && (tcpClient == null || tcpClient == _tcpClient))
                {
                    _tcpClient.Close();
                    _tcpClient = null;
                    _dictionaryReplies.Clear();
                    Monitor.PulseAll(_lock);
                }
            }
        }

        /// <summary>
        /// Writes one message in a single block; callers hold _lock.
        /// </summary>
        private bool Write(string stringKind, int intId, CoordinatorData coordinatorData)
        {
            MemoryStream memoryStream = new MemoryStream();
            BinaryWriter binaryWriter = new BinaryWriter(memoryStream);
            binaryWriter.Write(stringKind);
            binaryWriter.Write(intId);
            binaryWriter.Write(coordinatorData.TargetApplication.ToString());
            binaryWriter.Write(coordinatorData.TargetOperation.ToString());
            binaryWriter.Write(coordinatorData.TargetId ?? "");
            List<string> listData = coordinatorData.Data ?? new List<string>();
            binaryWriter.Write(listData.Count);
            foreach (string stringData in listData)
            {
                binaryWriter.Write(stringData ?? "");
            }
            try
            {
                _tcpClient.GetStream().Write(memoryStream.GetBuffer(), 0, (int)memoryStream.Length);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the service's messages until the connection ends: replies wake the waiting
        /// request, ASKs are answered on the thread pool through CoordinatorCommunicate.
        /// </summary>
        private void Read(object state)
        {
            TcpClient tcpClient = (TcpClient)state;
            try
            {
                BinaryReader binaryReader = new BinaryReader(tcpClient.GetStream());
                while (true)
                {
                    string stringKind = binaryReader.ReadString();
                    int intId = binaryReader.ReadInt32();
                    CoordinatorData coordinatorData = new CoordinatorData();
                    coordinatorData.TargetApplication = (Application)Enum.Parse(typeof(Application), binaryReader.ReadString());
                    coordinatorData.TargetOperation = (Operation)Enum.Parse(typeof(Operation), binaryReader.ReadString());
                    string stringTargetId = binaryReader.ReadString();
                    coordinatorData.TargetId = stringTargetId.Length == 0 ? null : stringTargetId;
                    int intCount = binaryReader.ReadInt32();
                    coordinatorData.Data = new List<string>(intCount);
                    for (int i = 0; i < intCount; i++)
                    {
                        coordinatorData.Data.Add(binaryReader.ReadString());
                    }
                    if (stringKind == "ASK")
                    {
                        ThreadPool.QueueUserWorkItem(o => Answer(intId, coordinatorData));
                    }
                    else
                    {
                        lock (_lock)
                        {
                            _dictionaryReplies[intId] = coordinatorData;
                            Monitor.PulseAll(_lock);
                        }
                    }
                }
            }
            catch (Exception)
            {
                Close(tcpClient);
            }
        }

        /// <summary>
        /// Lets the handler answer a passed-on request and sends the data back; a handler that fails
        /// answers nothing.
        /// </summary>
        private void Answer(int intId, CoordinatorData coordinatorData)
        {
            CoordinatorData coordinatorDataAnswer = coordinatorData;
            try
            {
                coordinatorDataAnswer = new CoordinatorData { TargetApplication = coordinatorData.TargetApplication, TargetOperation = coordinatorData.TargetOperation, TargetId = coordinatorData.TargetId, Data = new List<string>(coordinatorData.Data) };
                CoordinatorClientDelegates.CoordinatorCommunicationEvent handler = CoordinatorCommunicate;
                if (handler != null)
                {
                    handler(ref coordinatorDataAnswer);
                }
            }
            catch (Exception)
            {
                coordinatorDataAnswer = coordinatorData;
            }
            lock (_lock)
            {
                if (_tcpClient != null)
                {
                    Write("ANSWER", intId, coordinatorDataAnswer);
                }
            }
        }

        #endregion
    }
}
