/*
 * Declares no members, so it behaves entirely as EqualsFormatter.
 */
namespace SqlFunctions {
	class DefaultVariant : EqualsFormatter {

	}
}
