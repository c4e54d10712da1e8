/*
 * Lists the file names in a folder on an FTP server: AddressFolderCombine builds the URL, then
 * ListFiles sends a name-listing request with the credentials and port, reads the whole reply and
 * splits it into lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace CalraRa.Utils
{
    public static class FtpClientTest
    {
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
        /// Requests a plain name listing of the folder on the given port and hands the names back
        /// in files; network or login failures surface as exceptions from GetResponse.
        /// </summary>
        public static void ListFiles(string address, string folder, string username, string password, int port, ref List<string> files)
        {
            UriBuilder uri = new UriBuilder(AddressFolderCombine(address, folder));
            // The port given here replaces any port written in the address.
            uri.Port = port;
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(uri.Uri);
            request.Method = WebRequestMethods.Ftp.ListDirectory;

            request.Credentials = new NetworkCredential(username, password);
            FtpWebResponse response = (FtpWebResponse)request.GetResponse();

            System.IO.StreamReader streamReader = null;
            string names;
            try
            {
                streamReader = new System.IO.StreamReader(response.GetResponseStream());
                names = streamReader.ReadToEnd();
            }
            finally
            {
                // Runs even when reading fails, so the response is closed before the exception
                // leaves.
                streamReader?.Close();
                response.Close();
            }

            // Accepts both CRLF and LF line ends and drops blank lines; the caller's list is
            // replaced by a new one.
            files = names.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

    }


}
