/*
 * Tests the ArtNetEngine singleton over the loopback interface. A UdpClient bound to a
 * system-chosen port acts as the remote peer: it receives what the engine sends and sends packets
 * for the engine to receive. Each test starts the engine with a free local port and the peer's
 * port. Dispose stops the shared engine and closes the peer, so no test leaves the engine running.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using MibeFen.ArtNet;
using Xunit;

namespace MibeFen.Tests
{
    public class ArtNetTests : IDisposable
    {
        private readonly UdpClient peer = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        private int PeerPort => ((IPEndPoint)peer.Client.LocalEndPoint).Port;

        /// <summary>
        /// Binding to port 0 lets the system pick a free port; the socket is closed before
        /// returning, so the port is only known to be free at that moment.
        /// </summary>
        private static int FreePort()
        {
            using (var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                return ((IPEndPoint)probe.Client.LocalEndPoint).Port;
        }

        /// <summary>
        /// Waits up to five seconds for one datagram and fails the test if none comes.
        /// </summary>
        private byte[] Receive()
        {
            Task<UdpReceiveResult> read = peer.ReceiveAsync();
            Assert.True(read.Wait(5000), "nothing received");
            return read.Result.Buffer;
        }

        public void Dispose()
        {
            ArtNetEngine.Instance.Stop();
            peer.Close();
        }

        [Fact]
        public void SendDmxSendsTheWholeUniverse()
        {
            // This call comes before Start; the last assertion shows it puts no packet on the
            // wire.
            ArtNetEngine.Instance.SendDMX(3, 1, 9);
            ArtNetEngine.Instance.Start(FreePort(), "127.0.0.1", PeerPort);
            ArtNetEngine.Instance.SendDMX(0x0103, 2, 200);
            ArtNetEngine.Instance.SendDMX(0x0103, 512, 7);
            // Channel 513 lies past the 512 channels of a universe, and no packet arrives for it.
            ArtNetEngine.Instance.SendDMX(0x0103, 513, 1);

            byte[] first = Receive(), second = Receive();
            Assert.Equal("Art-Net\0", System.Text.Encoding.ASCII.GetString(first, 0, 8));
            // OpCode 0x5000 low byte first, protocol 14 high byte first, universe low byte first, length 512 high byte first
            Assert.Equal(new byte[] { 0x00, 0x50, 0, 14 }, first.Skip(8).Take(4));
            // Bytes 14 and 15 hold the universe, low byte first (0x03, 0x01 for 0x0103); bytes 16
            // and 17 hold the length 512 as 0x02, 0x00.
            Assert.Equal(new byte[] { 0x03, 0x01, 0x02, 0x00 }, first.Skip(14).Take(4));
            // The whole universe is sent each time: an 18-byte header plus 512 channel bytes,
            // whatever channel changed.
            Assert.Equal(18 + 512, first.Length);
            // Channels count from 1, so channel 2 is the second data byte at offset 19, and its
            // neighbours stay 0.
            Assert.Equal(new byte[] { 0, 200, 0 }, first.Skip(18).Take(3));
            Assert.Equal(0, first[18 + 511]);
            // Byte 12 is the sequence counter and goes up by one per packet.
            Assert.Equal((byte)(first[12] + 1), second[12]);
            // The second packet still holds channel 2, so the engine keeps the universe's values
            // between sends and places channel 512 at the last offset.
            Assert.Equal(new byte[] { 0, 200 }, second.Skip(18).Take(2));
            Assert.Equal(7, second[18 + 511]);
            // Only two datagrams arrived, so neither the send before Start nor the one for channel
            // 513 produced a packet.
            Assert.Equal(0, peer.Available);
        }

        [Fact]
        public void ReceivedArtDmxIsRaisedAndForeignPacketsIgnored()
        {
            int port = FreePort();
            // The handler counts calls and completes the task with the first packet, so the test
            // can wait on it and then check how many were raised.
            var received = new TaskCompletionSource<DmxInPacket>();
            int count = 0;
            EventHandler<DmxInPacket> handler = (s, p) => { count++; received.TrySetResult(p); };
            ArtNetEngine.Instance.DmxReceived += handler;
            try
            {
                ArtNetEngine.Instance.Start(port, "127.0.0.1", PeerPort);
                var to = new IPEndPoint(IPAddress.Loopback, port);
                // An ArtPoll packet (OpCode 0x2000) and a datagram without the Art-Net header;
                // neither may raise DmxReceived.
                byte[] poll = System.Text.Encoding.ASCII.GetBytes("Art-Net\0").Concat(new byte[] { 0x00, 0x20, 0, 14, 0, 0 }).ToArray();
                byte[] other = System.Text.Encoding.ASCII.GetBytes("hello, not a DMX packet");
                // An ArtDmx packet with sequence 1, physical 0, universe 0x0205 as 0x05, 0x02,
                // length 4 as 0, 4, and four data bytes.
                byte[] dmx = System.Text.Encoding.ASCII.GetBytes("Art-Net\0").Concat(new byte[] { 0x00, 0x50, 0, 14, 1, 0, 0x05, 0x02, 0, 4, 0, 0, 150, 0 }).ToArray();
                peer.Send(poll, poll.Length, to);
                peer.Send(other, other.Length, to);
                peer.Send(dmx, dmx.Length, to);

                Assert.True(received.Task.Wait(5000), "no DMX raised");
                Assert.Equal(0x0205, received.Task.Result.Universe);
                Assert.Equal(new byte[] { 0, 0, 150, 0 }, received.Task.Result.DmxData);
                // Three datagrams were sent, and only the ArtDmx one raised the event.
                Assert.Equal(1, count);
            }
            finally
            {
                // The engine is a singleton, so the handler is removed to keep it from firing in
                // later tests.
                ArtNetEngine.Instance.DmxReceived -= handler;
            }
        }
    }
}
