/*
 * Wraps a CdcNameParser and reshapes its columns for sync. All but the last source column are
 * passed through, and synthetic _cdatasync_ columns are appended after them. Navigation, closing,
 * row counts and page watchers go straight to the parser. GetMetadata builds the layout once and
 * sets the index fields and columnMap. GetValue then sends synthetic indexes to the parser's own
 * accessors and all others through columnMap, so GetMetadata must run before any GetValue call.
 */
using DataAccess;
using EvdeFen.Sql;

namespace DataAccess
{
	internal sealed class CdcResultSet2 : IResultSet
	{
		private MetaInfo[] metadata;
		private CdcNameParser source;
		private bool trackOperations;
		/// <summary>
		/// Together with trackOperations this picks one of three layouts in GetMetadata, and
		/// simpleMode is tested first.
		/// </summary>
		private bool simpleMode;
		/// <summary>
		/// Maps an output index to the parser's column index. Synthetic slots map to themselves,
		/// except the version slot.
		/// </summary>
		private int[] columnMap;
		/// <summary>
		/// These index fields hold the positions of the synthetic columns. Each stays -1 when the
		/// chosen layout lacks that column, so GetValue never matches it.
		/// </summary>
		internal int activeIndex;
		internal int startIndex;
		internal int endIndex;
		internal int operationIndex;
		internal int versionIndex;

		public CdcResultSet2(CdcNameParser a, bool b, bool d)
		{
			source = a;
			activeIndex = -1;
			startIndex = -1;
			endIndex = -1;
			operationIndex = -1;
			versionIndex = -1;
			trackOperations = b;
			simpleMode = d;
		}

		public bool Previous()
		{
			return source.Previous();
		}

		public bool Next()
		{
			return source.Next();
		}

		public bool Absolute(int a)
		{
			return source.Absolute(a);
		}

		public void Close()
		{
			source.Close();
		}

