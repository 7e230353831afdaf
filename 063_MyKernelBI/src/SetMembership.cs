using System;
using System.Collections.Generic;

/// <summary>
/// Exposes membership tests and the count of a <see cref="HashSet{T}"/>.
/// </summary>
/// <typeparam name="T">The type of item stored.</typeparam>
internal sealed class SetMembership<T>
{
    /// <summary>
    /// The <see cref="HashSet{T}"/> instance in use.
    /// </summary>
    private readonly HashSet<T> items;

    /// <summary>
    /// Initializes a new instance of the <see cref="SetMembership{T}"/> class.
    /// </summary>
    /// <param name="items">The <see cref="HashSet{T}"/> instance to use.</param>
    public SetMembership(HashSet<T> items)
    {
        // The set is used as given, so later changes made by its owner show up in Contains and
        // GetCount.
        this.items = items;
    }

    /// <summary>
    /// Returns a value indicating whether a specified value occurs within the set.
    /// </summary>
    /// <param name="item">The value to seek.</param>
    /// <returns>true if item is found within the set; otherwise, false.</returns>
    public bool Contains(T item)
    {
        // Matching follows the comparer that was given when the set was built.
        return items.Contains(item);
    }

    /// <summary>
    /// A value indicating the number of elements in the set.
    /// </summary>
    /// <returns>The number of elements in the set.</returns>
    public int GetCount()
    {
        return items.Count;
    }
}
