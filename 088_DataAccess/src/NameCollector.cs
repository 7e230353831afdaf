/*
 * Flattens the non-empty property values into one list that alternates name and value, skipping
 * excluded names.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace DataAccess
{
	internal sealed class NameCollector
	{
		private List<string> names;

		private string[] excludedNames;

		public NameCollector(string[] excluded)
		{
			excludedNames = excluded;
		}

		/// <summary>
		/// Reuses one internal list across calls and returns a fresh copy, or null when nothing
		/// qualified; case-sensitive properties are walked by attribute key, others by GetNames.
		/// Example: a=1 and an empty b give [a, 1].
		/// </summary>
		public List<string> CollectNames(ConnectionProperties2 properties)
		{
			if (names == null)
			{
				names = new ItemList2<string>(30);
			}
			else
			{
				names.Clear();
			}
			if (properties.IsCaseSensitive())
			{
				foreach (object key in properties.GetAttributes().Keys)
				{
					AddIfPresent((ItemList2<string>)names, properties, (string)key, excludedNames);
				}
			}
			else
			{
				string[] array = properties.GetNames();
				foreach (string name in array)
				{
					AddIfPresent((ItemList2<string>)names, properties, name, excludedNames);
				}
			}
			if (names.Count > 0)
			{
				return new List<string>(names.ToArray());
			}
			return null;
		}

		private static void AddIfPresent(ItemList2<string> target, ConnectionProperties2 properties, string name, string[] excluded)
		{
			if (!StringUtil.IsNullOrEmpty(name) && !StringUtil.Contains(excluded, name))
			{
				// Only the first value of each name is taken.
				string str = properties.GetValueAt(name, 0);
				if (!StringUtil.IsNullOrEmpty(str))
				{
					target.Add(name);
					target.Add(str);
				}
			}
		}
	}
}
