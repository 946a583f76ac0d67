namespace MeetCommon.MveServiceReference {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="MveServiceReference.IMvePublicService")]
    public interface IMvePublicService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMvePublicService/QueryClips", ReplyAction="http://tempuri.org/IMvePublicService/QueryClipsResponse")]
        string QueryClips(System.Guid userId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMvePublicService/ClipSegments", ReplyAction="http://tempuri.org/IMvePublicService/ClipSegmentsResponse")]
        string ClipSegments(System.Guid userId, int clipId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMvePublicService/QuerySegmentByKeyword", ReplyAction="http://tempuri.org/IMvePublicService/QuerySegmentByKeywordResponse")]
        string QuerySegmentByKeyword(System.Guid userId, string keyword);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMvePublicService/RelatedSegments", ReplyAction="http://tempuri.org/IMvePublicService/RelatedSegmentsResponse")]
        string RelatedSegments(System.Guid userId, int segmentId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMvePublicService/SaveMap", ReplyAction="http://tempuri.org/IMvePublicService/SaveMapResponse")]
        bool SaveMap(System.Guid userId, string map);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMvePublicService/LoadMap", ReplyAction="http://tempuri.org/IMvePublicService/LoadMapResponse")]
        string LoadMap(System.Guid userId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMvePublicService/AddKeywordToIdeaBasket", ReplyAction="http://tempuri.org/IMvePublicService/AddKeywordToIdeaBasketResponse")]
        bool AddKeywordToIdeaBasket(System.Guid userId, string keyword);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMvePublicService/DeleteIdeaBasketKeyword", ReplyAction="http://tempuri.org/IMvePublicService/DeleteIdeaBasketKeywordResponse")]
        bool DeleteIdeaBasketKeyword(System.Guid userId, string keyword);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMvePublicService/LogOn", ReplyAction="http://tempuri.org/IMvePublicService/LogOnResponse")]
        System.Guid LogOn(string logonId, string password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMvePublicService/LogOff", ReplyAction="http://tempuri.org/IMvePublicService/LogOffResponse")]
        bool LogOff(System.Guid userId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMvePublicService/AddBookmark", ReplyAction="http://tempuri.org/IMvePublicService/AddBookmarkResponse")]
        bool AddBookmark(System.Guid userId, int segmentId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMvePublicService/DeleteBookmark", ReplyAction="http://tempuri.org/IMvePublicService/DeleteBookmarkResponse")]
        bool DeleteBookmark(System.Guid userId, int segmentId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMvePublicService/QueryBookmarks", ReplyAction="http://tempuri.org/IMvePublicService/QueryBookmarksResponse")]
        string QueryBookmarks(System.Guid userId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMvePublicService/AddKeywordToSegment", ReplyAction="http://tempuri.org/IMvePublicService/AddKeywordToSegmentResponse")]
        bool AddKeywordToSegment(System.Guid userId, int segmentId, string keyword);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMvePublicService/DeleteKeyword", ReplyAction="http://tempuri.org/IMvePublicService/DeleteKeywordResponse")]
        bool DeleteKeyword(System.Guid userId, int keywordId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMvePublicService/QueryKeywords", ReplyAction="http://tempuri.org/IMvePublicService/QueryKeywordsResponse")]
        string QueryKeywords(System.Guid userId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMvePublicService/Clip", ReplyAction="http://tempuri.org/IMvePublicService/ClipResponse")]
        string Clip(System.Guid userId, int clipId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMvePublicService/ClipBySegmentId", ReplyAction="http://tempuri.org/IMvePublicService/ClipBySegmentIdResponse")]
        string ClipBySegmentId(System.Guid userId, int segmentId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMvePublicService/GetRelations", ReplyAction="http://tempuri.org/IMvePublicService/GetRelationsResponse")]
        string GetRelations(System.Guid userId, int segmentId);
    }
}
