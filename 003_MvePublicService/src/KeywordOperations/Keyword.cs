/*
 * Holds one keyword's ids and text; sorting keywords orders them by KeywordString with
 * culture-sensitive comparison, ignoring their ids.
 */
using System;

namespace MvePublicService.KeywordOperations
{
    class Keyword : IComparable<Keyword>
    {
        public int id { get; set; }
        public int ClipId { get; set; }
        public int SegmentId { get; set; }
        public int UserId { get; set; }
        public string KeywordString { get; set; }

        public int CompareTo(Keyword other)
        {
            return KeywordString.CompareTo(other.KeywordString);
        }
    }
}
