/*
 * Reuses EqualsCheck unchanged under another internal name, adding no members.
 */
namespace DataAccess {
    internal class DefaultStringFormatter : EqualsCheck {}
}
