/*
 * Common serializable base for request messages; it adds nothing to MessageBase.
 */
using System;
using IxriTo.XmlTypes;
using SelveRen.Utils;

namespace SelveRen.Messages
{

    [Serializable]
    public class RequestMessageBase : MessageBase
    {
    }
}
