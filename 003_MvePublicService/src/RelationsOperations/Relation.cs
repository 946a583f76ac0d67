using System;

namespace MvePublicService.RelationsOperations
{
    /// <summary>
    /// One row of the relations table: the queried segment, the related segment, and a byte
    /// relation code.
    /// </summary>
    class Relation : IComparable<Relation>
    {
        /// <summary>
        /// Unlike the original service the relations table is only queried for the metadata that the client
        /// actually uses. segment1Id is the id of the queried for segment and is thus almost extraneous but not worth changing.
        /// relation is an enumeration that defines what the clients relationship expects a new segment to have.
        /// </summary>
        
        #region Properties

        public Int32 segment1Id { get; set; }
        public Int32 segment2Id { get; set; }
        /// <summary>
        /// The byte code is passed through unchanged; its values are defined by the database and
        /// the client.
        /// </summary>
        public Byte relation { get; set; }
        public Int32 Id { get; set; }
        #endregion

        #region IComparable --It is best practice to create extremely strongly typed sorting methods to use for LINQ-to-XML sorting.
        /// <summary>
        /// Provides a sorting method to allow for simple XmlDocument handling. Not important for the original version but important for our 
        /// version so its implemented here.
        /// </summary>
        /// <param name="other">The object to be compared with this object.</param>
        /// <returns>
        /// An Int32 telling the relative ordering of the two elements.
        /// </returns>
        public Int32 CompareTo(Relation other)
        {
            // Orders relations by their table id, ascending.
            return Id.CompareTo(other.Id);
        }
        #endregion
    }
}
