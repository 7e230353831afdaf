using System;
using System.Data;

namespace SqlFunctions
{
	/// <summary>
	/// A GetSchema collection's result set as the DataTable that AdoConnectionBase.GetSchema2 returns (i(result, name)),
	/// following its readable twin in 090, SchemaBuilder.ReadToDataTable (src/OdbcProviderServices.cs):
	/// one column per result column under its alias, typed by its type code (gh); dates and timestamps (5, 6) as DateTime
	/// and times (17) as TimeSpan, read from the engine's DateValue as 090 reads its DateParser; null stays null.
	/// </summary>
	internal static partial class DataTypeSizing
	{
		public static DataTable i(EvdeFen.Sql.IResultSet resultSet, string tableName)
		{
			DataTable dataTable = new DataTable();
			dataTable.TableName = tableName;
			EvdeFen.Sql.ColumnInfo[] metadata = resultSet.GetMetadata();
			int[] dataTypes = new int[metadata.Length];
			for (int index = 0; index < metadata.Length; index++)
			{
				dataTypes[index] = metadata[index].GetDataType();
				dataTable.Columns.Add(metadata[index].GetColumnAlias(), gh(dataTypes[index]));
			}
			int count = dataTable.Columns.Count;
			while (resultSet.Next())
			{
				object[] row = new object[count];
				for (int j = 0; j < count; j++)
				{
					object value = resultSet.GetValue(j);
					if (value == null)
					{
						row[j] = null;
						continue;
					}
					switch (dataTypes[j])
					{
						case 5:
						case 6:
							row[j] = ToDateTime(value);
							continue;
						case 17:
							row[j] = ToTimeSpan(value);
							continue;
					}
					row[j] = value;
				}
				dataTable.Rows.Add(row);
			}
			return dataTable;
		}

		private static DateTime ToDateTime(object value)
		{
			if (value is DateValue)
			{
				DateTime dateTime = ((DateValue)value).GetDateTime();
				return dateTime.Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind(dateTime, DateTimeKind.Local) : dateTime;
			}
			if (value is DateTime)
			{
				return (DateTime)value;
			}
			return new DateTime(0L);
		}

		private static TimeSpan ToTimeSpan(object value)
		{
			if (value is DateValue)
			{
				// A time is held as a date of 1970-01-01: its span from the epoch, as 090's twin reads it.
				return new TimeSpan(((DateValue)value).GetDateTime().Ticks - 621355968000000000L);
			}
			if (value is TimeSpan)
			{
				return (TimeSpan)value;
			}
			if (value is DateTime)
			{
				return ((DateTime)value).TimeOfDay;
			}
			return TimeSpan.Zero;
		}
	}
}
