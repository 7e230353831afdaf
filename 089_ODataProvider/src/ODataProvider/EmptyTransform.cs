// EmptyTransform: the formula builder that AdoConnection gives a result as soon as one of its columns has a formula
// (CreateFormulaFactory); it adds nothing to the connection's FormulaFactory, which builds each column's formula.
namespace ODataProvider {
    internal class EmptyTransform : FormulaFactory {
    }
}
