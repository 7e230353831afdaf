/*
 * Picks a local name from the last '/'-separated step of a path. If skipWildcard is set and that
 * step is the wildcard, the step before it is used instead. When appendSuffix is also set,
 * separator and "child" are added.
 */
using System;

namespace DataAccess
{
	internal class PathNames
	{
		public static string GetLocalName(string path, string separator, bool skipWildcard)
		{
			return PathNames.GetLocalNameWithSuffix(path, separator, skipWildcard, false);
		}

		public static string GetLocalNameWithSuffix(string path, string separator, bool skipWildcard, bool appendSuffix)
		{
			return PathNames.ResolveLocalName(path, separator, skipWildcard, appendSuffix, PathNames.Wildcard);
		}

		public static string ResolveLocalName(string path, string separator, bool skipWildcard, bool appendSuffix, string wildcard)
		{
			int position = path.LastIndexOf('/');
			string text = StringSlicer.T(path, position + 1);
			if (skipWildcard && text.Equals(wildcard))
			{
				path = StringSlicer.T(path, 0, position);
				position = path.LastIndexOf('/');
				text = StringSlicer.T(path, position + 1);
				if (appendSuffix)
				{
					text = text + separator + "child";
				}
			}
			return text;
		}

		public PathNames()
		{
		}

		/// <summary>
		/// This field is public and not readonly, so callers can change the wildcard the shorter
		/// overloads use.
		/// </summary>
		public static string Wildcard = "%";
	}
}
