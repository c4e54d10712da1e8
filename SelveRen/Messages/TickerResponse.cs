/*
 * Holds a ticker query and its serializable reply: TickerRequest carries a Number, and
 * TickerResponse returns TickerData.
 */
using System;
using IxriTo.XmlTypes;
using SelveRen.Utils;

namespace SelveRen.Messages
{
    [Serializable]
    public class TickerResponse : ResponseMessageBase
    {
        public TickerResponse(RequestMessageBase request)
            : base(request)
        {
            // The cast throws unless request is a TickerRequest or null.
            TickerRequest tickerRequest = (TickerRequest)request;
        }

        public TickerData TickerData { get; set; }
    }

    [Serializable]
    public class TickerRequest : RequestMessageBase
    {
        public int Number { get; set; }
    }
}
