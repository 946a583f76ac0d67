/*
 * Looks up the ids of segments whose keywords match a search string for a given user by running a
 * stored procedure and collecting its first column. It returns an empty list when nothing matches
 * and null when one of the caught exceptions occurs, so callers see different values for no result
 * and for failure.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using MvePublicService.KeywordOperations;

namespace MvePublicService.ClipOperations
{
    internal static class SearchOperations
    {
        internal static List<int> SearchSegmentIdsByKeyword(int userDbId, string keyword, SqlConnection connection)
        {
            var sqlCommand = new SqlCommand();
            SqlDataReader results = null;
            sqlCommand.CommandTimeout = 60;	// reinstate the default;

            List<int> segmentIdList = new List<int>();

            try
            {
                sqlCommand.Connection = connection;
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandText = "GetSegmentIdsByKeyword";
                // The parameter is sized to 64 characters; QuerySegmentByKeyword rejects longer
                // search strings before calling here.
                sqlCommand.Parameters.Add("keyword", SqlDbType.VarChar, 64).Value = keyword;
                sqlCommand.Parameters.Add("userId", SqlDbType.Int).Value = userDbId;

                results = sqlCommand.ExecuteReader();

                if (results.HasRows)
                {
                    while (results.Read())
                    {
                        // Ids are kept in the order and multiplicity in which the procedure
                        // returns them.
                        segmentIdList.Add(results.GetInt32(0));
                    }
                }
            }
            catch (System.NullReferenceException nullex)
            {
                ErrorHandler.LogMessage(nullex.Message, false);
                // Null marks failure; QuerySegmentByKeyword iterates the result directly, so a
                // null makes its own handler return the empty segments reply.
                segmentIdList = null;
            }
            catch (SqlException sqlex)
            {
                ErrorHandler.LogMessage(sqlex.Message, false);
                segmentIdList = null;
            }
            catch (System.InvalidOperationException opex)
            {
                ErrorHandler.LogMessage(opex.Message, false);
                segmentIdList = null;
            }
            catch (System.IndexOutOfRangeException rangeex)
            {
                ErrorHandler.LogMessage(rangeex.Message, false);
                segmentIdList = null;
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

            return segmentIdList;
        }
    }
}
