using System;
using System.Data;
using System.Data.SqlClient;

namespace MvePublicService.MapOperations
{
    /// <summary>
    /// Stores and loads each user's mind map as one XML text value through stored procedures.
    /// </summary>
    static class MapManipulator
    {
        /// <summary>
        /// Methods used to serialize or deserialize the &lt;map/&gt; 
        /// for the Conceptual-Map Applet mapJS. Also the schema was updated.
        /// </summary>

        #region Internal Class Methods
        #region GetUsersMap Method
        /// <summary>
        /// Method used to load a users mind map from the database.
        /// </summary>
        /// <param name="userDbId">The (internal) id of the user to load the map for.</param>
        /// <param name="connection">The SqlConnection object to speak to the database.</param>
        /// <returns>
        /// A string containing an XML serialized string containing the users map. If there is an error condition or the operation otherwise fails
        /// an empty string (String.Empty) is returned.
        /// </returns>
        internal static String GetUsersMap(Int32 userDbId, SqlConnection connection)
        {
            SqlCommand command = new SqlCommand();
            SqlDataReader mapReader = null;
            command.CommandTimeout = 60;

            String map = String.Empty;
            try
            {
                command.Connection = connection;
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "GetMap";
                command.Parameters.Add("userId", SqlDbType.Int).Value = userDbId;

                // Only the first row's first column is used; if the procedure returns several
                // maps, the first one is taken.
                mapReader = command.ExecuteReader();

                //If we have rows of data, marshal them into the object.
                if (mapReader.HasRows)
                {
                    mapReader.Read();
                    //map
                    map = mapReader.GetString(0);
                }
            }
            catch (NullReferenceException nre)
            {
                //Log and return empty string if the map has never been saved.
                ErrorHandler.LogMessage(nre.Message, false);
                map = String.Empty;
            }
            catch (SqlException se)
            {
                //Log and return empty string.
                ErrorHandler.LogMessage(se.Message, false);
                map = String.Empty;
            }
            catch (InvalidOperationException ioe)
            {
                //Log and return empty string.
                ErrorHandler.LogMessage(ioe.Message, false);
                map = String.Empty;
            }
            catch (IndexOutOfRangeException ioore)
            {
                //Log and return empty string.
                ErrorHandler.LogMessage(ioore.Message, false);
                map = String.Empty;
            }
            finally
            {
                //Free our resources.
                command.Dispose();

                // The reader is null when ExecuteReader threw, so this check avoids a second
                // exception.
                if (mapReader != null)
                {
                    mapReader.Close();
                    mapReader.Dispose();
                }
            }
            return map;
        }
        #endregion

        #region SaveUsersMap

        /// <summary>
        /// Method used to serialize a mind map to the database.
        /// </summary>
        /// <param name="userDbId">The (internal) id of the user to save the map for.</param>
        /// <param name="map">Xml String representing the users map in the form of;
        /// (using C# escaping for uniform readium).
        /// 
        ///<map>
        ///    <group class=\"parent\" id=\"9\" refos=\"\">
        ///        <top>498</top>
        ///        <left>306</left>
        ///        <width>248</width>
        ///        <height>154</height>
        ///        <title>parent</title>
        ///        <type>parent</type>
        ///        <tag>none</tag>
        ///        <segmentid>23</segmentid>
        ///        <segmentelements></segmentelements>
        ///        <attachmentfiles></attachmentfiles>
        ///        <attachmentclasses></attachmentclasses>
        ///        <linkedto></linkedto>
        ///        <description></description>
        ///        <virtualwall></virtualwall>
        ///        <globalx>522</globalx>
        ///        <globaly>534</globaly>
        ///        <linkcolor></linkcolor>
        ///        <imagenumber>0</imagenumber>
        ///        <textcolor>FFFFFF</textcolor>
        ///        <backcolor>6FA8FF</backcolor>
        ///        <bordercolor>000000</bordercolor>
        ///        <xoffset>0</xoffset>
        ///        <yoffset>0</yoffset>
        ///        <orgtop>0</orgtop>
        ///        <orgleft>0</orgleft>
        ///        <orgwidth>0</orgwidth>
        ///        <orgheight>0</orgheight>
        ///        <realwidth>192</realwidth>
        ///        <realheight>154</realheight>
        ///        <orgglobalx>0</orgglobalx>
        ///        <orgglobaly>0</orgglobaly>
        ///        <refosposx>0</refosposx>
        ///        <refosposy>0</refosposy>
        ///        <refoseltop>0</refoseltop>
        ///        <refoselleft>0</refoselleft>
        ///        <refoselwidth>0</refoselwidth>
        ///        <refoselheight>0</refoselheight>
        ///        <thumnailurl></thumnailurl>
        ///        <orgbackcolor>0</orgbackcolor>
        ///        <orgbordercolor>0</orgbordercolor>
        ///        <orgfontsize>0</orgfontsize>
        ///        <orgbold>0</orgbold>
        ///        <orgitalic>0</orgitalic>
        ///        <orgalignment>0</orgalignment>
        ///        <elementcolor>
        ///            <color>
        ///                <r>50</r>
        ///                <g>100</g>
        ///                <b>200</b>
        ///                <a>50</a>
        ///            </color>
        ///            <color>
        ///                <r>0</r>
        ///                <g>0</g>
        ///                <b>0</b>
        ///                <a>100</a>
        ///            </color>
        ///        </elementcolor>
        ///        <percentage>0</percentage>
        ///        <angle>0</angle>
        ///    </group>
        ///</map>
        /// </param>
        /// <param name="connection">The SqlConnection object to speak to the database.</param>
        /// <returns>
        /// A boolean variable representing the success of the serail operation on the database.
        /// </returns>
        internal static Boolean SaveUsersMap(Int32 userDbId, String map, SqlConnection connection)
        {
            // Saves the map through the SaveMap procedure; only a return value of 0 counts as
            // success.
            SqlCommand command = new SqlCommand();
            command.CommandTimeout = 60;

            Boolean isSuccessful = false;
            try
            {
                command.Connection = connection;
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "SaveMap";
                command.Parameters.Add("userId", SqlDbType.Int).Value = userDbId;
                // The map is sent as a Text parameter, the legacy large-text type, so map size is
                // not limited by the 8000-byte limit on varchar parameters.
                command.Parameters.Add("map", SqlDbType.Text).Value = map;
                // The timestamp is the web server's local time, not the database's, so it depends
                // on the server's time zone.
                command.Parameters.Add("insertDate", SqlDbType.DateTime).Value = DateTime.Now;
                SqlParameter returnValueParameter = new SqlParameter("@RETURN_VALUE", SqlDbType.Int);
                returnValueParameter.Direction = ParameterDirection.ReturnValue;
                command.Parameters.Add(returnValueParameter);

                //We don't need a result we just need to get the return value from the procedure.
                command.ExecuteNonQuery();

                //Return true if we succeeded.
                Int32 returnResult = (Int32)returnValueParameter.Value;
                if (returnResult == 0)
                {
                    isSuccessful = true;
                }
            }
            catch (InvalidOperationException ioe)
            {
                //Log error and return false.
                ErrorHandler.LogMessage(ioe.Message, false);
                isSuccessful = false;
            }
            catch (InvalidCastException ice)
            {
                //Log error and return false.
                ErrorHandler.LogMessage(ice.Message, false);
                isSuccessful = false;
            }
            catch (SqlException se)
            {
                //Log error and return false.
                ErrorHandler.LogMessage(se.Message, false);
                isSuccessful = false;
            }
            finally
            {
                command.Dispose();
            }
            return isSuccessful;
        }
        #endregion

        #endregion
    }
}
