/*
 * Adds and removes keywords in a user's idea basket through stored procedures on the caller's
 * connection. Each method reports true only when the procedure's return value is 0. Each logs and
 * returns false on InvalidOperationException or InvalidCastException, and lets other exceptions
 * such as SqlException propagate after the finally block disposes the command.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace MvePublicService.IdeBasketOperations
{
    internal static class IdeBasketManipulator
    {
        internal static bool AddKeywordToUserIdeaBasket(int userDbId, string keyword, SqlConnection connection)
        {
            var sqlCommand = new SqlCommand();
            sqlCommand.CommandTimeout = 60;	// reinstate the default;

            bool keywordAdded = false;

            try
            {
                // A keyword longer than the VarChar(64) parameter is refused, not cut to fit.
                if (keyword.Length > 64)
                {
                    // Returning from inside the try still runs the finally block, so the command
                    // is disposed on this early exit too.
                    return false;
                }
                sqlCommand.Connection = connection;
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandText = "AddIdeaBasketKeyword";
                sqlCommand.Parameters.Add("userId", SqlDbType.Int).Value = userDbId;
                sqlCommand.Parameters.Add("keyword", SqlDbType.VarChar, 64).Value = keyword;
                
                // The ReturnValue parameter captures the procedure's RETURN status, which is
                // filled in only after ExecuteNonQuery completes.
                SqlParameter sqlParam = new SqlParameter("@RETURN_VALUE", SqlDbType.Int);
                sqlParam.Direction = ParameterDirection.ReturnValue;
                sqlCommand.Parameters.Add(sqlParam);

                sqlCommand.ExecuteNonQuery();

                // A value that is not an int, such as DBNull, makes this cast throw
                // InvalidCastException, which the catch below turns into false.
                int result = (int) sqlParam.Value;

                // Any nonzero status, for example 1, is reported as not added; what each code
                // means is decided by the procedure.
                if (result == 0)
                {
                    keywordAdded = true;
                }
            }
            catch (System.InvalidOperationException opex)
            {
                ErrorHandler.LogMessage(opex.Message, false);
                keywordAdded = false;
            }
            catch (System.InvalidCastException castex)
            {
                ErrorHandler.LogMessage(castex.Message, false);
                keywordAdded = false;
            }
            finally
            {
                sqlCommand.Dispose();
            }

            return keywordAdded;
        }

        internal static bool DeleteKeywordFromUsersIdeaBasket(int userDbId, string keyword, SqlConnection connection)
        {
            var sqlCommand = new SqlCommand();
            sqlCommand.CommandTimeout = 60;	// reinstate the default;

            bool keywordDeleted = false;

            try
            {
                sqlCommand.Connection = connection;
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandText = "DeleteIdeaBasketKeyword";
                sqlCommand.Parameters.Add("userId", SqlDbType.Int).Value = userDbId;
                // Here the keyword goes as a Text parameter with no length check, unlike the add
                // path, which refuses more than 64 characters.
                sqlCommand.Parameters.Add("keyword", SqlDbType.Text).Value = keyword;

                SqlParameter sqlParam = new SqlParameter("@RETURN_VALUE", SqlDbType.Int);
                sqlParam.Direction = ParameterDirection.ReturnValue;
                sqlCommand.Parameters.Add(sqlParam);

                sqlCommand.ExecuteNonQuery();

                // Same convention as the add path: only a return status of 0 counts as deleted.
                int result = (int)sqlParam.Value;

                if (result == 0)
                {
                    keywordDeleted = true;
                }
            }
            catch (System.InvalidOperationException opex)
            {
                ErrorHandler.LogMessage(opex.Message, false);
                keywordDeleted = false;
            }
            catch (System.InvalidCastException castex)
            {
                ErrorHandler.LogMessage(castex.Message, false);
                keywordDeleted = false;
            }
            finally
            {
                sqlCommand.Dispose();
            }

            return keywordDeleted;
        }
    }
}
