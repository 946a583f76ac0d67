using System;
using System.Data.SqlClient;
using System.Configuration;
using System.Xml;

using MvePublicService.ClipOperations;
using MvePublicService.KeywordOperations;
using MvePublicService.RelationsOperations;
using MvePublicService.BookmarkOperations;
using MvePublicService.IdeBasketOperations;
using MvePublicService.MapOperations;

namespace MvePublicService
{
    /// <summary>
    /// Each operation checks the session Guid, opens its own connection, delegates to a static
    /// manipulator and always closes the connection. Exceptions are logged and turned into an empty
    /// or false result.
    /// </summary>
    public class PublicService : IMvePublicService
    {
        #region Internal Methods

        /// <summary>
        /// Reads the appSettings entry, not connectionStrings; a missing key yields null, which
        /// fails when the connection is created.
        /// </summary>
        private String GetDBConnectionString()
        {
            //Grab our connection string from the configuration file.
            return ConfigurationManager.AppSettings["connectionString"];
        }
        #endregion

        #region Interface Methods

        #region Session Methods
        /// <summary>
        /// Allows for user login for the service. Any methods called before this is called will simply 
        /// see the user as an un-autheticated user. While this sounds like it would be nice we
        /// can't enforce this notion with stateless services via SOAP. So we are doing this simply
        /// because we can't do it properly.
        /// </summary>
        /// <param name="logonId">The login id of the user.</param>
        /// <param name="password">The (unmunged) password for the user's login.</param>
        /// <returns>
        /// A guid which is the guid this service uses to refer to the user when all calls use this guid. 
        /// On failure returns Guid.Empty.
        /// </returns>
        public Guid LogOn(String logonId, String password)
        {
            // Guid.Empty is the failure value the client checks for.
            Guid userGUID = Guid.Empty;
            SqlConnection connection = null;
            
            try
            {
                Int32? userDbId = null;

                //Open our connection to the database for the logging on process and for the registration process.
                connection = DBConnectionHandler.OpenDBConnection(GetDBConnectionString());

                if (UserManager.VerifyUserCredentials(logonId, password, ref userDbId, connection))
                {
                    if (userDbId != null)
                    {
                        // Converting from Int32? cannot fail here because the null case is handled
                        // by the else branch.
                        userGUID = UserManager.RegisterUserLogin(logonId, (Int32)userDbId);
                    }
                    else
                    {
                        // This exception is caught a few lines below, so it only logs a message
                        // and the method returns Guid.Empty.
                        throw new ArgumentNullException("The userDbId could not be confirmed by the logon process.");
                    }
                }
                else
                {
                    // Returning inside the try still runs the finally block, so the connection is
                    // closed.
                    return Guid.Empty; //Couldn't verify user.
                }
            }
            catch (Exception e)
            {
                //Write error and return Guid.Empty.
                ErrorHandler.LogMessage(e.Message);
                userGUID = Guid.Empty;
            }
            finally
            {
                //Close our connection to the database.
                if (connection != null)
                {
                    // CloseDBConnection rethrows SqlException; thrown from finally, that escapes
                    // this method even after a successful logon.
                    DBConnectionHandler.CloseDBConnection(connection);
                }
            }

            return userGUID;
        }
        /// <summary>
        /// Releases a user's method from the system.
        /// </summary>
        /// <param name="userId">The Guid that identifies the user from the LoginLogout table on the database.</param>
        /// <returns>
        /// A Boolean variable confirming the suceess of the operation.
        /// </returns>
        public Boolean LogOff(Guid userId)
        {
            // LogOff opens no connection; UserManager handles its own storage.
            Boolean logOffIsSuccessful = false;
            
            try
            {
                // Logging off an unknown or already logged-off Guid returns false rather than
                // throwing.
                if (UserManager.VerifyLoggedInUserRecord(userId))
                {
                    if (UserManager.RegisterUserLogoff(userId))
                    {
                        logOffIsSuccessful = true;
                    }
                    else
                    {
                        logOffIsSuccessful = false;
                    }    
                }
                else
                {
                    logOffIsSuccessful = false; //User isn't logged in
                }
            }
            catch (Exception e)
            {
                //Log error and return false for logoff.
                ErrorHandler.LogMessage(e.Message);
                logOffIsSuccessful = false;
            }

            return logOffIsSuccessful;
        }
        #endregion

