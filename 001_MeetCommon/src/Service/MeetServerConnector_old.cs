/*
 * Maps each server operation to a URL path appended to a server root and sends it over HTTP.
 * Requests without body data go out as GET, and the others go as form-urlencoded POST.
 * ExecuteCommand accepts the reply only as an XML document, and ExecuteSimpleCommand further
 * reduces that document to success or failure by its status element. Many paths embed UserID,
 * which Logon sets, so Logon must run first.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.Web;

using System.Net;
using System.Xml;

using System.Windows;


namespace MeetCommon.Service
{
    /// <summary>
    /// With the second argument true, any code that references this class fails to compile.
    /// </summary>
    [Obsolete("This class is no longer used. This is the old server connector used while the MVE server was implemented using non-microsoft technologies. Use the new MeetServerConnector instead.", true)]
    public class MeetServerConnector_old
    {
        const string STR_DEFAULT_SERVER_ROOT = "http://meet.server.example/index.php";

        string strServerRoot = string.Empty;

        int idUser;

        public MeetServerConnector_old()
        {
            // get from server configuration/appsettings , an optional value that 
            // indicates the entry point into the server
            strServerRoot  = System.Configuration.ConfigurationSettings.AppSettings["ServiceEntryPoint"] ;
            // The appSettings key may be missing or blank, and either case falls back to the
            // built-in default root.
            if (string.IsNullOrEmpty(strServerRoot)) {
                strServerRoot = STR_DEFAULT_SERVER_ROOT;
            }
        }

        public MeetServerConnector_old(string serverRoot)
        {
            // No fallback here: with a null root, string.Format in CallMeetServer turns it into
            // "", and the URL is just the command path.
            strServerRoot = serverRoot;
        }

        public bool Logon(string logonId, string password)
        {
            // The arguments are not read; UserID becomes 1 and the call reports success.
            idUser = 1;
            return true;
        }

        /// <summary>
        /// Retrieve the catalog of clips.
        /// This catalog includes the relations between different segments.
        /// </summary>
        /// <returns></returns>
        public XmlDocument QueryClips()
        {
            return ExecuteCommand(string.Format("/mve/clip/{0}", UserID), null);
        }

        public XmlDocument ClipSegments(int clip_id)
        {
            return ExecuteCommand(string.Format("/mve/clip/{0}/segments", clip_id), null);
        }
        public XmlDocument Clip(int clip_id)
        {
            return ExecuteCommand(string.Format("/mve/clip/{0}", clip_id), null);
        }
        public XmlDocument ClipBySegmentId(int segment_id)
        {
            return ExecuteCommand(string.Format("/mve/clip/bysegid/{0}", segment_id), null);
        }

        /// <summary>
        /// Query the catalog of segments.
        /// THis catalog does not include the relations between different segments.
        /// </summary>
        /// <param name="keyword"></param>
        /// <returns></returns>
        public XmlDocument QuerySegmentByKeyword(string keyword)
        {
            // An empty keyword returns null without a request; otherwise UrlEncode keeps the
            // keyword inside one path segment, e.g. "red car" becomes "red+car".
            if (string.IsNullOrEmpty(keyword))
            {
                return null;
            }
            return ExecuteCommand(string.Format("/mve/segments/{0}", HttpUtility.UrlEncode(keyword)), null);
        }
        /// <summary>
        /// Retrieve the user's 'My keywords'. These are the keywords the user uses to filter the segments list
        /// </summary>
        /// <returns></returns>
        public XmlDocument QueryKeywords()
        {
            return ExecuteCommand(string.Format("/mve/mykeywords/{0}", UserID), null);
        }

        public bool AddKeywordToSegment(int segment_id, string keyword)
        {
            if (string.IsNullOrEmpty(keyword))
            {
                return false;
            }
            // The path labels each value (uid, sid, keyword), unlike most other commands here,
            // which are purely positional.
            return ExecuteSimpleCommand(string.Format("/mve/addkeyword/uid/{0}/sid/{1}/keyword/{2}",
                UserID, segment_id, HttpUtility.UrlEncode(keyword)), null);
        }
        public bool DeleteKeyword(int keyword_id)
        {
            return ExecuteSimpleCommand(string.Format("/mve/delkeyword/{0}/{1}", UserID, keyword_id), null);
        }

        public bool AddKeywordToIdeaBasket(string keyword)
        {
            if (string.IsNullOrEmpty(keyword))
            {
                return false;
            }
            return ExecuteSimpleCommand(string.Format("/mve/addmykeyword/{0}/{1}", UserID, HttpUtility.UrlEncode(keyword)), null);
        }
        public bool DeleteIdeaBasketKeyword(string keyword)
        {
            if (string.IsNullOrEmpty(keyword))
            {
                return false;
            }
            return ExecuteSimpleCommand(string.Format("/mve/delmykeyword/{0}/{1}", UserID, HttpUtility.UrlEncode(keyword)), null);
        }

        public XmlDocument QueryBookmarks()
        {
            return ExecuteCommand(string.Format("/mve/bookmark/{0}", UserID), null);
        }

        public bool AddBookmark(int segment_id)
        {
            // Here the segment id comes before the user id, the reverse of most other paths in
            // this class.
            return ExecuteSimpleCommand(string.Format("/mve/addbookmark/{0}/{1}", segment_id, UserID), null);
        }

        public bool DeleteBookmark(int segment_id)
        {
            return ExecuteSimpleCommand(string.Format("/mve/delbookmark/{0}/{1}", segment_id, UserID), null);
        }

        /// <summary>
        ///  returns a list of relevant segments to a given segment.
        /// </summary>
        /// <param name="segment_id"></param>
        /// <returns></returns>
        public XmlDocument GetRelations(int segment_id)
        {
            return ExecuteCommand(string.Format("/mve/relations/{0}", segment_id), null);
        }

        public bool SaveMap(string map)
        {
            List<string> lParameters = new List<string>();

            // The map is URL-encoded, as the form-urlencoded body needs, so characters such as &
            // or = in it stay part of the data field.
            lParameters.Add("data=" + HttpUtility.UrlEncode(map));
            // Only a null result counts as failure, meaning an empty reply or a WebException; the
            // status element is not checked, and an "ERROR" reply throws from ExecuteCommand.
            XmlDocument xmlReslt = ExecuteCommand(string.Format("/mve/savemap/{0}", UserID), lParameters.ToArray());
            if (xmlReslt == null)
            {
                return false;
            }

            return true;
        }

        public XmlDocument RelatedSegments(int segment_id)
        {
            return ExecuteCommand(string.Format("/mve/rsegments/{0}", segment_id), null);
        }

        public string LoadMap()
        {
            // Returns the raw reply text, and returns null when CallMeetServer caught a
            // WebException.
            return CallMeetServer(string.Format("/mve/loadmap/{0}", UserID), null);
        }
        
        public int UserID
        {
            get { return idUser; }
            set { idUser = value; }
        }

        public bool ExecuteSimpleCommand(string command, string[] parameters)
        {
            XmlDocument xmlResult = ExecuteCommand(command, parameters);
            if (xmlResult == null)
            {
                return false;
            }
            // The XPath is absolute, so it is matched from the document root. The command succeeds
            // only if /response/status exists and its text is exactly "0".
            XmlNode status = xmlResult.DocumentElement.SelectSingleNode("/response/status");
            if (status != null && status.InnerText == "0")
            {
                return true;
            }
            return false;
        }

        public XmlDocument ExecuteCommand(string command, string[] parameters)
        {
            string strConcatParameters = string.Empty;
            if (parameters != null)
            {
                // Joins the fields with "&", e.g. {"a=1","b=2"} gives "a=1&b=2". A null or empty
                // array leaves "", which makes CallMeetServer send a GET.
                foreach (string parm in parameters)
                {
                    if (strConcatParameters.Length > 0) {
                        strConcatParameters += "&";
                    }
                    strConcatParameters += parm;
                }
            }
            return ExecuteCommand(command, strConcatParameters, false);
        }
        public XmlDocument ExecuteCommand(string command, string postParam, bool fDummy)
        {
            string data = CallMeetServer(command, postParam);
            if (string.IsNullOrEmpty(data))
            {
                return null;
            }
            // The reply "ERROR" and any reply lacking a leading "<?xml" declaration both throw.
            // Well-formed XML without that declaration is also rejected.
            if (data == "ERROR")
            {
                throw new MVENetworkOperationException("ERROR received", null);
            }
            if (!data.StartsWith("<?xml"))
            {
                throw new MVENetworkOperationException("unknown response received", null);
            }
            XmlDocument doc = new XmlDocument();
            // Malformed XML after the declaration makes LoadXml throw XmlException.
            doc.LoadXml(data);
            return doc;
        }

        public string CallMeetServer(string command, string postParam)
        {
            // Plain concatenation: root ".../index.php" with "/mve/clip/7" gives
            // ".../index.php/mve/clip/7".
            string lServerPath = string.Format("{0}{1}", strServerRoot, command);

            System.Diagnostics.Trace.WriteLine("call: " + lServerPath); ;
            byte[] lResponseBin;
            WebClient lProxyService ; 
            byte[] lPostData;
            try {
                using (lProxyService = new WebClient())
                {
                    // The content type is set for GET as well as POST.
                    lProxyService.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

                    if (!string.IsNullOrEmpty(postParam))
                    {
                        lPostData = Encoding.UTF8.GetBytes(postParam);
                        lResponseBin = lProxyService.UploadData(lServerPath, "POST", lPostData);
                    }
                    else
                    {
                        lResponseBin = lProxyService.DownloadData(lServerPath);
                    }
                }
            } catch (WebException exc)
            {
                // Only WebException is caught: it shows a message box and returns null. Every
                // other exception reaches the caller.
                System.Windows.Forms.MessageBox.Show("Exception: " + exc.Message);
                return null;
            }
            // The reply bytes are decoded as UTF-8.
            string resultData = Encoding.UTF8.GetString(lResponseBin);

            return resultData;
        }



    }
}
