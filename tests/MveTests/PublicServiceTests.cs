/*
 * Drives each operation of the service through the generated WCF client, one new client per call
 * via ServiceFixture.Call, against the rows ServiceFixture seeds. Replies are XML strings, and
 * Texts reads them back with XPath. Ids follow the order of seeding: clips 1 Sea Stories and 2
 * Highlands; segments 1 Waves, 2 Liners and 3 Peaks; users 1 alice and 2 bob. Tests that add
 * keywords or bookmarks delete them again before they end, so the seeded rows that other tests
 * assert on stay as seeded whatever the test order.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.Xml;
using Xunit;

namespace MveTests
{
    /// <summary>The service's operations through the WCF client, against the stand-in database.</summary>
    [Collection("service")]
    public class PublicServiceTests
    {
        readonly ServiceFixture fixture;

        public PublicServiceTests(ServiceFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Picks each user's seeded password: "secret" for alice and "hunter2" for any other name,
        /// which here means bob.
        /// </summary>
        static Guid LogOn(string name)
        {
            return ServiceFixture.Call(c => c.LogOn(name, name == "alice" ? "secret" : "hunter2"));
        }

        /// <summary>
        /// Returns the InnerText of each node the XPath selects, in document order, or an empty
        /// array when nothing matches.
        /// </summary>
        static string[] Texts(string xml, string xpath)
        {
            var document = new XmlDocument();
            document.LoadXml(xml);
            return document.SelectNodes(xpath).Cast<XmlNode>().Select(n => n.InnerText).ToArray();
        }

        [Fact]
        public void LogOnAndLogOff()
        {
            Guid session = LogOn("alice");
            Assert.NotEqual(Guid.Empty, session);
            // A wrong password gives Guid.Empty rather than a fault.
            Assert.Equal(Guid.Empty, ServiceFixture.Call(c => c.LogOn("alice", "wrong")));
            Assert.True(ServiceFixture.Call(c => c.LogOff(session)));
            // Logging off an ended session a second time returns false.
            Assert.False(ServiceFixture.Call(c => c.LogOff(session)));
        }

        [Fact]
        public void ClipReturnsTheClipWithItsSegmentsAndKeywords()
        {
            Guid session = LogOn("alice");
            string xml = ServiceFixture.Call(c => c.Clip(session, 1));
            // Status 0 marks success; AnUnknownClipGetsTheFailureDocument shows status 1 for a
            // clip that does not exist.
            Assert.Equal(new[] { "0" }, Texts(xml, "/response/status"));
            Assert.Equal(new[] { "Sea Stories" }, Texts(xml, "/response/clip/title"));
            // The seeded OnAirDate, 2010-03-05 14:07:09, comes back in yyyy-MM-dd HH:mm:ss form.
            Assert.Equal(new[] { "2010-03-05 14:07:09" }, Texts(xml, "/response/clip/onair_date"));
            Assert.Equal(new[] { "Waves", "Liners" }, Texts(xml, "/response/clip/segment/title"));
            // Segment 1's keyword list holds the shared "ocean waves" and also bob's "bob
            // surfing", even though alice asked for the clip.
            Assert.Equal(new[] { "ocean waves", "bob surfing" }, Texts(xml, "/response/clip/segment[id=1]/keywords/keyword/keyword"));
        }

        [Fact]
        public void ClipBySegmentIdReturnsTheSegmentsClip()
        {
            Guid session = LogOn("alice");
            string xml = ServiceFixture.Call(c => c.ClipBySegmentId(session, 3));
            Assert.Equal(new[] { "Highlands" }, Texts(xml, "/response/clip/title"));
            Assert.Equal(new[] { "Peaks" }, Texts(xml, "/response/clip/segment/title"));
        }

        [Fact]
        public void QuerySegmentByKeywordFindsSharedAndOwnKeywordsOnly()
        {
            Guid session = LogOn("alice");
            // "OCEAN" matches "ocean waves" on segment 1 and "ocean liner" on segment 2. The match
            // ignores case and can fall inside the keyword, and the result lists segment 2 first.
            Assert.Equal(new[] { "2", "1" }, Texts(ServiceFixture.Call(c => c.QuerySegmentByKeyword(session, "OCEAN")), "/response/segments/clip/segment/id"));
            // "hiking" finds alice's own keyword on segment 3, while "surfing" is bob's, so alice
            // gets no segments.
            Assert.Equal(new[] { "3" }, Texts(ServiceFixture.Call(c => c.QuerySegmentByKeyword(session, "hiking")), "/response/segments/clip/segment/id"));
            Assert.Empty(Texts(ServiceFixture.Call(c => c.QuerySegmentByKeyword(session, "surfing")), "//segment"));
        }

        [Fact]
        public void QueryKeywordsListsTheUsersKeywords()
        {
            Guid session = LogOn("alice");
            // Only keywords with alice's UserId are listed; the shared keywords with a NULL user
            // are left out.
            Assert.Equal(new[] { "alice hiking" }, Texts(ServiceFixture.Call(c => c.QueryKeywords(session)), "/response/keywords/keyword/keyword"));
        }

        [Fact]
        public void SegmentKeywordIsAddedAndDeletedOnlyByItsUser()
        {
            Guid bob = LogOn("bob"), alice = LogOn("alice");
            Assert.True(ServiceFixture.Call(c => c.AddKeywordToSegment(bob, 2, "bob boats")));
            // There is no segment 99, so the add fails and nothing is stored.
            Assert.False(ServiceFixture.Call(c => c.AddKeywordToSegment(bob, 99, "nowhere")));
            string xml = ServiceFixture.Call(c => c.QueryKeywords(bob));
            // The new keyword's id is looked up by its text, because the test does not know which
            // id the database gave it.
            int id = int.Parse(Texts(xml, "/response/keywords/keyword[keyword='bob boats']/id").Single());

            // alice cannot delete bob's keyword. bob's first delete succeeds, and his second fails
            // because the row is gone.
            Assert.False(ServiceFixture.Call(c => c.DeleteKeyword(alice, id)));
            Assert.True(ServiceFixture.Call(c => c.DeleteKeyword(bob, id)));
            Assert.False(ServiceFixture.Call(c => c.DeleteKeyword(bob, id)));
            // bob's list is back to his seeded keyword only.
            Assert.Equal(new[] { "bob surfing" }, Texts(ServiceFixture.Call(c => c.QueryKeywords(bob)), "/response/keywords/keyword/keyword"));
        }

        [Fact]
        public void IdeaBasketKeywordIsAddedOnceAndDeleted()
        {
            Guid bob = LogOn("bob");
            Assert.True(ServiceFixture.Call(c => c.AddKeywordToIdeaBasket(bob, "sunset")));
            // A keyword already in the idea basket is not added twice.
            Assert.False(ServiceFixture.Call(c => c.AddKeywordToIdeaBasket(bob, "sunset")));
            Assert.True(ServiceFixture.Call(c => c.DeleteIdeaBasketKeyword(bob, "sunset")));
            Assert.False(ServiceFixture.Call(c => c.DeleteIdeaBasketKeyword(bob, "sunset")));
        }

        [Fact]
        public void BookmarksAreQueriedAddedAndDeleted()
        {
            Guid alice = LogOn("alice"), bob = LogOn("bob");
            string xml = ServiceFixture.Call(c => c.QueryBookmarks(alice));
            // alice's seeded bookmark on segment 2 comes back grouped under its clip, Sea Stories.
            Assert.Equal(new[] { "2" }, Texts(xml, "/response/clips/clip/segment/id"));
            Assert.Equal(new[] { "Sea Stories" }, Texts(xml, "/response/clips/clip/title"));

            Assert.True(ServiceFixture.Call(c => c.AddBookmark(bob, 3)));
            // Bookmarking the same segment twice fails the second time.
            Assert.False(ServiceFixture.Call(c => c.AddBookmark(bob, 3)));
            Assert.Equal(new[] { "3" }, Texts(ServiceFixture.Call(c => c.QueryBookmarks(bob)), "/response/clips/clip/segment/id"));
            Assert.True(ServiceFixture.Call(c => c.DeleteBookmark(bob, 3)));
            Assert.False(ServiceFixture.Call(c => c.DeleteBookmark(bob, 3)));
            Assert.Empty(Texts(ServiceFixture.Call(c => c.QueryBookmarks(bob)), "//segment"));
        }

        [Fact]
        public void RelationsAndRelatedSegmentsCoverBothSides()
        {
            Guid session = LogOn("alice");
            // The seeded relation (1, 3, 2) is asked for from segment 3, its second side, and
            // still comes back as stored, with id1 1 and id2 3.
            string relations = ServiceFixture.Call(c => c.GetRelations(session, 3));
            Assert.Equal(new[] { "1" }, Texts(relations, "/response/segment_relations/segment_relation/id1"));
            Assert.Equal(new[] { "3" }, Texts(relations, "/response/segment_relations/segment_relation/id2"));
            Assert.Equal(new[] { "2" }, Texts(relations, "/response/segment_relations/segment_relation/relation"));

            // RelatedSegments from segment 3 returns segment 1 on the other side of the relation,
            // together with its clip.
            string related = ServiceFixture.Call(c => c.RelatedSegments(session, 3));
            Assert.Equal(new[] { "1" }, Texts(related, "/response/segments/clip/segment/id"));
            Assert.Equal(new[] { "Sea Stories" }, Texts(related, "/response/segments/clip/title"));
        }

        [Fact]
        public void SavedMapIsLoadedBackAndReplacedBySaving()
        {
            Guid bob = LogOn("bob");
            // 500 groups of 36 characters each, plus the 11 characters of the map tags, give a map
            // of 18011 characters.
            string map = "<map>" + string.Concat(Enumerable.Repeat("<group><title>parent</title></group>", 500)) + "</map>";
            // A small map is saved first, so the equality check below proves that the second save
            // replaced it.
            Assert.True(ServiceFixture.Call(c => c.SaveMap(bob, "<map />")));
            Assert.True(ServiceFixture.Call(c => c.SaveMap(bob, map)));
            Assert.Equal(map, ServiceFixture.Call(c => c.LoadMap(bob)));
        }

        [Fact]
        public void ASessionNotLoggedOnGetsEmptyOrFalse()
        {
            // A random GUID that LogOn never issued stands for a session that is not logged on.
            Guid unknown = Guid.NewGuid();
            Assert.Equal("", ServiceFixture.Call(c => c.Clip(unknown, 1)));
            Assert.Equal("", ServiceFixture.Call(c => c.QueryKeywords(unknown)));
            Assert.False(ServiceFixture.Call(c => c.AddBookmark(unknown, 1)));
        }

        [Fact]
        public void AnUnknownClipGetsTheFailureDocument()
        {
            Guid session = LogOn("alice");
            string xml = ServiceFixture.Call(c => c.Clip(session, 99));
            Assert.Equal(new[] { "1" }, Texts(xml, "/response/status"));
            Assert.Empty(Texts(xml, "/response/clip"));
        }

        [Fact]
        public void ASearchTextOver64CharactersGetsAnEmptySegmentsList()
        {
            Guid session = LogOn("alice");
            // "ocean" plus 60 spaces is 65 characters. The reply keeps status 0 but has an empty
            // segments element, even though "ocean" alone would match.
            string xml = ServiceFixture.Call(c => c.QuerySegmentByKeyword(session, "ocean" + new string(' ', 60)));
            Assert.Equal(new[] { "0" }, Texts(xml, "/response/status"));
            Assert.Equal(new[] { "" }, Texts(xml, "/response/segments"));
        }

        [Fact]
        public void QueryClipsAndClipSegmentsFault()
        {
            Guid session = LogOn("alice");
            // ThrowsAny also accepts the generic FaultException<T> types, which derive from
            // FaultException.
            Assert.ThrowsAny<FaultException>(() => ServiceFixture.Call(c => c.QueryClips(session)));
            Assert.ThrowsAny<FaultException>(() => ServiceFixture.Call(c => c.ClipSegments(session, 1)));
        }

        [Fact]
        public void LogOnReturnsGuidEmptyWhenTheDatabaseIsStopped()
        {
            // With the database down, LogOn answers Guid.Empty instead of faulting; the finally
            // block brings the database back for the other tests.
            fixture.StopDatabase();
            try
            {
                Assert.Equal(Guid.Empty, ServiceFixture.Call(c => c.LogOn("alice", "secret")));
            }
            finally
            {
                fixture.StartDatabase();
            }
        }
    }
}
