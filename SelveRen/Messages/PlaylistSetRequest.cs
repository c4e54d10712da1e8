/*
 * Serializable request whose only payload is a PlaylistData value.
 */
using System;
using IxriTo.XmlTypes;
using SelveRen.Utils;

namespace SelveRen.Messages
{
    [Serializable]
    public class PlaylistSetRequest : RequestMessageBase
    {
        public PlaylistData PlaylistData { get; set; }
    }
}
