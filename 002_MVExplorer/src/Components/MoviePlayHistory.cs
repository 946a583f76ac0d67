/*
 * Keeps a record of played segments as an XML document. Its root, history, holds copies of the
 * segments' parent elements, newest first. AppendSegment deep-copies the parent into this document
 * and trims it down to the played segment. It then puts the copy at the front, unless a segment
 * with the same id is already recorded.
 */
using System;
using System.Windows.Controls;
using System.Xml;
using MVESettings = MeetCommon.Service.MVESettings;
using MVENetworkOperationException = MeetCommon.Service.MVENetworkOperationException;
using MeetServerConnector = MeetCommon.Service.MeetServerConnector;

namespace MVExplorer.Components
{
    public class MoviePlayHistory
    {
        XmlDocument xdocHistory;
        MeetServerConnector connector;
        public MoviePlayHistory()
        {
            xdocHistory = new XmlDocument();
            XmlElement root = xdocHistory.CreateElement("history");

            xdocHistory.AppendChild(root);
        }
        public void AppendSegment(XmlLinkedNode nodeSegment)
        {
            if (nodeSegment == null)
            {
                return;
            }

            XmlElement root = xdocHistory.DocumentElement;
            XmlNode nodeParent = xdocHistory.ImportNode(nodeSegment.ParentNode, true);
            // Walks backward so removing a child does not shift the children not yet visited;
            // children that are not segments are kept.
            for (int i = nodeParent.ChildNodes.Count; i > 0; i--)
            {
                XmlNode child = nodeParent.ChildNodes[i - 1];
                if (child.Name == "segment" && child["id"].InnerText != nodeSegment["id"].InnerText)
                {
                    nodeParent.RemoveChild(child);
                }
            }

            // An empty history takes the copy directly; the duplicate check applies only once
            // something is recorded.
            if (root.ChildNodes.Count == 0)
            {
                root.AppendChild(nodeParent);
            }
            else
            {
                // 既存のセグメントと等しい場合は何もしない。
                XmlNodeList check = root.SelectNodes(String.Format("//segment[child::id={0}]", nodeSegment["id"].InnerText));
                // The id text goes into the XPath unchanged and is matched anywhere in the
                // history; on a match the trimmed copy is discarded.
                if (check != null && check.Count > 0)
                {
                    return;
                }

                root.InsertBefore(nodeParent, root.ChildNodes[0]);
            }
        }

        public XmlDocument HistoryDocument
        {
            get
            {
                return xdocHistory;
            }
            set
            {
                xdocHistory = value;
            }
        }
    }
}
