/*
 * Translates between integer type codes and OData Edm type names. It also maps codes to a
 * lowercase simple name and picks the wider of two numeric Edm names. GetEdmTypeForName first
 * turns a type name into a code with EdmTypeMapper.m, then reuses GetEdmTypeName. GetTypeCode runs
 * the other way but does not undo GetEdmTypeName exactly. Single, Byte, SByte and Int16 fold into
 * the Double and Int32 codes. Unrecognised names give 16.
 */
using System;

namespace ODataProvider
{
	internal class EdmTypeMapper2
	{
		public static string GetEdmTypeForName(string typeName)
		{
			return GetEdmTypeName(EdmTypeMapper.m(typeName));
		}

		public static string GetEdmTypeName(int typeCode)
		{
			// Any code not listed falls back to Edm.String. Codes 5 and 6 both become
			// Edm.DateTime, so the date/datetime distinction is lost here.
			string result = "Edm.String";
			if (typeCode == 8)
			{
				result = "Edm.Double";
			}
			else if (typeCode == 7)
			{
				result = "Edm.Decimal";
			}
			else if (typeCode == 3)
			{
				result = "Edm.Boolean";
			}
			else if (typeCode == 17)
			{
				result = "Edm.Time";
			}
			else if (typeCode == 5 || typeCode == 6)
			{
				result = "Edm.DateTime";
			}
			else if (typeCode == 11)
			{
				result = "Edm.Int32";
			}
			else if (typeCode == 12)
			{
				result = "Edm.Int64";
			}
			else if (typeCode == 1)
			{
				result = "Edm.Binary";
			}
			// This test is separate from the chain above. Since 9 matches none of the earlier
			// branches, the result is the same as in a chained test.
			if (typeCode == 9)
			{
				result = "Edm.Guid";
			}
			return result;
		}

		public static string GetSimpleTypeName(int typeCode)
		{
			// Unlike GetEdmTypeName, this keeps codes 5 ("date") and 6 ("datetime") apart. Unknown
			// codes give "string".
			string result = "string";
			if (typeCode == 8)
			{
				result = "double";
			}
			else if (typeCode == 7)
			{
				result = "decimal";
			}
			else if (typeCode == 3)
			{
				result = "boolean";
			}
			else if (typeCode == 17)
			{
				result = "time";
			}
			else if (typeCode == 5)
			{
				result = "date";
			}
			else if (typeCode == 6)
			{
				result = "datetime";
			}
			else if (typeCode == 11)
			{
				result = "integer";
			}
			else if (typeCode == 12)
			{
				result = "long";
			}
			else if (typeCode == 1)
			{
				result = "binary";
			}
			else if (typeCode == 9)
			{
				result = "uuid";
			}
			return result;
		}

		public static int GetTypeCode(string edmType, bool allowGuid)
		{
			int result;
			// Matching uses EndsWith, so any string ending in a listed Edm name matches.
			// "Edm.DateTime" does not end in "Edm.Date", so it reaches the next branch and gets 6.
			if (edmType.EndsWith("Edm.Boolean"))
			{
				result = 3;
			}
			else if (edmType.EndsWith("Edm.Date"))
			{
				result = 5;
			}
			else if (edmType.EndsWith("Edm.DateTime") || edmType.EndsWith("Edm.DateTimeOffset"))
			{
				result = 6;
			}
			else if (edmType.Equals("Edm.Time") || edmType.EndsWith("Edm.TimeOfDay"))
			{
				result = 17;
			}
			else if (edmType.EndsWith("Edm.Double") || edmType.EndsWith("Edm.Single"))
			{
				result = 8;
			}
			else if (edmType.EndsWith("Edm.Decimal"))
			{
				result = 7;
			}
			else if (edmType.EndsWith("Edm.Byte") || edmType.EndsWith("Edm.SByte") || edmType.EndsWith("Edm.Int16") || edmType.EndsWith("Edm.Int32"))
			{
				result = 11;
			}
			else if (edmType.EndsWith("Edm.Int64"))
			{
				result = 12;
			}
			else if (edmType.EndsWith("Edm.Binary"))
			{
				result = 1;
			}
			else if (allowGuid && edmType.EndsWith("Edm.Guid"))
			{
				result = 9;
			}
			else
			{
				result = 16;
			}
			return result;
		}

		/// <summary>
		/// Checks run from widest to narrowest: Double, Decimal, Int64, Int32, Int16, SByte, Byte.
		/// The first one that StringUtil.TL finds in either argument wins. If none match, first is
		/// returned.
		/// </summary>
		public static string GetWidestType(string first, string second)
		{
			if (StringUtil.TL(first, "Edm.Double") || StringUtil.TL(second, "Edm.Double"))
			{
				return "Edm.Double";
			}
			if (StringUtil.TL(first, "Edm.Decimal") || StringUtil.TL(second, "Edm.Decimal"))
			{
				return "Edm.Decimal";
			}
			if (StringUtil.TL(first, "Edm.Int64") || StringUtil.TL(second, "Edm.Int64"))
			{
				return "Edm.Int64";
			}
			if (StringUtil.TL(first, "Edm.Int32") || StringUtil.TL(second, "Edm.Int32"))
			{
				return "Edm.Int32";
			}
			if (StringUtil.TL(first, "Edm.Int16") || StringUtil.TL(second, "Edm.Int16"))
			{
				return "Edm.Int16";
			}
			if (StringUtil.TL(first, "Edm.SByte") || StringUtil.TL(second, "Edm.SByte"))
			{
				return "Edm.SByte";
			}
			if (StringUtil.TL(first, "Edm.Byte") || StringUtil.TL(second, "Edm.Byte"))
			{
				return "Edm.Byte";
			}
			return first;
		}
	}
}
