/*
 * Shared result of schema parsing: lookup tables of segments, groups and code lists by name, plus
 * the ordered top-level element list that SchemaParser fills.
 */
using System.Collections;

namespace DataAccess
{
	internal sealed class SchemaState : BaseCommand
	{
		/// <summary>
		/// SchemaParser sets 0 for the X12 agency and 1 for any other.
		/// </summary>
		private int level;

		private string schemaName;

		private string schemaVersion;

		private Hashtable segments = new Hashtable();

		private Hashtable groups = new Hashtable();

		private Hashtable codeLists = new Hashtable();

		private ObjectList3 elements = new ObjectList3();

		public int GetLevel()
		{
			return this.level;
		}

		public void SetLevel(int value)
		{
			this.level = value;
		}

		public string GetSchemaName()
		{
			return this.schemaName;
		}

		public void SetSchemaName(string value)
		{
			this.schemaName = value;
		}

		public string GetSchemaVersion()
		{
			return this.schemaVersion;
		}

		public void SetSchemaVersion(string value)
		{
			this.schemaVersion = value;
		}

		/// <summary>
		/// The tables are keyed by GetName() through DictionaryUtil.h, and the Find methods look up
		/// by the same key through DictionaryUtil.Y.
		/// </summary>
		public void AddSegment(SchemaSegment segment)
		{
			DictionaryUtil.h(this.segments, segment.GetName(), segment);
		}

		public SchemaSegment FindSegment(string name)
		{
			return (SchemaSegment)DictionaryUtil.Y(this.segments, name);
		}

		public void AddGroup(SchemaSegment group)
		{
			DictionaryUtil.h(this.groups, group.GetName(), group);
		}

		public SchemaSegment FindGroup(string name)
		{
			return (SchemaSegment)DictionaryUtil.Y(this.groups, name);
		}

		public void AddCodeList(string name, ObjectList3 codes)
		{
			DictionaryUtil.h(this.codeLists, name, codes);
		}

		public ObjectList3 FindCodeList(string name)
		{
			return (ObjectList3)DictionaryUtil.Y(this.codeLists, name);
		}

		/// <summary>
		/// Returns the elements list itself, not the segments table, so later AddElement calls are
		/// visible to the caller.
		/// </summary>
		public ObjectList3 GetSegments()
		{
			return this.elements;
		}

		public void AddElement(SchemaSegment element)
		{
			this.elements.Add(element);
		}
	}
}
