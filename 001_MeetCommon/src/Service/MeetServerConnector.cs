using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;
using MeetCommon.MveServiceReference;
using MeetCommon.Properties;

namespace MeetCommon.Service
{
    /// <summary>
    /// Wraps the service client for one user session. The id returned by Logon is sent as the first
    /// argument of every later call.
    /// </summary>
    public class MeetServerConnector
    {
        /// <summary>
        /// Holds Guid.Empty until a logon succeeds. No method here checks it before calling the
        /// service, so calls made before Logon send the empty id.
        /// </summary>
        private Guid _currentUserServiceId = Guid.Empty;

        #region public Interface

        /// <summary>
        /// Logon I MAP Video Explore Service
        /// </summary>
        /// <param name="logonId">logon name of the user</param>
        /// <param name="password">any password</param>
        /// <returns>true is the logon was successful, false if the logon failed</returns>
        public bool Logon(string logonId, string password)
        {
            // Every remote call uses a new service client that is closed on the success path; if
            // the call throws, the client is aborted and the exception is wrapped and rethrown.
            MvePublicServiceClient myService = null;
            try
            {
                bool retvalue = false;

                myService = new MvePublicServiceClient();
                // The session id is overwritten even when the logon fails, so a rejected logon
                // leaves Guid.Empty in place and later calls run under that id.
                _currentUserServiceId = myService.LogOn(logonId, password);
                myService.Close();

                // The server marks a rejected logon with Guid.Empty and not with an exception.
                // That is why false is returned here and nothing is thrown.
                if (_currentUserServiceId != Guid.Empty)
                {
                    retvalue = true;
                }

                return retvalue;
            }
            catch (Exception ex)
            {
                AbortService(myService);
                // The message box is shown before the wrapping exception is thrown, so the caller
                // still has to handle that exception after the user closes the box.
                System.Windows.MessageBox.Show(ex.Message, "Login failed");
                throw GetNetworkOperationException(Resources.Msg_LogonFailed, Resources.MsgT_LogonFailed, ex);
            }
        }

        /// <summary>
        /// Returns a list of all the clips with list of segments
        /// </summary>
        /// <returns>document containing the resources as xml elements</returns>
        public XmlDocument QueryClips()
        {
            // This always throws, even before a logon. No request is made to the server.
            throw GetNetworkOperationException(Resources.Msg_OperationNotImplOnServer, Resources.MsgT_OperationFailed, null);
        }

        /// <summary>
        /// Returns a list of Segments for this clip id
        /// </summary>
        /// <param name="clip_id">clip for which to retrieve segments</param>
        /// <returns></returns>
        public XmlDocument ClipSegments(int clip_id)
        {
            // This always throws, the same way as QueryClips, whatever clip id is passed.
            throw GetNetworkOperationException(Resources.Msg_OperationNotImplOnServer, Resources.MsgT_OperationFailed, null);
        }

        /// <summary>
        /// Returns specified clip with a list of segments
        /// </summary>
        /// <param name="clipId">clip to retrieve</param>
        /// <returns></returns>
        public XmlDocument Clip(int clipId)
        {
            MvePublicServiceClient myService = null;
            try
            {
                XmlDocument retVal = new XmlDocument();
                string returnMessage = string.Empty;

                myService = new MvePublicServiceClient();
                returnMessage = myService.Clip(_currentUserServiceId, clipId);
                myService.Close();

                // A null or empty reply is treated as a server error. The ArgumentNullException is
                // caught just below and rethrown as the wrapped network exception, so callers
                // never see it directly.
                if (string.IsNullOrEmpty(returnMessage))
                {
                    throw new ArgumentNullException(Resources.Msg_ServerReturnedInvalidResponse);
                }

                retVal.LoadXml(returnMessage);

                return retVal;
            }
            catch (Exception ex)
            {
                AbortService(myService);
                throw GetNetworkOperationException(Resources.Msg_GetClipFailed, Resources.MsgT_OperationFailed, ex);
            }
        }

