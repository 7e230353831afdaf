/*
 * Base class for column value converters. Initialize, called from the static Create methods, fills
 * the column and the reader and writer SessionSettings that ReadValue uses. GetReader and
 * GetWriter fall back to SessionSettings.ity when there is no session.
 */
using System;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	internal abstract class ValueConverter2 {
		protected internal SessionSettings Reader;

		protected internal SessionSettings Writer;

		protected internal ColumnInfo Column;

		protected internal Boolean UseMirorelTime;

		public abstract Object ReadValue(String value, Int32 targetType, Int32 scale);

		protected internal void Initialize(ColumnInfo column, SessionSettings writer, SessionSettings reader) {
			Column = column;
			Writer = writer;
			Reader = reader;
		}

		protected internal void SetUseMirorelTime(Boolean useMirorelTime) {
			UseMirorelTime = useMirorelTime;
		}

		protected internal static SessionSettings GetReader(IDataSession session) {
			if (session == null) {
				return SessionSettings.ity;
			}
			else {
				return session.GetTimeFormatAlt();
			}
		}

		protected internal static SessionSettings GetWriter(IDataSession session) {
			if (session == null) {
				return SessionSettings.ity;
			}
			else {
				return session.GetTimeFormat();
			}
		}

		/// <summary>
		/// Looks for the keyword as a whole comma-separated entry, ignoring spaces around entries
		/// and returning false for empty input. For "DATE, TIME " and "TIME", the second entry
		/// trims to positions 6 to 9, the lengths match (3 = 3), and StringUtil2.D is checked
		/// there.
		/// </summary>
		protected internal static Boolean ContainsKeyword(String list, String keyword) {
			if (StringUtil2.Tk(list) || StringUtil2.Tk(keyword)) {
				return false;
			}
			Int32 length = 0;
			while (length < list.Length) {
				Int32 num = list.IndexOf(",", length);
				if (num == -1) {
					num = list.Length;
				}
				Int32 num1 = num - 1;
				while (length < num && list[length] == ' ') {
					length++;
				}
				while (list[num1] == ' ') {
					num1--;
				}
				// The length test comes first, so an entry that only starts with the keyword, such
				// as "TIMESTAMP" for "TIME", is rejected before StringUtil2.D runs.
				if (keyword.Length - 1 == num1 - length && StringUtil2.D(keyword, 0, list, length, keyword.Length)) {
					return true;
				}
				length = num + 1;
			}
			return false;
		}
	}
}
