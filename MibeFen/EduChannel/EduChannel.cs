/*
 * Downloads a channel list as XML from the configured address and turns the children of its
 * channels element into EduChannel records. EduChannelApi.GetChannels builds the URL, fetches it,
 * parses the text and reads each field through XmlUtils with a default value. EduChannel is the
 * plain record that it fills.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Runtime.Serialization.Json;
using IxriTo.Utils;
using IxriTo.Enums;
using System.Xml;
using MibeFen.Config;

namespace MibeFen.EduChannel
{
    public class EduChannel
    {
        public string title { get; set; }
        public string description { get; set; }
        public string language { get; set; }
        public string link { get; set; }
        public string image { get; set; }
        public EduChannelDisplayType DisplayType { get; set; }
    }    

    public class EduChannelApi
    {
        /// <summary>
        /// Returns a list only when the status is a success and the root element's first child is
        /// named channels. A failed status, any other shape or any exception gives null, so callers
        /// must treat null as failure. An empty channels element gives an empty list.
        /// </summary>
        public async Task<IEnumerable<EduChannel>> GetChannels()
        {
            // The file name is appended directly, so the configured address must end with a path
            // separator for the URL to form.
            String url = RegistrySettings.EduChannelsAddress + "channels.xml";       
            try
            {
                // try catch w tym miejscu dlatego, że w 90% połączenie z zewnątrz jest zakazane i trzeba sprawdzić czy się udało, czy nie                        
                using HttpClient httpClient = new HttpClient()
                {
                    BaseAddress = new Uri(url)
                };
                using HttpResponseMessage res = httpClient.GetAsync("").Result;
                if (res.IsSuccessStatusCode)
                {
                    var xml = await res.Content.ReadAsStringAsync();
                    XmlDocument xDoc = new XmlDocument();
                    // With no resolver, LoadXml does not fetch external DTDs or entities
                    // referenced by the downloaded text.
                    xDoc.XmlResolver = null;
                    xDoc.LoadXml(xml);
                    XmlNode rootNode = xDoc.DocumentElement;
                    if (rootNode != null && rootNode.FirstChild != null)
                    {
                        // Only the root's first child is checked, so a channels element at any
                        // other position is ignored.
                        if (rootNode.FirstChild.LocalName.Equals("channels"))
                        {
                            List<EduChannel> lst = new List<EduChannel>();
                            // Every child node becomes a channel, whatever its element name.
                            foreach (XmlNode n in rootNode.FirstChild)                            
                            {
                                EduChannel ch = new EduChannel();
                                ch.title = XmlUtils.GetString(n, "title", "");
                                ch.description = XmlUtils.GetString(n, "description", "");
                                ch.language = XmlUtils.GetString(n, "language", "");
                                ch.link = XmlUtils.GetString(n, "link", "");
                                ch.image = XmlUtils.GetString(n, "image", "");
                                // The cast accepts any integer, including values that the enum
                                // does not name.
                                ch.DisplayType = (EduChannelDisplayType)XmlUtils.GetInt(n, "displaytype", 0);
                                lst.Add(ch);
                            }
                            return lst;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }
    }
}
