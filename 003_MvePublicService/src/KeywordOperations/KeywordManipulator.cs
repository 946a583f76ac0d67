using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Xml;
using MvePublicService.ClipOperations;
using MvePublicService.IdeBasketOperations;

namespace MvePublicService.KeywordOperations
{
    internal static class KeywordManipulator
    {
        #region Keyword Operations

        /// <summary>
        /// Queries the database for segments that have the keywordToMatch contained in one of its keywords
        /// </summary>
        /// <param name="userDbId">The user performing the search</param>
        /// <param name="keywordToMatch">The keyword to match against</param>
        /// <param name="connection">The SQLConnection to use when performing queries against the DB</param>
        /// <returns>
        /// Returns an xml representation of all the clips and nested segments and their data, including keywords,
        /// matching the given keyword.
        /// </returns>
        /*
        <response>
            <status>0</status>
            <segments>
                <clip>
                    <id>0</id>
                    <title>clip title</title>
                    <author>clip author</author>
                    <totaltime>0</totaltime>
                    <url>clip URL</url>
                    <onair_date>0000-00-00 00:00:00</onair_date>
                    <segment>
                        <id>0</id>
                        <clip_id>0</clip_id>
                        <title>segment title</title>
                        <description>description</description>
                        <onair_date>0000-00-00 00:00:00</onair_date>
                        <start_time>0</start_time>
                        <end_time>0</end_time>
                        <thumb_url>thumbnail URL</thumb_url>
                        <keywords>
                            <keyword>
                                <id>0</id>
                                <segment_id>0</segment_id>
                                <keyword>keyword 1</keyword>
                            </keyword>
                            ...
                        </keywords>
                    </segment>
                </clip>
             </segments>
        </response>
        */
        internal static string QuerySegmentByKeyword(int userDbId, string keywordToMatch, SqlConnection connection)
        {
            // The document is created outside the try block so that every path, including errors,
            // returns a status-0 document.
            XmlDocument document = null;
            XmlElement dataRootElement = XmlConstructor.FormatResponseDocument(ref document);

            var segmentsElement = document.CreateElement("segments");
            dataRootElement.AppendChild(segmentsElement);

            var responseString = string.Empty;

            try
            {
                // Search text longer than 64 characters is rejected. The thrown exception is
                // caught below and an empty "segments" result is returned. A null keywordToMatch
                // fails the same way.
                if (keywordToMatch.Length > 64)
                {
                    throw new ArgumentException("Search string is too long. Max characters is 64.");
                }

                var segmentList = new List<Segment>();

                // This returns null on a database error. The foreach then throws
                // NullReferenceException, which is caught and yields the empty result.
                var segmentIds = SearchOperations.SearchSegmentIdsByKeyword(userDbId, keywordToMatch, connection);

                foreach (var segmentId in segmentIds)
                {
                    var segment = SegmentLoader.LoadSegmentFromDatabase(segmentId, connection);
                    if (segment != null)
                    {
                        segmentList.Add(segment);
                    }
                }

                // Each matching segment gets its own "clip" wrapper, so clips repeat when several
                // of their segments match.
                foreach (var segment in segmentList)
                {
                    var clip = ClipLoader.LoadClipFromDatabase(segment.ParentClipId, connection);
                    if (clip != null)
                    {
                        var dataClipElement = XmlConstructor.AddClipNodeToDocument(document, clip, segmentsElement);
                        var dataSegmentElement = XmlConstructor.AddSegmentNodeToClip(document, segment, clip.OnAirDate, dataClipElement);

                        var keywordElement = document.CreateElement("keywords");
                        dataSegmentElement.AppendChild(keywordElement);
                        var keywordList = KeywordLoader.LoadKeywordsForSegmentFromDatabase(segment.Id, connection);
                        if (keywordList != null)
                        {
                            foreach (var keyword in keywordList)
                            {
                                XmlConstructor.AddKeywordNodeToSegment(document, keyword, keywordElement);
                            }
                        }
                    }
                }

                responseString = document.OuterXml;
            }
            catch (Exception ex)
            {
                ErrorHandler.LogMessage(ex.Message, false);
                responseString = document.OuterXml;
            }

            return responseString;
        }