        #region Clips Methods
        /// <summary>
        /// Method unimplemented in original service, likewise here.
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public String QueryClips(Guid userId)
        {
            // Both unimplemented clip operations throw instead of returning empty, unlike the
            // other operations.
            throw new NotImplementedException(Properties.Resources.NotImplementedInOriginal);
        }
        /// <summary>
        /// Method unimplemented in original service. like wise here.
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="clipId"></param>
        /// <returns></returns>
        public String ClipSegments(Guid userId, Int32 clipId)
        {
            throw new NotImplementedException(Properties.Resources.NotImplementedInOriginal);
        }
        /// <summary>
        /// Method used to retrieve a clip by an id.
        /// </summary>
        /// <param name="userId">The unique Guid that identifies a users SOAP session.</param>
        /// <param name="clipId">The <b>Mde</b> (<i>sic.</i>) clip id of the clip to be returned.</param>
        /// <returns>
        /// A string containing the data for the clip in XML format. 
        /// </returns>
        public String Clip(Guid userId, Int32 clipId)
        {
            String result = String.Empty;
            SqlConnection connection = null;

            try
            {
                // The session is checked before any connection is opened, so unauthenticated calls
                // never reach the database.
                if (UserManager.VerifyLoggedInUserRecord(userId))
                {
                    // Clip lookups do not need the user's database id, only a valid session.
                    connection = DBConnectionHandler.OpenDBConnection(GetDBConnectionString());
                    
                    result = ClipManipulator.GetClip(clipId, connection);
                }
                else
                {
                    result = String.Empty;
                }
            }
            catch (Exception e)
            {
                //Log and return empty result.
                ErrorHandler.LogMessage(e.Message);
                // On error the client sees the same empty string as for an unknown session.
                result = String.Empty;
            }
            finally
            {
                if (connection != null)
                {
                    DBConnectionHandler.CloseDBConnection(connection);
                }
            }

            return result;
        }
        /// <summary>
        /// Method for retrieving a clip by a segments id.
        /// </summary>
        /// <param name="userId">The unique Guid that identifies a users SOAP session.</param>
        /// <param name="segmentId">The id of the segment associated with a clip we want to retrieve.</param>
        /// <returns>
        /// A string containing the data for the clip in XML format. 
        /// </returns>
        public String ClipBySegmentId(Guid userId, Int32 segmentId)
        {
            String result = String.Empty;
            SqlConnection connection = null;

            try
            {
                if (UserManager.VerifyLoggedInUserRecord(userId))
                {
                    connection = DBConnectionHandler.OpenDBConnection(GetDBConnectionString());

                    result = ClipManipulator.GetClipBySegmentId(segmentId, connection);
                }
                else
                {
                    result = String.Empty;
                }
            }
            catch (Exception e)
            {
                //Log and return empty result.
                ErrorHandler.LogMessage(e.Message);
                result = String.Empty;
            }
            finally
            {
                if (connection != null)
                {
                    DBConnectionHandler.CloseDBConnection(connection);
                }
            }

            return result;
        }
        #endregion

