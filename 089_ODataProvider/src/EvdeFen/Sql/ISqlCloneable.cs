namespace EvdeFen.Sql
{
    /// <summary>
    /// Clone returns object, so callers cast the copy back to the element's own type.
    /// </summary>
    public interface ISqlCloneable
    {
        ///<summary>
        /// Clone the element.
        /// @return a copyied element
        /// @since 1.0
        /// </summary>
         object Clone();
    }
}