		/// <summary>
		/// Built on the first call only. For n source columns, simple mode gives n-1 copies, then
		/// start, operation and version (n+2 columns). Tracking gives n-1 copies, then active,
		/// start, end, operation and version (n+4). For example, n=5 gives active 4, start 5, end
		/// 6, operation 7 and version 8. Otherwise it gives n-1 copies, then active, start and end
		/// (n+2). Names for the synthetic columns come from the first source column, so the source
		/// must supply at least one.
		/// </summary>
		public ColumnInfo[] GetMetadata()
		{
			if (metadata == null)
			{
				ColumnInfo[] a = source.GetMetadata();
				string b = a[0].GetCatalogName();
				string c = a[0].GetSchemaName();
				string d = a[0].GetTableName();
				string e = a[0].GetTableAlias();
				int f;
				int g;
				if (simpleMode)
				{
					f = a.Length + 2;
					g = a.Length + 2;
				}
				else if (trackOperations)
				{
					f = a.Length + 4;
					g = a.Length + 4;
				}
				else
				{
					f = a.Length + 2;
					g = a.Length + 2;
				}
				MetaInfo[] h = new MetaInfo[f];
				columnMap = new int[g];
				int i = 0;
				if (simpleMode)
				{
					versionIndex = f - 1;
					// The version slot defaults to the last source column, which is not copied. It
					// is repointed to a column named log_pos if one appears among the copies.
					columnMap[versionIndex] = a.Length - 1;
					for (int j = 0; j < a.Length - 1; j++)
					{
						// Each copy keeps the source column's type and size. The table name fills
						// both the table and alias positions.
						h[i] = new MetaInfo(i, a[j].GetCatalogName(), a[j].GetSchemaName(), a[j].GetTableName(), a[j].GetTableName(), a[j].GetColumnName(), a[j].GetColumnName(), a[j].GetDataType(), a[j].GetBinaryDataType(), a[j].GetColumnSize(), a[j].GetPrecision(), a[j].GetScale(), false, false, false, true, false, false, false, a[j].GetDescription(), a[j].GetReference(), InfoUtilities.GetExtraInfo(a[j]));
						columnMap[j] = i;
						if (StringUtil.Iq(h[i].GetColumnName(), "log_pos"))
						{
							columnMap[versionIndex] = i;
						}
						i++;
					}
					startIndex = i;
					columnMap[startIndex] = i;
					i++;
					operationIndex = i;
					columnMap[operationIndex] = i;
					i++;
					//ext0
					h[startIndex] = new MetaInfo(columnMap[startIndex], b, c, d, e, "_cdatasync_start", "_cdatasync_start", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
					//ext1
					h[operationIndex] = new MetaInfo(columnMap[operationIndex], b, c, d, e, "_cdatasync_operation", "_cdatasync_operation", 16, 0, 100, 0, 0, false, false, false, true, false, false, false, null, null, null);
					h[versionIndex] = new MetaInfo(columnMap[versionIndex], b, c, d, e, "_cdatasync_version", "_cdatasync_version", 16, 0, 100, 0, 0, false, false, false, true, false, false, false, null, null, null);
					metadata = h;
				}
				else if (trackOperations)
				{
					versionIndex = f - 1;
					for (int k = 0; k < a.Length - 1; k++)
					{
						h[i] = new MetaInfo(i, a[k].GetCatalogName(), a[k].GetSchemaName(), a[k].GetTableName(), a[k].GetTableName(), a[k].GetColumnName(), a[k].GetColumnName(), a[k].GetDataType(), a[k].GetBinaryDataType(), a[k].GetColumnSize(), a[k].GetPrecision(), a[k].GetScale(), false, false, false, true, false, false, false, a[k].GetDescription(), a[k].GetReference(), InfoUtilities.GetExtraInfo(a[k]));
						columnMap[k] = i;
						if (StringUtil.Iq(h[i].GetColumnName(), "log_pos"))
						{
							columnMap[versionIndex] = i;
						}
						i++;
					}
					activeIndex = i;
					columnMap[activeIndex] = i;
					i++;
					startIndex = i;
					columnMap[startIndex] = i;
					i++;
					endIndex = i;
					columnMap[endIndex] = i;
					i++;
					operationIndex = i;
					columnMap[operationIndex] = i;
					i++;
					//ext0
					h[activeIndex] = new MetaInfo(columnMap[activeIndex], b, c, d, e, "_cdatasync_active", "_cdatasync_active", 3, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
					//ext1
					h[startIndex] = new MetaInfo(columnMap[startIndex], b, c, d, e, "_cdatasync_start", "_cdatasync_start", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
					//ext2
					h[endIndex] = new MetaInfo(columnMap[endIndex], b, c, d, e, "_cdatasync_end", "_cdatasync_end", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
					//ext3
					h[operationIndex] = new MetaInfo(columnMap[operationIndex], b, c, d, e, "_cdatasync_operation", "_cdatasync_operation", 16, 0, 100, 0, 0, false, false, false, true, false, false, false, null, null, null);
					h[versionIndex] = new MetaInfo(columnMap[versionIndex], b, c, d, e, "_cdatasync_version", "_cdatasync_version", 16, 0, 100, 0, 0, false, false, false, true, false, false, false, null, null, null);
					metadata = h;
				}
				else
				{
					for (int l = 0; l < a.Length - 1; l++)
					{
						h[i] = new MetaInfo(i, a[l].GetCatalogName(), a[l].GetSchemaName(), a[l].GetTableName(), a[l].GetTableName(), a[l].GetColumnName(), a[l].GetColumnName(), a[l].GetDataType(), a[l].GetBinaryDataType(), a[l].GetColumnSize(), a[l].GetPrecision(), a[l].GetScale(), false, false, false, true, false, false, false, a[l].GetDescription(), a[l].GetReference(), InfoUtilities.GetExtraInfo(a[l]));
						columnMap[l] = i;
						i++;
					}
					activeIndex = i;
					columnMap[activeIndex] = i;
					i++;
					startIndex = i;
					columnMap[startIndex] = i;
					i++;
					endIndex = i;
					columnMap[endIndex] = i;
					i++;
					//ext0
					h[activeIndex] = new MetaInfo(columnMap[activeIndex], b, c, d, e, "_cdatasync_active", "_cdatasync_active", 3, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
					//ext1
					h[startIndex] = new MetaInfo(columnMap[startIndex], b, c, d, e, "_cdatasync_start", "_cdatasync_start", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
					//ext2
					h[endIndex] = new MetaInfo(columnMap[endIndex], b, c, d, e, "_cdatasync_end", "_cdatasync_end", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
					metadata = h;
				}
			}
			return metadata;
		}

		/// <summary>
		/// Uses the type stored in metadata, which is null until GetMetadata has run.
		/// </summary>
		public object GetValue(int a)
		{
			return GetValue(a, metadata[a].GetDataType());
		}

		/// <summary>
		/// Synthetic indexes are checked first. Active returns the negation of the parser's boolean
		/// at that same index. Start comes from source.C(), end is always null, and operation comes
		/// from source.i(). Every other index, version included, goes through columnMap.
		/// </summary>
		public object GetValue(int a, int b)
		{
			if (a == activeIndex)
			{
				//active
				object c = source.GetValue(a, b);
				return !(bool)c;
			}
			if (a == startIndex)
			{
				return source.C();
			}
			if (a == endIndex)
			{
				return null;
			}
			if (a == operationIndex)
			{
				return source.i();
			}
			return source.GetValue(columnMap[a], b);
		}

		/// <summary>
		/// Returns 0 until GetMetadata has built the layout.
		/// </summary>
		public int GetColumnCount()
		{
			if (metadata != null)
			{
				return metadata.Length;
			}
			return 0;
		}

		public int GetRowsAffected()
		{
			return source.GetRowsAffected();
		}

		public void AddNextPageWatcher(INextPageWatcher a)
		{
			source.AddNextPageWatcher(a);
		}

	}
}
