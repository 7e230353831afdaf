using System;
using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// ResultSet class which supports the AttachMaps parameter.
	/// Applies the information of ColumnInfo[] specified in AttachMaps parameter to GetMetadata method.
	/// </summary>
	internal class SchemaOverrideResultSet : IResultSet
	{
		/// <summary>
		/// Column information.
		/// </summary>
		private ColumnInfoCollection column;
		
		/// <summary>
		/// Column information.
		/// </summary>
		private SqlCollection<SqlColumnDefinition> schemaColumn;

		/// <summary>
		/// Definition information of columns retrieved by ResultSet.
		/// </summary>
		private ColumnInfo[] columnInfo;

		/// <summary>
		/// Target ResultSet object.
		/// </summary>
		private IResultSet resultSet;

		/// <summary>
		/// The conversion information of the column value.
		/// </summary>
		private ConverterMatrix convert;
		
		/// <summary>
		/// Whether all columns are ReadOnly data type or not.
		/// </summary>
		private bool bReadOnly;

		/// <summary>
		/// The connection settings.
		/// </summary>
		private ConnectionSettings properties;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="resultSet">Target ResultSet object.</param>
		/// <param name="column">Column information.</param>
		/// <param name="schemaColumn">Column information.</param>
		/// <param name="properties">The connection settings.</param>
		/// <param name="bReadOnly">True if all columns is ReadOnly data type.</param>
		public SchemaOverrideResultSet(IResultSet resultSet, ColumnInfoCollection column, SqlCollection<SqlColumnDefinition> schemaColumn,
			  ConnectionSettings properties, bool bReadOnly)
		{
			this.resultSet = resultSet;
			this.column = column;
			this.schemaColumn = schemaColumn;
			this.columnInfo = null;
			this.properties = properties;
			this.bReadOnly = bReadOnly;
		}
		
		/// <summary>
		/// Moves the pointer to the previous of the current.
		/// </summary>
		/// <returns>True if moved successfully, false if not.</returns>
		public bool Previous()
		{
			return resultSet.Previous();
		}

		/// <summary>
		/// Moves the pointer to the next of the current.
		/// </summary>
		/// <returns>True if moved successfully, false if not.</returns>
		public bool Next()
		{
			return resultSet.Next();
		}
		
		/// <summary>
		/// Moves the pointer to the specified position.
		/// </summary>
		/// <param name="record">Target row number.</param>
		/// <returns>True if moved successfully, false if not.</returns>
		public bool Absolute(int record)
		{
			return resultSet.Absolute(record);
		}

		/// <summary>
		/// Closes the ResultSet.
		/// </summary>
		public void Close()
		{
			resultSet.Close();
		}

		/// <summary>
		/// Retrieves all metadeta informations which the ResultSet has.
		/// </summary>
		/// <returns>All metadeta informations.</returns>
		public ColumnInfo[] GetMetadata()
		{
			if (columnInfo == null) {
				// Metadata is rebuilt only when a schema or AttachMaps entry exists; otherwise the
				// source metadata is used as is, subject to the size caps below.
				if (column != null || schemaColumn != null) {
					ItemList2<ColumnInfo> li = new ItemList2<ColumnInfo>();
					foreach (ColumnInfo info in resultSet.GetMetadata()) {
						// 元データを取得する
						SqlColumnDefinition sqlcolumn = getSqlColumnDefinition(info.GetColumnName()); // リソースのスキーマ情報
						ColumnInfo dinfo = null; // attachmapsの情報
						if (column != null) {
							dinfo = column.g(info.GetColumnName()) ? column.T(info.GetColumnName()) : null;
						}

						// A column is rebuilt when a schema entry exists, when AttachMaps gives a
						// different key flag, or when the whole set is read-only.
						if (sqlcolumn != null || ((dinfo != null && info.GetIsKey() != dinfo.GetIsKey()) || bReadOnly)) {
							// スキーマ、AttachMapsで属性値が違う
							// もしくは、メタ情報の変更があった。
							bool blKey = info.GetIsKey();
							// Key precedence: the schema wins over AttachMaps, and read-only
							// forces false over both.
							if (sqlcolumn != null) {
								blKey = sqlcolumn.IsKey;
							} else if (dinfo != null) {
								blKey = dinfo.GetIsKey();
							}
							if (bReadOnly) {
								blKey = false;
							}

							// データ型が変わった場合は、値の変換を登録する。
							int type = info.GetDataType();
							if (sqlcolumn != null) {
								// A converter is registered only when the schema type really
								// differs; GetValue depends on convert being created here, so
								// GetMetadata must run first.
								if (!StringUtil.IsNullOrEmpty(sqlcolumn.DataType) && type != TypeNames.a(sqlcolumn.DataType)) {
									type = TypeNames.a(sqlcolumn.DataType);
									if (convert == null) {
										convert = new ConverterMatrix(resultSet.GetMetadata().Length);
									}
									convert.SetConverter(info.GetOrdinal(), type, ValueConverterFactory.SelectConverter(info.GetDataType(), type));
								}
							}
							// 文字列長
							int colSize = info.GetColumnSize();
							int prec = info.GetPrecision();
							int scale = info.GetScale();
							// Date types get a fixed size of 255, and the schema ColumnSize is
							// read as the scale.
							if (RealDbDataAccess.IsDateTypeCode(type)) {
								colSize = 255;
								prec = 255;
								if (sqlcolumn != null) {
									if (!StringUtil.IsNullOrEmpty(sqlcolumn.ColumnSize)) {
										scale = StringUtil.Kh(sqlcolumn.ColumnSize, 0);
									}
								}
							} else {
								if (sqlcolumn != null) {
									if (!StringUtil.IsNullOrEmpty(sqlcolumn.ColumnSize)) {
										colSize = StringUtil.Kh(sqlcolumn.ColumnSize,255);
										prec = StringUtil.Kh(sqlcolumn.ColumnSize,255);
									}
								}
								if (sqlcolumn != null) {
									if (!StringUtil.IsNullOrEmpty(sqlcolumn.Scale)) {
										scale = StringUtil.Kh(sqlcolumn.Scale, 0);
									}
								}
							}
							// 変更したメタ情報でインスタンス化する
							li.Add(new MetaInfo(info.GetOrdinal(), info.GetCatalogName(), info.GetSchemaName(), info.GetTableName(), info.GetTableAlias(), info.GetColumnName(), info.GetColumnAlias(), type, info.GetBinaryDataType(), colSize, prec, scale, info.GetIsDbGenerated(), info.GetIsOwnedByDB(), info.GetIsHidden(), info.GetIsNullable(), info.GetIsReadonly(), blKey, info.GetIsAutoIncrement(), info.GetDescription(), info.GetReference(), InfoUtilities.CloneExtraInfo(info)));
						} else {
							li.Add(info);
						}
					}
					columnInfo = li.T();
				} else {
					columnInfo = resultSet.GetMetadata();
				}
				// Non-key columns of type 16 wider than this setting get an unbounded size.
				if (this.properties.r>0) {
					ItemList2<ColumnInfo> li = new ItemList2<ColumnInfo>();
					foreach (ColumnInfo info in columnInfo) {
						if (info.GetDataType() == 16 && !info.GetIsKey() && info.GetColumnSize()>this.properties.r) {
							li.Add(new MetaInfo(info.GetOrdinal(), info.GetCatalogName(), info.GetSchemaName(), info.GetTableName(), info.GetTableAlias(), info.GetColumnName(), info.GetColumnAlias(), info.GetDataType(), info.GetBinaryDataType(), int.MaxValue, info.GetPrecision(), info.GetScale(), info.GetIsDbGenerated(), info.GetIsOwnedByDB(), info.GetIsHidden(), info.GetIsNullable(), info.GetIsReadonly(), info.GetIsKey(), info.GetIsAutoIncrement(), info.GetDescription(), info.GetReference(), InfoUtilities.CloneExtraInfo(info)));
						} else {
							li.Add(info);
						}
					}
					columnInfo = li.T();
				}
				
				if (this.properties.c>0) {
					ItemList2<ColumnInfo> li = new ItemList2<ColumnInfo>();
					foreach (ColumnInfo info in columnInfo) {
						// Both tests check type 1, so this cap applies only to type 1 columns.
						if ((info.GetDataType() == 1 || info.GetDataType() == 1) && !info.GetIsKey() && info.GetColumnSize()>this.properties.c) {
							li.Add(new MetaInfo(info.GetOrdinal(), info.GetCatalogName(), info.GetSchemaName(), info.GetTableName(), info.GetTableAlias(), info.GetColumnName(), info.GetColumnAlias(), info.GetDataType(), info.GetBinaryDataType(), int.MaxValue, info.GetPrecision(), info.GetScale(), info.GetIsDbGenerated(), info.GetIsOwnedByDB(), info.GetIsHidden(), info.GetIsNullable(), info.GetIsReadonly(), info.GetIsKey(), info.GetIsAutoIncrement(), info.GetDescription(), info.GetReference(), InfoUtilities.CloneExtraInfo(info)));
						} else {
							li.Add(info);
						}
					}
					columnInfo = li.T();
				}
			}
			return columnInfo;
		}
		
		/// <summary>
		/// Retrieves the value of the designated column in the current record of the ResultSet.
		/// Values of columns whose data type was changed are converted here.
		/// </summary>
		/// <param name="ordinal">Target column number.</param>
		/// <returns>The column values.</returns>
		public object GetValue(int ordinal)
		{
			if (convert != null) {
				ColumnInfo[] li = GetMetadata();
				// The lookup uses the overridden type in the metadata, the same key under which
				// the converter was stored.
				IValueMapper converter = convert.GetConverter(ordinal, li[ordinal].GetDataType());
				if (converter != null) {
					// 変更がある場合
					if (ValueConverterFactory.PassThroughConverter.Equals(converter)) {
						// A pass-through converter still asks the source for the new type, letting
						// the source do the conversion.
						return resultSet.GetValue(ordinal, li[ordinal].GetDataType());
					} else {
						return converter.MapValue(resultSet.GetValue(ordinal), properties);
					}
				}
			}
			return resultSet.GetValue(ordinal);
		}
		
		/// <summary>
		/// Retrieves the value of the designated column in the current record of the ResultSet.
		/// </summary>
		/// <param name="ordinal">Target column number.</param>
		/// <param name="type">The type of the value acquired.
		/// <see cref="EvdeFen.Sql.SqlType"/> for the type information.</param>
		/// <returns>The column values.</returns>
		public object GetValue(int ordinal, int type)
		{
			if (convert != null) {
				IValueMapper converter = convert.GetConverter(ordinal, type);
				// When the caller asks for a type with no registered converter, the source does
				// the conversion.
				if (converter != null && !ValueConverterFactory.PassThroughConverter.Equals(converter)) {
					// 変更がある場合
					return converter.MapValue(resultSet.GetValue(ordinal), properties);
				}
			}
			return resultSet.GetValue(ordinal, type);
		}

		/// <summary>
		/// Retrieves the number of columns in ResultSet.
		/// </summary>
		/// <returns>The number of columns in Resultset.</returns>
		public int GetColumnCount()
		{
			return resultSet.GetColumnCount();
		}

		/// <summary>
		/// Retrieves the total number of rows affected by an INSERT,UPDATE,DELETE or DDL query.
		/// </summary>
		/// <returns>The total number of rows affected; -1 if the query is a SELECT query.</returns>
		public int GetRowsAffected()
		{
			return resultSet.GetRowsAffected();
		}

		/// <summary>
		/// Add a watcher for a next-page search
		/// </summary>
		/// <param name="watcher">an INextPageWatcher</param>
		public void AddNextPageWatcher(INextPageWatcher watcher) {
			resultSet.AddNextPageWatcher(watcher);
		}

		#region Private Methods
		
		/// <summary>
		/// Retrieves column information for SqlCollection.
		/// </summary>
		/// <param name="sColumn">Column name.</param>
		/// <returns>Column information.</returns>
		private SqlColumnDefinition getSqlColumnDefinition(string sColumn) {
			// The match is case-insensitive and the first one wins.
			if (schemaColumn != null) {
				foreach (SqlColumnDefinition info in schemaColumn) {
					if (StringUtil.Iq(sColumn, info.ColumnName)) {
						return info;
					}
				}
			}
			return null;
		}
		#endregion
	}
}
