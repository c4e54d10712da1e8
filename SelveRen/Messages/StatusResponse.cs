/*
 * Serializable status reply that gathers server identity and password, voice names, general
 * configuration, version and machine details, change and sync timestamps, four per-region player
 * statuses and region info.
 */
using System;
using IxriTo.XmlTypes;
using SelveRen.Utils;

namespace SelveRen.Messages
{
    [Serializable]
    public class StatusResponse : ResponseMessageBase
    {
        public int ServerId;
        public string ServerPassword;
        public string[] Voices;

        public StatusResponse(RequestMessageBase request) : base(request)
        {
        }


        public GeneralConfigData GeneralConfigData { get; set; }

        public string PlayerVersion { get; set; }
        public DateTime PublishDate { get; set; }
        public string MachineCode { get; set; }
        public DateTime LastConfigurationChange { get; set; }
        public DateTime LastFtpSync { get; set; }

        /// <summary>
        /// There are four regions, each held as a separate property rather than a collection, so
        /// adding a region means adding a property.
        /// </summary>
        public RegionPlayerStatus region1PlayerStatus { get; set; }
        public RegionPlayerStatus region2PlayerStatus { get; set; }
        public RegionPlayerStatus region3PlayerStatus { get; set; }
        public RegionPlayerStatus region4PlayerStatus { get; set; }

        public RegionsInfoData RegionsInfoData { get; set; }


        public DateTime UpdateDateProlongation { get; set; }
    }
}
