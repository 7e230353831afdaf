/*
 * Builds drive helpers from constructor delegates registered per EnumTypeDrive, keeping separate
 * read-only and read-write tables. Callers register both delegates with Add, then request a new
 * instance per call. A Graph token redirects any request to the OneDriveGraph entry. All table
 * access and construction run under one shared lock.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using System;
using System.Collections.Generic;

namespace MyKernel.BI.BI.Helper
{
    public static class FabriqueDriveHelper
    {
        /// <summary>
        /// Guards both dictionaries together, so a registration adds to both tables before any
        /// build can read them.
        /// </summary>
        private static readonly object _lock = new object();
        private static readonly Dictionary<EnumTypeDrive, Func<IDriveReadOnlyHelper>> _dicoReadOnly = new Dictionary<EnumTypeDrive, Func<IDriveReadOnlyHelper>>();
        private static readonly Dictionary<EnumTypeDrive, Func<IDriveReadWriteHelper>> _dicoReadWrite = new Dictionary<EnumTypeDrive, Func<IDriveReadWriteHelper>>();

        public static void Add(EnumTypeDrive typeDrive, Func<IDriveReadOnlyHelper> constructeurReadOnly, Func<IDriveReadWriteHelper> constructeurReadWrite)
        {
            lock (_lock)
            {
                // TryAdd keeps the first delegates registered for a drive type; a later Add for
                // the same type is silently ignored in both tables.
                _dicoReadOnly.TryAdd(typeDrive, constructeurReadOnly);
                _dicoReadWrite.TryAdd(typeDrive, constructeurReadWrite);
            }
        }

        public static IDriveReadOnlyHelper FabriquerReadOnly(EnumTypeDrive typeDrive)
        {
            // The indexer throws KeyNotFoundException when no delegate was registered for the
            // type; the delegate runs while the lock is held.
            lock (_lock) return _dicoReadOnly[typeDrive].Invoke();
        }

        public static IDriveReadOnlyHelper FabriquerReadOnly(EnumTypeDrive typeDrive, EnumTypeToken typeToken)
        {
            lock (_lock)
            {
                // A Graph token overrides typeDrive, so the OneDriveGraph entry must be registered
                // even if typeDrive itself is.
                var ret = typeToken == EnumTypeToken.Graph ? _dicoReadOnly[EnumTypeDrive.OneDriveGraph].Invoke() : _dicoReadOnly[typeDrive].Invoke();
                return ret;
            }
        }

        public static IDriveReadWriteHelper FabriquerReadWrite(EnumTypeDrive typeDrive, EnumTypeToken typeToken)
        {
            lock (_lock)
            {
                var ret = typeToken == EnumTypeToken.Graph ? _dicoReadWrite[EnumTypeDrive.OneDriveGraph].Invoke() : _dicoReadWrite[typeDrive].Invoke();
                return ret;
            }
        }
    }
}
