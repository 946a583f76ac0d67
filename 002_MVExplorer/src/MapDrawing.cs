using System.Collections.Generic;
using System.Windows;

namespace MVExplorer
{
    /// <summary>
    /// Map上に表示する描画情報
    /// </summary>
    public class MapDrawing
    {
        /// <summary>
        /// Starts empty so Add works on an object built with the parameterless constructor.
        /// </summary>
        private List<UIElement> elements = new List<UIElement>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MapDrawing()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="elms">描画データ</param>
        public MapDrawing(List<UIElement> elms)
        {
            // The given list is stored, not copied, so later changes through either reference show
            // in both. A null list makes Add and remove throw.
            elements = elms;
        }

        /// <summary>
        /// エレメントを追加する
        /// </summary>
        /// <param name="elm">エレメント</param>
        public void Add(UIElement elm)
        {
            elements.Add(elm);
        }

        /// <summary>
        /// エレメントを削除する
        /// </summary>
        /// <param name="elm">エレメント</param>
        public void remove(UIElement elm)
        {
            // Removes only the first match, and does nothing if the element is absent.
            elements.Remove(elm);
        }

        /// <summary>
        /// エレメントプロパティ
        /// </summary>
        public List<UIElement> Elements
        {
            get { return elements; }
            set { elements = value; }
        }

        /// <summary>
        /// クローンを作成する
        /// </summary>
        /// <returns>クローン</returns>
        public MapDrawing clone()
        {
            return new MapDrawing(new List<UIElement>(elements));
        }
    }
}
