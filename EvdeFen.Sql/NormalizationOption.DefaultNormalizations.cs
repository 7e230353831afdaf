using System;
using System.Collections.Generic;

namespace EvdeFen.Sql
{
	/// <summary>
	/// The normalizations that a driver sets for its process (090's DataAccessFactory: the NormalizationOptions engine
	/// option): the default ones with the names of the text added, comma-separated, each once.
	/// </summary>
	public partial class NormalizationOption
	{
		public static string[] AddToDefaultNormalizations(string names)
		{
			List<string> all = new List<string>(DEFAULT_NORMALIZATIONS);
			foreach (string name in (names ?? "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				if (name.Trim().Length > 0 && !all.Exists(n => string.Equals(n, name.Trim(), StringComparison.OrdinalIgnoreCase)))
				{
					all.Add(name.Trim());
				}
			}
			return all.ToArray();
		}
	}
}
