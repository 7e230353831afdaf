/*
 * Describes one catalog by its name and an optional list of extra-info strings, whose lookups are
 * handed to InfoUtilities. Build turns a plain array of names into instances with no extra info.
 * Equality and hashing use only the name, compared without regard to case, so instances whose
 * extra info differs still count as equal.
 */
namespace EvdeFen.Sql
{
	/// <summary>Introduction of class CatalogInfo</summary>
	/// <version>1.0, 2005/06/13</version>
	public sealed class CatalogInfo : IExtraInfo
	{
		private readonly string _catalogName;

		private readonly System.Collections.Generic.IList<string> _extraInfo;

		public CatalogInfo(string catalogName, System.Collections.Generic.IList<string> extraInfo)
		{
			_catalogName = catalogName;
			// The list reference is stored as given, and Clone passes that same reference on, so a
			// clone and its source share one list.
			_extraInfo = extraInfo;
		}

		public static CatalogInfo[] Build(string[] catalogs)
		{
			// A null array yields null rather than an empty array, while an empty array yields an
			// empty result.
			if (catalogs != null)
			{
				CatalogInfo[] result = new CatalogInfo[catalogs.Length];
				for (int i = 0; i < catalogs.Length; i++)
				{
					result[i] = new CatalogInfo(catalogs[i], null);
				}
				return result;
			}
			return null;
		}

		public string GetCatalogName()
		{
			return _catalogName;
		}

		public string GetExtraInfo(string infoName)
		{
			return InfoUtilities.GetExtraInfo(_extraInfo, infoName);
		}

		public string[] ListExtraInfoNames()
		{
			return InfoUtilities.ListExtraInfoNames(_extraInfo);
		}

		public CatalogInfo Clone()
		{
			return new CatalogInfo(_catalogName, _extraInfo);
		}

		/// <summary>Do I equals another object?</summary>
		/// <param name="obj">The compared object.</param>
		/// <returns>The indentity.</returns>
		public override bool Equals(object obj)
		{
			if (obj is CatalogInfo)
			{
				CatalogInfo info = (CatalogInfo)obj;
				return EqualIgnoreCase(GetCatalogName(), info.GetCatalogName());
			}
			return false;
		}

		private bool EqualIgnoreCase(string str1, string str2)
		{
			// Two null names are equal, and a null name never equals a non-null one.
			if (str1 == null)
			{
				return str2 == null;
			}
			return SqlFunctions.StringHelper.EqualsIgnoreCase(str1, str2);
		}

		/// <summary>Get the hash code of the object.</summary>
		/// <returns>The hash code.</returns>
		public override int GetHashCode()
		{
			return _catalogName == null ? 0 : System.StringComparer.OrdinalIgnoreCase.GetHashCode(_catalogName);
		}
	}
}
