/*
 * Serializable request carrying a file path with its region and playlist numbers, plus a logo
 * flag.
 */
using System;
using IxriTo.XmlTypes;
using SelveRen.Utils;

namespace SelveRen.Messages
{
    [Serializable]
    public class FileSendRequest : RequestMessageBase
    {
        public string FileNameWithPath { get; set; }
        public int Region { get; set; }
        public int Playlist { get; set; }
        public bool IsLogo { get; set; }
    }
}