        #region Segment And Keyword Methods
        /// <summary>
        /// Method used to return an XML formatted string of segment metadata based on a keyword search
        /// on the given database. Segments are returned in case insensitive alphabetical order.
        /// </summary>
        /// <param name="userId">The GUID that identifies the SOAP based session.</param>
        /// <param name="keyword">The keyword the segment to be returned will be associated with.</param>
        /// <returns>
        /// A string containing the results of the database query in (X)HTML formatted as follows : 
        /// 
        ///     &lt;results&gt;
        ///         &lt;clip titl=&quot;clipTitle1&quot; auth=&quot;clipAuthor1&quot; ttm=&quot;clipTotalTime1&quot;
        ///                         date=&quot;clipDate1&quot; id=&quot;clipId1&quot;&gt;
        ///             &lt;segment titl=&quot;segmentTitle1&quot; desc=&quot;segmentDescription1&quot;
        ///             starttime=&quot;segmentStartTime1&quot; endtime=&quot;segmentEndTime1&quot; seen=&quot;timesAccessed1&quot;
        ///             thumb=&quot;thumbnailUrl1&quot; id=&quot;segmentId1&quot;
        ///     &gt;
        ///     
        ///     If no result is returned then result is empty with no &lt;results&gt; node.
        /// </returns>
        public String QuerySegmentByKeyword(Guid userId, String keyword)
        {
            String result = String.Empty;
            SqlConnection connection = null;

            try
            {
                // Keyword search needs the user's database id, so it is resolved from the session
                // Guid after the session check.
                if (UserManager.VerifyLoggedInUserRecord(userId))
                {
                    Int32? userDbId = null;
                    // If the lookup yields null, no connection is opened and the result stays
                    // empty, the same as a rejected session.
                    UserManager.GetUserDbIdFromUserServiceId(userId, ref userDbId);

                    if (userDbId != null)
                    {
                        connection = DBConnectionHandler.OpenDBConnection(GetDBConnectionString());

                        // The connection is opened only after the user id is known, which keeps
                        // connections short for rejected calls.
                        result = KeywordManipulator.QuerySegmentByKeyword((Int32)userDbId, keyword, connection);
                    }
                }
                else
                {
                    result = String.Empty;
                }
            }
            catch (Exception e)
            {
                //Log and return empty result.
                ErrorHandler.LogMessage(e.Message);
            }
            finally
            {
                if (connection != null)
                {
                    DBConnectionHandler.CloseDBConnection(connection);
                }
            }

            return result;
        }
        #endregion

