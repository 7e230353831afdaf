/*
 * Holds a formula and a set of values already processed. The constructor creates only the empty
 * set and leaves the formula null.
 */
using System.Collections.Generic;
using MyKernel.BI.Execution.Formule;

internal sealed class FormulaContext
{
    private FormuleBase _formule;
    private readonly HashSet<object> _valeursTraitees;

    internal FormulaContext()
    {
        _valeursTraitees = new HashSet<object>();
    }
}
