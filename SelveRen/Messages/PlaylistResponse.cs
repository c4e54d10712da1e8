/*
 * Serializable reply to a playlist request that carries the playlist, one region's player status
 * and a list of database items.
 */
using System;
using System.Collections.Generic;
using SelveRen.Utils;
using IxriTo.XmlTypes;
using IxriTo.SQLiteTypes;

namespace SelveRen.Messages
{
    [Serializable]
    public class PlaylistResponse : ResponseMessageBase
    {
        public PlaylistResponse(RequestMessageBase request) : base(request)
        {
            // The cast throws InvalidCastException unless request is a PlaylistRequest or null.
            PlaylistRequest playlistRequest = (PlaylistRequest)request;
        }


        public PlaylistData PlaylistData { get; set; }

        public RegionPlayerStatus regionPlayerStatus { get; set; }

        public List<DBItem> DBItems { get; set; }
    }
}