        #region Keyword Methods
        /// <summary>
        /// Method for querying for a users keywords.
        /// </summary>
        /// <param name="userId">The guid identifying the SOAP session.</param>
        /// <returns>
        /// A string that contains the users keywords.
        /// </returns>
        public String QueryKeywords(Guid userId)
        {
            String keywordsXmlDocument = String.Empty;
            SqlConnection connection = null;
            try
            {
                if (UserManager.VerifyLoggedInUserRecord(userId))
                {
                    Int32? userDbId = null;
                    UserManager.GetUserDbIdFromUserServiceId(userId, ref userDbId);
                    if (userDbId != null)
                    {
                        connection = DBConnectionHandler.OpenDBConnection(GetDBConnectionString());

                        // Builds the XML for all of the user's keywords over this single
                        // connection.
                        keywordsXmlDocument = KeywordManipulator.QueryKeywordsForUser((Int32)userDbId, connection);
                    }
                }
                else
                {
                    keywordsXmlDocument = String.Empty;
                }
            }
            catch (Exception e)
            {
                //Log and return empty result.
                ErrorHandler.LogMessage(e.Message);
                keywordsXmlDocument = String.Empty;
            }
            finally
            {
                if (connection != null)
                {
                    DBConnectionHandler.CloseDBConnection(connection);
                }
            }
            return keywordsXmlDocument;
        }
        /// <summary>
        /// Method used to add a keyword to a given segment.
        /// </summary>
        /// <param name="userId">The GUID that represents the users SOAP session.</param>
        /// <param name="segmentId">The id of the segment we are adding a keyword to.</param>
        /// <param name="keyword">The strings value of the keyword being added.</param>
        /// <returns>
        /// A Boolean value representing true if the method completed its action with no error, and false if not.
        /// </returns>
        public Boolean AddKeywordToSegment(Guid userId, Int32 segmentId, String keyword)
        {
            Boolean isSuccessful = false;
            SqlConnection connection = null;
            try
            {
                if (UserManager.VerifyLoggedInUserRecord(userId))
                {
                    Int32? userDbId = null;
                    UserManager.GetUserDbIdFromUserServiceId(userId, ref userDbId);
                    if (userDbId != null)
                    {
                        connection = DBConnectionHandler.OpenDBConnection(GetDBConnectionString());

                        // Keywords are stored against the internal user id, not the session Guid.
                        isSuccessful = KeywordManipulator.AddKeywordToSegment((Int32)userDbId, segmentId, keyword, connection);
                    }
                }
                else
                {
                    isSuccessful = false;
                }
            }
            catch (Exception e)
            {
                //Error logging and returning false if something goes wrong.
                ErrorHandler.LogMessage(e.Message);
                isSuccessful = false;
            }
            finally
            {
                if (connection != null)
                {
                    DBConnectionHandler.CloseDBConnection(connection);
                }
            }

            return isSuccessful;
        }
        /// <summary>
        /// Method used to delete a keyword from the users keyword collection
        /// </summary>
        /// <param name="userId">The GUID that represents the users SOAP session.</param>
        /// <param name="keywordId">The id of the keyword we are deleting.</param>
        /// <returns>
        /// A Boolean value representing true if the method completed its action with no error, and false if not.
        /// </returns>
        public Boolean DeleteKeyword(Guid userId, Int32 keywordId)
        {
            Boolean isSuccessful = false;
            SqlConnection connection = null;
            try
            {
                if (UserManager.VerifyLoggedInUserRecord(userId))
                {
                    Int32? userDbId = null;
                    UserManager.GetUserDbIdFromUserServiceId(userId, ref userDbId);
                    if (userDbId != null)
                    {
                        connection = DBConnectionHandler.OpenDBConnection(GetDBConnectionString());

                        // The user id is passed along with the keyword id, so the deletion is
                        // scoped to that user's keyword.
                        isSuccessful = KeywordManipulator.DeleteKeywordById((Int32)userDbId, keywordId, connection);
                    }
                }
                else
                {
                    isSuccessful = false;
                }
            }
            catch (Exception e)
            {
                //Error logging and returning false if something goes wrong.
                ErrorHandler.LogMessage(e.Message);
                isSuccessful = false;
            }
            finally
            {
                if (connection != null)
                {
                    DBConnectionHandler.CloseDBConnection(connection);
                }
            }

            return isSuccessful;
        }
        #endregion

