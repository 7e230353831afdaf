global using SIM = DataAccess.ParsedUri; // WsdlGenerator's name of the URI it cuts (087's data.cs GetServiceName: ParsedUri)

namespace DataAccess
{
	internal partial class DataItem
	{
		/// <summary>Whether the item keeps the case of its names (EnumerateNode passes it to AttributeKeys.D; 087's AttributeItem.HasAttributes): l.</summary>
		public bool C() { return l(); }

		/// <summary>The names matching a pattern, the parents' included (WsdlGenerator; 087's AttributeItem.SelectValues, MatchKeys(pattern, true)): GetNames.</summary>
		public ObjectList S(string pattern) { return GetNames(pattern, true); }
	}

	internal sealed partial class ParsedUri
	{
		/// <summary>The path of the URI (WsdlGenerator.GetServiceName; 087's ParsedUri.GetPath).</summary>
		public string GetPath() { return this.uri.AbsolutePath; }
	}

	internal static partial class AttributeKeys
	{
		/// <summary>
		/// The URL of the running request without its query, empty without a host (WsdlGenerator's base URL; 087's
		/// MirorelUtils.GetCurrentHostUrl: scheme, host, a port other than the default and the path).
		/// </summary>
		public static string n()
		{
			string result = "";
			if (ContextProvider.CurrentContext() != null)
			{
				try
				{
					System.Uri uri = new System.Uri(ContextProvider.CurrentContext().OpenSection().ReadOptionalText(), System.UriKind.Absolute);
					string port = uri.IsDefaultPort ? "" : ":" + uri.Port;
					result = uri.Scheme + "://" + uri.Host + port + uri.AbsolutePath;
				}
				catch (System.Exception)
				{
				}
			}
			return result;
		}

		/// <summary>The parts of an attribute name, lower case unless the item keeps case (EnumerateNode; 087's MirorelUtils.GetCachedItemName over BuildItemName): oY.</summary>
		public static AttributeFilter D(string name, bool keepCase)
		{
			return oY((keepCase || name == null) ? name : name.ToLower());
		}
	}

	internal partial class ItemList<T>
	{
		/// <summary>Cuts the list to a size (JsonSchemaParser drops the recursion depths deeper than the current one): Truncate.</summary>
		public void b(int size) { Truncate(size); }
	}

	internal partial class LookupCache
	{
		/// <summary>Whether the schema's script manager is registered (EngineContext; 089's SchemaScriptManager.t at the same place of EntityProvider): ContainsSection.</summary>
		public static bool Y(string schemaName) { return ContainsSection(schemaName); }

		/// <summary>The embedded script of a file name, null for none (EngineContext's schema lookup): GetValue.</summary>
		public string f(string fileName) { return GetValue(fileName); }

		/// <summary>The names of the embedded scripts (EngineContext lists the tables of them): GetKeys.</summary>
		public string[] f() { return GetKeys(); }
	}

	internal static partial class StringUtil
	{
		/// <summary>The full path of a file name (EngineContext logs an invalid object by it; 089's StringUtil.Tf at the same place of EntityProvider): Hp.</summary>
		public static string Hi(string path) { return Hp(path); }

