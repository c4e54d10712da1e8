/*
 * Serializable reply that keeps the registration request it answers in a public field.
 */
using System;

namespace SelveRen.Messages
{
    [Serializable]
    public class ServerUserRegisterResponce : ResponseMessageBase
    {
        public ServerUserRegisterRequest Request;

        public ServerUserRegisterResponce(RequestMessageBase request) : base(request)
        {
            // The cast throws unless request is a ServerUserRegisterRequest or null.
            Request = (ServerUserRegisterRequest) request; 
        }
    }
}
