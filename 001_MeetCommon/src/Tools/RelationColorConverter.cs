using System;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;
using System.Xml;

namespace MeetCommon.Tools {
    /// <summary>
    /// Maps a segment id to a colour from its relation to the segment held in NodeKey, using the
    /// shared RelationDocument.
    /// </summary>
    public class RelationColorConverter : IValueConverter {

        private Color[] relationColors = { 
            Colors.White , 
            Colors.AliceBlue , 
            Colors.Goldenrod, 
            Colors.Salmon , 
            Colors.YellowGreen , 
            Colors.CornflowerBlue , 
            Colors.MediumOrchid , 
            Colors.CadetBlue , 
            Colors.SeaGreen , 
            Colors.MediumAquamarine, 
        };                   
        /// <summary>
        /// Static, so every instance of the converter uses the same key and document.
        /// </summary>
        static int nKey = -1;
        public static int NodeKey {
            get { return nKey; }
            set { nKey = value; }
        }
        static XmlDocument xdocRelations = null;
        public static XmlDocument RelationDocument {
            get { return xdocRelations; }
            set { xdocRelations = value; }
        }

        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {

            // With no key or no document every item gets the second colour.
            if (nKey < 0 || xdocRelations == null) {
                return relationColors[1];
            }

            // convert an id to a color
            int nInputId = -1;
            if (int.TryParse(value as string, out nInputId)) {
                // backup method : check the actual id
                if (nInputId == nKey) {
                    // The selected segment itself gets the first colour.
                    return relationColors[0];
                }
            }

            // first method : search for a child node that contains a child node with the id.
            XmlNodeList list = xdocRelations.SelectNodes(string.Format("//segment_relation[child::id2='{0}']", value));
            if (list.Count < 1) {
                // option : look for items under id1.
                list = xdocRelations.SelectNodes(string.Format("//segment_relation[child::id1='{0}']", value));
            }

            // No match, more than one match, or an empty relation falls back to the first colour.
            if (list.Count != 1 || list[0]["relation"] == null || string.IsNullOrEmpty(list[0]["relation"].InnerText)) {
                return relationColors[0];
            }

            int nRelation = int.Parse(list[0]["relation"].InnerText);

            // Relation values are shifted by one so no relation reuses the selected colour; they
            // wrap over the other nine colours. A relation of -1 gets the first colour, and a lower
            // one gives a negative index that throws.
            return relationColors[nRelation % (relationColors.Length - 1) + 1];

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            return null;
        }

        #endregion
    }
}