        /// <summary>
        /// Queries the database and returns an xml representation of all (manually added) keyword for the User
        /// </summary>
        /// <param name="userDbId">The user performing the search operation</param>
        /// <param name="connection">The SQLConnection to use when performing queries against the DB</param>
        /// <returns>Returns an xml representation of all the User's keywords</returns>
        /*
        <response>
            <status>0</status>
            <keywords>
                <keyword>
                    <id>0</id>
                    <keyword>keyword</keyword>
                </keyword>
                ...
            </keywords>
        </reponse>
        */
        internal static string QueryKeywordsForUser(int userDbId, SqlConnection connection)
        {
            var sqlCommand = new SqlCommand();
            SqlDataReader results = null;
            sqlCommand.CommandTimeout = 60;	// reinstate the default;

            XmlDocument document = null;
            XmlElement dataRootElement = XmlConstructor.FormatResponseDocument(ref document);

            var keywordsElement = document.CreateElement("keywords");
            dataRootElement.AppendChild(keywordsElement);

            var responseString = string.Empty;

            try
            {
                sqlCommand.Connection = connection;
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandText = "GetKeywordsByUserId";
                sqlCommand.Parameters.Add("userId", SqlDbType.Int).Value = userDbId;

                results = sqlCommand.ExecuteReader();

                if (results.HasRows && document != null)
                {
                    while (results.Read())
                    {
                        var keywordElement = document.CreateElement("keyword");
                        keywordsElement.AppendChild(keywordElement);

                        var keywordId = results.GetInt32(0);
                        // Column 4 holds the keyword text. Ordinals must follow the stored
                        // procedure's column order.
                        var keywordString = results.GetString(4);

                        var xmlKeywordId = document.CreateElement("id");
                        xmlKeywordId.InnerText = keywordId.ToString();
                        keywordElement.AppendChild(xmlKeywordId);

                        var xmlKeyword = document.CreateElement("keyword");
                        xmlKeyword.InnerText = keywordString;
                        keywordElement.AppendChild(xmlKeyword);
                    }
                }

                responseString = document.OuterXml;
            }
            catch (System.NullReferenceException nullex)
            {
                ErrorHandler.LogMessage(nullex.Message, false);
                responseString = document.OuterXml;
            }
            catch (SqlException sqlex)
            {
                ErrorHandler.LogMessage(sqlex.Message, false);
                responseString = document.OuterXml;
            }
            catch (System.InvalidOperationException opex)
            {
                ErrorHandler.LogMessage(opex.Message, false);
                responseString = document.OuterXml;
            }
            catch (System.IndexOutOfRangeException rangeex)
            {
                ErrorHandler.LogMessage(rangeex.Message, false);
                responseString = document.OuterXml;
            }
            finally
            {
                sqlCommand.Dispose();

                if (results != null)
                {
                    results.Close();
                    results.Dispose();
                }
            }

            return responseString;
        }

        /// <summary>
        /// Adds a new keyword to a Segment in the database
        /// </summary>
        /// <param name="userDbId">Id of the User that would like to add the new keyowrd</param>
        /// <param name="segmentId">The ID of the Segment to add the keyword to</param>
        /// <param name="keyword">The keyword to add to the Segment</param>
        /// <param name="connection">The SQLConnection to use when performing queries against the DB</param>
        /// <returns>True/False, based upon whether the insert was successful or not</returns>
        internal static bool AddKeywordToSegment(int userDbId, int segmentId, string keyword, SqlConnection connection)
        {
            var sqlCommand = new SqlCommand();
            sqlCommand.CommandTimeout = 60;	// reinstate the default;

            bool keywordAdded = false;

            try
            {
                // A keyword longer than the 64-character parameter is refused, not cut to fit.
                if (keyword.Length > 64)
                {
                    return false;
                }
                sqlCommand.Connection = connection;
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandText = "AddSegmentKeyword";
                sqlCommand.Parameters.Add("userId", SqlDbType.Int).Value = userDbId;
                sqlCommand.Parameters.Add("segmentId", SqlDbType.Int).Value = segmentId;
                sqlCommand.Parameters.Add("keyword", SqlDbType.VarChar, 64).Value = keyword;

                // Success is signalled only by a return value of 0 from the procedure.
                // SqlException is not caught here and propagates.
                SqlParameter sqlParam = new SqlParameter("@RETURN_VALUE", SqlDbType.Int);
                sqlParam.Direction = ParameterDirection.ReturnValue;
                sqlCommand.Parameters.Add(sqlParam);

                sqlCommand.ExecuteNonQuery();

                int result = (int)sqlParam.Value;

                if (result == 0)
                {
                    keywordAdded = true;
                }
            }
            catch (System.InvalidOperationException opex)
            {
                ErrorHandler.LogMessage(opex.Message, false);
                keywordAdded = false;
            }
            catch (System.InvalidCastException castex)
            {
                ErrorHandler.LogMessage(castex.Message, false);
                keywordAdded = false;
            }
            finally
            {
                sqlCommand.Dispose();
            }

            return keywordAdded;
        }

        /// <summary>
        /// Deletes a given keyword from a given Segment (Id), provided that it was manually added/created by the User
        /// </summary>
        /// <param name="userDbId">The User performing the manual delete</param>
        /// <param name="keywordId">The Id of the Keyword to delete</param>
        /// <param name="connection">The SQLConnection to use when performing queries against the DB</param>
        /// <returns>True/False, based upon whether the delete was successful or not</returns>
        internal static bool DeleteKeywordById(int userDbId, int keywordId, SqlConnection connection)
        {
            var sqlCommand = new SqlCommand();
            sqlCommand.CommandTimeout = 60;	// reinstate the default;

            bool keywordDeleted = false;

            try
            {
                sqlCommand.Connection = connection;
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandText = "DeleteSegmentKeyword";
                sqlCommand.Parameters.Add("userId", SqlDbType.Int).Value = userDbId;
                sqlCommand.Parameters.Add("keywordId", SqlDbType.Int).Value = keywordId;

                SqlParameter sqlParam = new SqlParameter("@RETURN_VALUE", SqlDbType.Int);
                sqlParam.Direction = ParameterDirection.ReturnValue;
                sqlCommand.Parameters.Add(sqlParam);

                sqlCommand.ExecuteNonQuery();

                // The procedure's return value is what decides success, for example when the
                // keyword was not added by this user. Any nonzero value gives false.
                int result = (int)sqlParam.Value;

                if (result == 0)
                {
                    keywordDeleted = true;
                }
            }
            catch (System.InvalidOperationException opex)
            {
                ErrorHandler.LogMessage(opex.Message, false);
                keywordDeleted = false;
            }
            catch (System.InvalidCastException castex)
            {
                ErrorHandler.LogMessage(castex.Message, false);
                keywordDeleted = false;
            }
            finally
            {
                sqlCommand.Dispose();
            }

            return keywordDeleted;
        }

        #endregion
    }
}
