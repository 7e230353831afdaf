/*
 * Reads per-connection settings from an IDataSession the first time each is requested and caches
 * it in a field of this instance, so later changes to the session's properties are not seen. A
 * null field means the setting has not been read yet; once a getter stores a value, it returns
 * that value without consulting the session again. The verbosity, pass-through and telemetry
 * getters catch MIRORELException from parsing and store their default instead.
 */
using System;
using System.Collections.Concurrent;
using System.Data.Common;
using System.Globalization;
using System.Security.Cryptography;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	internal partial class ConnectionOptions
	{
		private IDataSession session;
		/// <summary>
		/// Null means not looked up yet; the matching getter fills the field on its first call.
		/// </summary>
		private int? verbosity = null;
		private bool? queryPassthrough = null;
		private bool? disableTelemetry = null;
		private bool? realDb = null;
		private bool? upperCaseIdentifiers = null;
		private CultureInfo culture = null;
		public ConnectionOptions(IDataSession a)
		{
			session = a;
		}
		public int GetVerbosity()
		{
			if (!verbosity.HasValue)
			{
				var a = session.GetConnectionProperty("Verbosity");
				try
				{
					// Both the default passed to ParseInt and the catch below settle on 1.
					verbosity = StringUtil2.ParseInt(a, 1);
				}
				catch (MIRORELException)
				{
					verbosity = 1;
				}
			}
			return verbosity.Value;
		}
		public bool GetQueryPassthrough()
		{
			if (!queryPassthrough.HasValue)
			{
				// The property name is itself looked up as db option text, with "QueryPassthrough"
				// passed as the default name.
				var a = session.GetConnectionProperty(session.GetDbOptionText(EvdeFen.Sql.DbOptions.QueryPassthroughAlternativeName, "QueryPassthrough"));
				try
				{
					queryPassthrough = StringUtil2.ParseBool(a, false);
				}
				catch (MIRORELException)
				{
					queryPassthrough = false;
				}
			}
			return queryPassthrough.Value;
		}
		public bool GetDisableTelemetry()
		{
			if (! this.disableTelemetry.HasValue)
			{
				var a = session.GetConnectionProperty("DisableTelemetry");
				if (StringUtil2.IsNullOrEmpty(a))
				{
					a = Environment.GetEnvironmentVariable("DisableTelemetry");
				}
				try
				{
					this.disableTelemetry = StringUtil2.ParseBool(a, false);
				}
				catch (MIRORELException)
				{
					this.disableTelemetry = false;
				}
			}
			return this.disableTelemetry.Value;
		}
		public bool IsRealDb()
		{
			if (!realDb.HasValue)
			{
				realDb = StringUtil2.AreEqual(ProviderInfo.GetProviderProperty("RealDB"), "TRUE");
			}
			return realDb.Value;
		}
		public bool GetUpperCaseIdentifiers()
		{
			if (!upperCaseIdentifiers.HasValue)
			{
				upperCaseIdentifiers = session.GetBoolOption("UpperCaseIdentifiers", false);
			}
			return upperCaseIdentifiers.Value;
		}
		public CultureInfo GetCulture()
		{
			// Only a non-null result is cached; if ParseCulture returns null, the lookup repeats
			// on the next call.
			if (culture == null)
			{
				var a = session.GetConnectionProperty("culture");
				if (StringUtil2.IsNullOrEmpty(a))
				{
					a = session.GetDbOptionText(EvdeFen.Sql.DbOptions.CultureName, null);
				}
				culture = SessionSettings.ParseCulture(a);
			}
			return culture;
		}
	}
}