        /// <summary>
        /// Returns specified clip, including the list of segments with the given Id.
        /// </summary>
        /// <param name="segmentId">segment to retrieve</param>
        /// <returns></returns>
        public XmlDocument ClipBySegmentId(int segmentId)
        {
            MvePublicServiceClient myService = null;
            try
            {
                XmlDocument retVal = new XmlDocument();
                string returnMessage = string.Empty;

                myService = new MvePublicServiceClient();
                returnMessage = myService.ClipBySegmentId(_currentUserServiceId, segmentId);
                myService.Close();

                if (string.IsNullOrEmpty(returnMessage))
                {
                    throw new ArgumentNullException(Resources.Msg_ServerReturnedInvalidResponse);
                }

                retVal.LoadXml(returnMessage);

                return retVal;
            }
            catch (Exception ex)
            {
                AbortService(myService);
                throw GetNetworkOperationException(Resources.Msg_GetClipBySegmentIdFailed, Resources.MsgT_OperationFailed, ex);
            }
        }

        /// <summary>
        /// Returns a list of Indexes that match the given keyword
        /// </summary>
        /// <param name="keyword">keyword to search for</param>
        /// <returns></returns>
        public XmlDocument QuerySegmentByKeyword(string keyword)
        {
            MvePublicServiceClient myService = null;
            try
            {
                XmlDocument retVal = new XmlDocument();
                string returnMessage = string.Empty;

                myService = new MvePublicServiceClient();
                returnMessage = myService.QuerySegmentByKeyword(_currentUserServiceId, keyword);
                myService.Close();

                // Unlike the other queries, this one does not check for an empty reply first. A
                // null or empty string fails inside LoadXml, and that failure still ends up in the
                // same wrapped exception.
                retVal.LoadXml(returnMessage);

                return retVal;
            }
            catch (Exception ex)
            {
                AbortService(myService);
                throw GetNetworkOperationException(Resources.Msg_SearchSegmentByKeywordFailed, Resources.MsgT_OperationFailed, ex);
            }
        }

        /// <summary>
        /// Returns a list of keywords for this index
        /// </summary>
        /// <returns></returns>
        public XmlDocument QueryKeywords()
        {
            MvePublicServiceClient myService = null;
            try
            {
                XmlDocument retVal = new XmlDocument();
                string returnMessage = string.Empty;

                myService = new MvePublicServiceClient();
                returnMessage = myService.QueryKeywords(_currentUserServiceId);
                myService.Close();

                // A null or empty reply is rejected here before it is parsed, the same as in Clip.
                if (string.IsNullOrEmpty(returnMessage))
                {
                    throw new ArgumentNullException(Resources.Msg_ServerReturnedInvalidResponse);
                }

                retVal.LoadXml(returnMessage);

                return retVal;
            }
            catch (Exception ex)
            {
                AbortService(myService);
                throw GetNetworkOperationException(Resources.Msg_GetKeywordsFailed, Resources.MsgT_OperationFailed, ex);
            }
        }

        /// <summary>
        /// Adds a keyword to the list of keywords for this segment
        /// </summary>
        /// <param name="segmentId">Segment to update</param>
        /// <param name="keyword">keyword to add</param>
        /// <returns>True if successful, false otherwise</returns>
        public bool AddKeywordToSegment(int segmentId, string keyword)
        {
            MvePublicServiceClient myService = null;
            try
            {
                bool retVal = false;

                myService = new MvePublicServiceClient();
                // The server's boolean is passed back unchanged. false means the server refused,
                // while a transport failure throws instead.
                retVal = myService.AddKeywordToSegment(_currentUserServiceId, segmentId, keyword);
                myService.Close();

                return retVal;
            }
            catch (Exception ex)
            {
                AbortService(myService);
                throw GetNetworkOperationException(Resources.Msg_AddSegmentKeywordFailed, Resources.MsgT_OperationFailed, ex);
            }
        }

        /// <summary>
        /// Deletes a keyword from the list of keywords for this segment
        /// </summary>
        /// <param name="keywordId">keyword to delete</param>
        /// <returns>True if successful, false otherwise</returns>
        public bool DeleteKeyword(int keywordId)
        {
            MvePublicServiceClient myService = null;
            try
            {
                bool retVal = false;

                myService = new MvePublicServiceClient();
                // The keyword is removed by its id and not by its text, unlike
                // DeleteIdeaBasketKeyword.
                retVal = myService.DeleteKeyword(_currentUserServiceId, keywordId);
                myService.Close();

                return retVal;
            }
            catch (Exception ex)
            {
                AbortService(myService);
                throw GetNetworkOperationException(Resources.Msg_DeleteKeywordFailed, Resources.MsgT_OperationFailed, ex);
            }
        }

