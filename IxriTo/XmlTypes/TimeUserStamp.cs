/*
 * Records a user name, a user id and a local timestamp, with DateTime.MinValue meaning no time is
 * set. It formats itself for display, copies itself, and reads and writes XML.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using IxriTo.Utils;

namespace IxriTo.XmlTypes
{
    [Serializable]
    public class TimeUserStamp
    {
        public DateTime TimeStamp { get; set; }
        public string UserName { get; set; }
        public string UserGuidId { get; set; }

        public TimeUserStamp()
        {
            TimeStamp = DateTime.MinValue;
            UserName = "";
            UserGuidId = "";
        }

        /// <summary>
        /// Returns the user name followed by the time in dd-MM-yyyy HH:mm form, leaving out the
        /// time when it is MinValue. If both parts are empty, defValue is returned instead. A stamp
        /// with an empty name but a set time gives a string that starts with a space.
        /// </summary>
        public string ToString(string defValue)
        {
            StringBuilder str = new StringBuilder();

            str.Append(UserName);
            if (TimeStamp > DateTime.MinValue)
                str.Append(" " + TimeStamp.ToString("dd-MM-yyyy HH:mm"));

            if (string.IsNullOrEmpty(str.ToString()))
                return defValue;


            return str.ToString();
        }

        public void Set(UserData user)
        {
            // DateTime.Now is local time. A null user still stamps the time but clears the name
            // and id.
            TimeStamp = DateTime.Now;
            if (user != null)
            {
                UserName = user.Name;
                UserGuidId = user.GuidId;

            }
            else
            {
                UserName = "";
                UserGuidId = "";
            }


        }

        /// <summary>
        /// DateTime and string values are immutable, so the copy shares no mutable state with this
        /// instance.
        /// </summary>
        public TimeUserStamp Copy()
        {
            return new TimeUserStamp(){TimeStamp = TimeStamp, UserName = UserName, UserGuidId = UserGuidId};
        }

        /// <summary>
        /// Only the date read is guarded: any exception from it leaves TimeStamp at MinValue, while
        /// the string reads are not guarded.
        /// </summary>
        public void FromXml(XmlNode node)
        {
            try
            {
				TimeStamp = XmlUtils.GetDate(node, "TimeStamp", DateTime.MinValue);
            }
            catch (Exception)
            {
                TimeStamp = DateTime.MinValue;
            }
            UserName = XmlUtils.GetString(node, "UserName", "");
            UserGuidId = XmlUtils.GetString(node, "UserGuidId", "");
        }

        public void ToXml(XmlNode node)
        {
            XmlUtils.SetDate(node, "TimeStamp", TimeStamp);
            XmlUtils.SetString(node, "UserName", UserName);
            XmlUtils.SetString(node, "UserGuidId", UserGuidId);
        }
    }

}
