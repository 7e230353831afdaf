using System;
using System.Collections.Generic;

namespace EvdeFen.Sql
{
	/// <summary>
	/// The set of query normalizations that a connection asks the engine for, by name (the
	/// NormalizationOptions setting of the Connect driver, 087).
	/// </summary>
	public partial class NormalizationOption
	{
		public static readonly string[] DEFAULT_NORMALIZATIONS = new string[0];

		private readonly HashSet<string> names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		public static NormalizationOption BuildNormalizationOption(string[] names)
		{
			NormalizationOption option = new NormalizationOption();
			if (names != null)
			{
				foreach (string name in names)
				{
					option.names.Add(name.Trim());
				}
			}
			return option;
		}

		public bool Has(string name)
		{
			return this.names.Contains(name);
		}
	}
}
