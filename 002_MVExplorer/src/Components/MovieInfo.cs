/*
 * Holds the playback data of one movie segment, read from a segment XML element and its parent
 * movie element. The constructor takes the segment's id, thumbnail, title and start and end times,
 * and takes the movie URL from the parent. Missing elements leave null strings or zeros. The class
 * is marked serializable, but the source node is excluded, so OriginalNode is null in a
 * deserialized copy.
 */
using System;
using System.Globalization;
using System.Xml;

namespace MVExplorer.Components
{
    [Serializable]
    class MovieInfo
    {
        public int idSegment;
        string urlThumbnail;
        string urlMovie;
        string titleMovie;
        double timeStart;
        double timeEnd;

        [NonSerialized]
        XmlLinkedNode nodeOriginal;
        /// <summary>
        /// A null node leaves every field at its default: id 0, null strings and zero times.
        /// </summary>
        public MovieInfo(XmlLinkedNode node)
        {
            if (node == null)
            {
                return;
            }
            nodeOriginal = node;
            string attrValue;
            // An id element with empty text is skipped and idSegment stays 0; otherwise the text
            // is parsed as an int, so "12" gives 12.
            if (node["id"] != null)
            {
                attrValue = node["id"].InnerText;
                if (attrValue != null && attrValue != "")
                {
                    idSegment = int.Parse(attrValue);
                }
            }
            urlThumbnail = GetXmlElementVal(node, "thumb_url");
            // The URL is read from the parent element, so all segments of one movie share it; a
            // node with no parent gives null.
            urlMovie = GetXmlElementVal(node.ParentNode, "url");
            titleMovie = GetXmlElementVal(node, "title");
            attrValue = GetXmlElementVal(node, "start_time");
            if (attrValue != null && attrValue != "")
            {
                // The server writes times with a dot, whatever culture App sets from UICulture.
                timeStart = double.Parse(attrValue, CultureInfo.InvariantCulture);
            }
            attrValue = GetXmlElementVal(node, "end_time");
            if (attrValue != null && attrValue != "")
            {
                timeEnd = double.Parse(attrValue, CultureInfo.InvariantCulture);
            }
        }
        /// <summary>
        /// Returns the inner text of the first child element with that name, or null when the node
        /// or the element is missing.
        /// </summary>
        string GetXmlElementVal(XmlNode node, string name)
        {
            if (node != null && node[name] != null)
            {
                return node[name].InnerText;
            }
            return null;
        }

        #region プロパティ
        public int IdSegment
        {
            get
            {
                return idSegment;
            }
            set
            {
                idSegment = value;
            }
        }
        public string ThumbnailUrl
        {
            get
            {
                return urlThumbnail;
            }
            set
            {
                urlThumbnail = value;
            }
        }
        public string MovieUrl
        {
            get
            {
                return urlMovie;
            }
            set
            {
                urlMovie = value;
            }
        }
        public string MovieTitle
        {
            get
            {
                return titleMovie;
            }
            set
            {
                titleMovie = value;
            }
        }
        public double StartTime
        {
            get
            {
                return timeStart;
            }
            set
            {
                timeStart = value;
            }
        }
        public double EndTime
        {
            get
            {
                return timeEnd;
            }
            set
            {
                timeEnd = value;
            }
        }
        public XmlLinkedNode OriginalNode
        {
            get
            {
                return nodeOriginal;
            }
        }

        #endregion プロパティ      
    }
}
