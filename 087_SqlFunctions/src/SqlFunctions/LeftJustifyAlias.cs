/*
 * Declares LeftJustifyAlias, which inherits all behaviour from LeftJustifyFormatter unchanged.
 */
namespace SqlFunctions {
  internal class LeftJustifyAlias : LeftJustifyFormatter { }
}
