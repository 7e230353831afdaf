/*
 * Supplies code-completion entries for formula editing from a fixed list of formula parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ICSharpCode.AvalonEdit.CodeCompletion;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;

internal sealed partial class FormuleCompletionProvider : CompletionContextuelBase
{
    private readonly IFormuleModifierDC _GenerateurWPF;
    private readonly List<FormuleVM> _ParametreFormuleVMs;
    private ProviderParametreFormuleVM? _ProviderParametreFormuleVM;
    public FormuleCompletionProvider(IFormuleModifierDC generateurWPF, List<FormuleVM> parametreFormuleVMs)
    {
        _GenerateurWPF = generateurWPF;
        _ParametreFormuleVMs = parametreFormuleVMs;
    }
    public override List<ICompletionData> GetCompletionDatas(string? expression)
    {
        // When the typed expression exactly matches a parameter's text (ordinal, case-sensitive),
        // null is returned instead of a list, so no completion is offered for a name that is
        // already complete.
        if (_ParametreFormuleVMs.Any(x => x.Text.Equals(expression, StringComparison.Ordinal)))
        {
            return null!;
        }
        return _ParametreFormuleVMs.ToList<ICompletionData>();
    }
}
