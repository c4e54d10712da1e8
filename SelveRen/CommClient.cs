/*
 * Runs a TCP client that exchanges BinaryFormatter-serialized messages with a server on one
 * long-running background task. Callers queue requests with SendMessage, which registers a
 * callback under a fresh CallbackID. On each pass the task loop sends one queued message, polls
 * for an incoming one, and routes a response first to its callback by that ID and then to the
 * general response callback. File uploads are split into FILE_BUFFER_SIZE parts, and each next
 * part is queued only when the previous one is acknowledged. The message queue and callback list
 * are shared between caller threads and the task, so every access locks them. Queued messages only
 * move once Start has launched the loop, and Stop cancels it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Threading.Tasks;
using SelveRen.Messages;
using SelveRen.Utils;


namespace SelveRen
{
    public class CommClient
    {
        private int port;
        private string address;
        private string machineCode;
        private string appVersion;

        /// <summary>
        /// Set only when RunCommunication ends by an exception. GetLastError reads its Message, so
        /// it needs a failed run to have happened first.
        /// </summary>
        private Exception lastError;
        private TcpClient tcpClient = null;
        /// <summary>
        /// Pending callbacks, looked up by CallbackID. An upload's entry stays here across all its
        /// parts and is removed when the transfer ends. It is locked on every access because
        /// SendMessage runs on caller threads while the loop reads it.
        /// </summary>
        private List<ResponseCallbackObject> callBacks;
        /// <summary>
        /// FIFO of outgoing messages. SendingMethod reads index 0 and removes it only after the
        /// write, so a message stays queued while it is being serialized.
        /// </summary>
        private List<MessageBase> messageQueue;

        private Action<StatusEnum, CommClient> statusChangeCallBack;
        private Action<ResponseMessageBase, CommClient> responseCallBack;

        //Threads
        private Task communicationTask;
        /// <summary>
        /// Created fresh by each Start; Stop cancels, disposes and clears it.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;

        private StatusEnum stat;
        public StatusEnum Status
        {
            get { return stat; }
            // The status callback fires only on a real change and runs before stat is updated, so
            // reading Status inside the callback still gives the old value. Exceptions it throws
            // are swallowed, so a throwing handler can't stop the loop or the status change.
            set
            {
                if (statusChangeCallBack != null && stat != value)
                {
                    try
                    {
                        statusChangeCallBack.Invoke(value, this);
                    }
                    catch (Exception)
                    {
                    }
                }
                stat = value;
            }
        }
        /// <summary>
        /// this.Address must be non-null, since Equals is called on it. The string comparison is
        /// ordinal and case-sensitive.
        /// </summary>
        public bool IsSame(int ServerId, string Address, int Port)
        {
            return ServerId == this.ServerId && Port == this.Port && this.Address.Equals(Address);
        }
        public int ServerId { get; set; }
        public string ServerPassword { get; set; }
        public string Address
        {
            get { return address; }
            set { address = value; }
        }
        public int Port
        {
            get { return port; }
            set { port = value; }
        }
        public string MachineCode
        {
            get { return machineCode; }
            set { machineCode = value; }
        }
        public string AppVersion
        {
            get { return appVersion; }
            set { appVersion = value; }
        }
        /// <summary>
        /// Reset to false by each new FileSendRequest. Setting it true makes SendNextFilePart close
        /// the stream and queue no more parts at the next acknowledgment.
        /// </summary>
        public bool Cancelled { get; set; }
        /// <summary>
        /// When false, the loop never sends the periodic login request.
        /// </summary>
        public bool isConnectionToServer { get; set; } = true;

        public CommClient()
        {
            Status = StatusEnum.Disconnected;
            callBacks = new List<ResponseCallbackObject>();
            messageQueue = new List<MessageBase>();
        }
        public void SetOnStatusChangeCallback(Action<StatusEnum, CommClient> callback)
        {
            statusChangeCallBack = callback;
        }
        public void SetOnResponseCallback(Action<ResponseMessageBase, CommClient> callback)
        {
            responseCallBack = callback;
        }
        public void SendMessage(RequestMessageBase message, Action<ResponseMessageBase> callback)
        {
            FileStream fs = null;
            ResponseCallbackObject cbo;
            // Only a FileSendRequest opens a stream. If opening fails, the request never reaches
            // the queue, and the caller's callback gets a FileBodySendResponse carrying HasError
            // and the exception instead.
            if (message.GetType() == typeof(FileSendRequest))
            {
                Cancelled = false;
                FileSendRequest fsr = (FileSendRequest)message;
                try
                {
                    fs = new FileStream(fsr.FileNameWithPath, FileMode.Open, FileAccess.Read);
                }
                catch (Exception ex)
                {
                    FileBodySendResponse fbsr = new FileBodySendResponse(fsr);
                    fbsr.HasError = true;
                    fbsr.Exception = ex;
                    if (callback != null)
                    {
                        callback.Invoke(fbsr);
                    }
                    return;
                }
            }
            // AddCallback returns no callback object for a null callback, and the stream needs one
            // to live in, hence the no-op.
            if (fs != null && callback == null)
                callback = response => { }; // the file's parts are sent from its callback object
            cbo = AddCallback(callback, message);
            if (fs != null)
            {
                cbo.FileStream = fs;
                cbo.PartIndex = 0;
                // Rounds up: a 500,000-byte file over 204,800-byte parts gives ceil(2.44) = 3
                // parts. An empty file gives 0, so its first acknowledgment closes the stream at
                // once.
                cbo.PartCount = Convert.ToInt32(Math.Ceiling(fs.Length / (double)Consts.FILE_BUFFER_SIZE));
            }
            // The message is queued last, after its callback is registered, so the loop can't send
            // it and get a response before the callback exists.
            lock (messageQueue)
                messageQueue.Add(message);
        }
        /// <summary>
        /// Stamps the message with a new Guid even when no callback is given. In that case it
        /// returns null, so the caller gets nothing to attach a stream to.
        /// </summary>
        private ResponseCallbackObject AddCallback(Delegate callBack, MessageBase message)
        {
            Guid id = Guid.NewGuid();
            message.CallbackID = id;
            if (callBack != null)
            {
                ResponseCallbackObject cbo = new ResponseCallbackObject() { Id = id, CallBack = callBack };
                lock (callBacks)
                    callBacks.Add(cbo);
                return cbo;
            }
            return null;
        }
        /// <summary>
        /// Sends at most one message per loop pass. GetBuffer can return a buffer longer than the
        /// data, so only ms.Length bytes are written. A write failure calls Stop from inside the
        /// loop's own task, which cancels without waiting, and the message is removed from the
        /// queue either way.
        /// </summary>
        private void SendingMethod()
        {
            MessageBase msg;

            lock (messageQueue)
            {
                if (messageQueue.Any() == false)
                    return;
                msg = messageQueue[0];
            }
            BinaryFormatter bf = new BinaryFormatter();
            try
            {
                MemoryStream ms = new MemoryStream();
                bf.Serialize(ms, msg);
                tcpClient.GetStream().Write(ms.GetBuffer(), 0, (int)ms.Length);
            }
            catch (Exception)
            {
                Stop();
            }
            lock (messageQueue)
                messageQueue.Remove(msg);
        }
        /// <summary>
        /// Returns false without reading when no bytes are waiting, so Deserialize never blocks the
        /// loop on an idle socket. When data is present it returns true even if reading or dispatch
        /// threw, and the loop counts that as received traffic.
        /// </summary>
        private bool ReceivingMethod()
        {
            if (tcpClient.Available == 0)
            {
                return false;
            }
            try
            {
                BinaryFormatter f = new BinaryFormatter { Binder = new MessageBinder() };
                MessageBase msg = f.Deserialize(tcpClient.GetStream()) as MessageBase;
                OnMessageReceived(msg);
            }
            catch (Exception)
            {
                //continue
            }
            return true;
        }
        /// <summary>
        /// A login response decides the connection: with HasError it stops the client, otherwise it
        /// marks it Connected. A file acknowledgment keeps its callback registered while another
        /// part was queued. The same callback therefore sees every part's acknowledgment and is
        /// removed only after the last one.
        /// </summary>
        private void OnMessageReceived(MessageBase msg)
        {
            bool hasError = msg.HasError;
            bool deleteCallback = true;

            Type msgType = msg.GetType();

            if (msgType == typeof(ServerLoginResponse))
            {
                if (msg.HasError == true)
                {
                    Stop();
                }
                else
                {
                    Status = StatusEnum.Connected;
                }
            }
            if (msgType == typeof(FileSendResponse) || msgType == typeof(FileBodySendResponse))
            {
                deleteCallback = (SendNextFilePart(msg) == false);
            }
            InvokeMessageCallback(msg, deleteCallback);
        }
        /// <summary>
        /// Returns true only when it queued another part, and the part sent follows the
        /// acknowledged index, with a FileSendResponse counting as index 0. For 3 parts, index 0
        /// sends part 1, index 1 sends part 2 and index 2 sends part 3. The acknowledgment with
        /// index 3 fails 3 &gt; 3, closes the stream and ends the transfer.
        /// </summary>
        private bool SendNextFilePart( MessageBase msg)
        {
            ResponseCallbackObject cbo;
            lock (callBacks)
                cbo = callBacks.SingleOrDefault(x => x.Id == msg.CallbackID);
            if (cbo == null)
            {
                return false;
            }
            // Cancellation and error both close the stream and return false, which lets
            // OnMessageReceived delete the callback.
            if (Cancelled)
            {
                if (cbo.FileStream != null)
                {
                    cbo.FileStream.Close();
                }
                return false;
            }
            if (msg.HasError)
            {
                if (cbo.FileStream != null)
                {
                    cbo.FileStream.Close();
                }
                return false;
            }
            int index = 0;
            if (msg.GetType() == typeof(FileBodySendResponse))
            {
                index = ((FileBodySendResponse)msg).PartIndex;
            }
            if (cbo.PartCount > index)
            {
                FileBodySendRequest request = new FileBodySendRequest();
                request.CallbackID = msg.CallbackID;
                // Each buffer is allocated at full size. Size records how many bytes Read actually
                // filled, which can be less on the last part.
                request.buffer = new byte[Consts.FILE_BUFFER_SIZE];
                request.Size = cbo.FileStream.Read(request.buffer, 0, Consts.FILE_BUFFER_SIZE);
                request.PartCount = cbo.PartCount;
                request.Tag = msg.Tag;
                // Sent part indexes are 1-based, because PartIndex is incremented before it is
                // copied into the request. The request reuses the upload's CallbackID, so its
                // acknowledgment returns to the same callback object, and Tag is carried over from
                // the acknowledgment.
                cbo.PartIndex += 1;
                request.PartIndex = cbo.PartIndex;
                lock (messageQueue)
                    messageQueue.Add(request);
                return true;
            }
            else
            {
                cbo.FileStream.Close();
                return false;
            }
        }
        /// <summary>
        /// Both callbacks run on the communication task's thread, and any exception they throw is
        /// swallowed. The per-message callback is called through DynamicInvoke with the message as
        /// its only argument. The general callback gets the message cast with as, so a message that
        /// isn't a ResponseMessageBase arrives as null.
        /// </summary>
        private void InvokeMessageCallback(MessageBase msg, bool deleteCallback)
        {
            ResponseCallbackObject cbo;
            lock (callBacks)
                cbo = callBacks.SingleOrDefault(x => x.Id == msg.CallbackID);
            if (cbo != null)
            {
                if (deleteCallback)
                {
                    lock (callBacks)
                        callBacks.Remove(cbo);
                }
                try
                {
                    cbo.CallBack.DynamicInvoke(msg);
                }
                catch (Exception)
                {
                }
            }
            if (responseCallBack != null)
            {
                try
                {
                    responseCallBack.Invoke(msg as ResponseMessageBase, this);
                }
                catch (Exception)
                {
                }
            }
        }

        public string GetLastError()
        {
            return lastError.Message;
        }
        public void SetStatusConnected()
        {
            Status = StatusEnum.Connected;
        }
        public bool IsStarted()
        {
            // A task that has completed, faulted or been cancelled counts as not started, so Start
            // may launch a new one.
            return communicationTask == null ? false : !communicationTask.IsCompleted;
        }
        /// <summary>
        /// Returns true at once if the loop is already running. Otherwise it returns whether Status
        /// is Connected at that instant. The connection and login happen on the new task, which may
        /// not have run yet, so progress is reported through the status callback.
        /// </summary>
        public bool Start()
        {
            if (IsStarted())
            {
                return true;
            }
            cancellationTokenSource = new CancellationTokenSource();
            // LongRunning asks for a dedicated thread, because the loop sleeps and makes blocking
            // socket calls for the client's whole life.
            communicationTask = Task.Factory.StartNew( () => RunCommunication(cancellationTokenSource.Token), cancellationTokenSource.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
            return Status == StatusEnum.Connected;
        }
        /// <summary>
        /// Status moves to Connecting, then to ConnectingServer once the socket connects if
        /// ServerId is nonzero. It becomes Connected only when a successful ServerLoginResponse
        /// arrives or SetStatusConnected is called.
        /// </summary>
        private void RunCommunication(CancellationToken cancellationToken)
        {
            Status = StatusEnum.Connecting;
            try
            {
                tcpClient = new TcpClient();
                tcpClient.Connect(Address, Port);
                // Timeouts are in milliseconds: five minutes for writes and ten for reads.
                tcpClient.SendTimeout = 300000;
                tcpClient.ReceiveTimeout = 600000;
                Status = ServerId == 0 ? StatusEnum.Connecting : StatusEnum.ConnectingServer;
                int lastSendInMSecs = 0;
                int lastMsgReceivedInMSecs = 0;
                while (!cancellationToken.IsCancellationRequested)
                {
                    //El primer mensaje es el de login o home cada 30 sgs
                    //Si la conexion no es la de un cliente que no esta como player en modo registado (ServerKey = 0)
                    int tickCount = Environment.TickCount;
                    // The second test catches Environment.TickCount wrapping below the stored
                    // value. Starting from 0, a machine that has been up for more than 30 s sends
                    // the first login on the first pass.
                    if (lastSendInMSecs + 30000 < tickCount || lastSendInMSecs > tickCount)
                    {
                        if (isConnectionToServer == true)
                        {
                            lastSendInMSecs = tickCount;
                            SendLoginRequest();
                        }
                    }
                    SendingMethod();
                    //Recibimos la informacion que nos llega
                    if (ReceivingMethod())
                    {
                        // Receiving also resets the login timer, so the periodic login only goes
                        // out after 30 s without incoming messages.
                        lastSendInMSecs = tickCount;
                        lastMsgReceivedInMSecs = tickCount;
                    }
                    // Sleeps only when nothing is waiting to send, so queued file parts go out
                    // back to back.
                    if (messageQueue.Count == 0)
                    {
                        Thread.Sleep(lastMsgReceivedInMSecs + 3000 > tickCount ? 10 : 100);
                        //Si hemos recibido algo hace menos de 3 secs, paramos cada 10 msecs, sino 100 msecs
                    }
                }
            }
            catch (Exception ex)
            {
                lastError = ex;
            }
            finally
            {
                // The stream and the client are closed in separate try blocks, so a failure in one
                // doesn't skip the other. Status ends Disconnected however the loop exits.
                if (tcpClient != null)
                {
                    try
                    {
                        tcpClient.GetStream().Close();
                    }
                    catch { }
                    try
                    {
                        tcpClient.Close();
                    }
                    catch { }
                    tcpClient = null;
                }
                Status = StatusEnum.Disconnected;
            }
        }
        /// <summary>
        /// From another thread it blocks until the task ends, then disposes and clears it, so a
        /// later Start creates a new one.
        /// </summary>
        public void Stop()
        {
            if (cancellationTokenSource != null)
            {
                cancellationTokenSource.Cancel();
                cancellationTokenSource.Dispose();
                cancellationTokenSource = null;
            }
            // Called from the communication task itself, the cancellation ends it; it can't wait for itself.
            if (communicationTask != null && Task.CurrentId != communicationTask.Id)
            {
                try
                {
                    communicationTask.Wait();
                }
                catch (AggregateException)
                {
                }
                finally
                {
                    communicationTask.Dispose();
                    communicationTask = null;
                }
            }
            Status = StatusEnum.Disconnected;
        }
        /// <summary>
        /// Queued without a callback, so its response is handled only by OnMessageReceived's login
        /// check and the general response callback. The ServerLoginRequest fields not set here keep
        /// their defaults.
        /// </summary>
        private void SendLoginRequest()
        {
            ServerLoginRequest serverLoginRequest = new ServerLoginRequest();
            serverLoginRequest.IsPlayer = false;
            serverLoginRequest.Id = this.ServerId;
            serverLoginRequest.Password = ServerPassword;
            serverLoginRequest.MachineCode = machineCode;
            serverLoginRequest.Version = appVersion;
            lock (messageQueue)
                messageQueue.Add(serverLoginRequest);
        }
    }
}
