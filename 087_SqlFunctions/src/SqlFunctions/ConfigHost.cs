using System;

namespace SqlFunctions
{
	/// <summary>
	/// The operation types that a driver registers by name, looked up before the engine's own core operations
	/// (CoreOpTypeResolver.FindType), as 090's CoreOperationResolver reads DataAccessFactory.OperationTypes, which its
	/// driver fills with its MELMETRO.RESTADOOPS.* operations; no file of 087 registers one, so the Connect driver's
	/// names resolve to the core operations.
	/// </summary>
	internal static partial class ConfigHost
	{
		public static readonly TypedHashtable<string, Type> f = new TypedHashtable<string, Type>();
	}
}
