/*
 * Holds a pending response callback keyed by the message's CallbackID. For file uploads it also
 * holds the open stream and the part counters that CommClient advances on each acknowledged part.
 */
using System;
using System.IO;

namespace SelveRen.Utils
{
    public class ResponseCallbackObject
    {
        private Guid id;
        private Delegate callBack;
        public FileStream FileStream { get; set; }
        public int PartIndex { get; set; }
        public int PartCount { get; set; }
        public Guid Id { get { return id; } set { id = value; } }
        public Delegate CallBack { get { return callBack; } set { callBack = value; } }
    }
}
