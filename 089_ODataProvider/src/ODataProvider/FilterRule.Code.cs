// FilterRule.d, the code of a matched rule that ResponseReader gives its error when the
// response names none (the code the rule was made with, ConnectorException's GetSourceCode; 088's twin reads its
// FilterException's code at the same place).
namespace ODataProvider {
    internal partial class FilterRule {
        public string d() { return GetSourceCode(); }
    }
}
