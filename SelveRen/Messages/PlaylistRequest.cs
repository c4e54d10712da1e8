/*
 * Serializable request that selects one playlist by region number and playlist number.
 */
using System;
using IxriTo.XmlTypes;
using SelveRen.Utils;

namespace SelveRen.Messages
{
    [Serializable]
    public class PlaylistRequest : RequestMessageBase
    {
        public int Region { get; set; }

        public int Playlist { get; set; }
    }
}
