/*
 * Reads segment rows through stored procedures on an open SqlConnection the caller supplies, and
 * maps each row to a Segment by column position. Both methods work the same way: build a
 * stored-procedure command with a 60-second timeout, run a reader, map the rows, and if one of
 * four caught exception types occurs, log it through ErrorHandler.LogMessage and return null. The
 * connection is never opened or closed here, so the caller owns its lifetime. A null result can
 * mean either that nothing matched or that a failure was logged, and the caller cannot tell which.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Data;

namespace MvePublicService.ClipOperations
{
    /// <summary>
    /// Provides methods to retrieve segment objects from the database.
    /// </summary>
    static class SegmentLoader
    { 
        #region methods : internal

        /// <summary>
        /// Finds a Segment based on the segment Id in the database and returns it.
        /// </summary>
        /// <param name="segmentId">The Segment id to search for</param>
        /// <param name="connection">An open connection to the database</param>
        /// <returns>Returns the segment if it is found in the database, null otherwise</returns>
        internal static Segment LoadSegmentFromDatabase(int segmentId, SqlConnection connection)
        {
            // The command is created outside the try so the finally block can dispose of it on
            // every path.
            SqlCommand command = new SqlCommand();
            // This stays null if the failure happens before ExecuteReader returns, which the
            // finally block checks.
            SqlDataReader reader = null;
            // This allows 60 seconds instead of the SqlCommand default of 30 before a timeout
            // SqlException is raised.
            command.CommandTimeout = 60;
            Segment loadedSegment = null;

            try
            {
                // Assigning the connection does not open it; a closed or null connection makes
                // ExecuteReader throw InvalidOperationException, which becomes a null result
                // below.
                command.Connection = connection;

                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "GetSegmentById";
                command.Parameters.Add("segmentId", SqlDbType.Int).Value = segmentId;

                reader = command.ExecuteReader();
                // HasRows guards the single Read, so an id with no match leaves the result null
                // instead of failing on GetInt32.
                if (reader.HasRows)
                {
                    // Only the first row is mapped; any further rows from the procedure are
                    // ignored.
                    reader.Read();
                    // Columns are read by position: 0 id, 1 parent clip, 2 title, 3 description, 4
                    // start second, 5 end second, 7 thumbnail URL and 8 on-air date. Ordinal 6 is
                    // not read, and AccessNum is always -1 here.
                    loadedSegment = new Segment()
                    {
                        Id = reader.GetInt32(0),
                        ParentClipId = reader.GetInt32(1),
                        Title = reader.GetString(2),
                        Description = reader.GetString(3),
                        StartSecond = reader.GetInt32(4),
                        EndSecond = reader.GetInt32(5),
                        AccessNum = -1,
                        ThumbUrl = reader.GetString(7),
                        OnAirDate = reader.GetDateTime(8)
                    };
                }
            }
            catch (NullReferenceException ex)
            {
                // The exception is logged and not rethrown, so the caller only sees null.
                ErrorHandler.LogMessage(ex.Message, false);
                loadedSegment = null;
            }
            catch (SqlException ex)
            {
                // This covers server-side errors such as an unknown procedure or a timeout after
                // 60 seconds.
                ErrorHandler.LogMessage(ex.Message, false);
                loadedSegment = null;
            }
            catch (InvalidOperationException ex)
            {
                // This is raised, for example, by a closed connection or by another reader still
                // open on the same connection.
                ErrorHandler.LogMessage(ex.Message, false);
                loadedSegment = null;
            }
            catch (IndexOutOfRangeException ex)
            {
                // This is raised when the result has too few columns; with only 8 columns,
                // GetDateTime(8) fails here.
                ErrorHandler.LogMessage(ex.Message, false);
                loadedSegment = null;
            }
            finally
            {
                command.Dispose();
                // If reader is null, ExecuteReader never returned, so there is nothing to close.
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
            }

            return loadedSegment;
        }

        /// <summary>
        /// Finds Segments based on the clip Id in the database and returns a List containing all matching segments.
        /// </summary>
        /// <param name="clipId">The clip Id to search for</param>
        /// <param name="connection">An open connection to the database</param>
        /// <returns>Returns a List of the segments if they are found in the database, null otherwise</returns>
        internal static List<Segment> LoadSegmentsForClipFromDatabase(int clipId, SqlConnection connection)
        {
            SqlCommand command = new SqlCommand();
            SqlDataReader reader = null;
            command.CommandTimeout = 60;
            // This stays null when no segments match, so an empty list is never returned.
            List<Segment> loadedSegments = null;

            try
            {
                command.Connection = connection;

                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "GetSegmentsByClipId";
                command.Parameters.Add("clipId", SqlDbType.Int).Value = clipId;

                reader = command.ExecuteReader();
                if (reader.HasRows)
                {
                    // The list is created only after HasRows confirms at least one row, which
                    // means a non-null result always has one or more elements.
                    loadedSegments = new List<Segment>();

                    // Each row adds one Segment in the order the procedure returns them; three
                    // rows give a three-element list.
                    while (reader.Read())
                    {
                        loadedSegments.Add(new Segment()
                        {
                            Id = reader.GetInt32(0),
                            ParentClipId = reader.GetInt32(1),
                            Title = reader.GetString(2),
                            Description = reader.GetString(3),
                            StartSecond = reader.GetInt32(4),
                            EndSecond = reader.GetInt32(5),
                            AccessNum = -1,
                            ThumbUrl = reader.GetString(7),
                            OnAirDate = reader.GetDateTime(8)
                        });
                    }
                }
            }
            catch (NullReferenceException ex)
            {
                // A failure after some rows were added throws away the partial list and returns
                // null.
                ErrorHandler.LogMessage(ex.Message, false);
                loadedSegments = null;
            }
            catch (SqlException ex)
            {
                ErrorHandler.LogMessage(ex.Message, false);
                loadedSegments = null;
            }
            catch (InvalidOperationException ex)
            {
                ErrorHandler.LogMessage(ex.Message, false);
                loadedSegments = null;
            }
            catch (IndexOutOfRangeException ex)
            {
                ErrorHandler.LogMessage(ex.Message, false);
                loadedSegments = null;
            }
            finally
            {
                // The connection stays open for the caller, who may run further lookups on it.
                command.Dispose();
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
            }

            return loadedSegments;
        }

        #endregion
    }
}
