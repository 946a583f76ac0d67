using System;
using System.IO;
using System.Diagnostics;

namespace MvePublicService
{
    /// <summary>
    /// None drops every message. System always throws NotSupportedException in LogMessage.
    /// </summary>
    internal enum ErrorLoggingModes { None, Console, System, File };

    /// <summary>
    /// Contains methods to handle and log error messages.<para/>
    /// Writes the logged messages to the console or to a log file, depending on the logging mode.
    /// </summary>
    internal static class ErrorHandler
    {
        #region members : internal
        /// <summary>
        /// The default is None, so nothing is written until a caller picks Console or File.
        /// </summary>
        internal static ErrorLoggingModes LoggingMode = ErrorLoggingModes.None;
        internal static string LogFilePath = String.Empty;
        #endregion
        #region methods - internal
        /// <summary>
        /// AddLineBreak writes one extra blank line after the message in Console and File modes.
        /// </summary>
        internal static void LogMessage(string Message, bool AddLineBreak = false)
        {
            // An empty message throws rather than logging, so callers must never pass an empty
            // exception message.
            if (String.IsNullOrEmpty(Message))
            {
                throw new ArgumentException(Properties.Resources.LogMessageEmptyOrNull);
            }

            string MethodName = "";
            string TypeName = "";

            try
            {
                //Frame 0 is this method, so we need to go 1 frame up to get information
                //  about the calling method.
                //If the calling method was called from the constructor (STATIC constructor in my
                //  case at least) then one of the StackFrames will be null.
                StackFrame oFrame = new StackFrame(1, true);

                //Get the name of the method the logging failure occured in.
                MethodName = oFrame.GetMethod().Name;
                // DeclaringType can be null. The NullReferenceException that would cause is not
                // caught here and goes to the caller.
                TypeName = oFrame.GetMethod().DeclaringType.FullName;
		    }
            catch (ArgumentOutOfRangeException)
            {
                //Apperently the stackframe ended up being null or the requested frame was not in range.
                //  Use the default arguments as specified above.
                MethodName = Properties.Resources.UnknownMethodName;
                TypeName = Properties.Resources.UnknownTypeName;
            }

            // Example: "3/4/2024-2:05:07 PM - MvePublicService.UserManager.VerifyUserCredentials:
            // message". The date and time use the current culture.
            string FinalMessage = DateTime.Now.ToShortDateString() + "-" + DateTime.Now.ToLongTimeString()
                + " - " + TypeName + "." + MethodName + ": " + Message;

            switch (LoggingMode)
            {
                case ErrorLoggingModes.Console:
                    Console.WriteLine(FinalMessage);
                    if (AddLineBreak == true)
                    {
                        Console.WriteLine();
                    }
                    break;
                case ErrorLoggingModes.System:
                    //Not supported
                    throw new NotSupportedException(Properties.Resources.LogTargetNotSupported);
                case ErrorLoggingModes.File:
                    try
                    {
                        // This ArgumentException is not one of the exceptions caught below, so a
                        // missing path propagates to the caller, and the mode is not switched.
                        if (String.IsNullOrEmpty(LogFilePath))
                        {
                            throw new ArgumentException(Properties.Resources.LogFilePathNotSet);
                        }
                        // The file is opened in append mode and closed after each message, so no
                        // handle stays open between calls.
                        using (var StreamToLogFile = new StreamWriter(LogFilePath, true))
                        {
                            StreamToLogFile.WriteLine(FinalMessage);
                            if (AddLineBreak == true)
                            {
                                StreamToLogFile.WriteLine();
                            }
                        }
                    }
                    catch (ObjectDisposedException ex)
                    {
                        // The mode must change to Console before the recursive call. Otherwise
                        // that call would try the file again and recurse without end. The switch
                        // also lasts for all later messages.
                        LoggingMode = ErrorLoggingModes.Console;
                        LogMessage(Properties.Resources.WriteToLogFileFailed + ex.Message, true);
                    }
                    catch (IOException ex)
                    {
                        LoggingMode = ErrorLoggingModes.Console;
                        LogMessage(Properties.Resources.WriteToLogFileFailed + ex.Message, true);
                    }
                    catch (System.Security.SecurityException ex)
                    {
                        LoggingMode = ErrorLoggingModes.Console;
                        LogMessage(Properties.Resources.WriteToLogFileFailed + ex.Message, true);
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                        LoggingMode = ErrorLoggingModes.Console;
                        LogMessage(Properties.Resources.WriteToLogFileFailed + ex.Message, true);
                    }
                    break;
                default:
                    break;
            }
        }

        #endregion
    }
}
