using System;
using System.Data.SqlClient;

namespace MvePublicService
{
    /// <summary>
    /// Opens and closes SQL Server connections and logs failures. Unlike the loaders, it rethrows
    /// so the service layer decides the response.
    /// </summary>
    static class DBConnectionHandler
    {
        #region Internal Class Methods

        /// <summary>
        /// A utility method to open a connection to a database.
        /// </summary>
        /// <param name="connectionString">The string we can use to gain access to the database.</param>
        /// <returns>
        /// A SqlConnection object representing the database connection.
        /// </returns>
        internal static SqlConnection OpenDBConnection(String connectionString)
        {
            try
            {
                SqlConnection cn = new SqlConnection(connectionString);
                cn.Open();
                return cn;
            }
            catch (InvalidOperationException ioe)
            {
                //Log error and throw.
                ErrorHandler.LogMessage(ioe.Message, false);
                // A bare throw keeps the original stack trace while still logging at this level.
                throw;
            }
            catch(SqlException se)
            {
                //Log error and throw.
                ErrorHandler.LogMessage(se.Message, false);
                throw ;
            }
        }

        internal static void CloseDBConnection(SqlConnection connection)
        {
            try
            {
                // Close followed by Dispose; callers pass null connections only if they skip the
                // call, as the service methods do with their null check.
                connection.Close();
                connection.Dispose();
            }
            catch (SqlException se)
            {
                //Log error and throw.
                ErrorHandler.LogMessage(se.Message, false);
                throw;
            }
        }
        
        #endregion
    }
}
