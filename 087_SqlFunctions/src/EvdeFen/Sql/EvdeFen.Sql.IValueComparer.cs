using System;
namespace EvdeFen.Sql
{
    /// <summary>
    /// Value Comparison Interface.
    /// </summary>
    public interface IValueComparer
    {
        /// <summary>
        /// Compare the two arguments.
        /// </summary>
        /// <param name="left">left part of the compare operation</param>
        /// <param name="right">right part of the compare operation</param>
        /// <param name="comparison">comparison type</param>
        /// <returns>whether the comparison is a success or fail</returns>
        bool Compare(object left, object right, ComparisonType comparison);
    }
}
