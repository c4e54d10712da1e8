namespace MibeFen.ArtNet
{
    /// <summary>
    /// DMX values received for one universe; DmxData[0] is channel 1.
    /// </summary>
    public class DmxInPacket
    {
        public int Universe { get; set; }
        public byte[] DmxData { get; set; }
    }
}
