/*
 * Builds the XML reply for one clip with its segments and their keywords. GetClip loads the clip,
 * then each of its segments, then each segment's keywords, and holds them in a dictionary before
 * writing clip, segment and keyword elements through XmlConstructor. GetClipBySegmentId first
 * reads the segment's parent clip id with a stored procedure and then hands off to GetClip on the
 * same connection. The two report failure differently: GetClip returns a status-1 document, while
 * GetClipBySegmentId returns an empty string when the segment row is missing or one of its caught
 * exceptions occurs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Xml;
using MvePublicService.KeywordOperations;

namespace MvePublicService.ClipOperations
{
    internal static class ClipManipulator
    {
        internal static string GetClip(int clipId, SqlConnection connection)
        {
            var responseString = string.Empty;

            try
            {
                var segmentKeywordsDictionary = new Dictionary<Segment, List<Keyword>>();

                var parentClip = ClipLoader.LoadClipFromDatabase(clipId, connection);

                // A missing clip is turned into an exception so the catch below replaces the whole
                // reply with the status-1 failure document.
                if (parentClip == null)
                {
                    throw new ArgumentNullException("The parentClip is null (not found?)");
                }

                var segments = SegmentLoader.LoadSegmentsForClipFromDatabase(parentClip.Id, connection);

                if (segments != null)
                {
                    foreach (var segment in segments)
                    {
                        var keywordsForSegment = KeywordLoader.LoadKeywordsForSegmentFromDatabase(segment.Id, connection);

                        if (keywordsForSegment != null)
                        {
                            segmentKeywordsDictionary.Add(segment, keywordsForSegment);
                        }
                        else
                        {
                            // Segments with no keywords still get an entry, so they appear in the
                            // output; the Count check below then leaves out their keywords
                            // element.
                            segmentKeywordsDictionary.Add(segment, new List<Keyword>());
                        }
                    }
                }

                XmlDocument document = null;
                XmlElement dataRootElement = XmlConstructor.FormatResponseDocument(ref document);

                var clipElement = XmlConstructor.AddClipNodeToDocument(document, parentClip, dataRootElement);

                foreach (var segmentKeywordPair in segmentKeywordsDictionary)
                {
                    // Each segment element is stamped with the parent clip's on-air date, which
                    // XmlConstructor takes separately from the segment.
                    var segmentElement = XmlConstructor.AddSegmentNodeToClip(document, segmentKeywordPair.Key, parentClip.OnAirDate, clipElement);

                    // An empty keyword list produces no keywords element at all, unlike the search
                    // and relation replies, which add one per segment even when it is empty.
                    if (segmentKeywordPair.Value.Count != 0)
                    {
                        var keywordDataRootElement = document.CreateElement("keywords");
                        segmentElement.AppendChild(keywordDataRootElement);

                        foreach (var keyword in segmentKeywordPair.Value)
                        {
                            XmlConstructor.AddKeywordNodeToSegment(document, keyword, keywordDataRootElement);
                        }
                    }
                }

                responseString = document.OuterXml;
            }
            catch (Exception ex)
            {
                // Each exception inside the try, including the missing-clip case, is logged and
                // answered with a status-1 document instead of being rethrown.
                ErrorHandler.LogMessage(ex.Message, false);
                responseString = XmlConstructor.GetOperationFailedResponseDocument().OuterXml;
            }

            return responseString;
        }

        internal static string GetClipBySegmentId(int segmentId, SqlConnection connection)
        {
            var sqlCommand = new SqlCommand();
            SqlDataReader results = null;
            sqlCommand.CommandTimeout = 60;	// reinstate the default;

            int? clipId = null;

            var responseString = string.Empty;

            try
            {
                sqlCommand.Connection = connection;
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandText = "GetSegmentById";
                sqlCommand.Parameters.Add("segmentId", SqlDbType.Int).Value = segmentId;

                results = sqlCommand.ExecuteReader();

                if (results.HasRows)
                {
                    results.Read();
                    // Only the first row is read, and its second column (index 1) is taken as the
                    // parent clip id.
                    clipId = results.GetInt32(1);
                }

                // The reader is closed before calling GetClip, which runs further commands on the
                // same connection; a SqlConnection normally allows only one open reader at a time.
                sqlCommand.Dispose();
                results.Close();
                results.Dispose();

                var xmlResponseString = string.Empty;

                // No row leaves clipId null, so the method returns the empty string without
                // querying further.
                if (clipId != null)
                {
                    xmlResponseString = GetClip((int)clipId, connection);

                    if (!string.IsNullOrEmpty(xmlResponseString))
                    {
                        responseString = xmlResponseString;
                    }
                }
            }
            catch (System.NullReferenceException nullex)
            {
                ErrorHandler.LogMessage(nullex.Message, false);
                // Callers must treat an empty string as failure here, while GetClip's own errors
                // arrive as a status-1 document.
                responseString = string.Empty;
            }
            catch (SqlException sqlex)
            {
                ErrorHandler.LogMessage(sqlex.Message, false);
                responseString = string.Empty;
            }
            catch (System.InvalidOperationException opex)
            {
                ErrorHandler.LogMessage(opex.Message, false);
                responseString = string.Empty;
            }
            catch (System.IndexOutOfRangeException rangeex)
            {
                ErrorHandler.LogMessage(rangeex.Message, false);
                responseString = string.Empty;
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
    }
}
