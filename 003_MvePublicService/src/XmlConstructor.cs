/*
 * Builds the XML documents used for replies. FormatResponseDocument creates a document with a
 * response root and a status of 0 and gives both back. The Add methods then append clip, segment
 * and keyword elements under whatever parent they are given, and return the new element so callers
 * can nest clip, segment, keywords and keyword in turn. GetOperationFailedResponseDocument builds
 * a separate document that holds only a status of 1. All values are written through InnerText, so
 * the DOM escapes characters such as < and & in titles and descriptions.
 */
using System;
using System.Xml;
using MvePublicService.ClipOperations;
using MvePublicService.KeywordOperations;

namespace MvePublicService
{
    internal static class XmlConstructor
    {
        #region Root Response XmlDocument Manipulation
        /// <summary>
        /// The document comes back through ref because callers need it to create elements and to
        /// serialize, while the return value is the root to attach data to; whatever document was
        /// passed in is replaced.
        /// </summary>
        internal static XmlElement FormatResponseDocument(ref XmlDocument document)
        {
            document = new XmlDocument();

            var xmldecl = document.CreateXmlDeclaration("1.0", "UTF-8", null);
            document.AppendChild(xmldecl);

            var rootElement = document.CreateElement("response");
            document.AppendChild(rootElement);

            var statusElement = document.CreateElement("status");
            // Status is fixed at 0 here; only GetOperationFailedResponseDocument writes 1.
            statusElement.InnerText = "0";
            rootElement.AppendChild(statusElement);

            return rootElement;
        }
        internal static XmlDocument GetOperationFailedResponseDocument()
        {
            var document = new XmlDocument();

            // Encoding names are case-insensitive, so utf-8 here and UTF-8 above name the same
            // encoding.
            var xmldecl = document.CreateXmlDeclaration("1.0", "utf-8", null);
            document.AppendChild(xmldecl);

            var rootElement = document.CreateElement("response");
            document.AppendChild(rootElement);

            var statusElement = document.CreateElement("status");
            statusElement.InnerText = "1";
            rootElement.AppendChild(statusElement);

            return document;
        }
        #endregion

        #region Clip and Segment related
        /// <summary>
        /// The parent differs by caller: it is the response root in GetClip and the segments
        /// element in the search and relation replies. Each call adds a new clip element, so a clip
        /// with two matching segments appears twice there.
        /// </summary>
        internal static XmlElement AddClipNodeToDocument(XmlDocument document, Clip clip, XmlElement dataRootElement)
        {
            var clipElement = document.CreateElement("clip");
            dataRootElement.AppendChild(clipElement);

            var idElement = document.CreateElement("id");
            idElement.InnerText = clip.Id.ToString();
            clipElement.AppendChild(idElement);

            var titleElement = document.CreateElement("title");
            titleElement.InnerText = clip.Title;
            clipElement.AppendChild(titleElement);

            var authorElement = document.CreateElement("author");
            authorElement.InnerText = clip.Author;
            clipElement.AppendChild(authorElement);

            var totaltimeElement = document.CreateElement("totaltime");
            totaltimeElement.InnerText = clip.TotalTime.ToString();
            clipElement.AppendChild(totaltimeElement);

            var urlElement = document.CreateElement("url");
            urlElement.InnerText = clip.Url;
            clipElement.AppendChild(urlElement);

            var onAirDateElement = document.CreateElement("onair_date");
            // The separators are quoted so the culture's own date and time separators cannot
            // replace them; HH gives a 24-hour clock, so 2:05:09 PM is written 14:05:09.
            onAirDateElement.InnerText = clip.OnAirDate.ToString("yyyy'-'MM'-'dd HH':'mm':'ss");
            clipElement.AppendChild(onAirDateElement);

            return clipElement;
        }
        /// <summary>
        /// A segment's onair_date is taken from the clipOnAirDate argument, not from the segment,
        /// so it always matches the date the caller passes.
        /// </summary>
        internal static XmlElement AddSegmentNodeToClip(XmlDocument document, Segment segment, DateTime clipOnAirDate, XmlElement dataRootElement)
        {
            var segmentElement = document.CreateElement("segment");
            dataRootElement.AppendChild(segmentElement);

            var idElement = document.CreateElement("id");
            idElement.InnerText = segment.Id.ToString();
            segmentElement.AppendChild(idElement);

            var clipIdElement = document.CreateElement("clip_id");
            clipIdElement.InnerText = segment.ParentClipId.ToString();
            segmentElement.AppendChild(clipIdElement);
            
            var titleElement = document.CreateElement("title");
            titleElement.InnerText = segment.Title;
            segmentElement.AppendChild(titleElement);

            var descriptionElement = document.CreateElement("description");
            descriptionElement.InnerText = segment.Description;
            segmentElement.AppendChild(descriptionElement);

            var onAirDateElement = document.CreateElement("onair_date");
            onAirDateElement.InnerText = clipOnAirDate.ToString("yyyy'-'MM'-'dd HH':'mm':'ss");
            segmentElement.AppendChild(onAirDateElement);

            var startTimeElement = document.CreateElement("start_time");
            startTimeElement.InnerText = segment.StartSecond.ToString();
            segmentElement.AppendChild(startTimeElement);

            var endTimeElement = document.CreateElement("end_time");
            endTimeElement.InnerText = segment.EndSecond.ToString();
            segmentElement.AppendChild(endTimeElement);

            var thumbUrlElement = document.CreateElement("thumb_url");
            thumbUrlElement.InnerText = segment.ThumbUrl;
            segmentElement.AppendChild(thumbUrlElement);

            return segmentElement;
        }
        #endregion

        #region Keyword related
        internal static XmlElement AddKeywordNodeToSegment(XmlDocument document, Keyword keyword, XmlElement dataRootElement)
        {
            var keywordElement = document.CreateElement("keyword");
            dataRootElement.AppendChild(keywordElement);

            var idElement = document.CreateElement("id");
            idElement.InnerText = keyword.id.ToString();
            keywordElement.AppendChild(idElement);

            var segmentIdElement = document.CreateElement("segment_id");
            segmentIdElement.InnerText = keyword.SegmentId.ToString();
            keywordElement.AppendChild(segmentIdElement);

            // The text element is also named keyword and sits inside the outer keyword element, so
            // readers must tell them apart by depth.
            var keywordTextElement = document.CreateElement("keyword");
            keywordTextElement.InnerText = keyword.KeywordString;
            keywordElement.AppendChild(keywordTextElement);

            return keywordElement;
        } 
        #endregion
    }
}
