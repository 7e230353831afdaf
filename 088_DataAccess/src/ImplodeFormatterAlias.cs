/*
 * Reuses ImplodeFormatter unchanged under a second name, adding no members.
 */
namespace DataAccess {
	internal class ImplodeFormatterAlias : ImplodeFormatter {}
}
