/*
 * Reads Kerberos settings from a krb5 configuration file located by FindConfigFile, parsing it
 * with ConfigParser into ConfigTreeBuilder sections. GetDefaultRealm returns the default_realm
 * entry of the libdefaults section, or null if the file or the entry is absent. GetKdcs gathers
 * the kdc and master_kdc entries for one realm. In both methods a failure is logged when a logger
 * is set and rethrown as a CoreException that wraps the cause.
 */
using System;
using EvdeFen.Sql;

namespace OAuthClient
{
	internal class KerberosConfig
	{
		private ILogger logger;
		public string GetDefaultRealm()
		{
			string text = null;

			string krb5confFile = this.FindConfigFile();
			if (!StringUtil2.FileExists(krb5confFile))
			{
				return text;
			}


			try
			{
				ConfigTreeBuilder nodeHandler = new ConfigTreeBuilder();
				ConfigParser parser = new ConfigParser(nodeHandler);
				parser.ParseRootFile(krb5confFile);
				ConfigSection section = nodeHandler.GetSection("libdefaults");
				if (section != null)
				{
					using (ItemEnumerator<ConfigValue> enumerator = section.GetValues().Iterate())
					{
						while (enumerator.MoveNext())
						{
							ConfigValue current = enumerator.Current;
							// The key comparison ignores case, and the first matching entry wins.
							if (StringUtil2.EqualsIgnoreCase(current.GetKey(), "default_realm"))
							{
								text = current.GetValue();
								break;
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				if (this.logger != null)
				{
					this.logger.Log(3, (ILogModule)LogCategory.Unspecified.WithMessage("Kerberos Log"), "Parse krb5conf({0}) failed. Exception: {1}", krb5confFile, StringUtil2.GetMessage(e));
				}
				throw new MelmeTro.MIRORELException("CoreException", StringUtil2.GetMessage(e), e);
			}
			return text;
		}
		public ItemList<string> GetKdcs(string realm)
		{
			ItemList<string> kdcs = new ItemList<string>();
			string krb5confFile = this.FindConfigFile();

			try
			{
				if (StringUtil2.FileExists(krb5confFile))
				{
					kdcs = this.ReadKdcs(realm, krb5confFile);
				}
				// An empty list, including the case where no file was found, raises the KDC error;
				// the handler below logs and wraps it like any other failure.
				if (kdcs.Size() == 0)
				{
					throw CreateKdcError(realm);
				}
			}
			catch (Exception e)
			{
				if (this.logger != null)
				{
					this.logger.Log(3, (ILogModule)LogCategory.Unspecified.WithMessage("[Kerberos]"), "Parse krb5conf({0}) failed. Exception: {1}", krb5confFile, StringUtil2.GetMessage(e));
				}
				throw new MelmeTro.MIRORELException("CoreException", StringUtil2.GetMessage(e), e);
			}
			return kdcs;
		}

        /// <summary>
        /// Finds kerberos configuration file.
        /// </summary>
        /// <returns>File path</returns>
        private string FindConfigFile()
        {
            var env = "KRB5_CONFIG";

            // check environment variable first
            string filePath = Environment.GetEnvironmentVariable(env);

            // else check other possible locations
            if (StringUtil2.IsNullOrEmpty(filePath) || !StringUtil2.FileExists(filePath))
            {
				// check default locations based on os
				string originalString = StringUtil2.GetOsName();
				if (originalString.StartsWith("Windows"))
				{
                    filePath = "C:\\ProgramData\\MIT\\Kerberos5\\krb5.ini";
				}
				else if (originalString.StartsWith("Unix"))
				{
                    filePath = "/etc/krb5.conf";
				}
			}

            return filePath;
        }

        private ItemList<string> ReadKdcs(string realm, string configFile)
		{
			ConfigTreeBuilder builder = new ConfigTreeBuilder();
			ConfigParser parser = new ConfigParser(builder);
			parser.ParseRootFile(configFile);
			ConfigSection realms = builder.GetSection("realms");
			ItemList<string> kdcs = new ItemList<string>();
			if (realms != null)
			{
				// kdc entries come before master_kdc entries in the returned list.
				realms.CollectValues(realm, "kdc", kdcs);
				realms.CollectValues(realm, "master_kdc", kdcs);
			}
			return kdcs;
		}
		/// <summary>
		/// Builds the message naming the realm that GetKdcs throws when it finds no KDC.
		/// </summary>
		private static Exception CreateKdcError(string realm)
		{
			TextBuilder2 builder = new TextBuilder2();
			builder.Append("Kerberos Error: ").Append("Cannot find a valid KDC host for Kerberos Realm ").Append(realm).Append(" from specified properties or krb5.conf/krb5.ini");
			return new System.Exception(builder.ToString());
		}
	}
}
