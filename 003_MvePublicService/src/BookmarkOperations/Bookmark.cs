/*
 * Holds a bookmark tying a user to a segment; sorting a list of bookmarks orders them by Id
 * ascending.
 */
using System;

namespace MvePublicService.BookmarkOperations
{    
    class Bookmark : IComparable<Bookmark>
    {
        public int Id { get; set; }
        public int SegmentId { get; set; }
        public int UserId { get; set; }

        public int CompareTo(Bookmark other)
        {
            return this.Id.CompareTo(other.Id);
        }
    }
}
