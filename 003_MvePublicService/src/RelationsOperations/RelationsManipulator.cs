using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Xml;
using MvePublicService.ClipOperations;
using MvePublicService.IdeBasketOperations;
using MvePublicService.KeywordOperations;

namespace MvePublicService.RelationsOperations
{
    /// <summary>
    /// Both methods always return a well-formed status-0 document. When the database fails, the
    /// returned data is incomplete.
    /// </summary>
    internal static class RelationsManipulator
    {
        #region RelationsOperations

        /// <summary>
        /// Returns an xml representation of all the relations associated with a given Segment
        /// </summary>
        /// <param name="segmentId">The Id of the Segment to find relations for</param>
        /// <param name="connection">The SQLConnection to use when performing queries against the DB</param>
        /// <returns>
        /// Returns an xml representation of all the relations the Segment has
        /// </returns>
        /*
        <response>
            <status>0</status>
            <segment_relations>
                <segment_relation>
                    <id1>segment id</id1>
                    <id2>segment id</id2>
                    <relation>0/1</relation>
                </segment_relation>
                ...
            </segment_relations>
         </response>
         */
        internal static string GetRelationsBySegmentId(int segmentId, SqlConnection connection)
        {
            var sqlCommand = new SqlCommand();
            SqlDataReader results = null;
            sqlCommand.CommandTimeout = 60;	// reinstate the default;

            XmlDocument document = null;
            // The document is created before the try block so that the catch blocks can still
            // serialize it.
            XmlElement dataRootElement = XmlConstructor.FormatResponseDocument(ref document);

            var segmentRelationsElement = document.CreateElement("segment_relations");
            dataRootElement.AppendChild(segmentRelationsElement);

            var responseString = string.Empty;

            try
            {
                sqlCommand.Connection = connection;
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandText = "GetRelationsBySegmentId";
                sqlCommand.Parameters.Add("segmentId", SqlDbType.Int).Value = segmentId;

                results = sqlCommand.ExecuteReader();

                // The document != null check always passes here, because FormatResponseDocument
                // has already created the document.
                if (results.HasRows && document != null)
                {
                    while (results.Read())
                    {
                        var segmentRelationElement = document.CreateElement("segment_relation");
                        segmentRelationsElement.AppendChild(segmentRelationElement);

                        var id1 = results.GetInt32(0);
                        var id2 = results.GetInt32(1);
                        // The relation column is a tinyint, so it is read as a byte and written
                        // out as its number.
                        var relation = results.GetByte(2);

                        var xmlId1 = document.CreateElement("id1");
                        xmlId1.InnerText = id1.ToString();
                        segmentRelationElement.AppendChild(xmlId1);

                        var xmlId2 = document.CreateElement("id2");
                        xmlId2.InnerText = id2.ToString();
                        segmentRelationElement.AppendChild(xmlId2);

                        var xmlRelation = document.CreateElement("relation");
                        xmlRelation.InnerText = relation.ToString();
                        segmentRelationElement.AppendChild(xmlRelation);
                    }
                }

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
        /// Returns an xml representation of all the segments and their data, including keywords, related to the given segmentId
        /// </summary>
        /// <param name="segmentId">The Id of the Segment to populate the xml representation for</param>
        /// <param name="connection">The SQLConnection to use when performing queries against the DB</param>
        /// <returns>
        /// Returns an xml representation of all the segments and their data, including keywords, related to the given segmentId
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
        internal static string GetAllRelatedSegments(int segmentId, SqlConnection connection)
        {
            // Segments that fail to load are skipped. Each segment gets its own "clip" wrapper, so
            // two segments from the same clip produce two clip elements.
            var segmentList = new List<Segment>();

            XmlDocument document = null;
            XmlElement dataRootElement = XmlConstructor.FormatResponseDocument(ref document);

            var segmentsElement = document.CreateElement("segments");
            dataRootElement.AppendChild(segmentsElement);

            var responseString = string.Empty;

            try
            {
                var segmentIds = RelationLoader.FindRelatedSegmentIdsInDatabase(segmentId, connection);

                foreach (var relatedSegmentId in segmentIds)
                {
                    var segment = SegmentLoader.LoadSegmentFromDatabase(relatedSegmentId, connection);
                    if (segment != null)
                    {
                        segmentList.Add(segment);
                    }
                }

                foreach (var segment in segmentList)
                {
                    var clip = ClipLoader.LoadClipFromDatabase(segment.ParentClipId, connection);
                    if (clip != null)
                    {
                        var clipElement = XmlConstructor.AddClipNodeToDocument(document, clip, segmentsElement);
                        // The segment is nested inside the clip element, not placed directly under
                        // "segments".
                        var segmentElement = XmlConstructor.AddSegmentNodeToClip(document, segment, clip.OnAirDate, clipElement);

                        // An empty "keywords" element is still written when the segment has no
                        // keywords.
                        var keywordElement = document.CreateElement("keywords");
                        segmentElement.AppendChild(keywordElement);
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

        #endregion
    }
}
