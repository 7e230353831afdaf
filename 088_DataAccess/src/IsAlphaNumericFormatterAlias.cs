/*
 * Reuses IsAlphaNumericFormatter unchanged under a second name, adding no members.
 */
namespace DataAccess {
    internal class IsAlphaNumericFormatterAlias : IsAlphaNumericFormatter {}
}
