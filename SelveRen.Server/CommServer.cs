/*
 * Runs two TCP roles at once. A listener accepts remote manager connections, and an outbound link
 * keeps a connection to the central server. Each connection is polled by its own loop, which calls
 * ReceivingMethodAsync to deserialize one BinaryFormatter message at a time and passes it to
 * OnMessageReceived. That method picks a handler by the message's runtime type, and the handler
 * builds a response from the request and writes it back through SendMessage. Listener clients must
 * pass a ValidationRequest before anything else is served, which is tracked in validatedClients.
 * File uploads span two messages joined by callback id in callBacks. Start launches both loops and
 * Stop cancels them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using MibeFen.Config;
using MibeFen.Logging;
using MibeFen.SQLite;
using MibeFen.Utils;
using SelveRen.Messages;
using MibeFen.License;
using MibeFen.Security;
using IxriTo.Enums;
using IxriTo.XmlTypes;
using SelveRen.Utils;
using MibeFen;

namespace SelveRen
{
    public partial class CommServer
    {
        #region Members
        /// <summary>
        /// Set by Start and cleared by Stop. The server loops check it together with their
        /// cancellation token, so either one stops reconnecting.
        /// </summary>
        private bool isRunning;
        private int listenerPort;
        private IPAddress listenerIpAddress;
        /// <summary>
        /// Port and host of the central server; both are read once in the constructor.
        /// </summary>
        private int serverPort;
        private string serverAddress;
        /// <summary>
        /// Created anew by each RunListenerAsync. Stop calls Stop on it, which makes the pending
        /// AcceptTcpClientAsync fail, because the accept itself does not watch the cancellation
        /// token.
        /// </summary>
        private TcpListener listener = null;
        private Task listenerTask = null;
        /// <summary>
        /// Message of the exception that ended the accept loop, including the one raised when Stop
        /// closes the listener; GetLastError returns it.
        /// </summary>
        private string listenerLastError = null;
        /// <summary>
        /// Every listener client loop runs only while this is Online, so the Offline set by Stop
        /// ends all of them at their next pass.
        /// </summary>
        private StatusEnum listenerStatus = StatusEnum.Offline;
        private Thread listenerThread;
        private CancellationTokenSource listenerCancellationTokenSource = null;
        private Thread serverConnThread=null;
        private Task serverConnTask = null;
        private CancellationTokenSource serverCancellationTokenSource = null;
        /// <summary>
        /// Last exception from a connect attempt or the server session; it is only written here.
        /// </summary>
        private Exception serverLastError = null;
        private Action<StatusEnum> serverStatusChangeCallBack = null;

        /// <summary>
        /// Replaced on every connect attempt. OnMessageReceived compares a connection against it to
        /// tell the server link, which needs no validation, from listener clients.
        /// </summary>
        TcpClient serverTcpClient = null;
        /// <summary>
        /// One value shared by all listener client loops, so a message on any client makes every
        /// client loop poll at the fast 20 ms rate for 3 s.
        /// </summary>
        int lastReceivedTickCount = 0;

    #endregion

    #region info

    /// <summary>
    /// Backing field for serverConnStatus; write through the property so the callback fires.
    /// </summary>
    private StatusEnum serverConnStat;
        /// <summary>
        /// Setting this property notifies serverStatusChangeCallBack only when the value actually
        /// changes. Setting Offline in both the catch and the finally of RunServerAsync therefore
        /// reports once.
        /// </summary>
        private StatusEnum serverConnStatus
        {
            get
            {
                return serverConnStat;
            }
            set
            {
                // The callback runs on whichever pool thread sets the status, before the field is
                // updated. An exception it throws is swallowed so it cannot break the connection
                // loop.
                if (serverStatusChangeCallBack != null && serverConnStat != value) 
                {
                    try
                    {
                        serverStatusChangeCallBack(value);
                    }
                    catch (Exception e)
                    {
                    }
                }

                serverConnStat = value;
            }
        }
        /// <summary>
        /// Pending uploads: each entry pairs a request's callback id with the FileStream opened by
        /// OnFileSendRequest. The entry stays until the final body part closes the stream.
        /// </summary>
        private readonly List<ResponseCallbackObject> callBacks = new List<ResponseCallbackObject>();
        private readonly object callBacksLock = new object();
        /// <summary>
        /// Listener connections that sent a valid ValidationRequest, matched by instance.
        /// HandleClientAsync removes the entry when its loop ends, so a closed connection does not
        /// stay listed.
        /// </summary>
        private readonly HashSet<TcpClient> validatedClients = new HashSet<TcpClient>();
        /// <summary>
        /// Guards lastReceivedTickCount, which all client loops write.
        /// </summary>
        private readonly object tickCountLock = new object();
        #endregion
        /// <summary>
        /// Settings are read once here. Changes made later take effect only in a new instance, and
        /// an empty ServerAddress falls back to a built-in default host.
        /// </summary>
        public CommServer()
        {
            listenerPort = RegistrySettings.TcpPort;
            listenerIpAddress = IPAddress.Any;
            serverPort = RegistrySettings.ServerPort;
            serverAddress = (string.IsNullOrEmpty(RegistrySettings.ServerAddress)) ? "server.signage-player.example" : RegistrySettings.ServerAddress;
        }

        /// <summary>
        /// Takes effect only at the next StartListenerConnection, because the listener binds to
        /// listenerIpAddress only when it is created.
        /// </summary>
        public void SetOnlyLocal(bool onlyLocal) 
        {
            listenerIpAddress = (onlyLocal) ? System.Net.IPAddress.Parse("127.0.0.1") : System.Net.IPAddress.Any; 
        }

        public string GetLastError()
        {
            return listenerLastError;
        }
        /// <summary>
        /// Reports the listener only; the server link's state reaches callers through the status
        /// change callback.
        /// </summary>
        public StatusEnum Status() 
        {
            return listenerStatus;
        }

        public void SetOnServerStatusChangeCallback(Action<StatusEnum> callback)
        {
            serverStatusChangeCallBack = callback;
        }

        /// <summary>
        /// The listener part blocks until it is bound or has failed, while the server link starts
        /// in the background either way. The return value therefore says only whether the listener
        /// came online.
        /// </summary>
        public bool Start()
        {
            isRunning = true;
            bool result=StartListenerConnection();
            StartServerConnection();
            return result;
        }

        /// <summary>
        /// The flag and tokens are set first so that no loop starts a new accept or reconnect.
        /// Closing the listener and the server client then breaks the waits that do not observe the
        /// tokens.
        /// </summary>
        public void Stop()
        {
            isRunning = false;
            listenerCancellationTokenSource?.Cancel();
            serverCancellationTokenSource?.Cancel();
            listenerStatus = StatusEnum.Offline;
            listener?.Stop();
            serverTcpClient?.Close();
        }

        #region Listener method
        /// <summary>
        /// Starts the accept loop, then spins until that task either marks the listener Online or
        /// finishes. A bind failure, such as a port already in use, finishes the task with Offline
        /// and the method returns false.
        /// </summary>
        private bool StartListenerConnection()
        {
            listenerCancellationTokenSource = new CancellationTokenSource();
            listenerTask = Task.Run(() => RunListenerAsync(listenerCancellationTokenSource.Token));
            SpinWait.SpinUntil(() => listenerStatus == StatusEnum.Online || listenerTask.IsCompleted);

            return listenerStatus == StatusEnum.Online;
        }

        /// <summary>
        /// Bind failures and the exception that ends the accept loop are stored in
        /// listenerLastError instead of propagating, so StartListenerConnection sees them only as a
        /// completed task.
        /// </summary>
        private async Task RunListenerAsync(CancellationToken cancellationToken)
        {

            listenerStatus = StatusEnum.Offline;
            try
            {
                listener = new TcpListener(listenerIpAddress, listenerPort);
                listener.Start();
                listenerStatus = StatusEnum.Online;

                // Cancellation is checked only between accepts; a pending accept is ended by
                // listener.Stop.
                while (!cancellationToken.IsCancellationRequested)
                {
                    TcpClient newClient = await listener.AcceptTcpClientAsync();

                    // StartNew with an async lambda yields a Task<Task>. Awaiting it waits only
                    // until HandleClientAsync reaches its first pending await, so the accept loop
                    // moves on without waiting for the client to finish. A token already cancelled
                    // makes StartNew throw, which ends the loop through the catch.
                    await Task.Factory.StartNew(() => HandleClientAsync(newClient, cancellationToken), cancellationToken, TaskCreationOptions.DenyChildAttach, TaskScheduler.Default);
                }

            }
            catch (Exception e)
            {
                listenerLastError = e.Message;
            }
        }

        /// <summary>
        /// Polls one listener client until the listener goes Offline, the token is cancelled, or an
        /// exception occurs. A closed peer surfaces as an IOException from ReceivingMethodAsync,
        /// and cancellation as TaskCanceledException from Task.Delay. Either way the finally drops
        /// the client's validation and closes it.
        /// </summary>
        private async Task HandleClientAsync(TcpClient tcpClient, CancellationToken cancellationToken)
        {
            try
            {               
                while (listenerStatus == StatusEnum.Online && !cancellationToken.IsCancellationRequested)
                {
                    bool received = await ReceivingMethodAsync(tcpClient);

                    if (received)
                    {
                        lock (tickCountLock)
                        {
                            lastReceivedTickCount = Environment.TickCount;
                        }
                    }

                    int tcNow;
                    lock (tickCountLock)
                    {
                        tcNow = Environment.TickCount;
                    }

                    // Fast polling lasts 3 s after the last message received on any client.
                    // Example: a receive at tick 10000 gives 13000, so at tick 12500 the delay is
                    // 20 ms and at 13500 it is 200 ms.
                    if (lastReceivedTickCount + 3 * 1000 < tcNow)  // 3s
                        await Task.Delay(200, cancellationToken); //200ms
                    else
                        await Task.Delay(20, cancellationToken); //20ms
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Debug.WriteLine(e.Message);
            }
            finally
            {
                lock (validatedClients)
                    validatedClients.Remove(tcpClient);
                tcpClient.Close();
            }
        }

        /// <summary>
        /// Handles at most one message per call and runs synchronously despite the async signature.
        /// It returns true whenever bytes were waiting, even if deserialization failed, and false
        /// when nothing was waiting. On a closed peer it throws IOException, which ends the
        /// caller's loop.
        /// </summary>
        private async Task<bool> ReceivingMethodAsync(TcpClient tcpClient)
        {
            if (tcpClient.Available > 0)
            {
                try
                {
                    // Type resolution during deserialization goes through MessageBinder.
                    // Deserialize reads from the stream until a whole object graph is read,
                    // blocking this loop meanwhile.
                    BinaryFormatter formatter = new BinaryFormatter { Binder = new MessageBinder() };
                    MessageBase msg = (MessageBase)formatter.Deserialize(tcpClient.GetStream());
                    // The handler and its reply run inside this call, so every send on a
                    // connection comes from that connection's own loop.
                    OnMessageReceived(tcpClient, msg);
                }
                catch (Exception e)
                {
                    System.Diagnostics.Debug.WriteLine(e.Message);

                }

                return true;
            }
            // Readable with nothing to read: the other end has closed the connection.
            if (tcpClient.Client.Poll(0, SelectMode.SelectRead) && tcpClient.Available == 0)
                throw new IOException("ConnectionClosed");
            return false;
        }
        #endregion

        #region Connection to server

        /// <summary>
        /// Does not wait for the connection: the result is whatever the status is when Task.Run
        /// returns. Progress is reported later through the status callback.
        /// </summary>
        public bool StartServerConnection()
        {
            serverCancellationTokenSource = new CancellationTokenSource();
            serverConnTask = Task.Run(() => RunServerAsync(serverCancellationTokenSource.Token));
            return serverConnStatus == StatusEnum.Online;
        }

        /// <summary>
        /// Reconnect loop: each attempt uses a new TcpClient, and after a failure or a session that
        /// ends, it waits 30 s before trying again. Status goes Connecting, then Online inside
        /// HandleServerCommunicationAsync, then Offline.
        /// </summary>
        private async Task RunServerAsync(CancellationToken cancellationToken)
        {
            while (isRunning && !cancellationToken.IsCancellationRequested)
            {
                serverConnStatus = StatusEnum.Connecting;
                try
                {
                    serverTcpClient = new TcpClient();
                    // Values are in milliseconds: 5 minutes for blocking writes in SendMessage and
                    // 10 minutes for blocking reads in Deserialize.
                    serverTcpClient.SendTimeout = 5*60*1000;
                    serverTcpClient.ReceiveTimeout = 10*60*1000;
                    // Connect or session failures are caught below and only recorded, so the loop
                    // keeps retrying while isRunning is true.
                    await serverTcpClient.ConnectAsync(serverAddress, serverPort);
                    await HandleServerCommunicationAsync(cancellationToken);
                }
                catch (Exception e)
                {
                    serverLastError = e;
                    serverConnStatus = StatusEnum.Offline;
                }
                finally
                {
                    serverTcpClient?.Close();
                    serverConnStatus = StatusEnum.Offline;
                }

                // This wait is outside the try, so cancellation here throws TaskCanceledException
                // and ends the task instead of retrying.
                await Task.Delay(30 * 1000, cancellationToken);
            }
        }

        /// <summary>
        /// Runs one server session. A login request is sent whenever 30 s pass with nothing
        /// received, and the session ends after 60 s without any message. Because tcLogin starts at
        /// the connect time, the first login goes out only about 30 s after connecting. With no
        /// reply, logins go out near 30 s and 60 s and the link is dropped just after 60 s.
        /// </summary>
        private async Task HandleServerCommunicationAsync(CancellationToken cancellationToken)
        {
            serverConnStatus = StatusEnum.Online;

            int tcLogin = Environment.TickCount;
            int tcLastRcv = Environment.TickCount;

            while (isRunning && !cancellationToken.IsCancellationRequested)
            {
                int tcNow = Environment.TickCount;

                // A start tick above the current tick means the int Environment.TickCount wrapped
                // to negative (after about 24.9 days), so the login is resent instead of waiting
                // almost 25 days.
                if (tcLogin + 30 * 1000 < tcNow || tcLogin > tcNow) //30s
                {
                    tcLogin = tcNow;
                    SendLoginRequest(serverTcpClient);
                }

                bool received = await ReceivingMethodAsync(serverTcpClient);

                if (received)
                {
                    tcLastRcv = tcNow;
                    // Any received message also counts as a live session, so the next login is
                    // postponed by 30 s.
                    tcLogin = tcNow;
                }

                // After a tick counter wrap, the silence timer restarts from now, so the wrap
                // alone does not end the session.
                if (tcLastRcv > tcNow)
                    tcLastRcv = tcNow;

                if (tcLastRcv + 60 * 1000 < tcNow) //60s
                    break;

                // A 10 ms poll; cancellation here throws, which RunServerAsync treats like any
                // failure before its final delay.
                await Task.Delay(10, cancellationToken);
            }
        }

        #endregion
        /// <summary>
        /// Validation comes first, so an unvalidated listener client gets only an authentication
        /// error for anything but a ValidationRequest. Any exception thrown by a handler becomes an
        /// error response to the same request. ReportRequest is served by OnDBItemHistoryRequest,
        /// and unknown types get a text error.
        /// </summary>
        private void OnMessageReceived(TcpClient tcpClient, MessageBase msg)
        {
            try
            {
                Type messageType = msg.GetType();

                // A remote manager logs in first on its connection; the central server's link is the player's own.
                if (tcpClient != serverTcpClient && messageType != typeof(ValidationRequest) && !IsValidated(tcpClient))
                    ExceptionResponse(tcpClient, msg, new AuthenticationException("InvalidLoginOrPasswordException"));
                else if (messageType == typeof(ServerLoginResponse))
                    OnServerLoginResponse(tcpClient, msg);
                else if (messageType == typeof(ValidationRequest))
                    OnValidationRequest(tcpClient, msg);
                else if (messageType == typeof(PlaylistRequest))
                    OnPlaylistRequest(tcpClient, msg);
                else if (messageType == typeof(PlaylistSetRequest))
                    OnPlaylistSetRequest(tcpClient, msg);
                else if (messageType == typeof(RegionRequest))
                    OnRegionRequest(tcpClient, msg);
                else if (messageType == typeof(RegionSetRequest))
                    OnRegionSetRequest(tcpClient, msg);
                else if (messageType == typeof(RegionsInfoRequest))
                    OnRegionsInfoRequest(tcpClient, msg);
                else if (messageType == typeof(TickerRequest))
                    OnTickerRequest(tcpClient, msg);
                else if (messageType == typeof(TickerSetRequest))
                    OnTickerSetRequest(tcpClient, msg);
                else if (messageType == typeof(FileDeleteRequest))
                    OnFileDeleteRequest(tcpClient, msg);
                else if (messageType == typeof(FileSendRequest))
                    OnFileSendRequest(tcpClient, msg);
                else if (messageType == typeof(FileBodySendRequest))
                    OnFileBodySendRequest(tcpClient, msg);
                else if (messageType == typeof(StatusRequest))
                    OnStatusRequest(tcpClient, msg);
                else if (messageType == typeof(LayoutRequest))
                    OnLayoutRequest(tcpClient, msg);
                else if (messageType == typeof(LayoutSetRequest))
                    OnLayoutSetRequest(tcpClient, msg);
                else if (messageType == typeof(GeneralConfigSetRequest))
                    OnGeneralConfigSetRequest(tcpClient, msg);
                else if (messageType == typeof(LicenseSetRequest))
                    OnLicenseSetRequest(tcpClient, msg);
                else if (messageType == typeof(UsersRequest))
                    OnUsersRequest(tcpClient, msg);
                else if (messageType == typeof(UsersSetRequest))
                    OnUsersSetRequest(tcpClient, msg);
                else if (messageType == typeof(FilePrintScreenRequest))
                    OnFilePrintScreenRequest(tcpClient, msg);
                else if (messageType == typeof(LogRequest))
                    OnLogRequest(tcpClient, msg);
                else if (messageType == typeof(CommandRequest))
                    OnCommandRequest(tcpClient, msg);
                else if (messageType == typeof(ReportRequest))
                    OnDBItemHistoryRequest(tcpClient, msg);
                else
                    ExceptionResponse(tcpClient, msg, "Player: Unknown query type (" + messageType.ToString() + "). Check version compatibility.");
            }
            catch (Exception e)
            {
                // Handlers that throw send nothing themselves, so this is the only reply in that
                // case.
                ExceptionResponse(tcpClient, msg, e);
            }
        }
        private void ExceptionResponse(TcpClient tcpClient, MessageBase msg, string msgException)
        {
            ExceptionResponse(tcpClient, msg, new Exception( msgException));
        }


        /// <summary>
        /// The response is built from the original request, so the caller can match the error to
        /// it. msg must be a request type for the cast to hold.
        /// </summary>
        private void ExceptionResponse(TcpClient tcpClient, MessageBase msg, Exception e)
        {
            ResponseMessageBase response = new ResponseMessageBase( (RequestMessageBase)msg);
            response.HasError = true;
            response.Exception = e;
            SendMessage(tcpClient, response);
        }


        /// <summary>
        /// On success the connection joins validatedClients and receives a new session id and the
        /// user's data. The session id is made for the response only; this class keeps no record of
        /// it. A failed attempt leaves the connection open for another try and does not remove an
        /// earlier validation of the same connection.
        /// </summary>
        private void OnValidationRequest(TcpClient tcpClient, MessageBase msg)
        {
            ValidationRequest request = (ValidationRequest)msg;

            UserData userData = UserManager.Instance.GetUser(request.Name, request.Password);

            ValidationResponse response = new ValidationResponse(request);

            if (userData != null)
            {
                response.IsValid = true;
                response.SessionId = Guid.NewGuid();
                response.userData = userData;
                lock (validatedClients)
                    validatedClients.Add(tcpClient);
            }
            else
            {
                response.IsValid = false;
                response.HasError = true;
                response.Exception = new AuthenticationException("InvalidLoginOrPasswordException");
            }
            SendMessage(tcpClient, response);
        }

        private bool IsValidated(TcpClient tcpClient)
        {
            lock (validatedClients)
                return validatedClients.Contains(tcpClient);
        }

        /// <summary>
        /// Region status and database items are filled in even when no playlist data is found. In
        /// that case the response also carries the error.
        /// </summary>
        private void OnPlaylistRequest(TcpClient tcpClient, MessageBase msg)
        {
            PlaylistRequest request = (PlaylistRequest)msg;

            PlaylistResponse response = new PlaylistResponse(request);

            PlaylistData playlistData = ConfigManager.Instance.GetPlaylistData(request.Region, request.Playlist, false);

            response.regionPlayerStatus = HistoryManager.Instance.GetRegionPlayerStatus(request.Region);

            response.DBItems = SqlLite.Instance.GetPlaylistItems(request.Region, request.Playlist);

            if (playlistData != null)
            {
                response.PlaylistData = playlistData;
            }
            else
            {
                response.HasError = true;
                // The exception type is only a carrier; the text is a key the remote side reads.
                response.Exception = new AuthenticationException("DataDownloadFailed");
            }

            SendMessage(tcpClient, response);
        }

        /// <summary>
        /// The common-settings region is loaded only when the region points to one, meaning
        /// CommonSettingsRegion above 0. Repository data and the playlist summary are added only
        /// when the region itself exists.
        /// </summary>
        private void OnRegionRequest(TcpClient tcpClient, MessageBase msg)
        {
            RegionRequest request = (RegionRequest)msg;

            RegionResponse response = new RegionResponse(request);

            RegionData regionData = ConfigManager.Instance.GetRegionData(request.Region);

            if (regionData != null)
            {
                response.RegionData = regionData;

                if (regionData.CommonSettingsRegion > 0)
                {
                    response.CommonRegionData = ConfigManager.Instance.GetRegionData(regionData.CommonSettingsRegion);
                }

                response.RepositoryData = ConfigManager.Instance.GetRepositoryData(request.Region);

                response.RegionPlaylistsSummary = MibeFen.Config.ConfigManager.Instance.GetRegionPlaylistsSummary(request.Region);
            }
            else
            {
                response.HasError = true;
                response.Exception = new AuthenticationException("DataDownloadFailed");
            }

            SendMessage(tcpClient, response);
        }

        /// <summary>
        /// Same lookup pattern as the other Get handlers: a null result from ConfigManager turns
        /// into HasError with DataDownloadFailed.
        /// </summary>
        private void OnRegionsInfoRequest(TcpClient tcpClient, MessageBase msg)
        {
            RegionsInfoRequest request = (RegionsInfoRequest)msg;

            RegionsInfoResponse response = new RegionsInfoResponse(request);

            RegionsInfoData regionsInfoData = ConfigManager.Instance.GetRegionsInfoData(request.LayoutNumber);

            if (regionsInfoData != null)
            {
                response.RegionsInfoData = regionsInfoData;
            }
            else
            {
                response.HasError = true;
                response.Exception = new AuthenticationException("DataDownloadFailed");
            }

            SendMessage(tcpClient, response);
        }

        private void OnTickerRequest(TcpClient tcpClient, MessageBase msg)
        {
            TickerRequest request = (TickerRequest)msg;

            TickerResponse response = new TickerResponse(request);

            TickerData tickerData = ConfigManager.Instance.GetTickerData(request.Number);

            if (tickerData != null)
            {
                response.TickerData = tickerData;
            }
            else
            {
                response.HasError = true;
                response.Exception = new AuthenticationException("DataDownloadFailed");
            }

            SendMessage(tcpClient, response);
        }
        /// <summary>
        /// The response carries the value returned by SetPlaylistData rather than the submitted
        /// one; null from the store is reported as an error.
        /// </summary>
        private void OnPlaylistSetRequest(TcpClient tcpClient, MessageBase msg)
        {
            PlaylistSetRequest request = (PlaylistSetRequest)msg;

            PlaylistSetResponse response = new PlaylistSetResponse(request);

            PlaylistData playlistData = request.PlaylistData;

            playlistData = ConfigManager.Instance.SetPlaylistData(playlistData);

            if (playlistData != null)
            {
                response.PlaylistData = playlistData;
            }
            else
            {
                response.HasError = true;
                response.Exception = new AuthenticationException("DataDownloadFailed");
            }

            SendMessage(tcpClient, response);
        }

        /// <summary>
        /// Like OnPlaylistSetRequest, and it also returns the linked common region when the stored
        /// region has one.
        /// </summary>
        private void OnRegionSetRequest(TcpClient tcpClient, MessageBase msg)
        {
            RegionSetRequest request = (RegionSetRequest)msg;

            RegionSetResponse response = new RegionSetResponse(request);

            RegionData regionData = request.RegionData;

            regionData = ConfigManager.Instance.SetRegionData(regionData);

            if (regionData != null)
            {
                response.RegionData = regionData;

                if (regionData.CommonSettingsRegion > 0)
                {
                    response.CommonRegionData = ConfigManager.Instance.GetRegionData(regionData.CommonSettingsRegion);
                }
            }
            else
            {
                response.HasError = true;
                response.Exception = new AuthenticationException("DataDownloadFailed");
            }

            SendMessage(tcpClient, response);
        }

        private void OnTickerSetRequest(TcpClient tcpClient, MessageBase msg)
        {
            TickerSetRequest request = (TickerSetRequest)msg;

            TickerSetResponse response = new TickerSetResponse(request);

            TickerData tickerData = request.TickerData;

            tickerData = ConfigManager.Instance.SetTickerData(tickerData);

            if (tickerData != null)
            {
                response.TickerData = tickerData;
            }
            else
            {
                response.HasError = true;
                response.Exception = new AuthenticationException("DataDownloadFailed");
            }

            SendMessage(tcpClient, response);
        }

        /// <summary>
        /// Done starts true and any failed delete sets it false; files that do not exist are
        /// skipped without counting as failures. Both the list and the single FullFilename are
        /// processed. A path outside the content folder throws in InContentFolder, is caught, and
        /// only clears Done.
        /// </summary>
        private void OnFileDeleteRequest(TcpClient tcpClient, MessageBase msg)
        {
            FileDeleteRequest request = (FileDeleteRequest)msg;

            FileDeleteResponse response = new FileDeleteResponse(request);

            response.Done = true;

            foreach (string filenameWithPath in request.FullFilenameList)
            {
                if (File.Exists(filenameWithPath))
                {
                    try
                    {
                        File.Delete(InContentFolder(filenameWithPath));
                    }
                    catch
                    {
                        response.Done = false;
                    }
                }
            }


            if (File.Exists(request.FullFilename))
            {
                try
                {
                    File.Delete(InContentFolder(request.FullFilename));
                }
                catch
                {
                    response.Done = false;
                }
            }

            SendMessage(tcpClient, response);
        }

        /// <summary>
        /// Gives the full name of a file in the content folder; a file outside it is refused.
        /// </summary>
        private static string InContentFolder(string fileName)
        {
            // The trailing separator keeps a sibling folder with the same prefix from matching.
            // Example: with content at C:\Content the prefix is C:\Content\. C:\ContentOld\a.jpg
            // fails, and C:\Content\..\x.jpg normalizes to C:\x.jpg and fails too. The comparison
            // ignores case.
            string folder = Path.GetFullPath(ConfigManager.Instance.GetContentPath()).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullName = Path.GetFullPath(fileName);
            if (!fullName.StartsWith(folder, StringComparison.OrdinalIgnoreCase))
                throw new UnauthorizedAccessException(fileName);
            return fullName;
        }

        /// <summary>
        /// First half of an upload: it opens the destination file and registers its stream under
        /// the request's callback id. OnFileBodySendRequest then writes the parts. Only the file
        /// name of the sender's path is kept, and the name actually used on the player is returned
        /// in FileNameOnPlayer.
        /// </summary>
        private void OnFileSendRequest(TcpClient tcpClient, MessageBase msg)
        {
            FileSendRequest request = (FileSendRequest)msg;

            FileSendResponse response = new FileSendResponse(request);

            try
            {
                // Logos go to the logo folder and everything else to the playlist's data folder
                // for the given region and playlist.
                string destFilename = (request.IsLogo) ? Path.Combine(ConfigManager.Instance.GetLogoFilePath(), Path.GetFileName(request.FileNameWithPath)) : Path.Combine(ConfigManager.Instance.GetPlaylistDataPath(request.Region, request.Playlist), Path.GetFileName(request.FileNameWithPath));

                destFilename = FileUtils.GetUniqFileName(destFilename);

                response.FileNameOnPlayer = Path.GetFileName(destFilename);

                var fileStream = new FileStream(destFilename, FileMode.OpenOrCreate);

                ResponseCallbackObject callBackObj = new ResponseCallbackObject
                {
                    Id = msg.CallbackID,
                    FileStream = fileStream
                };

                lock (callBacksLock)
                    callBacks.Add(callBackObj);
            }
            catch (Exception e)
            {

                response.HasError = true;
                // A failure opens no stream and registers nothing, so later body parts for this id
                // get FileWriteException.
                response.Exception = e;
            }

            SendMessage(tcpClient, response);
        }

        /// <summary>
        /// Parts are appended in arrival order with no offset, so they must come in sequence. The
        /// stream is closed and its entry removed once a part's index reaches PartCount; for
        /// example, with PartCount 3 the part with index 3 closes it. SingleOrDefault expects at
        /// most one entry per id and throws on more, which OnMessageReceived turns into an error
        /// response.
        /// </summary>
        private void OnFileBodySendRequest(TcpClient tcpClient, MessageBase msg)
        {
            FileBodySendRequest request = (FileBodySendRequest)msg;

            FileBodySendResponse response = new FileBodySendResponse(request);

            response.PartCount = request.PartCount;
            response.PartIndex = request.PartIndex;

            ResponseCallbackObject callBackObj;
            lock (callBacksLock)
                callBackObj = callBacks.SingleOrDefault(x => x.Id == msg.CallbackID);

            if (callBackObj != null)
            {
                // Writes exactly Size bytes, so buffer may be longer than the data it holds.
                callBackObj.FileStream.Write(request.buffer, 0, request.Size);

                if (response.PartIndex >= request.PartCount)
                {
                    callBackObj.FileStream.Close();

                    lock (callBacksLock)
                        callBacks.Remove(callBackObj);
                }
            }
            else
            {
                // An unknown id means no OnFileSendRequest opened a stream for it, or the upload
                // was already closed.
                ResponseException(response, new Exception("FileWriteException"));
            }

            SendMessage(tcpClient, response);
        }

        #region Log, Command , Status
        /// <summary>
        /// Returns up to Count log entries, optionally only errors, as LogWriter supplies them.
        /// </summary>
        private void OnLogRequest(TcpClient tcpClient, MessageBase msg)
        {
            LogRequest request = (LogRequest)msg;

            LogResponse response = new LogResponse(request);

            response.logs = LogWriter.Instance.GetLog(request.Count, request.OnlyErrors);

            SendMessage(tcpClient, response);
        }

        /// <summary>
        /// The default case sends its own error and returns, so no second response is sent.
        /// Exceptions from SysUtils are put on the normal response instead.
        /// </summary>
        private void OnCommandRequest(TcpClient tcpClient, MessageBase msg)
        {
            CommandRequest request = (CommandRequest)msg;

            CommandResponse response = new CommandResponse(request);

            try
            {
                switch (request.CommandType)
                {
                    case PlayerCommandType.RestartComputer:
                        {
                            SysUtils.Restart(false);
                            break;
                        }
                    case PlayerCommandType.RestartComputerImmediately:
                        {
                            SysUtils.Restart(true);
                            break;
                        }

                    case PlayerCommandType.ShutDownComputer:
                        {
                            SysUtils.ShutDown();
                            break;
                        }

                    case PlayerCommandType.GetSysInfo:
                        {
                            // One text block: IP address, then RAM, disk and screen lines, then
                            // the application start time, separated by blank lines.
                            response.ResponceData = "IP address: " + SysUtils.GetLocalIPAddress() + Environment.NewLine+ Environment.NewLine +SysUtils.GetRamUsage() + SysUtils.GetDiscUsage()
                                + SysUtils.GetScreenResolution() +Environment.NewLine + Environment.NewLine
                                + SysUtils.GetAppStartTime();
                            break;
                        }

                    default:
                        {
                            ExceptionResponse(tcpClient, msg, "Unknown command type. Check version compatibility.");
                            return;
                        }
                }
            }
            catch (Exception e)
            {
                response.HasError = true;
                response.Exception = e;
            }

            SendMessage(tcpClient, response);
        }

        /// <summary>
        /// A report type not listed below sends a response without data. The item reports first
        /// look up the item by GuidId and then query history by its Oid. Any exception from these
        /// calls reaches OnMessageReceived, which sends an error response instead.
        /// </summary>
        private void OnDBItemHistoryRequest(TcpClient tcpClient, MessageBase msg)
        {
            ReportRequest request = (ReportRequest)msg;

            ReportResponse response = new ReportResponse(request);

            switch (request.ReportType)
            {
                case ReportType.ItemDetailedReport:
                    {
                        response.dbItem = SqlLite.Instance.GetDBItem(request.GuidId);
                        response.dbItemHistory = SqlLite.Instance.GetItemHistory(response.dbItem.Oid, request.From, request.To);
                        break;
                    }
                case ReportType.ItemGroupedByDayReport:
                    {
                        response.dbItem = SqlLite.Instance.GetDBItem(request.GuidId);
                        response.dbItemHistory = SqlLite.Instance.GeItemHistoryGroupedByDay(response.dbItem.Oid, request.From, request.To);
                        break;
                    }
                case ReportType.ItemsPlaylistGroupedReport:
                    {
                        response.dbItemHistory = SqlLite.Instance.GeItemsGroupedReport(request.Region, request.Playlist, request.From, request.To);
                        break;
                    }
                case ReportType.ItemsRegionGroupedReport:
                    {
                        response.dbItemHistory = SqlLite.Instance.GeItemsGroupedReport(request.Region, request.From, request.To);
                        break;
                    }
            }

            SendMessage(tcpClient, response);
        }
        #endregion

        /// <summary>
        /// No null check here: whatever GetLayoutData returns is sent as is.
        /// </summary>
        private void OnLayoutRequest(TcpClient tcpClient, MessageBase msg)
        {
            LayoutRequest request = (LayoutRequest)msg;

            LayoutResponse response = new LayoutResponse(request);

            response.LayoutData = ConfigManager.Instance.GetLayoutData(request.Number);

            SendMessage(tcpClient, response);
        }
        /// <summary>
        /// The response carries whatever SetLayoutData returns, with no error flag set here.
        /// </summary>
        private void OnLayoutSetRequest(TcpClient tcpClient, MessageBase msg)
        {
            LayoutSetRequest request = (LayoutSetRequest)msg;

            LayoutSetResponse response = new LayoutSetResponse(request);

            response.LayoutData = ConfigManager.Instance.SetLayoutData(request.LayoutData);

            SendMessage(tcpClient, response);
        }

        /// <summary>
        /// Gathers player state into one response. MachineCode holds both computer code variants
        /// separated by "/". Regions info for layout -1 is included only when the request asks for
        /// it. The first four regions' player status is always attached, and the voice list is null
        /// when speech is unavailable.
        /// </summary>
        private void OnStatusRequest(TcpClient tcpClient, MessageBase msg)
        {
            StatusRequest request = (StatusRequest)msg;

            StatusResponse response = new StatusResponse(request);

            response.GeneralConfigData = ConfigManager.Instance.GetGeneralConfigData();

            response.PlayerVersion = GetVersionString();

            response.PublishDate = ConfigManager.Instance.PublishDate;

            response.MachineCode = LicenseKey.GetComputerCodeStr(false) + "/" + LicenseKey.GetComputerCodeStr(true);
            response.ServerId = RegistrySettings.ServerId;
            response.ServerPassword = RegistrySettings.ServerPassword;
           
            if (request.RegionsInfoData)
                response.RegionsInfoData = ConfigManager.Instance.GetRegionsInfoData(-1);

            response.LastConfigurationChange = ConfigManager.Instance.LastConfigurationChange;
            response.LastFtpSync = ConfigManager.Instance.LastFtpSync;

            response.region1PlayerStatus = HistoryManager.Instance.GetRegionPlayerStatus(1);
 	        response.region2PlayerStatus = HistoryManager.Instance.GetRegionPlayerStatus(2);
	        response.region3PlayerStatus = HistoryManager.Instance.GetRegionPlayerStatus(3);
            response.region4PlayerStatus = HistoryManager.Instance.GetRegionPlayerStatus(4);

            try
            {
                SetVoices(response);
            }
            catch (Exception)
            {
                response.Voices = null;
            }
            SendMessage(tcpClient, response);
        }

        /// <summary>
        /// Kept apart from OnStatusRequest: where System.Speech is missing, this method fails as it
        /// is compiled, which happens inside the caller's try.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void SetVoices(StatusResponse response)
        {
            System.Speech.Synthesis.SpeechSynthesizer speechSynthesizer = new System.Speech.Synthesis.SpeechSynthesizer();
            // The array is sized from one enumeration of the installed voices and filled in the
            // order of another.
            response.Voices = new string[speechSynthesizer.GetInstalledVoices().Count];
            int i = 0;
            foreach (System.Speech.Synthesis.InstalledVoice installedVoice in speechSynthesizer.GetInstalledVoices())
            {
                response.Voices[i] = installedVoice.VoiceInfo.Name;
                i++;
            }
        }

        private void OnGeneralConfigSetRequest(TcpClient tcpClient, MessageBase msg)
        {
            GeneralConfigSetRequest request = (GeneralConfigSetRequest)msg;

            GeneralConfigSetResponse response = new GeneralConfigSetResponse(request);

            response.GeneralConfigData = ConfigManager.Instance.SetGeneralConfigData(request.GeneralConfigData);

            SendMessage(tcpClient, response);
        }

        /// <summary>
        /// The response carries no data; an exception from SetLicenseKey reaches OnMessageReceived
        /// as an error response.
        /// </summary>
        private void OnLicenseSetRequest(TcpClient tcpClient, MessageBase msg)
        {
            LicenseSetRequest request = (LicenseSetRequest)msg;

            LicenseSetResponse response = new LicenseSetResponse(request);

            ConfigManager.Instance.SetLicenseKey(request.LicenseKey);

            SendMessage(tcpClient, response);
        }

        /// <summary>
        /// Sends UserManager's current usersData object as it stands.
        /// </summary>
        private void OnUsersRequest(TcpClient tcpClient, MessageBase msg)
        {
            UsersRequest request = (UsersRequest)msg;

            UsersResponse response = new UsersResponse(request);

            response.UsersData = UserManager.Instance.usersData;

            SendMessage(tcpClient, response);
        }

        /// <summary>
        /// Sends region 1's screenshot (screenshot1.png in the content folder), taken after the
        /// request, with the status of the first four regions.
        /// </summary>
        private void OnFilePrintScreenRequest(TcpClient tcpClient, MessageBase msg)
        {
            FilePrintScreenRequest request = (FilePrintScreenRequest)msg;

            FilePrintScreenResponse response = new FilePrintScreenResponse(request);

            // The layout's next 5 s tick takes the screenshots; region 1's is sent once it is newer
            // than the request, waiting at most 8 s.
            DateTime asked = DateTime.UtcNow;
            // Other code reads this flag; this method only raises it and watches the file.
            ConfigManager.Instance.ScreenshotRequested = true;
            string fileName = Path.Combine(ConfigManager.Instance.GetContentPath(), "screenshot1.png");
            // Comparing UTC write time against the request time keeps an older screenshot from
            // counting as the new one.
            Func<bool> taken = () => File.Exists(fileName) && File.GetLastWriteTimeUtc(fileName) > asked;
            // Up to 40 sleeps of 200 ms. This blocks the connection's loop, so nothing else from
            // this client is read during the wait.
            for (int waited = 0; waited < 8000 && !taken(); waited += 200)
                Thread.Sleep(200);

            if (taken())
            {
                response.buffer = File.ReadAllBytes(fileName);
            }
            else
            {
                response.HasError = true;
                response.Exception = new FileNotFoundException("DataDownloadFailed");
            }

            response.region1PlayerStatus = HistoryManager.Instance.GetRegionPlayerStatus(1);
            response.region2PlayerStatus = HistoryManager.Instance.GetRegionPlayerStatus(2);
            response.region3PlayerStatus = HistoryManager.Instance.GetRegionPlayerStatus(3);
            response.region4PlayerStatus = HistoryManager.Instance.GetRegionPlayerStatus(4);

            SendMessage(tcpClient, response);
        }

        /// <summary>
        /// The stored UsersData is echoed back; null from SetUsersData is reported as
        /// DataSaveFailed.
        /// </summary>
        private void OnUsersSetRequest(TcpClient tcpClient, MessageBase msg)
        {
            UsersSetRequest request = (UsersSetRequest)msg;

            UsersSetResponse response = new UsersSetResponse(request);

            UsersData usersData = request.UsersData;

            usersData = UserManager.Instance.SetUsersData(usersData);

            if (usersData != null)
            {
                response.UsersData = usersData;
            }
            else
            {
                response.HasError = true;
                response.Exception = new AuthenticationException("DataSaveFailed");
            }

            SendMessage(tcpClient, response);
        }

        /// <summary>
        /// Formats all four parts of the entry assembly's version, for example 2.1.0.15. It is used
        /// both in status responses and in the server login.
        /// </summary>
        public static string GetVersionString()
        {
            Version ver = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
            return String.Format("{0}.{1}.{2}.{3}", ver.Major, ver.Minor, ver.Build, ver.Revision);
        }



        /// <summary>
        /// Marks a response as failed without sending it; the caller still calls SendMessage.
        /// </summary>
        private void ResponseException(ResponseMessageBase response, Exception e)
        {
            response.HasError = true;
            response.Exception = e;
        }

        #region AES
        private void testAes()
        {

        }

        /// <summary>
        /// Writes the text through an AES encryptor into memory. AesManaged defaults to CBC with
        /// PKCS7 padding, so Key must be 16, 24 or 32 bytes and IV 16 bytes.
        /// </summary>
        private static byte[] Encrypt(string plainText, byte[] Key, byte[] IV)
        {
            byte[] encrypted;
            // Create an AesManaged object 
            // with the specified key and IV. 
            using (AesManaged aesAlg = new AesManaged())
            {
                ICryptoTransform encryptor = aesAlg.CreateEncryptor(Key, IV);

                // Create the streams used for encryption. 
                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {
                            //Write all data to the stream.
                            swEncrypt.Write(plainText);
                        }
                        // Read only after the StreamWriter is disposed: disposing it also disposes
                        // the CryptoStream, which writes the final padded block. Reading earlier
                        // would miss it.
                        encrypted = msEncrypt.ToArray();
                    }
                }
            }


            // Return the encrypted bytes from the memory stream. 
            return encrypted;
        }


        /// <summary>
        /// Reverses Encrypt with the same key and IV and returns the text. A wrong key or IV
        /// usually fails the padding check with a CryptographicException.
        /// </summary>
        private static string Decrypt(byte[] cipherText, byte[] Key, byte[] IV)
        {
            string plaintext = null;

            // Create an AesManaged object 
            // with the specified key and IV. 
            using (AesManaged aesAlg = new AesManaged())
            {
                // Create a decrytor to perform the stream transform.
                ICryptoTransform decryptor = aesAlg.CreateDecryptor(Key, IV);

                // Create the streams used for decryption. 
                using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                        {
                            // Read the decrypted bytes from the decrypting stream 
                            // and place them in a string.
                            plaintext = srDecrypt.ReadToEnd();
                        }
                    }
                }
            }
            return plaintext;
        }


        #endregion
        /// <summary>
        /// Sends the credentials stored in the registry, falling back to those in RemConnection
        /// when the stored id is 0 or less. It also carries both machine codes, the version, the
        /// license key and the last change and sync times.
        /// </summary>
        private void SendLoginRequest(TcpClient tcpClient)
        {
            ServerLoginRequest request = new ServerLoginRequest();

            GeneralConfigData generalConfigData = ConfigManager.Instance.GetGeneralConfigData();

            request.IsPlayer = true;
            request.Id = RegistrySettings.ServerId;
            request.Password = RegistrySettings.ServerPassword;
            if (request.Id <= 0)
            {
                RemConnection remConnection = ConfigManager.Instance.GetRemConnection();
                request.Id = remConnection.ServerId;
                request.Password = remConnection.ServerPassword;
            }
            request.MachineCode = LicenseKey.GetComputerCodeStr(false);
            request.MachineCode2 = LicenseKey.GetComputerCodeStr(true);

            request.Version = GetVersionString();

            request.LicenseKey = generalConfigData.LicenseKey;
            request.LastConfigurationChange = ConfigManager.Instance.LastConfigurationChange;
            request.LastItemChangeDate = SqlLite.Instance.GetLastPlayDate();
            request.LastFtpSync = ConfigManager.Instance.LastFtpSync;
            request.FtpSyncType = (int)generalConfigData.FtpSyncType;

            SendMessage(tcpClient, request);
        }

        /// <summary>
        /// Stores the id and password the server assigned in both the registry and RemConnection,
        /// so the next SendLoginRequest uses them. No reply is sent.
        /// </summary>
        private void OnServerLoginResponse(TcpClient tcpClient, MessageBase msg)
        {
            ServerLoginResponse loginResponse = (ServerLoginResponse)msg;

            RegistrySettings.ServerId = loginResponse.Id;
            RegistrySettings.ServerPassword = loginResponse.Password;

            RemConnection remConnection = ConfigManager.Instance.GetRemConnection();
            remConnection.ServerId = loginResponse.Id;
            remConnection.ServerPassword= loginResponse.Password;

            ConfigManager.Instance.SetRemConnection(remConnection);
        }


        /// <summary>
        /// Serializes straight onto the stream with no length prefix; the reader depends on
        /// BinaryFormatter's own format to find where a message ends. Failures are swallowed, so
        /// callers cannot tell a send failed; a dead link shows up at the next ReceivingMethodAsync
        /// poll.
        /// </summary>
        private void SendMessage(TcpClient tcpClient, MessageBase msg)
        {
            BinaryFormatter formatter = new BinaryFormatter();

            try
            {
                formatter.Serialize(tcpClient.GetStream(), msg);
            }
            catch(Exception)
            {

            }
        }
    }
}
