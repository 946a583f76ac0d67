using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Xml;

using MvePublicService.ClipOperations;
using MvePublicService.KeywordOperations;

namespace MvePublicService.BookmarkOperations
{
    /// <summary>
    /// Builds a user's bookmark document by chaining several loaders over one open connection. A
    /// partial document is still returned when a step fails.
    /// </summary>
    static class BookmarkManipulator
    {
        /// <summary>
        /// Unlike the original service all bookmarked metadata is derived from the same query as a pair with the associated
        /// parent clip and the child segment, so that we can get all the information for one user in 
        /// a single query as opposed to having to run several for each bookmark.
        /// </summary>

        #region Internal Class Properties And Methods

        #region Query Method
        /// <summary>
        /// Method used to query the database for metadata regarding a user defined bookmark. This method is split into three queries
        /// for gathering the bookmark information from the database. We first get the segments that are bookmarked by the users, then
        /// get the parent clip of every segment so we can return a meaningful XML document, and then finally we query for
        /// each bookmarked segment its associated keywords.
        /// </summary>
        /// <param name="userDbId">The (internal to service) id of the user we are querying for.</param>
        /// <param name="connection">The SqlConnection object to speak to the database.</param>
        /// <returns>
        /// A string containing an XmlDocument filled with nested metadata derived from the results of our queries.
        /// </returns>
        internal static String QueryBookmarksForUser(Int32 userDbId, SqlConnection connection)
        {
            // One command and reader serve the first query only; later lookups go through the
            // loaders, which open their own commands on the same connection.
            SqlCommand command = new SqlCommand();
            SqlDataReader bookmarkReader = null;
            command.CommandTimeout = 60;

            //Lists of our timeline objects that we will fill and eventually turn into XML.
            List<Segment> segmentList = new List<Segment>();
            List<Bookmark> bookmarkList = new List<Bookmark>();

            //An XmlDocument and root node to eventually contain our XML metadata.
            XmlDocument response = null;
            // The document is created before the try so every catch block can still return
            // whatever was built so far.
            XmlElement responseElement = XmlConstructor.FormatResponseDocument(ref response);
            XmlElement allClipsElement = response.CreateElement("clips");
            responseElement.AppendChild(allClipsElement);

            String resultXmlDocument = String.Empty;
            try
            {
                command.Connection = connection;
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "GetBookmarksByUserId";
                command.Parameters.Add("userId", SqlDbType.Int).Value = userDbId;

                bookmarkReader = command.ExecuteReader();

                //If we have rows of data, marshal them into the object.
                if (bookmarkReader.HasRows)
                {
                    // Column order from GetBookmarksByUserId is segmentId, userId, clipId, id;
                    // clipId is read but not stored.
                    while (bookmarkReader.Read())
                    {
                        //segmentId, userId, clipId, id
                        bookmarkList.Add(new Bookmark
                        {
                            Id = bookmarkReader.GetInt32(3),
                            SegmentId = bookmarkReader.GetInt32(0),
                            UserId = bookmarkReader.GetInt32(1)
                        });
                    }
                }

                //The first query is finished, so free the resources.
                command.Dispose();
                // The reader must be closed before the loaders run, since a connection without
                // MARS allows only one open reader at a time. The finally block closes it again,
                // which is harmless.
                bookmarkReader.Close();
                bookmarkReader.Dispose();
                
                //Get the segments associated with our bookmarks.
                foreach (Bookmark bookmark in bookmarkList)
                {
                    // Segments that fail to load return null and are skipped, so a bookmark can
                    // silently drop out of the result.
                    Segment bookmarkedSegment = SegmentLoader.LoadSegmentFromDatabase(bookmark.SegmentId, connection);
                    if (bookmarkedSegment != null)
                    {
                        segmentList.Add(bookmarkedSegment);
                    }
                }

                //For each segment in the bookmarks, we need to get their parent clips.
                foreach (Segment s in segmentList)
                {
                    // Each bookmarked segment gets its own clip element, so two bookmarks in one
                    // clip produce two clip nodes with the same data.
                    Clip parentClip = ClipLoader.LoadClipFromDatabase(s.ParentClipId, connection);
                    if (parentClip != null)
                    {
                        XmlElement clipElement = XmlConstructor.AddClipNodeToDocument(response, parentClip, allClipsElement);

                        //For each segment we need to get its associated keywords.
                        XmlElement newSegmentElement = XmlConstructor.AddSegmentNodeToClip(response, s, parentClip.OnAirDate, clipElement);

                        // The keywords element is added even when no keywords load, so every
                        // segment node has one, possibly empty.
                        XmlElement keywordsElement = response.CreateElement("keywords");
                        newSegmentElement.AppendChild(keywordsElement);

                        List<Keyword> segmentKeywords = KeywordLoader.LoadKeywordsForSegmentFromDatabase(s.Id, connection);
                        if (segmentKeywords != null)
                        {
                            foreach (Keyword k in segmentKeywords)
                            {
                                XmlConstructor.AddKeywordNodeToSegment(response, k, keywordsElement);
                            }
                        }
                        
                        
                    }
                }

                //Final document is in the XmlDocument.
                resultXmlDocument = response.OuterXml;

            }
            catch (NullReferenceException nre)
            {
                //Log error and return the document.
                ErrorHandler.LogMessage(nre.Message, false);
                // Each catch returns the partial document instead of an empty string, so callers
                // may receive XML missing later bookmarks.
                resultXmlDocument = response.OuterXml;
            }
            catch (SqlException se)
            {
                //Log error and return the document.
                ErrorHandler.LogMessage(se.Message, false);
                resultXmlDocument = response.OuterXml;
            }
            catch (InvalidOperationException ioe)
            {
                //Log error and return the document.
                ErrorHandler.LogMessage(ioe.Message, false);
                resultXmlDocument = response.OuterXml;
            }
            catch (IndexOutOfRangeException ioore)
            {
                //Log error.
                ErrorHandler.LogMessage(ioore.Message, false);
                resultXmlDocument = response.OuterXml;
            }
            finally
            {
                //Free our resources.
                command.Dispose();

                if (bookmarkReader != null)
                {
                    bookmarkReader.Close();
                    bookmarkReader.Dispose();
                }
            }

            return resultXmlDocument;
        } 
        #endregion

