/*
 * Converts numeric column text for the target type code. Create passes the session's reader,
 * writer and UseMIRORELTime flag. For targets 16 and 23, raw text is returned unchanged when the
 * column's own code is 1, 16 or 23. Other columns are parsed with their own type and passed
 * through Writer.Dy.
 */
using System;
using EvdeFen.Sql;

namespace OAuthClient
{
	internal sealed class NumericConverter : ValueConverter2 {
		public static NumericConverter Create(IDataSession session, ColumnInfo column) {
			if (session == null) {
				throw new ArgumentException("Parameter conn is null");
			}
			else {
				SessionSettings writer = ValueConverter2.GetWriter(session);
				SessionSettings reader = ValueConverter2.GetReader(session);
				NumericConverter converter = new NumericConverter();
				converter.SetUseMirorelTime(session.GetDbOptionFlag(DbOptions.UseMIRORELTime, false));
				converter.Initialize(column, writer, reader);
				return converter;
			}
		}

		public override Object ReadValue(String value, Int32 targetType, Int32 scale) {
			if (targetType != 16 && targetType != 23) {
				return Reader.x(value, targetType, scale);
			}
			else {
				Int32 dataType = Column.GetDataType();
				if (dataType == 1) {
					return value;
				}
				else if (dataType == 16 || dataType == 23) {
					return value;
				}
				else {
					// A scale of -1 means the column's scale is used, so a column of scale 2 is
					// parsed with 2.
					Int32 columnScale = scale;
					if (scale == -1) {
						columnScale = Column.GetScale();
					}
					Object obj = Reader.x(value, dataType, columnScale);
					return base.Writer.Dy(obj);
				}
			}
		}
	}
}
