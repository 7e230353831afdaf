namespace EvdeFen.Sql
{
    /// <summary>
    /// This is separate from System.IComparable&lt;T&gt;, so List.Sort and similar APIs do not pick
    /// it up automatically.
    /// </summary>
    public interface ISqlElementComparable<T> where T : ISqlElement
    {
        ///<summary>
        /// Compares two elements using values provided in the instances.
        /// @param o the element to be compared.
        /// @return enum value indicating the comparison.  1, if this > o; 0, if this == o; -1, if this is < o.
        /// @since 2.3
        ///</summary>
        int CompareTo(T o);
    }
}
