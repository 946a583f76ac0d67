using System;

namespace MvePublicService.ClipOperations
{
    /// <summary>
    /// Segment rows ordered by title when sorted.
    /// </summary>
    class Segment : IComparable<Segment>
    {
        /// <summary>
        /// Represents segments stored in the database. Since its highly unlikely that these tables will 
        /// be modified it doesn't justify writing a new query method separate from the stored procedure
        /// for clips. This way we can just use the stored procedure that queries the tables correctly, 
        /// as written originally by someone.
        /// </summary>

        #region Class Properties

        public Int32 Id { get; set; }
        public Int32 ParentClipId { get; set; }
        public String Title { get; set; }
        public String Description { get; set; }
        public Int32 StartSecond { get; set; }
        public Int32 EndSecond { get; set; }
        public Int32 AccessNum { get; set; }
        public String ThumbUrl { get; set; }
        public DateTime OnAirDate { get; set; }
        
        #endregion

        #region IComparable -- It is best practice to create extremely strongly typed sorting methods to use for LINQ-to-XML sorting.
        /// <summary>
        /// Provides a sorting method to allow for simple XmlDocument handling. Not important for the original version but important for our 
        /// version so its implemented here.
        /// </summary>
        /// <param name="other">The object to be compared with this object.</param>
        /// <returns>
        /// An Int32 telling the relative ordering of the two elements.
        /// </returns>
        public Int32 CompareTo(Segment other)
        {
            // Ordinal-culture string comparison of titles; a null Title on this instance throws
            // NullReferenceException, and a null other Title sorts first.
            return Title.CompareTo(other.Title);
        }
        
        #endregion
    }
}
