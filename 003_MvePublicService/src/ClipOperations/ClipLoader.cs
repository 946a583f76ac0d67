using System;
using System.Data;
using System.Data.SqlClient;

namespace MvePublicService.ClipOperations
{
    /// <summary>
    /// Loads one clip row by id through the GetClip stored procedure; failures are logged and
    /// turned into a null return rather than thrown.
    /// </summary>
    static class ClipLoader
    {
        #region Internal Class Methods

        /// <summary>
        /// Method used to load a clip from the database.
        /// </summary>
        /// <param name="clipId">The id of the clip to be retrieved from the database.</param>
        /// <param name="connection">The connection object used to access the database.</param>
        /// <returns>
        /// A Clip object contianing the metadata for the clip, or null if an error occurs.
        /// </returns>
        internal static Clip LoadClipFromDatabase(Int32 clipId, SqlConnection connection)
        {
           // The command is created outside the try so the finally block can always dispose it,
           // even when setup fails.
           SqlCommand command = new SqlCommand();
           SqlDataReader clipReader = null;
           command.CommandTimeout = 60;

           Clip clipResultObject = null;
           
           try
           {
               command.Connection = connection;
               command.CommandType = CommandType.StoredProcedure;
               command.CommandText = "GetClip";
               command.Parameters.Add("clipId", SqlDbType.Int).Value = clipId;

               // Only the first row is read; any further rows the procedure returns are ignored.
               clipReader = command.ExecuteReader();

               //If we have rows of data, marshal them into the object.
               if (clipReader.HasRows)
               {
                   clipReader.Read();
                   //id, title, author, totalTime, onAirDate, url
                   clipResultObject = new Clip();
                   // Column order is fixed by the procedure: id, title, author, totalTime,
                   // onAirDate, url. A database NULL in any of these raises SqlNullValueException,
                   // which is not one of the caught types, so it reaches the caller.
                   clipResultObject.Id = clipReader.GetInt32(0);
                   clipResultObject.Title = clipReader.GetString(1);
                   clipResultObject.Author = clipReader.GetString(2);
                   clipResultObject.TotalTime = clipReader.GetInt32(3);
                   clipResultObject.OnAirDate = clipReader.GetDateTime(4);
                   clipResultObject.Url = clipReader.GetString(5);
               }
           }
           catch (NullReferenceException nre)
           {
               //We don't need to actually handle this as we are just going to return null if we find a null reference.
               //This is reasonable as most likely clips will be found.
               ErrorHandler.LogMessage(nre.Message, false);
               clipResultObject = null;
           }
           catch (SqlException se)
           {
               //We should log this error to our error logging system, but return null if there was an error.
               ErrorHandler.LogMessage(se.Message, false);
               clipResultObject = null;
           }
           catch (InvalidOperationException ioe)
           {
               ErrorHandler.LogMessage(ioe.Message, false);
               clipResultObject = null;
           }
           catch (IndexOutOfRangeException ioore)
           {
               ErrorHandler.LogMessage(ioore.Message, false);
               clipResultObject = null;
           }
           finally
           {
               //Free our resources.
               command.Dispose();

               // The reader stays null when ExecuteReader throws, so the check keeps the finally
               // block from raising a second exception.
               if (clipReader != null)
               {
                   clipReader.Close();
                   clipReader.Dispose();
               }
           }
           
            // Null means either no row matched or one of the caught exceptions happened; callers
            // cannot tell which.
            return clipResultObject;
        }
        
        #endregion
    }
}
