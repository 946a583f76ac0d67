/*
 * Gives callers one typed method per operation of IMvePublicService; each method passes its
 * arguments unchanged to the channel that ClientBase builds and returns the channel's reply as it
 * is. LogOn is the one operation that yields a Guid, and each other operation takes a Guid userId
 * as its first argument. Ten of the nineteen operations answer with a string, eight with a bool,
 * and LogOn with the Guid. MVEMain shows the QueryKeywords reply once it has been read into an
 * XmlDocument.
 */
namespace MeetCommon.MveServiceReference {
    using System;
    
    
    /// <summary>
    /// WCF client proxy for the service contract. The endpoint comes from the application's
    /// configuration (contract MveServiceReference.IMvePublicService).
    /// </summary>
    public partial class MvePublicServiceClient : System.ServiceModel.ClientBase<IMvePublicService>, IMvePublicService {
        
        /// <summary>
        /// The parameterless base constructor takes the endpoint configured for IMvePublicService,
        /// and throws InvalidOperationException when no such endpoint, or more than one, is
        /// configured.
        /// </summary>
        public MvePublicServiceClient() {
        }
        
        public string QueryClips(System.Guid userId) {
            // ClientBase creates and opens Channel on first use and then shares it among all these
            // methods, so once it is faulted by a communication error, later calls through this
            // client throw and a new client has to be made.
            return base.Channel.QueryClips(userId);
        }
        
        public string ClipSegments(System.Guid userId, int clipId) {
            return base.Channel.ClipSegments(userId, clipId);
        }
        
        public string QuerySegmentByKeyword(System.Guid userId, string keyword) {
            return base.Channel.QuerySegmentByKeyword(userId, keyword);
        }
        
        public string RelatedSegments(System.Guid userId, int segmentId) {
            return base.Channel.RelatedSegments(userId, segmentId);
        }
        
        public bool SaveMap(System.Guid userId, string map) {
            return base.Channel.SaveMap(userId, map);
        }
        
        public string LoadMap(System.Guid userId) {
            return base.Channel.LoadMap(userId);
        }
        
        public bool AddKeywordToIdeaBasket(System.Guid userId, string keyword) {
            return base.Channel.AddKeywordToIdeaBasket(userId, keyword);
        }
        
        public bool DeleteIdeaBasketKeyword(System.Guid userId, string keyword) {
            return base.Channel.DeleteIdeaBasketKeyword(userId, keyword);
        }
        
        /// <summary>
        /// Nothing in this class keeps the returned Guid; callers hold it and pass it to each later
        /// call.
        /// </summary>
        public System.Guid LogOn(string logonId, string password) {
            return base.Channel.LogOn(logonId, password);
        }
        
        public bool LogOff(System.Guid userId) {
            return base.Channel.LogOff(userId);
        }
        
        public bool AddBookmark(System.Guid userId, int segmentId) {
            return base.Channel.AddBookmark(userId, segmentId);
        }
        
        public bool DeleteBookmark(System.Guid userId, int segmentId) {
            return base.Channel.DeleteBookmark(userId, segmentId);
        }
        
        public string QueryBookmarks(System.Guid userId) {
            return base.Channel.QueryBookmarks(userId);
        }
        
        public bool AddKeywordToSegment(System.Guid userId, int segmentId, string keyword) {
            return base.Channel.AddKeywordToSegment(userId, segmentId, keyword);
        }
        
        public bool DeleteKeyword(System.Guid userId, int keywordId) {
            return base.Channel.DeleteKeyword(userId, keywordId);
        }
        
        public string QueryKeywords(System.Guid userId) {
            return base.Channel.QueryKeywords(userId);
        }
        
        public string Clip(System.Guid userId, int clipId) {
            return base.Channel.Clip(userId, clipId);
        }
        
        public string ClipBySegmentId(System.Guid userId, int segmentId) {
            return base.Channel.ClipBySegmentId(userId, segmentId);
        }
        
        public string GetRelations(System.Guid userId, int segmentId) {
            return base.Channel.GetRelations(userId, segmentId);
        }
    }
}
