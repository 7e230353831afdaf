/*
 * Wraps a result set and rewrites its column metadata once, on the first GetMetadata call, using
 * the configured column definitions in knownTypeInfo and the shared ColumnSet. A definition can
 * change a column's key flag, data type, size, precision and scale. When the type changes, a
 * converter for that column and new type is stored in a ConverterTable, and GetValue then applies
 * it to the raw value. After that, non-key columns of type 16 or type 1 that are wider than cols.B
 * or cols.X are given size 2147483647. Cursor moves, Close and paging pass straight through.
 */
using System;
using System.Text;
using System.Net.Sockets;
using EvdeFen.Sql;

namespace ODataProvider {
    /// <summary>
    /// This class overrides the result set metadata with the known column definitions and converts the values to the overridden types.
    /// </summary>
    internal class MetadataOverrideResultSet : IResultSet {
        private ColumnSet commonWatcher;
        private SqlCollection<SqlColumnDefinition> knownTypeInfo;
        private ColumnInfo[] metadata;
        private IResultSet resultSet;
        /// <summary>
        /// Stays null unless some column's type is overridden; while it is null, GetValue reads
        /// values straight through.
        /// </summary>
        private ConverterTable converters;
        /// <summary>
        /// When true, every column is rebuilt with its key flag cleared.
        /// </summary>
        private bool nullableKey;
        private CacheOptions cols;
        /// <inheritdoc />
        public MetadataOverrideResultSet(IResultSet b, ColumnSet watcher, SqlCollection<SqlColumnDefinition> typeInfo, CacheOptions cols, bool nullableKey) {
            this.resultSet = b;
            commonWatcher = watcher;
            this.knownTypeInfo = typeInfo;
            converters = null;
            metadata = null;
            this.cols = cols;
            this.nullableKey = nullableKey;
        }

        /// <inheritdoc />
        public bool Previous() {
            return resultSet.Previous();
        }

        /// <inheritdoc />
        public bool Next() {
            return resultSet.Next();
        }

        /// <inheritdoc />
        public bool Absolute(int row) {
            return resultSet.Absolute(row);
        }

        /// <inheritdoc />
        public void Close() {
            resultSet.Close();
        }

