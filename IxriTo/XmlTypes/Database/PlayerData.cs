/*
 * Serializable record of a player's name, credentials, server, coordinates, annotation, group and
 * external connection. It carries data only, with no validation.
 */
using System;
using IxriTo.Enums;

namespace IxriTo.XmlTypes.Database
{
	[Serializable]
	public class PlayerData
	{

		public int UserPlayerOid { get; set; }

		public string PlayerName { get; set; }

		public string PlayerUser { get; set; }
        
        public string PlayerPassword { get; set; }

		public int ServerId { get; set; }

		public string ServerPassword { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public string PlayerAnnotation { get; set; }

		public string PlayerGroup { get; set; }

	    public ExternalRemoteConnectionType ExternalConnectionType { get; set; }

        public string ExternalConnectionId { get; set; }

        /// <summary>
        /// This parameterless constructor lets serializers create instances, and every property
        /// starts at its type default.
        /// </summary>
        public PlayerData()
		{
			
		}


	}

}
