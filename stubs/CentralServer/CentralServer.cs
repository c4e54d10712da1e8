// Stand-in for the central server that commands the players: it only logs players in.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading.Tasks;
using SelveRen.Messages;

namespace CentralServer
{
    /// <summary>
    /// Listens on 127.0.0.1 at the given port, reads the players' messages as CommServer writes
    /// them (BinaryFormatter) and answers each ServerLoginRequest with a ServerLoginResponse: a
    /// known id with its password keeps both, anything else is registered under a new id and
    /// password. Other messages get no answer.
    /// </summary>
    public sealed class CentralServer : IDisposable
    {
        private readonly TcpListener listener;
        private readonly Dictionary<int, string> players = new Dictionary<int, string>();

        public CentralServer(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient client;
                    try { client = await listener.AcceptTcpClientAsync(); } catch (Exception) { return; }
                    _ = Task.Run(() => Serve(client));
                }
            });
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                var formatter = new BinaryFormatter { Binder = new SelveRen.Utils.MessageBinder() };
                var stream = client.GetStream();
                try
                {
                    while (true)
                        if (formatter.Deserialize(stream) is ServerLoginRequest request)
                            formatter.Serialize(stream, Login(request));
                }
                catch (Exception)
                {
                    // the player closed the connection
                }
            }
        }

        private ServerLoginResponse Login(ServerLoginRequest request)
        {
            var response = new ServerLoginResponse(request) { Id = request.Id, Password = request.Password };
            lock (players)
            {
                string password;
                if (!players.TryGetValue(request.Id, out password) || password != request.Password)
                {
                    response.Id = players.Count + 1;
                    response.Password = Guid.NewGuid().ToString("N");
                    players[response.Id] = response.Password;
                }
            }
            Console.WriteLine("login: player " + response.Id + " (machine " + request.MachineCode + ", version " + request.Version + ")");
            return response;
        }

        public void Dispose()
        {
            listener.Stop();
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 6004;
            using (new CentralServer(port))
            {
                Console.WriteLine("Central server stand-in on 127.0.0.1:" + port + "; press Enter to stop.");
                Console.ReadLine();
            }
        }
    }
}
