using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using IxriTo.XmlTypes;
using SelveRen.Messages;

namespace SelveRen.Utils
{
    /// <summary>
    /// Lets BinaryFormatter make only what the messages are made of: the message and data types,
    /// plain values, arrays and lists of them, and exceptions. A received stream that names any
    /// other type is refused before that type is made.
    /// </summary>
    public class MessageBinder : SerializationBinder
    {
        private static readonly Type[] Values = { typeof(string), typeof(decimal), typeof(DateTime), typeof(TimeSpan), typeof(Guid) };
        private static readonly Type[] Collections = { typeof(List<>), typeof(Nullable<>) };

        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (type == null || !IsAllowed(type))
                throw new SerializationException("The type " + typeName + " is not part of a message.");
            return type;
        }

        private static bool IsAllowed(Type type)
        {
            if (type.IsArray)
                return IsAllowed(type.GetElementType());
            if (type.IsGenericType)
                return Collections.Contains(type.GetGenericTypeDefinition()) && type.GetGenericArguments().All(IsAllowed);
            return type.Assembly == typeof(MessageBase).Assembly || type.Assembly == typeof(UserData).Assembly
                || type.IsPrimitive || Values.Contains(type)
                || typeof(Exception).IsAssignableFrom(type) || type.FullName == "System.Collections.ListDictionaryInternal";
        }
    }
}
