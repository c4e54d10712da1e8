/*
 * A server id and password pair stored as one XML file through XmlSerializer, in the same pattern
 * as GeneralConfigData. FromFile returns a new instance, with ServerId 0 and an empty password,
 * when the file is missing or cannot be read or parsed. ToFile overwrites the file and lets
 * exceptions reach the caller.
 */
using System;

namespace IxriTo.XmlTypes
{
    [Serializable()]
    public class RemConnection
    {
        public RemConnection()
        {
            this.ServerId = 0;
            this.ServerPassword = "";
        }
        public int ServerId { get; set; }
        public string ServerPassword { get; set; }
        
        public void ToFile(string fileName)
        {
            using (System.IO.StreamWriter Writer = new System.IO.StreamWriter(fileName))
            {
                System.Xml.Serialization.XmlSerializer Serializer = new System.Xml.Serialization.XmlSerializer(this.GetType());
                Serializer.Serialize(Writer, this);
                Writer.Flush();
            }
        }

        public static RemConnection FromFile(string fileName)
        {
            if (System.IO.File.Exists(fileName))
            {
                try
                {
                    using (System.IO.FileStream file = System.IO.File.OpenRead(fileName))
                    {

                        System.Xml.Serialization.XmlSerializer Serializer = new System.Xml.Serialization.XmlSerializer(typeof(RemConnection));
                        return Serializer.Deserialize(file) as RemConnection;
                    }

                }
                catch (Exception)
                {
                }
            }

            return new RemConnection();
        }
    }
}
