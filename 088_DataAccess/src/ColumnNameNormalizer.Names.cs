using System;
using EvdeFen;
using EvdeFen.Sql;

namespace DataAccess {
	internal partial class ColumnNameNormalizer {
		/// <summary>
		/// Optionally strips the letters in Vowels, then shortens the name to maxlen - 1
		/// characters. A maxlen of -1 skips both truncation and the clash check, so the name is
		/// returned as is. Example: maxlen 10 with "CustomerName" becomes the limit 9 and gives
		/// "CustomerN".
		/// </summary>
		public static String MakeUniqueName(KeyValueMap<string, string> normalizedNames, SqlTable table, String columnName, int maxlen, bool removeVowels) {
			String name = columnName;
			if(removeVowels) {
				foreach(String vowel in Vowels) {
					name = name.Replace(vowel, "");
				}
			}
			if(maxlen != -1) {
				// The limit is lowered by one before slicing, so the result is at most maxlen - 1
				// characters long.
				maxlen --;
				// A limit that drops to zero or below, from a maxlen of 0 or 1, does no slicing
				// but still runs the clash check.
				if(maxlen > 0 && name.Length > maxlen) {
					name = StringSlicer.Slice(name, 0, maxlen);
				}
				// A clash is a case-insensitive match against a name already given to another
				// column of the same table.
				if(IsNameTaken(normalizedNames, table, name)) {
					name = ResolveConflict(normalizedNames, table, name, maxlen);
					// ResolveConflict returns null only once the stem has been cut down to empty.
					if(name == null) {
						throw ErrorFactory.Create("ColumnNameNormalizer", "Cannot resolve the conflicted column [{0}]", new object[] {columnName});
					}
				}
			}

			return name;
		}

		/// <summary>
		/// Scans every stored entry. A hit needs the same normalized name, ignoring case, and a key
		/// that starts with this table's "&lt;full name&gt;[" prefix, so equal names in other
		/// tables do not count.
		/// </summary>
		private static bool IsNameTaken(KeyValueMap<string, string> normalizedNames, SqlTable table, String normal) {
			if(normalizedNames != null) {
				String prefix = StringUtil.NormalizeName(table.GetFullName() + "[");
				DictionaryEnumerator keys = normalizedNames.GetKeyEnumerator();
				while(keys.MoveNext()) {
					String key = (String) (keys.GetCurrent());
					// The length test keeps the prefix slice inside the key.
					if(StringUtil.EqualsIgnoreCase(normal, normalizedNames.Get(key)) && key.Length > prefix.Length) {
						String keyPrefix = StringSlicer.Slice(key, 0, prefix.Length);
						if(StringUtil.EqualsIgnoreCase(prefix, keyPrefix)) {
							return true;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Drops the last character and appends the first free counter that fits in the remaining
		/// room. When the counter needs more digits than the room allows, it shortens the stem and
		/// tries again. Example: with limit 9 and "CustomerN" taken, it tries "Customer0" through
		/// "Customer9". Counter 10 needs two digits but the room is one, so it recurses with
		/// "Customer", which gives the stem "Custome" and room 2, and tries "Custome0" up to
		/// "Custome99".
		/// </summary>
		private static String ResolveConflict(KeyValueMap<string, string> normalizedNames, SqlTable table, String normal, int maxlen) {
			if(StringUtil.IsNullOrEmpty(normal)) {
				return null;
			} else {
				String stem = StringSlicer.Slice(normal, 0, normal.Length - 1);
				int room = maxlen - stem.Length;
				int counter = 0;
				while(true) {
					if(counter.ToString().Length > room) {
						return ColumnNameNormalizer.ResolveConflict(normalizedNames, table, stem, maxlen);
					}
					// Each candidate is checked with the same per-table, case-insensitive rule as
					// the first name.
					if(!IsNameTaken(normalizedNames, table, stem + counter)) {
						return stem + counter;
					}
					counter ++;
				}
			}
		}

		private static String[] Vowels = new String[] {"a", "e", "i", "o", "u", "y", "A", "E", "I", "O", "U", "Y"};
	}
}