        #region IdeaBasket Methods
        /// <summary>
        /// Method used to add a keyword to the users idea basket.
        /// </summary>
        /// <param name="userId">The guid that identifies the users pesonal SOAP session.</param>
        /// <param name="keyword">The keyword to be added to the users personal idea basket.</param>
        /// <returns>
        /// A Boolean value representing true if the method completed its action with no error, and false if not.
        /// </returns>
        public Boolean AddKeywordToIdeaBasket(Guid userId, String keyword)
        {
            Boolean isSuccessful = false;
            SqlConnection connection = null;
            try
            {
                if (UserManager.VerifyLoggedInUserRecord(userId))
                {
                    Int32? userDbId = null;
                    UserManager.GetUserDbIdFromUserServiceId(userId, ref userDbId);
                    if (userDbId != null)
                    {
                        connection = DBConnectionHandler.OpenDBConnection(GetDBConnectionString());

                        // Idea basket entries are addressed by keyword text, not by id.
                        isSuccessful = IdeBasketManipulator.AddKeywordToUserIdeaBasket((Int32)userDbId, keyword, connection);
                    }
                }
                else
                {
                    isSuccessful = false;
                }
            }
            catch (Exception e)
            {
                //Error logging and returning false if something goes wrong.
                ErrorHandler.LogMessage(e.Message);
                isSuccessful = false;
            }
            finally
            {
                if (connection != null)
                {
                    DBConnectionHandler.CloseDBConnection(connection);
                }
            }

            return isSuccessful;
        }
        /// <summary>
        /// Method used to delete an idea basket keyword from the users idea basket.
        /// </summary>
        /// <param name="userId">The guid that identifies the users pesonal SOAP session.</param>
        /// <param name="keyword">The keyword to be deleted from the users personal idea basket.</param>
        /// <returns>
        /// A Boolean value representing true if the method completed its action with no error, and false if not.
        /// </returns>
        public Boolean DeleteIdeaBasketKeyword(Guid userId, String keyword)
        {
            Boolean isSuccessful = false;
            SqlConnection connection = null;
            try
            {
                if (UserManager.VerifyLoggedInUserRecord(userId))
                {
                    Int32? userDbId = null;
                    UserManager.GetUserDbIdFromUserServiceId(userId, ref userDbId);
                    if (userDbId != null)
                    {
                        connection = DBConnectionHandler.OpenDBConnection(GetDBConnectionString());

                        // Deletion matches on the keyword string, so the text must equal what was
                        // added.
                        isSuccessful = IdeBasketManipulator.DeleteKeywordFromUsersIdeaBasket((Int32)userDbId, keyword, connection);
                    }
                }
                else
                {
                    isSuccessful = false;
                }
            }
            catch (Exception e)
            {
                //Error logging and returning false if something goes wrong.
                ErrorHandler.LogMessage(e.Message);
                isSuccessful = false;
            }
            finally
            {
                if (connection != null)
                {
                    DBConnectionHandler.CloseDBConnection(connection);
                }
            }

            return isSuccessful;
        }
        #endregion

