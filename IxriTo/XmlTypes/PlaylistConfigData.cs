/*
 * Per-playlist settings (name, flags, layout and three region playlist numbers) are read from and
 * written to an XML node through XmlUtils under fixed key names.
 */
using System;
using System.Text;
using System.Xml;
using IxriTo.Utils;

namespace IxriTo.XmlTypes
{
    [Serializable()]
    public class PlaylistConfigData
    {
        /// <summary>
        /// FromXml and ToXml neither read nor write No, so the caller sets it.
        /// </summary>
        public int No { get; set; }

        public string Name { get; set; }

        public bool Disabled { get; set; }

        public bool FtpSyncDisabled { get; set; }

        public int Layout { get; set; }

        public int Region2Playlist { get; set; }

        public int Region3Playlist { get; set; }

        public int Region4Playlist { get; set; }


        public void FromXml(XmlNode node)
        {
            this.Name = XmlUtils.GetString(node, "Name", "");
            // The two flags fall back to their current values, while the other fields fall back to
            // an empty string or 0. Reloading into a used instance therefore keeps the flags when
            // the node lacks them.
            this.Disabled = XmlUtils.GetBool(node, "Disabled", this.Disabled);
            this.FtpSyncDisabled = XmlUtils.GetBool(node, "FtpSyncDisabled", this.FtpSyncDisabled);
            this.Layout = XmlUtils.GetInt(node, "Layout", 0);

            this.Region2Playlist = XmlUtils.GetInt(node, "Region2Playlist", 0);
            this.Region3Playlist = XmlUtils.GetInt(node, "Region3Playlist", 0);
            this.Region4Playlist = XmlUtils.GetInt(node, "Region4Playlist", 0);
        }
        public void ToXml(XmlNode node)
        {
            XmlUtils.SetString(node, "Name", this.Name);
            XmlUtils.SetBool(node, "Disabled", this.Disabled);
            XmlUtils.SetBool(node, "FtpSyncDisabled", this.FtpSyncDisabled);
            XmlUtils.SetInt(node, "Layout", this.Layout);
            XmlUtils.SetInt(node, "Region2Playlist", this.Region2Playlist);
            XmlUtils.SetInt(node, "Region3Playlist", this.Region3Playlist);
            XmlUtils.SetInt(node, "Region4Playlist", this.Region4Playlist);
        }


    }
}
