/*
 * Picks a value mapper from the pair of source and target data-type codes, and returns null
 * whenever no caster applies.
 */
using System;
using EvdeFen.Sql;
namespace DataAccess {
	/// <summary>
	/// Object Cast utility.
	/// </summary>
	internal sealed class ValueCasterFactory {

		public static IValueMapper GetCaster(ColumnInfo columnFrom, ColumnInfo columnTo) {
			int dataTypeFrom = columnFrom.GetDataType();
			int dataTypeTo = columnTo.GetDataType();
			
			// Only targets 16 and 23 yield a caster. Source 6 gives TimeStampCaster, 17 gives
			// TimeCaster, 5 gives DateCaster, the listed group gives NumberValueCaster and 9 gives
			// UuidVarcharCaster. For example, 5 to 16 gives DateCaster, while 5 to 6 falls through
			// to null.
			switch(dataTypeFrom) {
			case 6:
				switch(dataTypeTo) {
				case 16:
				case 23:
					return new TimeStampCaster();
				}
				break;
			case 17:
				switch(dataTypeTo) {
				case 16:
				case 23:
					return new TimeCaster();
				}
				break;
			case 5:
				switch(dataTypeTo) {
				case 16:
				case 23:
					return new DateCaster();
				}
				break;
			case 2:
			case 7:
			case 8:
			case 10:
			case 11:
			case 12:
			case 15:
			case 21:
				switch(dataTypeTo) {
				case 16:
				case 23:
					return new NumberValueCaster();
				}
				break;
			case 9:
				switch(dataTypeTo) {
				case 16:
				case 23:
					return new UuidVarcharCaster();
				}
				break;
			}
			return null;
		}
	}
}