		/// <summary>Whether a list holds a text, case ignored (RelationalDataAccess filters a script's table type by the types asked for; 087's StringUtil2.Contains at the same place of MetadataConnection).</summary>
		public static bool ContainsIgnoreCase(string[] list, string value)
		{
			foreach (string item in list)
			{
				if (string.Equals(item, value, System.StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}
	}

	internal static partial class TypeNames
	{
		/// <summary>Whether a script's name is one of the system tables (EngineContext.isValidMIROREL; 089's EdmTypeMapper.wR at the same place): k.</summary>
		public static bool S(string name) { return k(name); }

		/// <summary>Whether a procedure is one of the system tables, found only among built-in scripts (RelationalDataAccess.GetProcedureParameters; 087's SqlMetadataHelpers.IsSystemTable at the same place of MetadataConnection): k.</summary>
		public static bool IsBuiltInProcedure(string name) { return k(name); }

		/// <summary>The type code of a script's type name (RelationalDataAccess's columns; 087's TypeNameToCode at the same place of SqlMetadataHelpers): a.</summary>
		public static int ToDataType(string typeName) { return a(typeName); }

		/// <summary>The binary kind of a type name, a column's second type code (RelationalDataAccess; 087's GetBinaryTypeCode at the same place of SqlMetadataHelpers): o.</summary>
		public static int ToProviderType(string typeName) { return o(typeName); }

		/// <summary>
		/// A procedure parameter from a script's texts (RelationalDataAccess.GetProcedureParameters; 087's
		/// SqlMetadataHelpers.CreateProcedureParameter): the direction IN/INPUT 1, INOUT 2, OUT/OUTPUT 4, RESULT_COLUMN 6, else 0;
		/// an empty type is a string; the sizes from the size and scale texts; the name "[catalog][schema][proc][@param]".
		/// </summary>
		public static EvdeFen.Sql.SpParameterInfo CreateParameterInfo(string catalog, string schema, string procedure, string name, string direction, bool isNullable, bool isLong, string dataType, string columnSize, string precisionScale, string udt, int ordinal, ItemList2<string> flags)
		{
			int paramType = 0;
			if (direction != null)
			{
				if (StringSlicer.o(direction, "IN") || StringSlicer.o(direction, "INPUT"))
				{
					paramType = 1;
				}
				else if (StringSlicer.o(direction, "OUT") || StringSlicer.o(direction, "OUTPUT"))
				{
					paramType = 4;
				}
				else if (StringSlicer.o(direction, "INOUT"))
				{
					paramType = 2;
				}
				else if (StringSlicer.o(direction, "RESULT_COLUMN"))
				{
					paramType = 6;
				}
			}
			if (string.IsNullOrEmpty(dataType))
			{
				dataType = "string";
			}
			int typeCode = a(dataType);
			int[] sizes = ColumnSizing.a(typeCode, columnSize, precisionScale);
			return new EvdeFen.Sql.SpParameterInfo(ordinal, "[" + catalog + "][" + schema + "][" + procedure + "][@" + name + "]", catalog, schema, procedure, name, paramType, typeCode, sizes[0], sizes[1], sizes[2], isNullable, isLong, RealDbDataAccess.GetTypeNameForCode(typeCode), udt, flags);
		}
	}

	internal partial class ItemList<T>
	{
		/// <summary>Puts a value at an index, in place of the one there: SetItem.</summary>
		public void f(T value, int index) { SetItem(value, index); }
	}

	internal partial class FileUtilitiesOptions
	{
		/// <summary>The shared unprotected options (JarProfileReader.cs's and CsvDataAccess2's plain files; 087's ProtectionContext.Disabled at the same call of JarProfile): Default.</summary>
		public static FileUtilitiesOptions w { get { return Default; } }
	}

	internal partial class FileWriter
	{
		/// <summary>A file opened for writing at a protection level (JarProfileReader.cs, CsvDataAccess2; 087's SecureFile.OpenFileForWrite at the same call of JarProfile): OpenProtectedWrite.</summary>
		public static System.IO.Stream C(FileUtilitiesOptions options, string path, int level, bool append) { return OpenProtectedWrite(options, path, level, append); }
	}

	internal static partial class AppConfig
	{
		/// <summary>
		/// The operation types a driver registers by name, looked up before the core operations (JarProfileReader.cs's type lookup;
		/// 087's ConfigHost.f at the same place of CoreOpTypeResolver): no file of 088 registers one.
		/// </summary>
		public static readonly KeyValueMap<string, System.Type> f = new KeyValueMap<string, System.Type>();
	}

	internal sealed partial class Base64Encoder
	{
		/// <summary>The name of a hash algorithm code, empty for another (RsaProcessor.Encrypt; 087's CryptoHelpers.GetHashAlgorithmName at the same place of RsaSigner).</summary>
		public static string V(int algorithm)
		{
			switch (algorithm)
			{
				case 0: return "SHA1";
				case 1: return "SHA224";
				case 2: return "SHA256";
				case 3: return "SHA384";
				case 4: return "SHA512";
				case 5: return "RIPEMD160";
				case 6: return "MD2";
				case 7: return "MD5";
				case 8: return "MD5SHA1";
			}
			return "";
		}

		/// <summary>Whether the output file exists (RsaProcessor: "OutputFile already exists and Overwrite is False."; 087's CryptoHelpers.IsValid at the same place of RsaSigner).</summary>
		public static bool f(string path) { return System.IO.File.Exists(path); }
	}

	internal sealed partial class StringList
	{
		/// <summary>Removes the entry at an index (ElementScope drops a prefix no longer wanted, from the end): List.RemoveAt.</summary>
		public void i(int index) { items.RemoveAt(index); }
	}

	internal sealed partial class ByteBuffer2
	{
		/// <summary>The text as a whole number, 0 when it is none (XPathStep.ParseIndex: "Zero, negative and unparseable positions are all rejected").</summary>
		public int R()
		{
			int value;
			return int.TryParse(f(), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out value) ? value : 0;
		}
	}

	internal partial interface ConnectionProperties2
	{
		/// <summary>The names matching a pattern (RelationalDataAccess reads a script info's "set:*", "info:*" and "other:*" attributes so): GetNamesMatching.</summary>
		string[] GetNames(string a) { return GetNamesMatching(a); }
	}

	internal partial class ProviderConnection
	{
		/// <summary>The settings that say where metadata comes from (RelationalDataAccess.GetTables/GetColumns; 087's ProviderConnection2.GetMetadataOptions, GetSession, at the same place of MetadataConnection): GetTransactionState.</summary>
		public ConnectionSettings4 GetMetadataSource() { return GetTransactionState(); }
	}

	internal partial class ConnectionSettings4
	{
		/// <summary>The source's own metadata, not the scripts' (RelationalDataAccess.GetTables/GetColumns; 087's ConnectionSettings.UseApiMetadata, 090's ScriptDataAccess reading IsRealDb at the same place): IsRealDb.</summary>
		public bool IsDelegated() { return IsRealDb(); }

		/// <summary>Only the next layer's procedures (RelationalDataAccess.GetProcedures; 087's ConnectionSettings.IsDirSource at the same place of MetadataConnection): IsRealDb.</summary>
		public bool IsActive() { return IsRealDb(); }
	}
}
