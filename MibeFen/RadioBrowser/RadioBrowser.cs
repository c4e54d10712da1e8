/*
 * Fetches a country list and station lists as JSON from the address in
 * RegistrySettings.RadioBrowserAddress and deserializes them into RBCountry and RBStation. Each
 * method builds the full URL, creates an HttpClient with that URL as its base address, sends a
 * GET, and deserializes the body when the status is successful. A non-success status, a network
 * error or bad JSON all give null rather than an exception, so callers must tell null apart from
 * an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using MibeFen.Config;

namespace MibeFen.RadioBrowser {
    public class RadioBrowser {

        /// <summary>
        /// "countries" is appended straight to RadioBrowserAddress, so that address must end where
        /// a path segment can follow.
        /// </summary>
        public async Task<IEnumerable<RBCountry>> GetCountries() {
            string url = RegistrySettings.RadioBrowserAddress + "countries";

            try {

                using HttpClient client = new HttpClient { BaseAddress = new Uri(url) };

                // An empty relative path sends the GET to BaseAddress exactly as built above.
                using var response = client.GetAsync("").Result;
                if (response.IsSuccessStatusCode) {
                    string result = await response.Content.ReadAsStringAsync();

                    // JSON fields fill the RBCountry properties of the same name.
                    return JsonConvert.DeserializeObject<IEnumerable<RBCountry>>(result);
                }
            } catch (Exception) {
                
            }
            // Reached on a non-success status or after any caught exception.
            return null;
        }

        public async Task<IEnumerable<RBStation>> SearchByCountry(string countrycode) {
            // The escape runs before the try, so a null countrycode throws ArgumentNullException
            // into the returned task instead of giving null.
            string url = RegistrySettings.RadioBrowserAddress + "stations/bycountrycodeexact/" + Uri.EscapeDataString(countrycode);

            try {
                using HttpClient client = new HttpClient { BaseAddress = new Uri(url) };

                using var response = client.GetAsync("").Result;
                if (response.IsSuccessStatusCode) {
                    string result = await response.Content.ReadAsStringAsync();

                    return JsonConvert.DeserializeObject<IEnumerable<RBStation>>(result);
                }
            } catch (Exception) {

            }
            return null;
        }

        /// <summary>
        /// Empty or null arguments add no filter.
        /// </summary>
        public async Task<IEnumerable<RBStation>> Search(string countrycode, string name, string tag) {
            string url = RegistrySettings.RadioBrowserAddress + "stations/search?";

            StringBuilder andStr = new StringBuilder();

            // Each filter is escaped and joined with "&" only after an earlier one, so countrycode
            // "DE" and name "rock fm" give "countrycode=DE&name=rock%20fm".
            if (!string.IsNullOrEmpty(countrycode)) {
                if (andStr.Length > 0)
                    andStr.Append("&");
                andStr.Append("countrycode=" + Uri.EscapeDataString(countrycode));
            }
            if (!string.IsNullOrEmpty(name)) {
                if (andStr.Length > 0)
                    andStr.Append("&");
                andStr.Append("name=" + Uri.EscapeDataString(name));

            }

            if (!string.IsNullOrEmpty(tag)) {
                if (andStr.Length > 0)
                    andStr.Append("&");
                andStr.Append("tag=" + Uri.EscapeDataString(tag));
            }

            // With all three arguments empty the URL ends in "stations/search?" and carries no
            // filter.
            url += andStr.ToString();

            try {

                using HttpClient client = new HttpClient { BaseAddress = new Uri(url) };

                using var response = client.GetAsync("").Result;
                if (response.IsSuccessStatusCode) {
                    string result = await response.Content.ReadAsStringAsync();

                    return JsonConvert.DeserializeObject<IEnumerable<RBStation>>(result);
                }
            } catch (Exception) {
            }
            return null;
        }
    }

    /// <summary>
    /// Property names match the JSON field names, so renaming one leaves it at its default after
    /// deserializing.
    /// </summary>
    public class RBCountry {
        public string name { get; set; }
        public string iso_3166_1 { get; set; }
        public int stationcount { get; set; }
    }

    public class RBStation {
        public string stationuuid { get; set; }
        public string name { get; set; }
        public string url { get; set; }
        public string url_resolved { get; set; }
        public string homepage { get; set; }
        public string favicon { get; set; }
        public string tags { get; set; }
        public string countrycode { get; set; }
        public string language { get; set; }
        public string codec { get; set; }
        /// <summary>
        /// A missing or null bitrate in the JSON leaves 0.
        /// </summary>
        public int bitrate { get; set; }
    }
}
