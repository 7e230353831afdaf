/*
 * Hands out reference-counted lock objects per key. Acquire creates a LockPair the first time a
 * key is seen, increments its count and returns it. Release decrements the count and removes the
 * entry when it reaches zero. The dictionary is only touched while its own monitor is held, and
 * each Acquire is expected to be matched by one Release for the same key.
 */
using System.Runtime.CompilerServices;
using System.Threading;

using EvdeFen.Sql;

namespace OAuthClient
{
  internal sealed class ReferenceCache
  {
    public RefCountedLock Acquire(string key)
    {
      lock (locks)
      {
        if (locks.ContainsKey(key) == false)
        {
          locks.S(key, new LockPair());// create new lock depot
        }
        RefCountedLock entry = locks.N(key);
        entry.AddRef();// increase depot usage
        return entry;
      }
    }
    public void Release(string key)
    {
      lock (locks)
      {
        RefCountedLock entry = locks.N(key);
        // Releasing an unknown key does nothing. Example: two Acquire calls leave a count of 2.
        // The first Release leaves the entry, the second removes it, and the next Acquire creates
        // a new LockPair with new lock objects.
        if (entry != null && entry.ReleaseRef() == 0)
        {
          locks.r(key);
        }
      }
    }

    private VariableDictionary<string, RefCountedLock> locks = new VariableDictionary<string, RefCountedLock>();
  }
  internal sealed class LockPair : RefCountedLock
  {
    private object readLock;
    private object writeLock;
    public LockPair()
    {
      readLock = new object();
      writeLock = new object();
    }

    /// <summary>
    /// The same object comes back for any four arguments, so all callers of one LockPair share one
    /// write lock and one read lock.
    /// </summary>
    public override object GetWriteLock(string part1, string part2, string part3, string part4)
    {
      return writeLock;
    }
    public override object GetReadLock(string part1, string part2, string part3, string part4)
    {
      return readLock;
    }
  }
  internal abstract class RefCountedLock : RefCountedBase
  {
    public abstract object GetWriteLock(string part1, string part2, string part3, string part4);
    public abstract object GetReadLock(string part1, string part2, string part3, string part4);
    public void AddRef()
    {
      // Interlocked keeps the count consistent even when it changes outside the registry's lock.
      Interlocked.Increment(ref refCount);
    }
    public int ReleaseRef()
    {
      return Interlocked.Decrement(ref refCount);
    }
    private int refCount;
  }

}
