using System;

namespace MeetCommon.Service
{
    /// <summary>
    /// Thrown by MeetServerConnector for every failed service call. The message holds the title
    /// and the detail; the original failure, if any, is the InnerException.
    /// </summary>
    public class MVENetworkOperationException : Exception
    {
        public MVENetworkOperationException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
