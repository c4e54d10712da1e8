using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace MibeFen.ArtNet
{
    /// <summary>
    /// Sends and receives Art-Net ArtDmx packets over UDP. Start opens the port (6454 by the
    /// Art-Net rules); every ArtDmx packet arriving there is raised as DmxReceived on a worker
    /// thread, other packets are ignored.
    /// </summary>
    public class ArtNetEngine
    {
        public static ArtNetEngine Instance { get; } = new ArtNetEngine();

        private const int DMX_CHANNELS = 512;
        private const int HEADER_LENGTH = 18;
        private const ushort OP_DMX = 0x5000;
        private const byte PROTOCOL_VERSION = 14;
        private static readonly byte[] ID = Encoding.ASCII.GetBytes("Art-Net\0");

        public event EventHandler<DmxInPacket> DmxReceived;

        private readonly object sync = new object();
        // The last values sent per universe: a packet always carries the whole universe.
        private readonly Dictionary<short, byte[]> universes = new Dictionary<short, byte[]>();
        private UdpClient udp;
        private IPEndPoint target;
        private byte sequence;

        /// <summary>
        /// Listens on port and sends to broadcastAddress on sendPort (0: the same port).
        /// </summary>
        public void Start(int port, string broadcastAddress, int sendPort = 0)
        {
            Stop();
            UdpClient client = new UdpClient(new IPEndPoint(IPAddress.Any, port)) { EnableBroadcast = true };
            lock (sync)
            {
                udp = client;
                target = new IPEndPoint(IPAddress.Parse(broadcastAddress), sendPort > 0 ? sendPort : port);
            }
            Task.Run(() => Listen(client));
        }

        public void Stop()
        {
            lock (sync)
            {
                udp?.Close();
                udp = null;
            }
        }

        /// <summary>
        /// Sets one channel (1-512) of the universe and sends the universe; nothing is sent
        /// before Start.
        /// </summary>
        public void SendDMX(short universe, short channel, byte value)
        {
            lock (sync)
            {
                if (udp == null || channel < 1 || channel > DMX_CHANNELS)
                    return;
                byte[] data;
                if (!universes.TryGetValue(universe, out data))
                    universes[universe] = data = new byte[DMX_CHANNELS];
                data[channel - 1] = value;
                // The sequence runs 1..255; 0 would turn reordering off at the receiver.
                sequence = (byte)(sequence % 255 + 1);
                byte[] packet = new byte[HEADER_LENGTH + DMX_CHANNELS];
                ID.CopyTo(packet, 0);
                packet[8] = OP_DMX & 0xFF;
                packet[9] = OP_DMX >> 8;
                packet[11] = PROTOCOL_VERSION;
                packet[12] = sequence;
                packet[14] = (byte)universe;
                packet[15] = (byte)(universe >> 8);
                packet[16] = DMX_CHANNELS >> 8;
                packet[17] = DMX_CHANNELS & 0xFF;
                data.CopyTo(packet, HEADER_LENGTH);
                udp.Send(packet, packet.Length, target);
            }
        }

        private async Task Listen(UdpClient client)
        {
            while (true)
            {
                try
                {
                    DmxInPacket packet = Parse((await client.ReceiveAsync()).Buffer);
                    if (packet != null)
                        DmxReceived?.Invoke(this, packet);
                }
                catch (Exception)
                {
                    lock (sync)
                    {
                        if (udp != client)
                            return;
                    }
                }
            }
        }

        /// <summary>
        /// The universe (15-bit port address) and DMX values of an ArtDmx packet, or null for
        /// any other packet.
        /// </summary>
        private static DmxInPacket Parse(byte[] b)
        {
            if (b.Length < HEADER_LENGTH || !b.Take(ID.Length).SequenceEqual(ID) || (b[8] | b[9] << 8) != OP_DMX)
                return null;
            int length = Math.Min(b[16] << 8 | b[17], b.Length - HEADER_LENGTH);
            return new DmxInPacket { Universe = b[14] | (b[15] & 0x7F) << 8, DmxData = b.Skip(HEADER_LENGTH).Take(length).ToArray() };
        }
    }
}
