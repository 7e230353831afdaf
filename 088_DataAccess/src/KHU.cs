using System;

namespace DataAccess
{
	/// <summary>
	/// An item whose values another store keeps (SettingsStore's base), 087's SettingsBase (089's ScriptItemBase): w is its name
	/// (087's ItemName, "_dyntemp" until the subclass names it); the short names that the subclass overrides are virtual here and
	/// the item's own value methods go through them, so the engine's reads and writes of the item reach the store.
	/// </summary>
	internal class KHU : DataItem
	{
		public KHU() : base("_dyntemp", null) { }

		// 087's SettingsBase.ItemName
		protected string w { get { return GetName(); } set { SetItemName(value); } }

		// 087's SelectAttributes
		public new virtual DataItem jr(string pattern, bool lookup) { return base.jr(pattern, lookup); }

		// 087's GetFirstValue
		public new virtual string jO(string name, bool lookup) { return base.GetValue(name, lookup); }
		public override string GetValue(string attribute, bool lookup) { return jO(attribute, lookup); }

		// 087's GetIndexedValue
		public new virtual string rI(string name, bool lookup, int index) { return base.GetNthValue(name, lookup, index); }
		public override string GetNthValue(string attribute, bool lookup, int n) { return rI(attribute, lookup, n); }

		// 087's FindValues
		public new virtual ObjectList jX(string name, bool lookup) { return base.GetList(name, lookup); }
		public override ObjectList GetList(string attribute, bool lookup) { return jX(attribute, lookup); }

		// 087's AddAttribute
		public new virtual void jQ(string name, string value) { base.SetValueOrThrow(name, value); }
		public override void SetValueOrThrow(string attribute, string value) { jQ(attribute, value); }

		// 087's MatchKeys
		public new virtual ObjectList jy(string pattern, bool lookup) { return base.GetNames(pattern, lookup); }
		public override ObjectList GetNames(string pattern, bool lookup) { return jy(pattern, lookup); }

		// 087's RemoveAttributes
		public new virtual void XtL(string pattern) { base.XtL(pattern); }

		// 087's MergeFrom
		public new virtual void sd(DataItem source, bool flag) { base.CopyFrom(source, flag); }
		public override void CopyFrom(DataItem source, bool flag) { sd(source, flag); }

		// 087's CountValuesIn
		public new virtual int sZ(string name, bool lookup) { return base.CountValues(name, lookup); }
		public override int CountValues(string attribute, bool lookup) { return sZ(attribute, lookup); }
	}

	internal partial class DataItem
	{
		// KHU.w: the item's name set by a subclass (SettingsStore names itself "_settings")
		protected void SetItemName(string value) { this.name = value; }

		// SettingsStore's q(name, index): the n-th value (from 1) of an attribute, 087's GetIndexedValue at the same place
		public string q(string attribute, int n) { return GetNthValue(attribute, true, n); }
	}

	// The run's log service (SettingsStore reports a failed listing to it), 090's MIRORELLogService.LogError: ZK reports an error
	internal interface RunLogService
	{
		void ZK(Exception error);
	}
}