        #region Bookmarks Methods
        /// <summary>
        /// Method for querying for a users bookmarks.
        /// </summary>
        /// <param name="userId">The guid identifying the SOAP session.</param>
        /// <returns>
        /// A string that contains the users bookmarks' metadata.
        /// </returns>
        public String QueryBookmarks(Guid userId)
        {
            String resultXmlDocument = String.Empty;
            SqlConnection connection = null;
            try
            {
                if (UserManager.VerifyLoggedInUserRecord(userId))
                {
                    Int32? userDbId = null;
                    UserManager.GetUserDbIdFromUserServiceId(userId, ref userDbId);
                    if (userDbId != null)
                    {
                        connection = DBConnectionHandler.OpenDBConnection(GetDBConnectionString());

                        // This call can return a partial document when a bookmark step fails
                        // inside, since the manipulator does not throw for those cases.
                        resultXmlDocument = BookmarkManipulator.QueryBookmarksForUser((Int32)userDbId, connection);
                    }
                }
                else
                {
                    resultXmlDocument = String.Empty;
                }
            }
            catch (Exception e)
            {
                //Log and return empty result.
                ErrorHandler.LogMessage(e.Message);
                resultXmlDocument = String.Empty;
            }
            finally
            {
                if (connection != null)
                {
                    DBConnectionHandler.CloseDBConnection(connection);
                }
            }
            return resultXmlDocument;
        }
        /// <summary>
        /// Method used to add a bookmark to a segment.
        /// </summary>
        /// <param name="userId">The GUID that represents the users SOAP session.</param>
        /// <param name="segmentId">The id of the segment to be bookmarked.</param>
        /// <returns>
        /// A Boolean value representing true if the method completed its action with no error, and false if not.
        /// </returns>
        public Boolean AddBookmark(Guid userId, Int32 segmentId)
        {
            Boolean isSuccessful = false;
            SqlConnection connection = null;
            try
            {
                if (UserManager.VerifyLoggedInUserRecord(userId))
                {
                    Int32? userDbId = null;
                    UserManager.GetUserDbIdFromUserServiceId(userId, ref userDbId);
                    if (userDbId != null)
                    {
                        connection = DBConnectionHandler.OpenDBConnection(GetDBConnectionString());

                        // A false result covers both a nonzero procedure return and any caught
                        // error.
                        isSuccessful = BookmarkManipulator.AddSegmentBookmark((Int32)userDbId, segmentId, connection);
                    }
                }
                else
                {
                    isSuccessful = false;
                }
            }
            catch (Exception e)
            {
                //Error logging and returning false if something goes wrong.
                ErrorHandler.LogMessage(e.Message);
                isSuccessful = false;
            }
            finally
            {
                if (connection != null)
                {
                    DBConnectionHandler.CloseDBConnection(connection);
                }
            }

            return isSuccessful;
        }
        /// <summary>
        /// Method used to delete a bookmark from the users bookmark collection
        /// </summary>
        /// <param name="userId">The GUID that represents the users SOAP session.</param>
        /// <param name="segmentId">The id of the bookmarked segment we are deleting.</param>
        /// <returns>
        /// A Boolean value representing true if the method completed its action with no error, and false if not.
        /// </returns>
        public Boolean DeleteBookmark(Guid userId, Int32 segmentId)
        {
            Boolean isSuccessful = false;
            SqlConnection connection = null;
            try
            {
                if (UserManager.VerifyLoggedInUserRecord(userId))
                {
                    Int32? userDbId = null;
                    UserManager.GetUserDbIdFromUserServiceId(userId, ref userDbId);
                    if (userDbId != null)
                    {
                        connection = DBConnectionHandler.OpenDBConnection(GetDBConnectionString());

                        // A database error in the delete procedure is not caught by the
                        // manipulator; it is logged and turned into false here.
                        isSuccessful = BookmarkManipulator.DeleteSegmentBookmark((Int32)userDbId, segmentId, connection);
                    }
                }
                else
                {
                    isSuccessful = false;
                }
            }
            catch (Exception e)
            {
                //Error logging and returning false if something goes wrong.
                ErrorHandler.LogMessage(e.Message);
                isSuccessful = false;
            }
            finally
            {
                if (connection != null)
                {
                    DBConnectionHandler.CloseDBConnection(connection);
                }
            }

            return isSuccessful;
        }

        #endregion

        #region Relations Methods
        /// <summary>
        /// Method used to query for all relations associated with a segment
        /// </summary>
        /// <param name="userId">The guid that identifies the users SOAP session.</param>
        /// <param name="segmentId">the id of the segment whose relations we are querying for.</param>
        /// <returns>
        /// An XML formatted String containing an XmlDocument of the relations for a given segment.
        /// </returns>
        public String GetRelations(Guid userId, Int32 segmentId)
        {
            String result = String.Empty;
            SqlConnection connection = null;
            try
            {
                // Relation queries use only a valid session and not the user's id, so every
                // logged-on user sees the same relations.
                if (UserManager.VerifyLoggedInUserRecord(userId))
                {
                    connection = DBConnectionHandler.OpenDBConnection(GetDBConnectionString());

                    result = RelationsManipulator.GetRelationsBySegmentId(segmentId, connection);
                }
                else
                {
                    result = String.Empty;
                }
            }
            catch (Exception e)
            {
                //Log and return empty result.
                ErrorHandler.LogMessage(e.Message);
                result = String.Empty;
            }
            finally
            {
                if (connection != null)
                {
                    DBConnectionHandler.CloseDBConnection(connection);
                }
            }
            return result;
        }
        /// <summary>
        /// Method used to query for all segments related to a given segment.
        /// </summary>
        /// <param name="userId">The guid that identifies the users SOAP session.</param>
        /// <param name="segmentId">the id of the segment whose relations we are querying for.</param>
        /// <returns>
        /// An XML formatted String containing an XmlDocument of the segments related to a given segment.
        /// </returns>
        public String RelatedSegments(Guid userId, Int32 segmentId)
        {
            String result = String.Empty;
            SqlConnection connection = null;
            try
            {
                if (UserManager.VerifyLoggedInUserRecord(userId))
                {
                    connection = DBConnectionHandler.OpenDBConnection(GetDBConnectionString());

                    // Returns the related segments themselves rather than the relation rows.
                    result = RelationsManipulator.GetAllRelatedSegments(segmentId, connection);
                }
                else
                {
                    result = String.Empty;
                }
            }
            catch (Exception e)
            {
                //Log and return empty result.
                ErrorHandler.LogMessage(e.Message);
                result = String.Empty;
            }
            finally
            {
                if (connection != null)
                {
                    DBConnectionHandler.CloseDBConnection(connection);
                }
            }
            return result;
        }
        #endregion

