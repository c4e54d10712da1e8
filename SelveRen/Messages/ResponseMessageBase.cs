using System;

namespace SelveRen.Messages
{
    /// <summary>
    /// Common base for all replies; sent bare when a request fails. It takes CallbackID and Tag
    /// from its request, so the client can pair the reply with the request's callback.
    /// </summary>
    [Serializable]
    public class ResponseMessageBase : MessageBase
    {
        public ResponseMessageBase(RequestMessageBase request)
        {
            CallbackID = request.CallbackID;
            Tag = request.Tag;
        }
    }
}
