namespace OAuthClient
{
	internal partial class ProviderUtilities
	{
		/// <summary>What one side of a criterion is: a column, a literal of some type, or a list of values.</summary>
		internal enum FieldKind { Unknown, Null, String, Number, Boolean, DateTime, Array, ValueList, Column, QualifiedColumn }
	}

	/// <summary>The hash of an HMAC that the formatters compute.</summary>
	internal enum HmacAlgorithm { MD5, SHA_1, SHA256, SHA512 }

	/// <summary>The kind of metadata object a cache entry holds: the catalog tree's levels and name slots (Column, the
	/// third, holds the functions: Function), and the per-object kinds of MemoryMetadataStorage.</summary>
	internal enum ObjectKind { Catalog, Schema, Table, View, Column, Procedure, Root, Columns, Indexes, PrimaryKeys, ImportedForeignKeys, ExportedForeignKeys, ProcedureParameters, FunctionParameters, Function = Column }

	/// <summary>The single sign-on scheme of a connection (callers spell some in two cases).</summary>
	internal enum AuthSchemeKind { NONE, AWSRootKeys, ADFS, Adfs, AzureAD, CyberArk, IDP, OKTA, Okta, OneLogin, PingFederate, Saml }

	/// <summary>Decides whether a pseudo column of a table is kept.</summary>
	internal interface ColumnFilter
	{
		bool H(string table, string column);
	}
}

namespace OAuthClient
{
	/// <summary>The kind of a value of the binary JSON format that JsonValue reads.</summary>
	internal enum ko { Object, String, Double, Opaque }
}
