/*
 * Carries one clip's fields for building XML responses; sorting clips orders them by Title using
 * culture-sensitive string comparison rather than by Id.
 */
using System;

namespace MvePublicService.ClipOperations
{
    internal class Clip : IComparable<Clip>
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Author { get; set; }
        public int TotalTime { get; set; }
        public DateTime OnAirDate { get; set; }
        public string Url { get; set; }

        public int CompareTo(Clip other)
        {
            return this.Title.CompareTo(other.Title);
        }
    }
}
