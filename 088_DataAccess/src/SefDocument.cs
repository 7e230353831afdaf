/*
 * In-memory model that SefParser fills while reading a definition file. The INI line sets the
 * description, mode and standard version, and each other section adds records, components, sets,
 * codes, segments or controls. Lookups go through hashtables keyed by a value taken from each
 * object, using DictionaryUtil helpers, while controls keep arrival order in a list. SetMode must
 * run before ParseVersion, because the mode decides how the version text is built.
 */
using System.Collections;
using System.Globalization;

namespace DataAccess
{



	internal sealed class SefDocument : BaseCommand
	{
		public SefDocument()
		{
			mode = 0;
		}
		public void SetDescription(string value)
		{
			description = value;
		}
		public int GetMode()
		{
			return mode;
		}
		/// <summary>
		/// Matching ignores case: X gives 0, UN gives 1 and TD gives 3. Any other text leaves the
		/// current mode unchanged, so the constructor's 0 remains.
		/// </summary>
		public void SetMode(string value)
		{
			value = value.ToUpper(CultureInfo.InvariantCulture);
			if (value.Equals("X"))
			{
				mode = 0;
				return;
			}
			if (value.Equals("UN"))
			{
				mode = 1;
				return;
			}
			if (value.Equals("TD"))
			{
				mode = 3;
			}
		}
		public string GetStandardVersion()
		{
			return standardVersion;
		}
		/// <summary>
		/// With two or more parts from EdiHelper.q, the first part is joined to the second, and the
		/// second passes through StringUtil2.o(…, 0, 2) only in mode 0. Parts after the second are
		/// ignored, one part is used as it is, and no parts leaves the version untouched.
		/// </summary>
		public void ParseVersion(string value)
		{
			string[] parts = EdiHelper.q(value, ' ');
			if (parts.Length >= 2)
			{
				standardVersion = parts[0] + (mode == 0?StringUtil2.o(parts[1], 0, 2):parts[1]);
				return;
			}
			if (parts.Length == 1)
			{
				standardVersion = parts[0];
			}
		}
		public Hashtable GetRecords()
		{
			return records;
		}
		public void AddRecord(RecordDefinition record)
		{
			DictionaryUtil.h((IDictionary) records, (object) record.w(), (object) record);
		}
		public void AddComponent(ComponentDefinition component)
		{
			DictionaryUtil.h((IDictionary) components, (object) component.J(), (object) component);
		}
		public ComponentDefinition FindComponent(string name)
		{
			return (ComponentDefinition) DictionaryUtil.Y((IDictionary) components, (object) name);
		}
		public void AddSet(ElementGroup set)
		{
			DictionaryUtil.h((IDictionary) sets, (object) set.GetName(), (object) set);
		}
		public ElementGroup FindSet(string name)
		{
			return (ElementGroup) DictionaryUtil.Y((IDictionary) sets, (object) name);
		}
		public void AddCode(CodeValue code)
		{
			DictionaryUtil.h((IDictionary) codes, (object) code.GetCode(), (object) code);
		}
		public CodeValue FindCode(string code)
		{
			return (CodeValue) DictionaryUtil.Y((IDictionary) codes, (object) code);
		}
		public void AddSegment(SegmentDefinition segment)
		{
			DictionaryUtil.h((IDictionary) segments, (object) segment.GetName(), (object) segment);
		}
		public SegmentDefinition FindSegment(string name)
		{
			return (SegmentDefinition) DictionaryUtil.Y((IDictionary) segments, (object) name);
		}
		/// <summary>
		/// Controls are only appended; no lookup exists for them.
		/// </summary>
		public void AddControl(TransactionRecord control)
		{
			controls.Add((object) control);
		}
		private string description = "";
		private Hashtable records = new Hashtable();
		private Hashtable components = new Hashtable();
		private Hashtable sets = new Hashtable();
		private Hashtable codes = new Hashtable();
		private Hashtable segments = new Hashtable();
		private ObjectList3 controls = new ObjectList3();
		/// <summary>
		/// Null until ParseVersion gets at least one part.
		/// </summary>
		private string standardVersion;
		private int mode;
	}
}
