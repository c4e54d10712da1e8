/*
 * Serializable reply built from its request through the base constructor, carrying a TickerData
 * value.
 */
using System;
using IxriTo.XmlTypes;
using SelveRen.Utils;

namespace SelveRen.Messages
{
    [Serializable]
    public class TickerSetResponse : ResponseMessageBase
    {
        public TickerSetResponse(RequestMessageBase request) : base(request)
        {

        }


        public TickerData TickerData { get; set; }
    }
}