        /// <summary>
        /// Adds a keyword to the IdeaBasket
        /// </summary>
        /// <param name="keyword">keyword to add</param>
        /// <returns>True if successful, false otherwise</returns>
        public bool AddKeywordToIdeaBasket(string keyword)
        {
            MvePublicServiceClient myService = null;
            try
            {
                bool retVal = false;

                myService = new MvePublicServiceClient();
                retVal = myService.AddKeywordToIdeaBasket(_currentUserServiceId, keyword);
                myService.Close();

                return retVal;
            }
            catch (Exception ex)
            {
                AbortService(myService);
                throw GetNetworkOperationException(Resources.Msg_AddBasketKeywordFailed, Resources.MsgT_OperationFailed, ex);
            }
        }

        /// <summary>
        /// Deletes a keyword from the IdeaBasket
        /// </summary>
        /// <param name="keyword">keyword to delete</param>
        /// <returns>True if successful, false otherwise</returns>
        public bool DeleteIdeaBasketKeyword(string keyword)
        {
            MvePublicServiceClient myService = null;
            try
            {
                bool retVal = false;

                myService = new MvePublicServiceClient();
                // Idea-basket entries are removed by their keyword text, since no id is passed.
                retVal = myService.DeleteIdeaBasketKeyword(_currentUserServiceId, keyword);
                myService.Close();

                return retVal;
            }
            catch (Exception ex)
            {
                AbortService(myService);
                throw GetNetworkOperationException(Resources.Msg_DeleteBasketKeywordFailed, Resources.MsgT_OperationFailed, ex);
            }
        }

        /// <summary>
        /// Returns a list of bookmarks
        /// </summary>
        /// <returns></returns>
        public XmlDocument QueryBookmarks()
        {
            MvePublicServiceClient myService = null;
            try
            {
                XmlDocument retVal = new XmlDocument();
                string returnMessage = string.Empty;

                myService = new MvePublicServiceClient();
                returnMessage = myService.QueryBookmarks(_currentUserServiceId);
                myService.Close();

                // A null or empty reply is rejected here before it is parsed, the same as in Clip.
                if (string.IsNullOrEmpty(returnMessage))
                {
                    throw new ArgumentNullException(Resources.Msg_ServerReturnedInvalidResponse);
                }

                retVal.LoadXml(returnMessage);

                return retVal;
            }
            catch (Exception ex)
            {
                AbortService(myService);
                throw GetNetworkOperationException(Resources.Msg_GetBookmarksFailed, Resources.MsgT_OperationFailed, ex);
            }
        }

        /// <summary>
        /// Adds a bookmark for the given segment
        /// </summary>
        /// <param name="segmentId">Segment to bookmark</param>
        /// <returns>True if successful, false otherwise</returns>
        public bool AddBookmark(int segmentId)
        {
            MvePublicServiceClient myService = null;
            try
            {
                bool retVal = false;

                myService = new MvePublicServiceClient();
                // The segment id alone picks the bookmark, so adding and deleting both use the
                // same key.
                retVal = myService.AddBookmark(_currentUserServiceId, segmentId);
                myService.Close();

                return retVal;
            }
            catch (Exception ex)
            {
                AbortService(myService);
                throw GetNetworkOperationException(Resources.Msg_AddBookmarkFailed, Resources.MsgT_OperationFailed, ex);
            }
        }

        /// <summary>
        /// Deletes a bookmark for the given segment
        /// </summary>
        /// <param name="segmentId">Segment whose bookmark is deleted</param>
        /// <returns>True if successful, false otherwise</returns>
        public bool DeleteBookmark(int segmentId)
        {
            MvePublicServiceClient myService = null;
            try
            {
                bool retVal = false;

                myService = new MvePublicServiceClient();
                retVal = myService.DeleteBookmark(_currentUserServiceId, segmentId);
                myService.Close();

                return retVal;
            }
            catch (Exception ex)
            {
                AbortService(myService);
                throw GetNetworkOperationException(Resources.Msg_DeleteBookmarkFailed, Resources.MsgT_OperationFailed, ex);
            }
        }