        /// <inheritdoc />
        public ColumnInfo[] GetMetadata() {
            if (metadata != null) return metadata;

            // When neither source is given, only the size widening below applies to the wrapped
            // metadata.
            if (commonWatcher != null || this.knownTypeInfo != null) {
                // Make metadata by refering to a watcher metadata and response metadata.
                ItemList2<ColumnInfo> mlist = new ItemList2<ColumnInfo>();

                ColumnInfo[] responseMeta = resultSet.GetMetadata();

                for (int i = 0; i < responseMeta.Length; i++) {
                    ColumnInfo info = responseMeta[i];

                    // override columns metadata to setting or dictionary metadata.
                    SqlColumnDefinition newInfo = FindColumnDefinition(info.GetColumnName());

                    // look up the column set metadata.
                    ColumnInfo commonInfo = null;
                    if (commonWatcher != null) {
                        // The column set is queried only when it reports the column name, so
                        // unknown names give no common info.
                        // u, the column of the name (ColumnSet's o tells whether it is nullable, as UpdateCommand reads it).
                        commonInfo = commonWatcher.y(info.GetColumnName()) ? commonWatcher.u(info.GetColumnName()) : null;
                    }

                    // A column is rebuilt when a definition names it, when the column set
                    // disagrees about its key flag, or when nullableKey is set. Otherwise the
                    // original info is reused.
                    if (newInfo != null || (commonInfo != null && info.GetIsKey() != commonInfo.GetIsKey()) || nullableKey) {
                        // Key flag precedence is the definition, then the column set, then the
                        // response. nullableKey overrides all of them to false.
                        bool nextIsKey = info.GetIsKey();
                        if (newInfo != null) {
                            nextIsKey = newInfo.IsKey;
                        }
                        else if (commonInfo != null) {
                            nextIsKey = commonInfo.GetIsKey();
                        }

                        if (nullableKey) {
                            nextIsKey = false;
                        }

                        int nextDataType = info.GetDataType();
                        // A converter is recorded only when the definition's type, mapped through
                        // EdmTypeMapper.m, differs from the response type. ConverterFactory gives
                        // BinaryToHexConverter for type 1 to 16 and the pass-through converter
                        // otherwise, so a type 1 column defined as type 16 reads as "0x" text.
                        if (newInfo != null && !StringUtil.Nm(newInfo.DataType) && nextDataType != EdmTypeMapper.m(newInfo.DataType)) {
                            nextDataType = EdmTypeMapper.m(newInfo.DataType);
                            if (converters == null) {
                                converters = new ConverterTable(responseMeta.Length);
                            }
                            converters.Set(i, nextDataType, ConverterFactory.ConverterFor(info.GetDataType(), nextDataType));
                        }
                        int nextColumnSize = info.GetColumnSize();
                        int nextPrecision = info.GetPrecision();
                        int nextScale = info.GetScale();
                        // When ChangeCaptureAccess.KG accepts the type, size and precision become
                        // 255 and the definition's ColumnSize is used as the scale. Otherwise
                        // ColumnSize sets both size and precision, falling back to 255, and Scale
                        // sets the scale.
                        if (ChangeCaptureAccess.KG(nextDataType)) {
                            nextColumnSize = 255;
                            nextPrecision = 255;
                            if (newInfo != null && !StringUtil.Nm(newInfo.ColumnSize)) {
                                nextScale = StringUtil.Tk(newInfo.ColumnSize, 0);
                            }
                        }
                        else {
                            if (newInfo != null && !StringUtil.Nm(newInfo.ColumnSize)) {
                                nextColumnSize = StringUtil.Tk(newInfo.ColumnSize, 255);
                                nextPrecision = StringUtil.Tk(newInfo.ColumnSize, 255);
                            }

                            if (newInfo != null && !StringUtil.Nm(newInfo.Scale)) {
                                nextScale = StringUtil.Tk(newInfo.Scale, 0);
                            }
                        }

                        mlist.Add(new MetaInfo(info.GetOrdinal(),
                            info.GetCatalogName(),
                            info.GetSchemaName(),
                            info.GetTableName(),
                            info.GetTableAlias(),
                            info.GetColumnName(),
                            info.GetColumnAlias(),
                            nextDataType,
                            info.GetBinaryDataType(),
                            nextColumnSize,
                            nextPrecision,
                            nextScale,
                            info.GetIsDbGenerated(),
                            info.GetIsOwnedByDB(),
                            info.GetIsHidden(),
                            info.GetIsNullable(),
                            info.GetIsReadonly(),
                            nextIsKey,
                            info.GetIsAutoIncrement(),
                            info.GetDescription(),
                            info.GetReference(),
                            InfoUtilities.CloneExtraInfo(info)
                        ));
                    }
                    else {
                        mlist.Add(info);
                    }
                }

                metadata = mlist.H();
            }
            else {
                metadata = this.resultSet.GetMetadata();
            }

            // A cols.B above 0 widens non-key type 16 columns. With B = 4000, a column of size
            // 8000 is reported with size 2147483647, while a column of size 4000 is left as it is.
            if (this.cols.B > 0) {
                ItemList2<ColumnInfo> mlist = new ItemList2<ColumnInfo>();
                foreach (ColumnInfo info in metadata) {
                    if (info.GetDataType() == 16 && !info.GetIsKey() && info.GetColumnSize() > this.cols.B) {
                        mlist.Add(new MetaInfo(info.GetOrdinal(),
                            info.GetCatalogName(),
                            info.GetSchemaName(),
                            info.GetTableName(),
                            info.GetTableAlias(),
                            info.GetColumnName(),
                            info.GetColumnAlias(),
                            info.GetDataType(),
                            info.GetBinaryDataType(),
                            2147483647,
                            info.GetPrecision(),
                            info.GetScale(),
                            info.GetIsDbGenerated(),
                            info.GetIsOwnedByDB(),
                            info.GetIsHidden(),
                            info.GetIsNullable(),
                            info.GetIsReadonly(),
                            info.GetIsKey(),
                            info.GetIsAutoIncrement(),
                            info.GetDescription(),
                            info.GetReference(),
                            InfoUtilities.CloneExtraInfo(info)
                        ));
                    }
                    else {
                        mlist.Add(info);
                    }
                }
                metadata = mlist.H();
            }

            // The same widening applies to non-key type 1 columns larger than cols.X.
            if (this.cols.X > 0) {
                ItemList2<ColumnInfo> mlist = new ItemList2<ColumnInfo>();
                foreach (ColumnInfo info in metadata) {
                    if (info.GetDataType() == 1
                        && !info.GetIsKey() && info.GetColumnSize() > this.cols.X) {
                        mlist.Add(new MetaInfo(info.GetOrdinal(),
                            info.GetCatalogName(),
                            info.GetSchemaName(),
                            info.GetTableName(),
                            info.GetTableAlias(),
                            info.GetColumnName(),
                            info.GetColumnAlias(),
                            info.GetDataType(),
                            info.GetBinaryDataType(),
                            2147483647,
                            info.GetPrecision(),
                            info.GetScale(),
                            info.GetIsDbGenerated(),
                            info.GetIsOwnedByDB(),
                            info.GetIsHidden(),
                            info.GetIsNullable(),
                            info.GetIsReadonly(),
                            info.GetIsKey(),
                            info.GetIsAutoIncrement(),
                            info.GetDescription(),
                            info.GetReference(),
                            InfoUtilities.CloneExtraInfo(info)
                        ));
                    }
                    else {
                        mlist.Add(info);
                    }
                }
                metadata = mlist.H();
            }
            return metadata;
        }

