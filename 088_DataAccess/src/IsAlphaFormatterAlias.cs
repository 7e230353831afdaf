/*
 * Reuses IsAlphaFormatter unchanged under a second name, adding no members.
 */
namespace DataAccess {
    internal class IsAlphaFormatterAlias : IsAlphaFormatter {}
}
