using System;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace MvePublicService
{
    /// <summary>
    /// Every operation except LogOn takes the Guid session id that LogOn returned, named userId
    /// here.
    /// </summary>
    [ServiceContract]
    public interface IMvePublicService
    {
        [OperationContract]
        string QueryClips(Guid userId);
        [OperationContract]
        string ClipSegments(Guid userId, int clipId);
        [OperationContract]
        string QuerySegmentByKeyword(Guid userId, string keyword);
        [OperationContract]
        string RelatedSegments(Guid userId, int segmentId);
        [OperationContract]
        bool SaveMap(Guid userId, string map);
        [OperationContract]
        string LoadMap(Guid userId);
        [OperationContract]
        bool AddKeywordToIdeaBasket(Guid userId, string keyword);
        [OperationContract]
        bool DeleteIdeaBasketKeyword(Guid userId, string keyword);
        /// <summary>
        /// The returned Guid is the session id that the other operations expect.
        /// </summary>
        [OperationContract]
        Guid LogOn(string logonId, string password);
        /// <summary>
        /// This returns false when the session id is not currently registered.
        /// </summary>
        [OperationContract]
        bool LogOff(Guid userId);
        [OperationContract]
        bool AddBookmark(Guid userId, int segmentId);
        [OperationContract]
        bool DeleteBookmark(Guid userId, int segmentId);
        [OperationContract]
        string QueryBookmarks(Guid userId);
        [OperationContract]
        bool AddKeywordToSegment(Guid userId, int segmentId, string keyword);
        [OperationContract]
        bool DeleteKeyword(Guid userId, int keywordId);
        [OperationContract]
        string QueryKeywords(Guid userId);
        [OperationContract]
        string Clip(Guid userId, int clipId);
        [OperationContract]
        string ClipBySegmentId(Guid userId, int segmentId);
        [OperationContract]
        string GetRelations(Guid userId, int segmentId);
    }
}
