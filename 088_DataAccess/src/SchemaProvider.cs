using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace DataAccess
{
	internal class SchemaProvider : MethodInvoker, IKeyNameProvider
	{
		private volatile bool initialized;

		private ILogger logger;

		private object syncRoot;

		public SchemaProvider(object target)
			: base(target, 2)
		{
			initialized = false;
			syncRoot = new object();
		}

		/// <summary>
		/// Failures are logged at level 3 when a logger is set and become an empty list, so callers
		/// never see an exception. A result that is not a List&lt;string&gt; also gives an empty
		/// list.
		/// </summary>
		public ItemList2<string> GetKeyNames()
		{
			try
			{
				EnsureBound();
				object obj = Invoke2(0);
				if (obj is List<string>)
				{
					return new ItemList2<string>((List<string>)obj);
				}
				return new ItemList2<string>();
			}
			catch (Exception ex)
			{
				if (logger != null)
				{
					logger.Log(3, (ILogModule)LogEntry2.MetaSchema.WithPayload("ListSchemas"), MessageCatalog.Format("Warning: {0}", StringUtil.GetMessage(ex)));
				}
				return new ItemList2<string>();
			}
		}

		public string GetKeyName(string name)
		{
			try
			{
				EnsureBound();
				// Failure returns null after logging.
				return (string)Invoke2(1, name);
			}
			catch (Exception ex)
			{
				if (logger != null)
				{
					logger.Log(3, (ILogModule)LogEntry2.MetaSchema.WithPayload("GetSchema"), MessageCatalog.Format("Warning: {0}", StringUtil.GetMessage(ex)));
				}
				return null;
			}
		}

		/// <summary>
		/// Double-checked lock so slots 0 and 1 are bound once even under concurrent first use. The
		/// flag is set once binding ends, even when it fails, so a Bind failure is not retried.
		/// </summary>
		private void EnsureBound()
		{
			if (!initialized)
			{
				lock (syncRoot)
				{
					if (!initialized)
					{
						try
						{
							Bind(0, "listSchemas", new Type[0]);
							Bind(1, "getSchema", new Type[1] { typeof(string) });
						}
						finally
						{
							initialized = true;
						}
					}
				}
			}
		}
	}
}
