using System;
using System.ServiceModel;

namespace MvePublicService
{
    /// <summary>
    /// Session mode Required makes WCF reject bindings that cannot carry a session. Users are still
    /// identified by the Guid each call passes, not by the channel session.
    /// Every operation except LogOn takes the Guid session id that LogOn returned, named userId
    /// here.
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required)]
    public interface IMvePublicService
    {
        #region Sessions Methods
        /// <summary>
        /// Returns Guid.Empty on any failure; every other operation expects the Guid returned here.
        /// The returned Guid is the session id that the other operations expect.
        /// </summary>
        [OperationContract]
        Guid LogOn(String logonId, String password);
        /// <summary>
        /// This returns false when the session id is not currently registered.
        /// </summary>
        [OperationContract]
        Boolean LogOff(Guid userId);
        #endregion

        #region Clip Methods
        [OperationContract]
        String QueryClips(Guid userId); //Unimplemented in original service.
        [OperationContract]
        String ClipSegments(Guid userId, Int32 clipId); //Unimplemented in original service.
        [OperationContract]
        String Clip(Guid userId, Int32 clipId); //Fully Implemented method.
        [OperationContract]
        String ClipBySegmentId(Guid userId, Int32 segmentId); //Fully Implemented method.
        #endregion

        #region Segment Methods
        /// <summary>
        /// Returns an empty string when the user is not logged on or on error.
        /// </summary>
        [OperationContract]
        String QuerySegmentByKeyword(Guid userId, String keyword);
        #endregion

        #region Keyword Methods
        [OperationContract]
        String QueryKeywords(Guid userId);
        /// <summary>
        /// Boolean operations return false both for rejected sessions and for errors.
        /// </summary>
        [OperationContract]
        Boolean AddKeywordToSegment(Guid userId, Int32 segmentId, String keyword);
        [OperationContract]
        Boolean DeleteKeyword(Guid userId, Int32 keywordId);
        #endregion

        #region IdeaBasket Methods
        [OperationContract]
        Boolean AddKeywordToIdeaBasket(Guid userId, String keyword);
        [OperationContract]
        Boolean DeleteIdeaBasketKeyword(Guid userId, String keyword);
        #endregion

        #region  Bookmarks Methods
        [OperationContract]
        String QueryBookmarks(Guid userId);
        [OperationContract]
        Boolean AddBookmark(Guid userId, Int32 segmentId);
        [OperationContract]
        Boolean DeleteBookmark(Guid userId, Int32 segmentId);
        #endregion

        #region Relations Methods
        [OperationContract]
        String GetRelations(Guid userId, Int32 segmentId);
        [OperationContract]
        String RelatedSegments(Guid userId, Int32 segmentId);
        #endregion

        #region Map Methods
        [OperationContract]
        Boolean SaveMap(Guid userId, String map);
        [OperationContract]
        String LoadMap(Guid userId);
        #endregion 


    }
}
