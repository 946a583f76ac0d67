/*
 * Reads keyword rows through stored procedures on an open SqlConnection the caller supplies, and
 * maps them to Keyword objects by column position. The single-id lookup and the per-segment lookup
 * share the same steps: a stored-procedure command with a 60-second timeout, a reader, row
 * mapping, and, for four caught exception types, a log entry through ErrorHandler.LogMessage
 * followed by a null result. The caller owns the connection; the command and reader are released
 * in finally. Null means either no rows or a logged failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Data;

namespace MvePublicService.KeywordOperations
{
    /// <summary>
    /// Provides methods to retrieve keyword objects from the database.
    /// </summary>
    static class KeywordLoader
    {
        #region methods : internal

        /// <summary>
        /// Finds a Keyword based on the keyword Id in the database and returns it.
        /// </summary>
        /// <param name="keywordId">The Keyword id to search for</param>
        /// <param name="connection">An open connection to the database</param>
        /// <returns>Returns the keyword if it is found in the database, null otherwise</returns>
        internal static Keyword LoadKeywordFromDatabase(int keywordId, SqlConnection connection)
        {
            // The command is created before the try so that finally can dispose of it on every
            // path.
            SqlCommand command = new SqlCommand();
            // This remains null when the failure comes before ExecuteReader returns.
            SqlDataReader reader = null;
            command.CommandTimeout = 60;
            Keyword loadedKeyword = null;

            try
            {
                // The connection must already be open; otherwise ExecuteReader throws
                // InvalidOperationException, which the catch turns into null.
                command.Connection = connection;

                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "GetKeywordById";
                command.Parameters.Add("keywordId", SqlDbType.Int).Value = keywordId;

                reader = command.ExecuteReader();
                if (reader.HasRows)
                {
                    // Each row overwrites loadedKeyword, so if the procedure returns several rows,
                    // the last one is returned.
                    while (reader.Read())
                    {
                        // Columns are read by position: 0 id, 2 segment id, 3 user id and 4
                        // keyword text. Ordinal 1 is not read, and ClipId is always -1. A NULL
                        // user id becomes -1, so a keyword with no user loads with UserId -1.
                        loadedKeyword = new Keyword()
                        {
                            id = reader.GetInt32(0),
                            ClipId = -1,
                            SegmentId = reader.GetInt32(2),
                            UserId = reader.IsDBNull(3) ? -1 : reader.GetInt32(3),
                            KeywordString = reader.GetString(4)
                        };
                    }
                }
            }
            catch (NullReferenceException ex)
            {
                // The exception is logged and swallowed, so the caller only sees null.
                ErrorHandler.LogMessage(ex.Message, false);
                loadedKeyword = null;
            }
            catch (SqlException ex)
            {
                ErrorHandler.LogMessage(ex.Message, false);
                loadedKeyword = null;
            }
            catch (InvalidOperationException ex)
            {
                ErrorHandler.LogMessage(ex.Message, false);
                loadedKeyword = null;
            }
            catch (IndexOutOfRangeException ex)
            {
                // This is raised if the result has fewer than five columns, for example when
                // GetString(4) finds only four.
                ErrorHandler.LogMessage(ex.Message, false);
                loadedKeyword = null;
            }
            finally
            {
                command.Dispose();
                // If reader is null, ExecuteReader never returned a reader to close.
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
            }

            return loadedKeyword;
        }

        /// <summary>
        /// Finds Keywords based on the Segment id and returns all related Keywords in a List.
        /// </summary>
        /// <param name="segmentId">The Segment id to search for</param>
        /// <param name="connection">An open connection to the database</param>
        /// <returns>Returns a List of Keywords if they are found in the database, null otherwise</returns>
        internal static List<Keyword> LoadKeywordsForSegmentFromDatabase(int segmentId, SqlConnection connection)
        {
            SqlCommand command = new SqlCommand();
            SqlDataReader reader = null;
            command.CommandTimeout = 60;
            // This stays null when the segment has no keywords, so an empty list is never
            // returned.
            List<Keyword> loadedKeywords = null;

            try
            {
                command.Connection = connection;

                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "GetAllKeywordsForSegment";
                // This parameter name starts with a capital letter, unlike the other lookups; it
                // has to match the procedure's parameter.
                command.Parameters.Add("SegmentId", SqlDbType.Int).Value = segmentId;

                reader = command.ExecuteReader();
                if (reader.HasRows)
                {
                    // The list is created only after HasRows confirms data, so a non-null result
                    // holds at least one keyword.
                    loadedKeywords = new List<Keyword>();

                    while (reader.Read())
                    {
                        Keyword loadedKeyword = new Keyword()
                        {
                            id = reader.GetInt32(0),
                            ClipId = -1,
                            SegmentId = reader.GetInt32(2),
                            UserId = reader.IsDBNull(3) ? -1 : reader.GetInt32(3),
                            KeywordString = reader.GetString(4)
                        };
                        // Keywords are appended in the order the procedure returns them; two rows
                        // give a two-element list.
                        loadedKeywords.Add(loadedKeyword);
                    }
                }
            }
            catch (NullReferenceException ex)
            {
                // Any failure, even partway through the rows, discards the partial list and
                // returns null.
                ErrorHandler.LogMessage(ex.Message, false);
                loadedKeywords = null;
            }
            catch (SqlException ex)
            {
                ErrorHandler.LogMessage(ex.Message, false);
                loadedKeywords = null;
            }
            catch (InvalidOperationException ex)
            {
                ErrorHandler.LogMessage(ex.Message, false);
                loadedKeywords = null;
            }
            catch (IndexOutOfRangeException ex)
            {
                ErrorHandler.LogMessage(ex.Message, false);
                loadedKeywords = null;
            }
            finally
            {
                // The connection is left open so the caller can reuse it.
                command.Dispose();
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
            }

            return loadedKeywords;
        }
        #endregion
    }
}
