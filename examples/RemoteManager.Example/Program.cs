/*
 * Runs a player and a manager side by side in one process to try a single remote request against a
 * local server. Main checks the arguments, points the settings at the data folder and at a free
 * loopback port, and loads the configuration and database. It then starts CommServer and a
 * CommClient that connects to that port. After logging in, Run sends the chosen request and prints
 * the typed reply. Ask turns the client's callback into a blocking wait with a 30-second limit,
 * and the finally block stops both sides even when a wait times out.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using IxriTo.Enums;
using MibeFen.Config;
using MibeFen.Logging;
using MibeFen.SQLite;
using SelveRen;
using SelveRen.Messages;
using SelveRen.Utils;

namespace RemoteManager.Example
{
    /// <summary>
    /// Does the player's part (CommServer on 127.0.0.1 over the given data folder), connects to it
    /// with CommClient, logs in as the default admin and runs the request named on the command
    /// line, printing the reply. The settings go under this program's own registry key; the
    /// central server is looked for on 127.0.0.1:6004.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // Two arguments are needed, and "send" also needs the file as a third; otherwise the
            // usage line is printed and the exit code is 1.
            if (args.Length < 2 || (args[1] == "send" && args.Length < 3))
            {
                Console.WriteLine("usage: RemoteManager.Example <data folder> status|playlist|ticker|log|report|send <file>");
                return 1;
            }
            // CreateDirectory does nothing when the folder exists, so a new or an existing data
            // folder both work.
            Directory.CreateDirectory(args[0]);
            RegistrySettings.DataPath = Path.GetFullPath(args[0]);
            RegistrySettings.ServerAddress = "127.0.0.1";
            // Port 0 lets the system pick a free loopback port; the probe is stopped right after
            // reading it, so that CommServer can bind the same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            RegistrySettings.TcpPort = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            // The player's part.
            ConfigManager.Instance.GetGeneralConfigData();
            SqlLite.Instance.Initialize();
            LogWriter.Instance.Msg("Remote manager example started");
            var server = new CommServer();
            server.SetOnlyLocal(true);
            server.Start();
            // SpinUntil gives up after 10 seconds and its result is not checked, so a server that
            // never comes online shows up later as an Ask timeout.
            SpinWait.SpinUntil(() => server.Status() == StatusEnum.Online, 10000);

            // The manager's part.
            var client = new CommClient { Address = "127.0.0.1", Port = RegistrySettings.TcpPort, isConnectionToServer = false };
            client.Start();
            try
            {
                var login = (ValidationResponse)Ask(client, new ValidationRequest { Name = "admin", Password = "admin" });
                // When the login is invalid, the reply's Exception carries the reason.
                Console.WriteLine("login: " + (login.IsValid ? "valid, user " + login.userData.Name : login.Exception.Message));
                // Run goes ahead whatever the login gave; its result alone sets the exit code, 0
                // when the reply had no error and 1 otherwise.
                return Run(client, args[1], args.Length > 2 ? args[2] : null) ? 0 : 1;
            }
            finally
            {
                // The client is stopped before the server it is connected to.
                client.Stop();
                server.Stop();
            }
        }

        /// <summary>
        /// Each case sends one request and prints details only when the reply has the expected
        /// type, so a bare error reply is left to the HasError check at the end.
        /// </summary>
        private static bool Run(CommClient client, string request, string file)
        {
            ResponseMessageBase reply;
            switch (request)
            {
                case "status":
                    reply = Ask(client, new StatusRequest());
                    if (reply is StatusResponse status)
                    {
                        Console.WriteLine("player " + status.GeneralConfigData.PlayerName + ", version " + status.PlayerVersion + ", machine code " + status.MachineCode + ", central-server id " + status.ServerId);
                        foreach (var region in new[] { status.region1PlayerStatus, status.region2PlayerStatus, status.region3PlayerStatus, status.region4PlayerStatus })
                            Console.WriteLine("region " + region.Region + ": active playlist " + region.ActivePlaylist);
                        Console.WriteLine("voices: " + (status.Voices == null ? "none" : string.Join(", ", status.Voices)));
                    }
                    break;
                case "playlist":
                    // Region 1 and playlist 1 are fixed; "send" below uses the same pair, so this
                    // case lists where sent files go.
                    reply = Ask(client, new PlaylistRequest { Region = 1, Playlist = 1 });
                    if (reply is PlaylistResponse playlist)
                    {
                        Console.WriteLine("region 1, playlist 1: " + playlist.PlaylistData.Items.Count + " items");
                        foreach (var item in playlist.PlaylistData.Items)
                            Console.WriteLine("  " + item.Title + " (" + item.FileName + ")");
                    }
                    break;
                case "ticker":
                    reply = Ask(client, new TickerRequest { Number = 1 });
                    if (reply is TickerResponse ticker)
                        Console.WriteLine("ticker 1: \"" + ticker.TickerData.Data + "\"");
                    break;
                case "log":
                    reply = Ask(client, new LogRequest { Count = 20 });
                    if (reply is LogResponse log)
                        log.logs.ForEach(Console.WriteLine);
                    break;
                case "report":
                    // From is midnight 30 days ago and To is midnight today.
                    reply = Ask(client, new ReportRequest { ReportType = ReportType.ItemsRegionGroupedReport, Region = 1, From = DateTime.Today.AddDays(-30), To = DateTime.Today });
                    if (reply is ReportResponse report)
                    {
                        Console.WriteLine("region 1, last 30 days: " + report.dbItemHistory.Count + " items");
                        foreach (var row in report.dbItemHistory)
                            Console.WriteLine("  " + row.Desc + ": " + row.NumberOfPlays + " plays, " + row.PlayTimeSec + " s");
                    }
                    break;
                case "send":
                    // The manager shows the playlist first, which also makes its folder on the player.
                    Ask(client, new PlaylistRequest { Region = 1, Playlist = 1 });
                    // The path is made absolute from the current directory; Console.WriteLine as
                    // onPart prints each step of the transfer.
                    reply = Ask(client, new FileSendRequest { FileNameWithPath = Path.GetFullPath(file), Region = 1, Playlist = 1 }, Console.WriteLine);
                    break;
                default:
                    Console.WriteLine("unknown request: " + request);
                    return false;
            }
            // Every case that reaches here has set reply, because the default case returns before
            // this point.
            if (reply.HasError)
                Console.WriteLine("error: " + reply.Exception.Message);
            return !reply.HasError;
        }

        /// <summary>
        /// Sends the request and waits for its last reply (a file send gets one per part, each
        /// passed to onPart).
        /// </summary>
        private static ResponseMessageBase Ask(CommClient client, RequestMessageBase request, Action<string> onPart = null)
        {
            // The callback runs apart from this thread, so the TaskCompletionSource carries the
            // final reply back to the waiting caller.
            var done = new TaskCompletionSource<ResponseMessageBase>();
            client.SendMessage(request, reply =>
            {
                // A file send answers several times: FileSendResponse first, then one
                // FileBodySendResponse per part. Each part with PartIndex below PartCount is only
                // reported; the part that reaches PartCount, any error, or any other reply ends
                // the wait. With PartCount 3, parts 1 and 2 are reported here and part 3
                // completes.
                if (reply is FileSendResponse start && !reply.HasError)
                    onPart?.Invoke("storing as " + start.FileNameOnPlayer);
                else if (reply is FileBodySendResponse part && !reply.HasError && part.PartIndex < part.PartCount)
                    onPart?.Invoke("part " + part.PartIndex + " of " + part.PartCount + " sent");
                else
                    done.TrySetResult(reply);
            });
            // The 30 seconds cover the whole exchange, all file parts included; the
            // TimeoutException reaches Main, whose finally still stops both sides.
            if (!done.Task.Wait(30000))
                throw new TimeoutException("no reply to " + request.GetType().Name);
            // The last part ends the wait instead of being reported in the callback, so its
            // progress line is printed here, after the earlier ones.
            if (done.Task.Result is FileBodySendResponse last && !last.HasError)
                onPart?.Invoke("part " + last.PartIndex + " of " + last.PartCount + " sent");
            return done.Task.Result;
        }
    }
}
