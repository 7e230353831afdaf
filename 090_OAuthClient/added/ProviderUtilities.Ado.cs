using System;
using System.Data;

namespace OAuthClient
{
	// SchemaBuilder.SchemaTableName: copy of src/OdbcProviderServices.cs's, the reader's alias without statement info; it
	// goes when that file builds. (The copies of ProviderUtilities' ToDbType, BehaviorToInt and ToDbTypeFromCode went when
	// src/ProviderUtilities.cs came in.)
	internal class SchemaBuilder
	{
		internal static string SchemaTableName = "SchemaTable";
	}
}