        #region AddSegment

        /// <summary>
        /// Method to add a new segment to the users bookmark collection.
        /// </summary>
        /// <param name="userDbId">The (internal to service) id of the user we are querying for.</param>
        /// <param name="segmentId">The id of the segment to be added.</param>
        /// <param name="connection">The SqlConnection object to speak to the database.</param>
        /// <returns>
        /// A Boolean, true on success, false on error.
        /// </returns>
        internal static Boolean AddSegmentBookmark(Int32 userDbId, Int32 segmentId, SqlConnection connection)
        {
            // Adds a bookmark through AddBookmarkForSegment; only a procedure return value of 0
            // counts as success.
            SqlCommand command = new SqlCommand();
            command.CommandTimeout = 60;

            Boolean additionIsSuccessful = false;

            try
            {
                command.Connection = connection;
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "AddBookmarkForSegment";
                command.Parameters.Add("userId", SqlDbType.Int).Value = userDbId;
                command.Parameters.Add("segmentId", SqlDbType.Int).Value = segmentId;
                // A ReturnValue parameter gets its value from the procedure's RETURN statement.
                // Its name only has to be unique among the parameters.
                SqlParameter returnValueParameter = new SqlParameter("@RETURN_VALUE", SqlDbType.Int);
                returnValueParameter.Direction = ParameterDirection.ReturnValue;
                command.Parameters.Add(returnValueParameter);

                //We don't need a result we just need to get the return value from the procedure.
                command.ExecuteNonQuery();

                //Return true if we succeeded.
                Int32 returnResult = (Int32)returnValueParameter.Value;
                if (returnResult == 0)
                {
                    additionIsSuccessful = true;
                }
            }
            catch (InvalidOperationException ioe)
            {
                //Log error and return false.
                ErrorHandler.LogMessage(ioe.Message, false);
                additionIsSuccessful = false;
            }
            catch (InvalidCastException ice)
            {
                //Log error and return false.
                ErrorHandler.LogMessage(ice.Message, false);
                additionIsSuccessful = false;
            }
            finally
            {
                //Free our resources.
                command.Dispose();
            }
            return additionIsSuccessful;
        } 
        #endregion

        #region DeleteSegment
        /// <summary>
        /// Method used to delete a segment bookmark from a users collection.
        /// </summary>
        /// <param name="userDbId">The (internal to service) id of the user we are querying for.</param>
        /// <param name="segmentId">The id of the segment to be deleted.</param>
        /// <param name="connection">The SqlConnection object to speak to the database.</param>
        /// <returns>
        /// A Boolean, true for success, false for error.
        /// </returns>
        internal static Boolean DeleteSegmentBookmark(Int32 userDbId, Int32 segmentId, SqlConnection connection)
        {
            // Mirror of AddSegmentBookmark for DeleteBookMarkForSegment, with the same rule that 0
            // means success and the same exception coverage.
            SqlCommand command = new SqlCommand();
            command.CommandTimeout = 60;

            Boolean deletionIsSuccessful = false;

            try
            {
                command.Connection = connection;
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "DeleteBookMarkForSegment";
                command.Parameters.Add("userId", SqlDbType.Int).Value = userDbId;
                command.Parameters.Add("segmentId", SqlDbType.Int).Value = segmentId;
                SqlParameter returnValueParameter = new SqlParameter("@RETURN_VALUE", SqlDbType.Int);
                returnValueParameter.Direction = ParameterDirection.ReturnValue;
                command.Parameters.Add(returnValueParameter);

                //We don't need a result we just need to get the return value from the procedure.
                command.ExecuteNonQuery();

                //Return true if we succeeded.
                Int32 returnResult = (Int32)returnValueParameter.Value;
                if (returnResult == 0)
                {
                    deletionIsSuccessful = true;
                }
            }
            catch (InvalidOperationException ioe)
            {
                //Log error and return false.
                ErrorHandler.LogMessage(ioe.Message, false);
                deletionIsSuccessful = false;
            }
            catch (InvalidCastException ice)
            {
                //Log error and return false.
                ErrorHandler.LogMessage(ice.Message, false);
                deletionIsSuccessful = false;
            }
            finally
            {
                //Free our resources.
                command.Dispose();
            }
            return deletionIsSuccessful;
        }

        #endregion

        #endregion
    }
}
