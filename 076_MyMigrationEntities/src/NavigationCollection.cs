/*
 * Presents a list of link rows as a collection of the entities on one side of a many-to-many
 * relation. TTarget is the owner given to the constructor, TLink is the join type and TSource is
 * the other side. The collection stores nothing of its own; every call reads or writes the shared
 * links list, so a change shows through both the view and the link list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

internal sealed class NavigationCollection<TSource, TTarget, TLink> : ICollection<TSource>
where TLink : INavigable<TSource>, INavigable<TTarget>, new()
{
    private readonly TTarget _target;
    private readonly ICollection<TLink> _links;

    public NavigationCollection(TTarget target, ICollection<TLink> links)
    {
        _target = target;
        _links = links;
    }

    public IEnumerator<TSource> GetEnumerator() => _links.Select(x => ((INavigable<TSource>)x).Navigation).GetEnumerator();

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

    /// <summary>
    /// Each Add builds a fresh link with both sides set; key ids are left for the persistence layer
    /// to fill in.
    /// </summary>
    public void Add(TSource item)
    {
        var link = new TLink();
        ((INavigable<TSource>)link).Navigation = item;
        ((INavigable<TTarget>)link).Navigation = _target;
        _links.Add(link);
    }

    /// <summary>
    /// This clears the whole shared list, so the owner's mapped link collection is emptied too.
    /// </summary>
    public void Clear() => _links.Clear();

    public bool Contains(TSource item) => _links.Any(x => HasNavigation(item, x));

    public void CopyTo(TSource[] array, int arrayIndex) => this.ToList().CopyTo(array, arrayIndex);

    /// <summary>
    /// Only the first matching link is removed, so adding the same item twice leaves one link
    /// behind after a single Remove.
    /// </summary>
    public bool Remove(TSource item) => _links.Remove(_links.FirstOrDefault(x => HasNavigation(item, x)));

    public int Count => _links.Count;

    public bool IsReadOnly => _links.IsReadOnly;

    /// <summary>
    /// The static Equals tolerates null on either side and otherwise defers to the item's own
    /// Equals.
    /// </summary>
    private static bool HasNavigation(TSource item, TLink link) => Equals(((INavigable<TSource>)link).Navigation, item);
}
