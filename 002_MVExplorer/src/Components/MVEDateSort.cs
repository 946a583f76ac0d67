/*
 * An IComparer that orders segment XML nodes by the text of their onair_date element.
 * RelationDocument and NodeKey are static, so every instance shares them. Setting RelationDocument
 * also recounts how many segment_relation entries carry each relation value. Compare sorts by date
 * only when NodeKey is negative or no relation document is set; otherwise it returns 0 for every
 * pair.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace MVExplorer.Components
{
    class MVEDateSort : IComparer
    {
        private static XmlDocument xdocRelations;

        private static Dictionary<string, int> dicRelationCount = new Dictionary<string, int>();
        private static int nKey;
        public static int NodeKey
        {
            get
            {
                return nKey;
            }
            set
            {
                nKey = value;
            }
        }
        public static XmlDocument RelationDocument
        {
            get
            {
                return xdocRelations;
            }
            set
            {
                xdocRelations = value;
                CountRelations(xdocRelations);
            }
        }

        /// <summary>
        /// Rebuilds the count from scratch, and a null document leaves it empty. For example, two
        /// entries with relation 7 and one with relation 9 give {7:2, 9:1}.
        /// </summary>
        public static void CountRelations(XmlDocument xdoc)
        {
            dicRelationCount.Clear();
            if (xdoc != null)
            {
                XmlNodeList nlistRelations = xdoc.SelectNodes("//segment_relation");
                foreach (XmlNode child in nlistRelations)
                {
                    string key = child["relation"].InnerText;
                    if (dicRelationCount.ContainsKey(key))
                    {
                        dicRelationCount[key]++;
                    }
                    else
                    {
                        dicRelationCount.Add(key, 1);
                    }
                }
            }
        }

        public int Compare(object x, object y)
        {
            XmlLinkedNode a, b;
            a = x as XmlLinkedNode;
            b = y as XmlLinkedNode;

            if (NodeKey < 0 || RelationDocument == null)
            {
                // The dates are compared as text, so they sort chronologically only if the text is
                // in a fixed-width, year-first form.
                return string.Compare(a["onair_date"].InnerText, b["onair_date"].InnerText);
            }
            return 0;
        }
    }
}
