/*
 * Stores one named section of a parsed configuration file as a tree, where each section keeps its
 * own key/value entries in insertion order plus any nested sections. CollectValues looks up a key
 * either in this section or, given a section name, in every descendant with that name, and appends
 * each match to a list the caller supplies.
 */
using System;

namespace OAuthClient
{
	internal sealed class ConfigSection
	{
		private string name;
		private ItemList<ConfigValue> values;
		private ItemList<ConfigSection> subsections;
		public ConfigSection(string name)
		{
			this.name = name;
			this.values = new ItemList<ConfigValue>();
			this.subsections = new ItemList<ConfigSection>();
		}
		public string GetName()
		{
			return this.name;
		}
		public ItemList<ConfigSection> GetSubsections()
		{
			return this.subsections;
		}
		public ItemList<ConfigValue> GetValues()
		{
			return this.values;
		}
		public bool HasSubsections()
		{
			return this.subsections.Size()>0;
		}
		public void AddValue(string key, string value)
		{
			this.values.Add(new ConfigValue(key, value));
		}
		public void AddSubsection(ConfigSection section)
		{
			this.subsections.Add(section);
		}
		/// <summary>
		/// A null key adds nothing. Example: a realms section holding a subsection EXAMPLE.COM with
		/// kdc=a and kdc=b makes CollectValues("EXAMPLE.COM", "kdc", list) append a, then b;
		/// duplicates are kept.
		/// </summary>
		public void CollectValues(string sectionName, string key, ItemList<string> results)
		{
			if(key == null)
			{
				return;
			}
			if(sectionName == null)
			{
				ConfigSection.CollectMatching(this.values, key, results);
				return;
			}
			if(this.HasSubsections())
			{
				ConfigSection.CollectFromSubsections(this.subsections, sectionName, key, results);
			}
		}
		private static void CollectFromSubsections(ItemList<ConfigSection> sections, string sectionName, string key, ItemList<string> results)
		{
			ConfigSection section = null;
			for(int i = 0; i<sections.Size(); i++)
			{
				section = sections.Get(i);
				// The name match is exact and case-sensitive, and the children of a matching
				// section are not searched any further.
				if(section.GetName().Equals(sectionName))
				{
					ConfigSection.CollectMatching(section.GetValues(), key, results);
				}
				else if(section.HasSubsections())
				{
					ConfigSection.CollectFromSubsections(section.GetSubsections(), sectionName, key, results);
				}
			}
		}
		private static void CollectMatching(ItemList<ConfigValue> values, string key, ItemList<string> results)
		{
			ConfigValue entry = null;
			for(int i = 0; i<values.Size(); i++)
			{
				entry = values.Get(i);
				if(entry.GetKey().Equals(key))
				{
					results.Add(entry.GetValue());
				}
			}
		}
	}
}
