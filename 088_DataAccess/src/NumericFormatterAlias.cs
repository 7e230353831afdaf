/*
 * Reuses LeftJustifyFormatter unchanged under another name, adding no members.
 */
namespace DataAccess {
	internal class NumericFormatterAlias : LeftJustifyFormatter {}
}
