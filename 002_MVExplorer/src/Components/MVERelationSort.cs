/*
 * Sorts XML nodes for a list: the node whose id equals NodeKey comes first, then nodes whose
 * relation value appears on more segment_relation elements, and ties fall back to title order. All
 * state is static and shared by every instance. Setting RelationDocument recounts the relation
 * values into dicRelationCount, and Compare reads NodeKey, the document and those counts, so both
 * should be set before a sort starts. A negative NodeKey or a null document reduces the sort to
 * plain title order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace MVExplorer.Components
{
    /// <summary>
    /// リレーション順でソートするためのIComparerインターフェース実装クラス
    /// </summary>
    class MVERelationSort : System.Collections.IComparer
    {
        private static XmlDocument xdocRelations;
        /// <summary>
        /// Maps each relation text to the number of segment_relation elements that carry it;
        /// Compare uses these counts as the sort weight of a node.
        /// </summary>
        private static Dictionary<string, int> dicRelationCount = new Dictionary<string,int>();

        /// <summary>
        /// ノードキーを取得、設定する
        /// </summary>
        public static int NodeKey
        {
            get { return nKey; }
            set { nKey = value; }
        }

        /// <summary>
        /// リレーション用XMLドキュメントを取得、設定する 
        /// </summary>
        public static XmlDocument RelationDocument
        {
            get { return xdocRelations; }
            set
            {
                xdocRelations = value;
                // The counts are rebuilt on every assignment, so they always match the document
                // that Compare queries.
                CountRelations(xdocRelations);
            }
        }

        /// <summary>
        /// リレーションドキュメントを数える
        /// </summary>
        /// <param name="xdoc">相関を含むドキュメント</param>
        public static void CountRelations(XmlDocument xdoc)
        {
            // Clearing first stops counts from an earlier document carrying over; with a null
            // document the dictionary stays empty.
            dicRelationCount.Clear(); //カウント用Dictionaryをクリア
            if (xdoc != null) //ドキュメントがあれば
            {
                XmlNodeList xnlRelations;

                xnlRelations = xdoc.SelectNodes("//segment_relation"); //リレーション要素を取る

                string Relation;

                foreach (XmlNode xnRelate in xnlRelations) //すべてのリレーションノードについて
                {
                    // Each segment_relation is expected to have a relation child element.
                    Relation = xnRelate["relation"].InnerText; //相関の値を取得

                    // Example: three segment_relation elements with relation texts A, A and B give
                    // {A: 2, B: 1}.
                    if (dicRelationCount.ContainsKey(Relation)) //既にあれば
                    {
                        dicRelationCount[Relation]++; //インクリメント
                    }
                    else //なければ
                    {
                        dicRelationCount.Add(Relation, 1); //新規追加
                    }
                }

            }
        }

        /// <summary>
        /// Backs NodeKey; a static int starts at 0 until it is set.
        /// </summary>
        private static int nKey; //ノードのID

        /// <summary>
        /// Comparer実装時に使用するメソッド
        /// </summary>
        /// <param name="x">リレーションQ</param>
        /// <param name="y">リレーションP</param>
        /// <returns></returns>
        public int Compare(object x, object y)
        {
            XmlLinkedNode xlnodeX = x as XmlLinkedNode;
            XmlLinkedNode xlnodeY = y as XmlLinkedNode;

            // The title comparison uses String.Compare, which is culture-sensitive.
            if (NodeKey < 0 || xdocRelations == null) //ノードキーがゼロ未満か、リレーションがなければ
            {
                return String.Compare(xlnodeX["title"].InnerText, xlnodeY["title"].InnerText); //単に名称順で比較
            }

            // Both nodes need an id child holding an integer, because int.Parse throws on anything
            // else.
            int intID1 = int.Parse(xlnodeX["id"].InnerText); //ノードのIDを取得
            int intID2 = int.Parse(xlnodeY["id"].InnerText); //ノードのIDを取得

            if (intID1 == intID2) //IDが同じなら
            {
                return 0; //同じ順位
            }

            // The NodeKey node sorts ahead of every other node.
            if (intID1 == NodeKey) //ID1がNodeKeyなら
            {
                return -1; //ID1を先にする
            }

            if (intID2 == NodeKey) //ID2だけがNodeKeyなら
            {
                return 1; //ID2を先にする
            }

            int intID1GroupID = -1;//ID1のグループを保管
            int intID2GroupID = -1;//ID2のグループを保管

            // A node's relation is searched first where its id appears as id2, then as id1, and
            // only the first match in document order is used.
            XmlNode xnode1 = xdocRelations.SelectSingleNode(String.Format("//segment_relation[child::id2='{0}']", intID1)); //各セグメントのリレーンションを取る
            if (xnode1 == null) //R1がなければ
            {
                xnode1 = xdocRelations.SelectSingleNode(String.Format("//segment_relation[child::id1='{0}']", intID1)); //セグメント1IDからR1を取る
            }

            if (xnode1 != null) //R1があれば
            {
                // The value stored is the count of relations sharing this relation text, not an
                // identifier; a node with no relation keeps -1 and sorts after related ones.
                intID1GroupID = dicRelationCount[xnode1["relation"].InnerText]; //R1のグループから取る
            }

            XmlNode xnode2 = xdocRelations.SelectSingleNode(String.Format("//segment_relation[child::id2='{0}']", intID2));//各セグメントのリレーンションを取る
            if (xnode2 == null) //R2がなければ
            {
                xnode2 = xdocRelations.SelectSingleNode(String.Format("//segment_relation[child::id1='{0}']", intID2));  //セグメント1IDからR2を取る
            }
            if (xnode2 != null) //R2があれば
            {
                intID2GroupID = dicRelationCount[xnode2["relation"].InnerText];  //R2のグループから取る
            }

            // Example: if X's relation text occurs 3 times and Y's occurs 2 times, X gets 3 and Y
            // gets 2, so -1 is returned and X comes first; equal counts fall back to title order.
            if (intID1GroupID == intID2GroupID) //グループIDが同じなら
            {
                return String.Compare(xlnodeX["title"].InnerText, xlnodeY["title"].InnerText); //単に名称順で比較
            }

            if (intID1GroupID > intID2GroupID) //ID1のほうが大きいなら
            {
                return -1;
            }

            if (intID1GroupID < intID2GroupID) //ID2のほうが大きいなら
            {
                return 1;
            }

            return 0;
        }
    }
}
