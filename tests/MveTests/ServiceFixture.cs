/*
 * Starts a database process on the port the connectionString names, backed by a fresh file, and
 * seeds it with users, clips, segments, keywords, a relation and a bookmark. It then hosts
 * PublicService in this process at baseAddress. The database must be up before the inserts, and
 * the service is opened last. Tests can call StopDatabase/StartDatabase and
 * StopService/StartService to take one part down and bring it back. xUnit creates one instance for
 * the "service" collection and calls Dispose when the collection ends: that stops the service,
 * then the database, then deletes the file.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.ServiceModel;
using MeetCommon.MveServiceReference;
using Xunit;

namespace MveTests
{
    /// <summary>
    /// The SQL Server stand-in on the port the test App.config's connectionString names, with a
    /// fresh database and test data, and PublicService hosted as ServiceConsoleHost hosts it.
    /// </summary>
    public sealed class ServiceFixture : IDisposable
    {
        /// <summary>
        /// Computed once per test run by walking up from the output directory to the folder that
        /// holds MVE.sln.
        /// </summary>
        static readonly string Root = FindRoot();
        /// <summary>
        /// Each fixture gets its own database file, so no rows carry over from an earlier run.
        /// </summary>
        readonly string databaseFile = Path.Combine(Path.GetTempPath(), "MveTests-" + Guid.NewGuid().ToString("N") + ".db");
        Process database;
        ServiceHost host;

        public ServiceFixture()
        {
            StartDatabase();
            // The later rows refer to alice as user 1 and bob as user 2, so these two inserts must
            // stay first and in this order.
            Execute("INSERT INTO Users (Name, Password) VALUES (@p0, @p1)", "alice", "secret");
            Execute("INSERT INTO Users (Name, Password) VALUES (@p0, @p1)", "bob", "hunter2");
            Execute("INSERT INTO Clips (Title, Author, TotalTime, OnAirDate, Url) VALUES (@p0, @p1, @p2, @p3, @p4)",
                "Sea Stories", "Ann Author", 600, new DateTime(2010, 3, 5, 14, 7, 9), "http://media.test/sea.wmv");
            Execute("INSERT INTO Clips (Title, Author, TotalTime, OnAirDate, Url) VALUES (@p0, @p1, @p2, @p3, @p4)",
                "Highlands", "Ben Author", 300, new DateTime(2011, 7, 1, 9, 0, 0), "http://media.test/hills.wmv");
            AddSegment(1, "Waves", 0, 120);
            AddSegment(1, "Liners", 120, 600);
            AddSegment(2, "Peaks", 0, 300);
            // A NULL UserId makes a keyword shared, and searches then find it for every user.
            Execute("INSERT INTO Keywords (SegmentId, UserId, Keyword) VALUES (@p0, NULL, @p1)", 1, "ocean waves");
            Execute("INSERT INTO Keywords (SegmentId, UserId, Keyword) VALUES (@p0, NULL, @p1)", 2, "ocean liner");
            Execute("INSERT INTO Keywords (SegmentId, UserId, Keyword) VALUES (@p0, NULL, @p1)", 3, "mountain");
            Execute("INSERT INTO Keywords (SegmentId, UserId, Keyword) VALUES (@p0, @p1, @p2)", 3, 1, "alice hiking");
            Execute("INSERT INTO Keywords (SegmentId, UserId, Keyword) VALUES (@p0, @p1, @p2)", 1, 2, "bob surfing");
            // The byte cast makes AddWithValue send the value as a tinyint.
            Execute("INSERT INTO Relations (Segment1Id, Segment2Id, Relation) VALUES (@p0, @p1, @p2)", 1, 3, (byte)2);
            Execute("INSERT INTO Bookmarks (UserId, SegmentId) VALUES (@p0, @p1)", 1, 2);
            StartService();
        }

        public void StartDatabase()
        {
            // The DataSource has the form "host,port", and the part after the comma is the port.
            string port = new SqlConnectionStringBuilder(ConfigurationManager.AppSettings["connectionString"]).DataSource.Split(',')[1];
            string arguments = string.Format("\"{0}\" --port {1} --database \"{2}\" --schema \"{3}\"",
                Path.Combine(Root, "stubs", "SqlServer", "bin", "Debug", "net10.0", "SqlServer.dll"), port, databaseFile,
                Path.Combine(Root, "003_MvePublicService", "Database", "MvePublicService.sql"));
            database = Process.Start(new ProcessStartInfo("dotnet", arguments) { UseShellExecute = false, RedirectStandardOutput = true });
            // ReadLine blocks until the process prints its first line, so the inserts that follow
            // do not start before the database is listening; if the process exits first, ReadLine
            // returns null and the assertion fails.
            Assert.StartsWith("SQL Server stand-in listening", database.StandardOutput.ReadLine());
            // A restarted database gets new connections: none from before it stopped, and no
            // blocking period left from the opens that failed while it was down.
            SqlConnection.ClearAllPools();
        }

        public void StopDatabase()
        {
            // Waiting for the exit means the process has ended before the caller goes on, for
            // example to restart it on the same port.
            database.Kill();
            database.WaitForExit();
        }

        public void StartService()
        {
            // A new host is made on each start, because a closed WCF ServiceHost cannot be opened
            // again.
            host = new ServiceHost(typeof(MvePublicService.PublicService), new Uri(ConfigurationManager.AppSettings["baseAddress"]));
            host.Open();
        }

        public void StopService()
        {
            host.Close();
        }

        /// <summary>Runs SQL with the values as parameters @p0, @p1, ... (sent as sp_executesql).</summary>
        public void Execute(string sql, params object[] values)
        {
            using (var connection = new SqlConnection(ConfigurationManager.AppSettings["connectionString"]))
            using (var command = new SqlCommand(sql, connection))
            {
                // Parameter names follow position: the third value becomes @p2.
                for (int i = 0; i < values.Length; i++)
                {
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                }
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        void AddSegment(int clipId, string title, int start, int end)
        {
            Execute("INSERT INTO Segments (ClipId, Title, Description, StartTime, EndTime, ThumbUrl) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)",
                clipId, title, title + " description", start, end, "http://media.test/" + title + ".jpg");
        }

        /// <summary>Makes one call through a new client, as MeetServerConnector does.</summary>
        public static T Call<T>(Func<MvePublicServiceClient, T> call)
        {
            var client = new MvePublicServiceClient();
            try
            {
                return call(client);
            }
            finally
            {
                // Abort ends the channel without the close handshake, and it also works on a
                // faulted client where Close would throw, so the call's own exception is the one
                // the test sees.
                client.Abort();
            }
        }

        public void Dispose()
        {
            StopService();
            StopDatabase();
            File.Delete(databaseFile);
        }

        static string FindRoot()
        {
            var directory = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(directory.FullName, "MVE.sln")))
            {
                directory = directory.Parent;
            }
            return directory.FullName;
        }
    }

    /// <summary>
    /// Binds the "service" collection name used by the test classes to one shared ServiceFixture.
    /// </summary>
    [CollectionDefinition("service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture>
    {
    }
}
