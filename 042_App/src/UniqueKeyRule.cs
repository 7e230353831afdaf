/*
 * Validation rule that fails when the current key appears more than once in the supplied list of
 * keys; a null or empty key always passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;

internal sealed class UniqueKeyRule : RegleBase
{
    private readonly Func<List<string>> _DoGetOtherKey;
    private readonly Func<string> _DoGetKey;

    internal UniqueKeyRule(Func<List<string>> doGetOtherKey, Func<string> doGetKey)
    {
        _DoGetOtherKey = doGetOtherKey;
        _DoGetKey = doGetKey;
    }

    protected override void InternalVerifier()
    {
        // Null or empty keys pass and clear the message.
        if (string.IsNullOrEmpty(_DoGetKey()))
        {
            IsRespected = true;
            Description = string.Empty;
            return;
        }

        // Groups the list by value and takes the group equal to the current key. For example, list
        // [A, B, A] with key A gives a group of 2, so the rule fails, while [A, B] gives a group
        // of 1 and passes. The key delegate is called again for each group compared.
        var key = _DoGetOtherKey().GroupBy(x => x).FirstOrDefault(x => x.Key == _DoGetKey());

        if (key != null && key.Count() > 1)
        {
            IsRespected = false;
            Description = string.Format(Traduction.rs_ClefEnDouble, _DoGetKey());
        }
        else
        {
            IsRespected = true;
            Description = string.Empty;
        }
    }
}