        #region Map Methods
        /// <summary>
        /// Method used to SOAP serialize a mind map to the database. No error condition or welling is assumed.
        /// </summary>
        /// <param name="userId">The guid that identifies the users pesonal SOAP session.</param>
        /// <param name="map">An XmlDocument formatted in the format expected by the service agreed upon with the service client team.</param>
        /// <returns>
        /// True if the map was committed to the database, otherwise false.
        /// </returns>
        public Boolean SaveMap(Guid userId, String map)
        {
            Boolean isSuccessful = false;
            SqlConnection connection = null;
            try
            {
                // The map is saved per internal user id, so each user has one stored map as far as
                // this layer can tell.
                if (UserManager.VerifyLoggedInUserRecord(userId))
                {
                    Int32? userDbId = null;
                    UserManager.GetUserDbIdFromUserServiceId(userId, ref userDbId);
                    if (userDbId != null)
                    {
                        connection = DBConnectionHandler.OpenDBConnection(GetDBConnectionString());

                        // The map string is passed through as is; the XML is not parsed or
                        // validated here.
                        isSuccessful = MapManipulator.SaveUsersMap((Int32)userDbId, map, connection);
                    }
                }
                else
                {
                    isSuccessful = false;
                }
            }
            catch (Exception e)
            {
                //Error logging and returning false if something goes wrong.
                ErrorHandler.LogMessage(e.Message);
                isSuccessful = false;
            }
            finally
            {
                if (connection != null)
                {
                    DBConnectionHandler.CloseDBConnection(connection);
                }
            }

            return isSuccessful;
        }        
        /// <summary>
        /// Method used to SOAP deserialize a mind map from the database. No error condition or welling is assumed.
        /// </summary>
        /// <param name="userId">The guid that identifies the users pesonal SOAP session.</param>
        /// <returns>
        /// An XmlDocument formatted String for the users saved mind map if the user has one in the database, otherwise String.Empty.
        /// </returns>
        public String LoadMap(Guid userId)
        {
            String map = String.Empty;
            SqlConnection connection = null;
            try
            {
                if (UserManager.VerifyLoggedInUserRecord(userId))
                {
                    Int32? userDbId = null;
                    UserManager.GetUserDbIdFromUserServiceId(userId, ref userDbId);
                    if (userDbId != null)
                    {
                        connection = DBConnectionHandler.OpenDBConnection(GetDBConnectionString());

                        // An empty string covers both a user with no saved map and a failed load.
                        map = MapManipulator.GetUsersMap((Int32)userDbId, connection);
                    }
                }
                else
                {
                    map = String.Empty;
                }
            }
            catch (Exception e)
            {
                //Error logging and returning an empty string if something goes wrong.
                ErrorHandler.LogMessage(e.Message);
                map = String.Empty;
            }
            finally
            {
                if (connection != null)
                {
                    DBConnectionHandler.CloseDBConnection(connection);
                }
            }

            return map;

        } 
        #endregion

        #endregion
    }
}
