using System;
using System.Data.Common;
using System.Data.SqlTypes;

/* Begin Namespace */
namespace SqlFunctions
{
    /// <summary>
    /// This class implements a strategy for finding core operations.
    /// </summary>
    internal sealed class CoreOpTypeResolver : DataSource
    {
        /// <summary>
        /// An instance of the object.
        /// </summary>
        private static DataSource instance;
        /// <summary>
        /// An instance of the collection.
        /// </summary>
        private static TypedHashtable<string, Type> ops;

        /// <summary>
        /// This method prevents the caller from constructing this class.
        /// </summary>
        private CoreOpTypeResolver()
        {
        }

        /// <summary>
        /// Returns an instance of this class.
        /// </summary>
        public static DataSource GetInstance()
        {
            /* Begin If Statement */
            if (instance == null)
            {
                instance = new CoreOpTypeResolver();
            }
            /* End If Statement */
            return instance;
        }

        /// <summary>
        /// This method returns the class type of the requested core operation.
        /// </summary>
        /// <param name="name">Name of the core operation.</param>
        /// <returns>CLR type of the core operation.</returns>
        public Type ResolveType(string name)
        {
            /* Begin If Statement */
            if (ops == null)
            {
                lock (instance)
                {
                    /* Begin If Statement */
                    if (ops == null)
                    {
                        ops = new TypedHashtable<string, Type>();
                        ops.Put("MELMETRO.COREOPS.PSEUDOTABLESELECT", typeof(RowResultHandler));
                        ops.Put("MELMETRO.COREOPS.PSEUDOTABLEINSERT", typeof(AffectedRowsHandler));
                        ops.Put("MELMETRO.COREOPS.PSEUDOTABLEUPDATE", typeof(ExecuteNonQueryHandler));
                        ops.Put("MELMETRO.COREOPS.PSEUDOTABLEDELETE", typeof(UpdateStatementHandler));
                        ops.Put("MELMETRO.COREOPS.EXECOPERATION", typeof(PagedQueryOperation));
                        ops.Put("MELMETRO.COREOPS.INSTALLLICENSE", typeof(yVW));
                        ops.Put("MELMETRO.COREOPS.CLEARMETADATACACHE", typeof(CacheTableCleaner));
                        ops.Put("MELMETRO.COREOPS.LISTINDEXES", typeof(ListIndexesCommand));
                    }
                    /* End If Statement */
                }
            }
            /* End If Statement */
            Type type = null;
            /* Begin If Statement */
            if (!StringUtil2.w(name, "MELMETRO.", true))
            {
                type = FindType("MELMETRO." + name);
            }
            /* End If Statement */
            /* Begin If Statement */
            if (type == null)
            {
                type = FindType(name);
            }
            /* End If Statement */
            return type;
        }

        /// <summary>
        /// Looks up the type registered for the requested name.
        /// </summary>
        private static Type FindType(string type)
        {
            /* Begin If Statement */
            if (ConfigHost.f.ContainsKey(type))
            {
                return ConfigHost.f.Get(type);
            }
            /* End If Statement */
            /* Begin If Statement */
            if (ops.ContainsKey(type))
            {
                return ops.Get(type);
            }
            /* End If Statement */
            return FunctionTypeRegistry.ResolveFunctionType(type);
        }

        /// <summary>
        /// This method always returns null.
        /// </summary>
        public object LookupValue(string name)
        {
            return null;
        }
    }
}
