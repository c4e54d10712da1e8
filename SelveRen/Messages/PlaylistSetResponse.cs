/*
 * Serializable reply built from its originating request through the base constructor, carrying a
 * PlaylistData value.
 */
using System;
using IxriTo.XmlTypes;
using SelveRen.Utils;

namespace SelveRen.Messages
{
    [Serializable]
    public class PlaylistSetResponse : ResponseMessageBase
    {
        public PlaylistSetResponse(RequestMessageBase request) : base(request)
        {
        }


        public PlaylistData PlaylistData { get; set; }
    }
}
