using System.Windows;
using System.Xml;
using MeetCommon.Service;

namespace MVExplorer
{
    /// <summary>
    /// The main window that App opens after logon. It lists the texts of the user's keywords.
    /// </summary>
    public partial class MVEMain : Window
    {
        private XmlDocument xdocKeywords;

        public MVEMain()
        {
            InitializeComponent();
        }

        public MeetServerConnector ServerConnector { get; set; }

        /// <summary>
        /// The QueryKeywords reply; setting it fills the list with each keyword's text.
        /// </summary>
        public XmlDocument KeywordDocument
        {
            get
            {
                return xdocKeywords;
            }
            set
            {
                xdocKeywords = value;
                listKeywords.Items.Clear();
                foreach (XmlNode node in xdocKeywords.SelectNodes("/response/keywords/keyword/keyword"))
                {
                    listKeywords.Items.Add(node.InnerText);
                }
            }
        }
    }
}
