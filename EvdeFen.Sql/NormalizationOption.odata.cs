// Added for the OData driver (089) from its callers: the set of normalizations that the engine
// applies to a parsed statement, built from their names (the driver passes either its custom list
// or DEFAULT_NORMALIZATIONS, which names none since the callers give no default name).
using System;
using System.Collections.Generic;

namespace EvdeFen.Sql
{
	public class NormalizationOption
	{
		public static readonly string[] DEFAULT_NORMALIZATIONS = new string[0];

		private readonly HashSet<string> names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		public static NormalizationOption BuildNormalizationOption(string[] names)
		{
			NormalizationOption option = new NormalizationOption();
			if (names != null)
			{
				foreach (string n in names)
				{
					if (!string.IsNullOrWhiteSpace(n)) option.names.Add(n.Trim());
				}
			}
			return option;
		}

		/// <summary>Whether the normalization of the name is on.</summary>
		public bool Has(string name)
		{
			return names.Contains(name);
		}
	}
}
