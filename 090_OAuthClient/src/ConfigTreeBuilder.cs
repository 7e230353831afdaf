/*
 * Receives parser events and builds them into ConfigSection trees. Open sections are kept on one
 * stack, and text that will later name a section or a key is kept on a second stack. A top-level
 * section is registered by name when it closes, while a nested one is attached to its parent.
 */
using System;

namespace OAuthClient
{
	internal sealed class ConfigTreeBuilder : IRecordSink
	{
		private ItemStack<string> pendingNames;
		private ItemStack<ConfigSection> sections;
		private VariableDictionary<string, ConfigSection> sectionsByName;
		public ConfigTreeBuilder()
		{
			this.pendingNames = new ItemStack<string>();
			this.sections = new ItemStack<ConfigSection>();
			this.sectionsByName = new VariableDictionary<string, ConfigSection>();
		}
		public void SinkRecordName(string name)
		{
			if(name == null)
			{
				ConfigSection section = new ConfigSection(this.pendingNames.Pop());
				this.sections.Push(section);
				return;
			}
			ConfigSection named = new ConfigSection(name);
			this.sections.Push(named);
		}
		/// <summary>
		/// Closing the only open section makes it a root, and GetSection finds only these roots.
		/// </summary>
		public void ClearRecords()
		{
			if(this.sections.Count() == 1)
			{
				ConfigSection section = this.sections.Pop();
				this.sectionsByName.Put(section.GetName(), section);
				return;
			}
			ConfigSection child = this.sections.Pop();
			this.sections.Peek().AddSubsection(child);
		}
		public void SinkRecordText(string text)
		{
			this.pendingNames.Push(text);
		}
		/// <summary>
		/// Expects the key text that SinkRecordText pushed just before this call.
		/// </summary>
		public void SinkRecordKey(string value)
		{
			string key = this.pendingNames.Pop();
			this.sections.Peek().AddValue(key, value);
		}
		public ConfigSection GetSection(string name)
		{
			if(name != null)
			{
				return this.sectionsByName.Get(name);
			}
			return null;
		}
	}
}
