/*
 * Builds a flat list of alternating names and values from a record, for example [name1, value1,
 * name2, value2], testing each name against the excluded list through StringUtil.TA.
 */
using EvdeFen.Sql;
using System.Collections.Generic;

namespace ODataProvider {
	internal sealed class NameValueCollector {
		private readonly string[] excludedNames;

		public NameValueCollector(string[] excludedNames) {
			this.excludedNames = excludedNames;
		}

		/// <summary>
		/// Names come from record.pk().Keys when record.px() is true and from record.ps()
		/// otherwise; an empty result is returned as null rather than as an empty list.
		/// </summary>
		public List<string> CollectPairs(DataRow2 record) {
			ItemList2<string> pairs = new ItemList2<string>(30);
			if (record.px()) {
				foreach (object current in record.pk().Keys) {
					AddIfPresent(pairs, record, (string)current, this.excludedNames);
				}
			} else {
				string[] array = record.ps();
				for (int j = 0; j < array.Length; j++) {
					AddIfPresent(pairs, record, array[j], this.excludedNames);
				}
			}
			if (pairs.Ux() > 0) {
				return pairs;
			}
			return null;
		}

		/// <summary>
		/// The name and its value are added together or not at all, which keeps the pairs aligned.
		/// </summary>
		private static void AddIfPresent(ItemList2<string> target, DataRow2 record, string name, string[] excluded) {
			if (!StringUtil.Nm(name) && !StringUtil.TA(excluded, name)) {
				string text = record.Lq(name, 0);
				if (!StringUtil.Nm(text)) {
					target.Add(name);
					target.Add(text);
				}
			}
		}
	}
}
