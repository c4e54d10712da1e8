using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Reflection;
using MibeFen.Config;
using Microsoft.Win32;
using Xunit;

namespace MibeFen.Tests
{
    /// <summary>
    /// One temporary data folder and a private Mono registry for every test; the library's
    /// singletons read DataPath once, so the tests share it and run one at a time.
    /// </summary>
    public sealed class Env : IDisposable
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "mibefen-" + Guid.NewGuid().ToString("N"));
        public static readonly string DataPath = Path.Combine(Root, "data");

        public Env()
        {
            // Mono keeps HKEY_LOCAL_MACHINE under MONO_REGISTRY_PATH and HKEY_CURRENT_USER under
            // $HOME/.mono/registry, HOME being read once at start-up; so its user store path is
            // pointed at the temporary folder too, and the tests stop where it can't be.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "machine"));
            var userStore = typeof(Registry).Assembly.GetType("Microsoft.Win32.KeyHandler")?.GetField("user_store", BindingFlags.NonPublic | BindingFlags.Static);
            if (userStore == null)
                throw new InvalidOperationException("The registry can't be kept apart from the user's own.");
            userStore.SetValue(null, Path.Combine(Root, "user"));
            Directory.CreateDirectory(DataPath);
            RegistrySettings.DataPath = DataPath;
        }

        public void Dispose()
        {
            // Mono writes changed keys later on; they are written now, while the folder is there.
            Flush(Registry.CurrentUser);
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }

        /// <summary>A TCP port on 127.0.0.1 that is free now.</summary>
        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private static void Flush(RegistryKey key)
        {
            foreach (string name in key.GetSubKeyNames())
                using (var subKey = key.OpenSubKey(name))
                    Flush(subKey);
            key.Flush();
        }
    }

    [CollectionDefinition("env")]
    public class EnvCollection : ICollectionFixture<Env> { }

    /// <summary>
    /// A web service on 127.0.0.1 that answers each request path (with query) from the given
    /// map and 404 otherwise.
    /// </summary>
    public sealed class LocalHttp : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        public string Address { get; }

        public LocalHttp(IDictionary<string, string> answers)
        {
            Address = "http://127.0.0.1:" + Env.FreePort() + "/";
            listener.Prefixes.Add(Address);
            listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    HttpListenerContext ctx;
                    try { ctx = await listener.GetContextAsync(); } catch (Exception) { return; }
                    string body;
                    ctx.Response.StatusCode = answers.TryGetValue(ctx.Request.RawUrl, out body) ? 200 : 404;
                    byte[] bytes = Encoding.UTF8.GetBytes(body ?? "");
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    ctx.Response.Close();
                }
            });
        }

        public void Dispose() { listener.Close(); }
    }
}
