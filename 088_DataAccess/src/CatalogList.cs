/*
 * Holds CatalogInfo items as a searchable collection keyed and ordered by catalog name. Lookup by
 * name and comparison both go through the catalog name, and the only searchable field is
 * "CatalogName".
 */
using System;
using EvdeFen.Sql;

namespace DataAccess {
	internal class CatalogList : SearchableCollection<CatalogInfo> {
	  public CatalogList(CatalogInfo[] catalogs) : base(catalogs) {
	  }

	  public CatalogList() : base(new CatalogInfo[0]) {
	  }

	  public virtual CatalogInfo? GetCatalogAt(int index) {
		return GetItem(index);
	  }

	  public virtual CatalogInfo[] GetCatalogs() {
		return items.T();
	  }

	  /// <summary>
	  /// Returns the index of the first match through StringUtil.Iq, or -1. An exception on one
	  /// item is swallowed and the scan continues.
	  /// </summary>
	  public virtual int ContainsKey(string name) {
		for (int count = GetCount(), i = 0; i < count; i++) {
		  try {
			CatalogInfo catalog = GetCatalogAt(i);
			if (StringUtil.Iq(name, catalog.GetCatalogName())) {
			  return i;
			}
		  } catch (Exception) {
		  }
		}
		return -1;
	  }

	  /// <summary>
	  /// Null items sort before non-null ones, and two nulls are equal.
	  /// </summary>
	  public override int Compare(CatalogInfo? left, CatalogInfo? right) {
		if (left != null) {
		  if (right != null) {
			return CompareStrings(left.GetCatalogName(), right.GetCatalogName());
		  }
		  return 1;
		}
		if (right != null) {
		  return -1;
		}
		return 0;
	  }

	  protected internal override string? GetKey(CatalogInfo? catalog) {
		return catalog.GetCatalogName();
	  }

	  /// <summary>
	  /// Any field other than "CatalogName" yields an empty string.
	  /// </summary>
	  protected internal override string? GetFieldValue(CatalogInfo? catalog, string field) {
		if (StringUtil.Iq("CatalogName", field)) {
		  return catalog.GetCatalogName();
		}
		return "";
	  }
	}
}
