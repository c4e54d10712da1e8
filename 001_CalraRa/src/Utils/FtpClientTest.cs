using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace CalraRa.Utils
{
    public static class FtpClientTest
    {
        /// <summary>
        /// Adds a single slash only when neither side has one; if both have one, both are kept.
        /// </summary>
        public static string AddressFolderCombine(string address, string folder)
        {
            address = address.Trim();
            folder = folder.Trim();

            string retVal = address;

            if (!address.EndsWith("/") && !folder.StartsWith("/"))
            {
                retVal += "/";
            }

            retVal += folder;

            return retVal;
        }

        /// <summary>
        /// Requests a plain name listing of the folder; network or login failures surface as
        /// exceptions from GetResponse.
        /// </summary>
        public static void ListFiles(string address, string folder, string username, string password, int port, ref List<string> files)
        {
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(AddressFolderCombine(address, folder));
            request.Method = WebRequestMethods.Ftp.ListDirectory;

            request.Credentials = new NetworkCredential(username, password);
            FtpWebResponse response = (FtpWebResponse)request.GetResponse();

            System.IO.StreamReader streamReader = new System.IO.StreamReader(response.GetResponseStream());
            string names = streamReader.ReadToEnd();
            streamReader.Close();
            response.Close();

            files = names.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

    }


}
