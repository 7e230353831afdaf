// Copy of src/_Dddg.cs's SchemaProxy (the schema definition that the program gives as any object, its methods
// called by name), which RESTConnection.SetSchemaDefinition(object) makes; to delete when src/_Dddg.cs builds.
using System;
using System.Collections.Generic;
using MelmeTro;

namespace OAuthClient
{
	internal class SchemaProxy : MethodInvoker, ISchemaProvider
	{
		/// <summary>
		/// Method slot 0 is bound to listSchemas and slot 1 to getSchema. Invoke2 uses the same
		/// slot numbers.
		/// </summary>
		public SchemaProxy(object target) : base(target, 2)
		{
			this.initialized = false;
			this.syncRoot = new object();
		}

		/// <summary>
		/// Failures are logged and turned into an empty list, so callers never see an exception. A
		/// result that is not a string list also gives an empty list.
		/// </summary>
		public ItemList<string> ListSchemas()
		{
			ItemList<string> result;
			try
			{
				this.EnsureMethodsBound();
				object value = this.Invoke2(0, new object[0]);
				if (!(value is List<string>))
				{
					result = new ItemList<string>();
				}
				else
				{
					result = new ItemList<string>((List<string>)value);
				}
			}
			catch (Exception ex)
			{
				if (this.logger != null)
				{
					this.logger.Log(3, LogCategory.MetaSchema.WithMessage("ListSchemas"), MessageFormatter.r("Warning: {0}", new object[]
					{
						StringUtil2.wZ(ex)
					}), new object[0]);
				}
				result = new ItemList<string>();
			}
			return result;
		}

		/// <summary>
		/// Returns null when the call fails or the bound method throws.
		/// </summary>
		public string GetSchema(string name)
		{
			string result;
			try
			{
				this.EnsureMethodsBound();
				result = (string)this.Invoke2(1, new object[]
				{
					name
				});
			}
			catch (Exception ex)
			{
				if (this.logger != null)
				{
					this.logger.Log(3, LogCategory.MetaSchema.WithMessage("GetSchema"), MessageFormatter.r("Warning: {0}", new object[]
					{
						StringUtil2.wZ(ex)
					}), new object[0]);
				}
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Uses double-checked locking so the methods are bound only once, even when several
		/// threads call at the same time.
		/// </summary>
		private void EnsureMethodsBound()
		{
			if (this.initialized)
			{
				return;
			}
			lock (this.syncRoot)
			{
				if (this.initialized)
				{
					return;
				}
				this.initialized = true;
				this.BindMethod(0, "listSchemas", new Type[0]);
				this.BindMethod(1, "getSchema", new Type[]
				{
					typeof(string)
				});
			}
		}

		private bool initialized;

		private EvdeFen.Sql.ILogger logger;

		private object syncRoot;
	}
}
