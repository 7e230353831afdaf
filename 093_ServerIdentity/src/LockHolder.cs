/*
 * Exposes one shared object for callers to lock on.
 */
using System.Security.Cryptography;
using System.Linq.Expressions;

internal static class LockHolder
{
    public static readonly object SyncRoot = new();
}
