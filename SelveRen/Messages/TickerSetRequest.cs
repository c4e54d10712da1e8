/*
 * Serializable request whose only payload is a TickerData value.
 */
using System;
using IxriTo.XmlTypes;
using SelveRen.Utils;

namespace SelveRen.Messages
{
    [Serializable]
    public class TickerSetRequest : RequestMessageBase
    {
       
        public TickerData TickerData { get; set; }
    }
}
