/*
 * Serializable request carrying a name and password pair as plain string properties.
 */
using System;
using IxriTo.XmlTypes;
using SelveRen.Utils;

namespace SelveRen.Messages
{
    [Serializable]
    public class ValidationRequest : RequestMessageBase
    {
        public string Name { get; set; }
        public string Password { get; set; }
    }
}
