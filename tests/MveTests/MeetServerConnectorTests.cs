/*
 * Runs MeetServerConnector against the service that ServiceFixture hosts, with no session logged
 * on. It checks how the connector turns the server's answers and failures into
 * MVENetworkOperationException or plain results. The "service" collection gives these tests the
 * same fixture instance as PublicServiceTests, and xUnit runs tests in one collection one at a
 * time. That is what lets a test here stop the host and restart it without disturbing the others.
 */
using System;
using System.Net.Sockets;
using System.ServiceModel;
using MeetCommon.Service;
using Xunit;

namespace MveTests
{
    /// <summary>MeetServerConnector against the hosted service, with no session logged on
    /// (Logon shows a WPF MessageBox and does not run under Mono).</summary>
    [Collection("service")]
    public class MeetServerConnectorTests
    {
        readonly ServiceFixture fixture;

        public MeetServerConnectorTests(ServiceFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void QueryClipsAndClipSegmentsThrowNotImplementedWithoutCause()
        {
            var connector = new MeetServerConnector();
            // Both calls go through the same checks: the message is "Error in Operation:" and a
            // blank line, then the operation's own text, with no inner exception.
            foreach (Action call in new Action[] { () => connector.QueryClips(), () => connector.ClipSegments(1) })
            {
                var e = Assert.Throws<MVENetworkOperationException>(call);
                Assert.Equal("Error in Operation:\n\nThis operation is not implemented on the server.", e.Message);
                Assert.Null(e.InnerException);
            }
        }

        [Fact]
        public void AnEmptyReplyThrowsWithTheOperationsMessage()
        {
            // Without a session the service answers Clip with an empty string, as
            // PublicServiceTests shows, and the connector wraps the ArgumentNullException that
            // follows from that reply.
            var e = Assert.Throws<MVENetworkOperationException>(() => new MeetServerConnector().Clip(1));
            Assert.Contains("The request to retrieve clip or segment information failed", e.Message);
            Assert.IsType<ArgumentNullException>(e.InnerException);
        }

        [Fact]
        public void LoadMapAndBooleanMembersPassTheServersAnswerOn()
        {
            var connector = new MeetServerConnector();
            // These answers ("" from LoadMap, false from AddBookmark) come back as they are, with
            // no exception.
            Assert.Equal(string.Empty, connector.LoadMap());
            Assert.False(connector.AddBookmark(1));
        }

        [Fact]
        public void AStoppedServiceThrowsWithTheCommunicationError()
        {
            // The finally block restarts the host so that the tests that follow in the shared
            // collection find it running.
            fixture.StopService();
            try
            {
                var e = Assert.Throws<MVENetworkOperationException>(() => new MeetServerConnector().QueryKeywords());
                Assert.StartsWith("Error in Operation:\n\nGetting keywords failed.", e.Message);
                // .NET's WCF reports a refused connection as EndpointNotFoundException; Mono's
                // passes the SocketException on as it is.
                Assert.True(e.InnerException is CommunicationException || e.InnerException is SocketException, e.InnerException.ToString());
            }
            finally
            {
                fixture.StartService();
            }
        }
    }
}
