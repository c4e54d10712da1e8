using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MibeFen.Config;
using MibeFen.SQLite;
using MibeFen.Tests;
using SelveRen.Messages;
using SelveRen.Utils;
using Xunit;

namespace SelveRen.Tests
{
    /// <summary>
    /// The player's part on 127.0.0.1 over a temporary data folder and a private registry:
    /// CommServer linked to the central-server stand-in, and a CommClient connected to it.
    /// </summary>
    public sealed class Player : IDisposable
    {
        public readonly Env Env = new Env();
        public readonly CommServer Server;
        public readonly CommClient Client;
        private readonly CentralServer.CentralServer central;

        public Player()
        {
            int port = Env.FreePort(), centralPort = Env.FreePort();
            RegistrySettings.TcpPort = port;
            RegistrySettings.ServerAddress = "127.0.0.1";
            RegistrySettings.ServerPort = centralPort;
            central = new CentralServer.CentralServer(centralPort);

            // What the player does before it starts CommServer.
            ConfigManager.Instance.GetGeneralConfigData();
            SqlLite.Instance.Initialize();

            Server = new CommServer();
            Server.SetOnlyLocal(true);
            Assert.True(Server.Start(), "the player does not listen");
            Client = new CommClient { Address = "127.0.0.1", Port = port, isConnectionToServer = false };
            Client.Start();
            Assert.True(Ask<ValidationResponse>(new ValidationRequest { Name = "admin", Password = "admin" }).IsValid);
        }

        /// <summary>
        /// Sends the request (through the logged-in client unless another is given) and returns every
        /// reply to it, up to the last one (a file send gets one reply per part).
        /// </summary>
        public List<ResponseMessageBase> AskAll(RequestMessageBase request, CommClient client = null)
        {
            var replies = new List<ResponseMessageBase>();
            var done = new TaskCompletionSource<bool>();
            (client ?? Client).SendMessage(request, reply =>
            {
                replies.Add(reply);
                var part = reply as FileBodySendResponse;
                if (reply.HasError || (part == null && !(reply is FileSendResponse)) || (part != null && part.PartIndex >= part.PartCount))
                    done.TrySetResult(true);
            });
            Assert.True(done.Task.Wait(10000), "no reply to " + request.GetType().Name);
            return replies;
        }

        public T Ask<T>(RequestMessageBase request, CommClient client = null) where T : ResponseMessageBase
        {
            return Assert.IsType<T>(AskAll(request, client).Last());
        }

        public void Dispose()
        {
            Client.Stop();
            Server.Stop();
            central.Dispose();
            Env.Dispose();
        }
    }
}
