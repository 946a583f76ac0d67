using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Data;

namespace MvePublicService
{
    /// <summary>
    /// Provides methods to manage all user data in the service.
    /// </summary>
    static class UserManager
    {
        #region datatypes

        internal class UserDataObject
        {
            #region properties

            public int userDbId { get; set; }
            public Guid userServiceId { get; set; }
            public string userName { get; set; }
            public DateTime userLogonTimestamp { get; set; }

            #endregion
        }

        #endregion

        #region members : internal

        /// <summary>
        /// This holds the in-memory sessions keyed by the Guid returned from LogOn. They are lost
        /// when the process ends. Every access locks it, since requests run in parallel.
        /// </summary>
        internal static Dictionary<Guid, UserDataObject> _loggedInUsers = new Dictionary<Guid,UserDataObject>();

        #endregion

        #region properties

        /// <summary>
        /// This is set from configuration at startup. A value of 0 is replaced by 12 on the first
        /// session check.
        /// </summary>
        public static double ValidLoginPeriodInHours { get; set; }

        #endregion

        #region methods : public

        /// <summary>
        /// On success, userDbId receives the procedure's output id. On any failure it is left
        /// unchanged, so callers should check the return value and not userDbId.
        /// </summary>
        public static bool VerifyUserCredentials(string userName, string password, ref int? userDbId, SqlConnection connection)
        {
            SqlCommand command = new SqlCommand();
            command.CommandTimeout = 60;
            bool userValidated = false;

            try
            {
                command.Connection = connection;
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "VerifyUserCredentials";

                // The sizes 32 and 13 cap the values sent, and longer names or passwords are
                // truncated before they reach the procedure.
                command.Parameters.Add("name", SqlDbType.VarChar, 32);
                command.Parameters.Add("password", SqlDbType.VarChar, 13);
                command.Parameters[0].Value = userName;
                command.Parameters[1].Value = password;

                SqlParameter outParam = new SqlParameter("databaseId", SqlDbType.Int);
                outParam.Direction = ParameterDirection.Output;
                // The output parameter is placed at index 2, after name and password, and the
                // return value is added last.
                command.Parameters.Insert(2, outParam);

                SqlParameter returnParam = new SqlParameter("@RETURN_VALUE", SqlDbType.Int);
                returnParam.Direction = ParameterDirection.ReturnValue;
                command.Parameters.Add(returnParam);

                command.ExecuteNonQuery();

                //Get the return value from the stored procedure
                int returnValue = (int)returnParam.Value;


                // Only a return value of 0 counts as valid. Any other code is a rejected login.
                if (returnValue == 0)
                {
                    userDbId = (int?) outParam.Value;
                    userValidated = true;
                }
                else
                {
                    userValidated = false;
                }
            }
            catch (InvalidOperationException ex)
            {
                ErrorHandler.LogMessage(ex.Message, false);
                userValidated = false;
            }
            catch (InvalidCastException ex)
            {
                ErrorHandler.LogMessage(ex.Message, false);
                userValidated = false;
            }
            finally
            {
                command.Dispose();
            }

            return userValidated;
        }

        public static void GetUserDbIdFromUserServiceId(Guid userServiceId, ref int? userDbId)
        {
            try
            {
                // An unknown session id is logged and leaves userDbId as it was.
                lock (_loggedInUsers)
                {
                    userDbId = _loggedInUsers[userServiceId].userDbId;
                }
            }
            catch (KeyNotFoundException ex)
            {
                ErrorHandler.LogMessage(ex.Message, false);
            }
        }

        public static bool VerifyLoggedInUserRecord(Guid userServiceId)
        {
            try
            {
                // This replaces the unset value in place, so later checks see 12 as well.
                if (ValidLoginPeriodInHours == 0)
                {
                    //Length of time was not set, use a default value
                    ValidLoginPeriodInHours = 12;
                }

                lock (_loggedInUsers)
                {
                    if (_loggedInUsers.ContainsKey(userServiceId))
                    {
                        //Make sure the user is still logged in and using a valid session ID
                        if (_loggedInUsers[userServiceId].userLogonTimestamp.AddHours(ValidLoginPeriodInHours).CompareTo(DateTime.Now) >= 0)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (NullReferenceException ex)
            {
                ErrorHandler.LogMessage(ex.Message, false);
                return false;
            }
        }

        /// <summary>
        /// Saves the login information of the user that has a successful login.
        /// </summary>
        /// <param name="userName">The user name that successfully logged in.</param>
        /// <param name="userDbId">The user's Id number from the database.</param>
        /// <returns>Returns the session ID that the service provides to the user.<para/>
        ///  If the session ID is a duplicate of an entry in the collection, then it attempts
        ///  to create a new one, up to 100 more times.
        /// </returns>
        public static Guid RegisterUserLogin(string userName, int userDbId)
        {
            UserDataObject loginInfo = new UserDataObject()
            {
                userDbId = userDbId,
                userName = userName,
                userLogonTimestamp = DateTime.Now
            };

            Guid newServiceId = Guid.NewGuid();
            int genAttempts = 0;
            lock (_loggedInUsers)
            {
                //Create an ID, make sure there is not an existing one, try 100 times
                while (_loggedInUsers.ContainsKey(newServiceId))
                {
                    // If every regeneration still collides, the loop stops after 100 retries and the
                    // Add below throws ArgumentException for the duplicate key.
                    if (genAttempts >= 100)
                    {
                        break;
                    }
                    newServiceId = Guid.NewGuid();
                    genAttempts++;
                }
                loginInfo.userServiceId = newServiceId;

                _loggedInUsers.Add(loginInfo.userServiceId, loginInfo);
            }

            return loginInfo.userServiceId;
        }

        /// <summary>
        /// Finds the service id specified and deletes that user from the collection.
        /// </summary>
        /// <param name="userServiceId">The id of the user that is logging off.</param>
        /// <returns>Returns true or false if the service id is found in the collection.</returns>
        public static bool RegisterUserLogoff(Guid userServiceId)
        {
            lock (_loggedInUsers)
            {
                if (_loggedInUsers.ContainsKey(userServiceId))
                {
                    // After removal, VerifyLoggedInUserRecord returns false for this id.
                    _loggedInUsers.Remove(userServiceId);
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        #endregion
    }
}
