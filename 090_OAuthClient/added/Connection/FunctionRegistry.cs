// The functions that the program registers for every connection of the process
// (RESTConnection.RegisterFunction calls x); a connection's statements resolve them after the
// functions registered on the connection itself (IConnection.RegisterFunction).
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace OAuthClient
{
	internal static class FunctionRegistry
	{
		private static readonly Dictionary<string, IFunction> functions = new Dictionary<string, IFunction>(StringComparer.OrdinalIgnoreCase);

		/// <summary>Registers a function by its name; a later one of the same name replaces it.</summary>
		public static void x(IFunction function)
		{
			if (function == null)
			{
				throw new ArgumentNullException("function");
			}
			lock (functions)
			{
				functions[function.GetName()] = function;
			}
		}

		/// <summary>The function registered under the name, null when none.</summary>
		internal static IFunction Find(string name)
		{
			IFunction function;
			lock (functions)
			{
				return name != null && functions.TryGetValue(name, out function) ? function : null;
			}
		}
	}
}
