/*
 * Reuses IsDigitFormatter unchanged under a second name, adding no members.
 */
namespace DataAccess {
    internal class IsDigitFormatterAlias : IsDigitFormatter {}
}
