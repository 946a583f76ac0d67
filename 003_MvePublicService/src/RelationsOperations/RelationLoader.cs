/*
 * Reads segment relations from the database through stored procedures. Both methods map each row
 * by position: column 0 to segment1Id, 1 to segment2Id, 2 to the relation byte and 3 to Id. A
 * change to either procedure's column order must be mirrored here. LoadRelationFromDatabase
 * returns one Relation or null, and FindRelatedSegmentIdsInDatabase turns every relation touching
 * a segment into a distinct list of the other segments' ids. Caught errors are logged, and the
 * result then looks the same as when no row exists: null for the single load and an empty list for
 * the search.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace MvePublicService.RelationsOperations
{
    internal static class RelationLoader
    {
        #region RelationsOperations

        /// <summary>
        /// Loads a Relation from the database by relation ID
        /// </summary>
        /// <param name="relationId">The ID of the Relation to load</param>
        /// <param name="connection">The SQLConnection to use when performing queries against the DB</param>
        /// <returns>
        /// Returns a Relation with all properties populated from the database, including Id, relation, segment1Id and segment2Id
        /// </returns>
        internal static Relation LoadRelationFromDatabase(int relationId, SqlConnection connection)
        {
            var sqlCommand = new SqlCommand();
            SqlDataReader results = null;
            sqlCommand.CommandTimeout = 60;	// reinstate the default;

            // Stays null when the procedure returns no row, and every catch below resets it to
            // null.
            Relation theRelation = null;

            try
            {
                sqlCommand.Connection = connection;
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandText = "GetRelationById";
                sqlCommand.Parameters.Add("relationId", SqlDbType.Int).Value = relationId;

                results = sqlCommand.ExecuteReader();

                if (results.HasRows)
                {
                    // Only the first row is used; any further rows for the same id are ignored.
                    results.Read();

                    // Column 2 is read with GetByte, so it must be a one-byte integer column; a
                    // result with fewer than four columns raises IndexOutOfRangeException, which
                    // is caught below and yields null.
                    theRelation = new Relation
                    {
                        Id = results.GetInt32(3),
                        relation = results.GetByte(2),
                        segment2Id = results.GetInt32(1),
                        segment1Id = results.GetInt32(0)
                    };
                }
            }
            catch (System.NullReferenceException nullex)
            {
                ErrorHandler.LogMessage(nullex.Message, false);
                theRelation = null;
            }
            catch (SqlException sqlex)
            {
                ErrorHandler.LogMessage(sqlex.Message, false);
                theRelation = null;
            }
            catch (System.InvalidOperationException opex)
            {
                ErrorHandler.LogMessage(opex.Message, false);
                theRelation = null;
            }
            catch (System.IndexOutOfRangeException rangeex)
            {
                ErrorHandler.LogMessage(rangeex.Message, false);
                theRelation = null;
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

            return theRelation;
        }

        /// <summary>
        /// Finds and returns a list of the segmentIds related to the given segmentId
        /// </summary>
        /// <param name="segmentId">The Id of the Segment to find related Segments for</param>
        /// <param name="connection">The SQLConnection to use when performing queries against the DB</param>
        /// <returns>Returns a List of ints, containing the IDs of Segments related to the given segmentId</returns>
        internal static List<int> FindRelatedSegmentIdsInDatabase(int segmentId, SqlConnection connection)
        {
            var sqlCommand = new SqlCommand();
            SqlDataReader results = null;
            sqlCommand.CommandTimeout = 60;	// reinstate the default;

            List<int> relatedIdList = new List<int>();
            // Rows are first collected as Relation objects and reduced to ids only after the
            // reader loop ends.
            List<Relation> segmentRelationList = new List<Relation>();

            try
            {
                sqlCommand.Connection = connection;
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandText = "GetRelatedSegmentsBySegmentId";
                sqlCommand.Parameters.Add("segmentId", SqlDbType.Int).Value = segmentId;

                results = sqlCommand.ExecuteReader();

                if (results.HasRows)
                {
                    while (results.Read())
                    {
                        segmentRelationList.Add(new Relation
                        {
                            Id = results.GetInt32(3),
                            relation = results.GetByte(2),
                            segment2Id = results.GetInt32(1),
                            segment1Id = results.GetInt32(0)
                        });
                        
                    }
                }

                // Keeps the end of each relation that is not the queried segment and skips ids
                // already listed. For segmentId 5 and rows (5,8), (9,5), (8,5) the result is [8,
                // 9]; a row (5,5) adds nothing.
                foreach (var relation in segmentRelationList)
                {
                    // Contains scans the list, which keeps first-seen order at the cost of a
                    // linear check per id.
                    if ((relation.segment1Id != segmentId) && (!relatedIdList.Contains(relation.segment1Id)))
                    {
                        relatedIdList.Add(relation.segment1Id);
                    }
                    if ((relation.segment2Id != segmentId) && (!relatedIdList.Contains(relation.segment2Id)))
                    {
                        relatedIdList.Add(relation.segment2Id);
                    }
                }
            }
            catch (System.NullReferenceException nullex)
            {
                ErrorHandler.LogMessage(nullex.Message, false);
                // Any partial ids gathered before the error are dropped, so the caller receives an
                // empty list rather than null.
                relatedIdList = new List<int>();
            }
            catch (SqlException sqlex)
            {
                ErrorHandler.LogMessage(sqlex.Message, false);
                relatedIdList = new List<int>();
            }
            catch (System.InvalidOperationException opex)
            {
                ErrorHandler.LogMessage(opex.Message, false);
                relatedIdList = new List<int>();
            }
            catch (System.IndexOutOfRangeException rangeex)
            {
                ErrorHandler.LogMessage(rangeex.Message, false);
                relatedIdList = new List<int>();
            }
            finally
            {
                // The command and reader are released here whether the query succeeded, found
                // nothing or failed.
                sqlCommand.Dispose();

                if (results != null)
                {
                    results.Close();
                    results.Dispose();
                }
            }

            return relatedIdList;
        }

        #endregion
    }
}
