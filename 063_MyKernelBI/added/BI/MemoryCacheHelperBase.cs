using System;
using System.Collections.Generic;

namespace GalroVik.FW.Helper;

/// <summary>
/// The memory caches of the process, emptied together from the diagnostics window (DiagnosticsVM, 066).
/// </summary>
public abstract class MemoryCacheHelperBase
{
    private static readonly List<WeakReference<MemoryCacheHelperBase>> _caches = new List<WeakReference<MemoryCacheHelperBase>>();

    protected MemoryCacheHelperBase()
    {
        lock (_caches)
        {
            _caches.Add(new WeakReference<MemoryCacheHelperBase>(this));
        }
    }

    protected abstract void ViderCache();

    public static void Vider()
    {
        lock (_caches)
        {
            _caches.RemoveAll(r => !r.TryGetTarget(out _));
            foreach (WeakReference<MemoryCacheHelperBase> reference in _caches)
            {
                if (reference.TryGetTarget(out MemoryCacheHelperBase cache))
                    cache.ViderCache();
            }
        }
    }
}