        /// <summary>
        /// Returns a list of relationships for the given segment and where they point to.
        /// </summary>
        /// <param name="segmentId">Segment whose relations are retrieved</param>
        /// <returns>document containing the relations</returns>
        public XmlDocument GetRelations(int segmentId)
        {
            MvePublicServiceClient myService = null;
            try
            {
                XmlDocument retVal = new XmlDocument();
                string returnMessage = string.Empty;

                myService = new MvePublicServiceClient();
                returnMessage = myService.GetRelations(_currentUserServiceId, segmentId);
                myService.Close();

                // A null or empty reply is rejected here before it is parsed, the same as in Clip.
                if (string.IsNullOrEmpty(returnMessage))
                {
                    throw new ArgumentNullException(Resources.Msg_ServerReturnedInvalidResponse);
                }

                retVal.LoadXml(returnMessage);

                return retVal;
            }
            catch (Exception ex)
            {
                AbortService(myService);
                throw GetNetworkOperationException(Resources.Msg_GetRelationsFailed, Resources.MsgT_OperationFailed, ex);
            }
        }

        /// <summary>
        /// Returns a list of segments that matches the specified segment.
        /// </summary>
        /// <param name="segmentId">segment to match</param>
        /// <returns></returns>
        public XmlDocument RelatedSegments(int segmentId)
        {
            MvePublicServiceClient myService = null;
            try
            {
                XmlDocument retVal = new XmlDocument();
                string returnMessage = string.Empty;

                myService = new MvePublicServiceClient();
                returnMessage = myService.RelatedSegments(_currentUserServiceId, segmentId);
                myService.Close();

                // A null or empty reply is rejected here before it is parsed, the same as in Clip.
                if (string.IsNullOrEmpty(returnMessage))
                {
                    throw new ArgumentNullException(Resources.Msg_ServerReturnedInvalidResponse);
                }

                retVal.LoadXml(returnMessage);

                return retVal;
            }
            catch (Exception ex)
            {
                AbortService(myService);
                throw GetNetworkOperationException(Resources.Msg_GetRelatedSegmentsFailed, Resources.MsgT_OperationFailed, ex);
            }
        }

        /// <summary>
        /// Save map directory
        /// </summary>
        /// <param name="map">XML serialized string of map directory</param>
        /// <returns></returns>
        public bool SaveMap(string map)
        {
            MvePublicServiceClient myService = null;
            try
            {
                bool retVal = false;

                myService = new MvePublicServiceClient();
                // The map text is sent as it is, and nothing here checks that it is XML.
                retVal = myService.SaveMap(_currentUserServiceId, map);
                myService.Close();

                return retVal;
            }
            catch (Exception ex)
            {
                AbortService(myService);
                throw GetNetworkOperationException(Resources.Msg_SaveMapFailed, Resources.MsgT_OperationFailed, ex);
            }
        }

        /// <summary>
        /// Returns the saved map
        /// </summary>
        /// <returns></returns>
        public string LoadMap()
        {
            MvePublicServiceClient myService = null;
            try
            {
                string strmap = string.Empty;

                myService = new MvePublicServiceClient();
                strmap = myService.LoadMap(_currentUserServiceId);
                myService.Close();

                // A missing map is not an error here. Null and empty both come back as
                // string.Empty, so callers only need to test for an empty string.
                if (string.IsNullOrEmpty(strmap))
                {
                    return string.Empty;
                }

                return strmap;
            }
            catch (Exception ex)
            {
                AbortService(myService);
                throw GetNetworkOperationException(Resources.Msg_LoadMapFailed, Resources.MsgT_OperationFailed, ex);
            }
        }

        #endregion public Interface

        #region private helper functions

        /// <summary>
        /// Every failure comes out as MVENetworkOperationException. Its message is the title, a
        /// blank line and then the detail, for example "Error in Logon:\n\nLogon failed.". The
        /// original exception is kept as the InnerException, and it is null for the operations the
        /// server does not implement.
        /// </summary>
        private Exception GetNetworkOperationException(string Message, string Title, Exception InnerException)
        {
            return new MVENetworkOperationException(Title + "\n\n" + Message, InnerException);
        }

        /// <summary>
        /// Aborts the service client of a failed call, so its channel does not stay open. Under Mono,
        /// Abort makes the channel first when the call failed before it was made (the service could
        /// not be reached), and that throws again; the call's own exception is the one reported.
        /// </summary>
        private static void AbortService(MvePublicServiceClient myService)
        {
            try
            {
                if (myService != null)
                {
                    myService.Abort();
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion
    }
}
