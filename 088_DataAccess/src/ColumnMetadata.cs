/*
 * Describes one column through public fields with matching getters, and also serves as a comparer
 * for sorting such descriptors. Required columns sort ahead of optional ones, and ties fall to
 * StringUtil.IZ on the lower-cased names. Attributes are kept in a ColumnIndex created with the
 * object and recreated before an add if it has become null.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess {

internal partial class ColumnMetadata : System.Collections.IComparer {

	public bool isRequired;
	public bool isKey;
	public bool isSearchable;
	public bool isSortable;
	public bool isNullable;
	public string displayName = "";
	public string description = "";
	public string defaultValue = "";
	public string name = "";
	public string dataType = "string";
	public string format = "";
	public string elementType = "";
	public string caption = "";
	public string hint = "";
	public string category = "";
	public string extraValue1 = "";
	public string extraValue2 = "";
	public string extraValue3 = "";
	/// <summary>
	/// Neither constructor assigns this, so it stays -1 unless a caller sets the field directly.
	/// </summary>
	public int sortOrder = -1;
	private ColumnIndex attributes = new ColumnIndex();

	public ColumnMetadata(string name, string defaultValue, string displayName, string description) {
		this.name = name;
		this.description = description;
		this.displayName = displayName;
		this.defaultValue = defaultValue;
	}

	/// <summary>
	/// This constructor leaves displayName, description and defaultValue at their empty-string
	/// defaults.
	/// </summary>
	public ColumnMetadata(bool isRequired, string name, string dataType, string format, bool isNullable, string elementType, string hint) {
		this.isRequired = isRequired;
		this.name = name;
		this.dataType = dataType;
		this.format = format;
		this.isNullable = isNullable;
		this.elementType = elementType;
		this.hint = hint;
	}

	public bool IsRequired() {
		return isRequired;
	}

	public bool IsKey() {
		return isKey;
	}

	public bool IsSearchable() {
		return isSearchable;
	}

	public bool IsSortable() {
		return isSortable;
	}

	public string GetName() {
		return name;
	}

	public string GetDataType() {
		return dataType;
	}

	public string GetFormat() {
		return format;
	}

	public string GetHint() {
		return hint;
	}

	public int GetSortOrder() {
		return sortOrder;
	}

	public ColumnIndex GetAttributes() {
		return attributes;
	}

	public void AddAttribute(string key, string value) {
		// Recreates the index if it has been set to null, so adding an attribute does not run into
		// a null index.
		if (attributes == null) {
			attributes = new ColumnIndex();
		}

		attributes.Y(key, value);
	}

	/// <summary>
	/// Returns 0 when either argument is null or is not a ColumnMetadata. Example: a required
	/// "Zeta" against an optional "alpha" gives -1 before names are looked at. Two optional columns
	/// "Beta" and "alpha" are compared as "beta" and "alpha".
	/// </summary>
	public int Compare(object first, object second) {
		if (first != null && second != null) {
			if (first is ColumnMetadata && second is ColumnMetadata) {
				ColumnMetadata left = (ColumnMetadata) first;
				ColumnMetadata right = (ColumnMetadata) second;

				if (left.isRequired && !right.isRequired) {
					return -1;
				}

				if (!left.isRequired && right.isRequired) {
					return 1;
				}

				string leftName = left.GetName().ToLower();
				string rightName = right.GetName().ToLower();

				return StringUtil.IZ(leftName, rightName);
			}
		}

		return 0;
	}
}

}
