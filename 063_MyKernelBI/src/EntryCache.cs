/*
 * Holds a dictionary mapping each ParameterSet to an ObjectCache, alongside a lock object.
 */
using System.Collections.Generic;

internal sealed class EntryCache
{
   private Dictionary<ParameterSet, ObjectCache> _entries;
   private object _lock = new object();
}
