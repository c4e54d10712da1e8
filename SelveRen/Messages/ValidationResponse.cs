using System;
using IxriTo.XmlTypes;

namespace SelveRen.Messages
{
    /// <summary>
    /// Reply to a ValidationRequest: whether the login is valid and, if so, a session and the user.
    /// </summary>
    [Serializable]
    public class ValidationResponse : ResponseMessageBase
    {
        public ValidationResponse(ValidationRequest request) : base(request)
        {
        }

        public bool IsValid { get; set; }
        public Guid SessionId { get; set; }
        public UserData userData { get; set; }
    }
}