        /// <inheritdoc />
        public Object GetValue(int b) {
            // converters is only set inside GetMetadata, and this overload calls GetMetadata
            // itself, so the lookup uses the overridden type of column b.
            if (converters != null) {
                ColumnInfo[] md = GetMetadata();
                IValueConverter2 type = converters.Get(b, md[b].GetDataType());
                if (type != null) {
                    // The pass-through converter means no conversion: the value is read from the
                    // wrapped set with the overridden type instead. A null slot falls through to
                    // the untyped read below.
                    if (ConverterFactory.DefaultConverter.Equals(type)) {
                        return resultSet.GetValue(b, md[b].GetDataType());
                    }
                    return type.Convert(resultSet.GetValue(b), this.cols);
                }
            }

            return resultSet.GetValue(b);
        }

        /// <inheritdoc />
        public Object GetValue(int b, int d) {
            if (converters != null) {
                // Here the caller's type selects the slot, and a real conversion starts from the
                // wrapped set's untyped value.
                IValueConverter2 type = converters.Get(b, d);
                if (type != null && !ConverterFactory.DefaultConverter.Equals(type)) {
                    return type.Convert(resultSet.GetValue(b), this.cols);
                }
            }

            return resultSet.GetValue(b, d);
        }

        /// <inheritdoc />
        public int GetColumnCount() {
            return resultSet.GetColumnCount();
        }

        /// <inheritdoc />
        public int GetRowsAffected() {
            return resultSet.GetRowsAffected();
        }

        /// <inheritdoc />
        public void AddNextPageWatcher(INextPageWatcher watcher) {
            resultSet.AddNextPageWatcher(watcher);
        }

        /// <summary>
        /// Searches type info for an input column name.
        /// </summary>
        /// <param name="columnname">input column name.</param>
        /// <returns>the column definition, or null.</returns>
        private SqlColumnDefinition FindColumnDefinition(string columnname) {
            // Returns the first definition whose name matches under StringUtil.TL, or null when
            // none matches or no definitions were given.
            if (knownTypeInfo != null) {
                foreach (SqlColumnDefinition col in knownTypeInfo) {
                    if (StringUtil.TL(columnname, col.ColumnName)) {
                        return col;
                    }
                }
            }
            return null;
        }
    }
}
