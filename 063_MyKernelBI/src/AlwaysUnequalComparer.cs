using System;
using System.Collections.Generic;

/// <summary>
/// Implementation of <see cref="IEqualityComparer{T}"/> that never considers two items equal.
/// </summary>
/// <typeparam name="T">The type of item to compare.</typeparam>
internal sealed class AlwaysUnequalComparer<T> : IEqualityComparer<T>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="AlwaysUnequalComparer{T}"/> class.
    /// </summary>
    public AlwaysUnequalComparer()
    {
    }

    /// <summary>
    /// Determines whether the specified object instances are considered equal.
    /// </summary>
    /// <param name="x">The first object to compare.</param>
    /// <param name="y">The second object to compare.</param>
    /// <returns>Always false.</returns>
    public bool Equals(T x, T y)
    {
        // An item is never equal to itself, so a set or dictionary using this comparer keeps every
        // duplicate and cannot find a stored item again.
        return false;
    }

    /// <summary>
    /// Returns a random hash code.
    /// </summary>
    /// <param name="obj">The object to hash.</param>
    /// <returns>A hash code taken from a new <see cref="Guid"/>.</returns>
    public int GetHashCode(T obj)
    {
        // A new random hash on each call means the same object lands in different buckets.
        return Guid.NewGuid().GetHashCode();
    }
}
