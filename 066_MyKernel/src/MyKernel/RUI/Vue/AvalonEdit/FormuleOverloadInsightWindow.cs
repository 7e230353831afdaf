using System;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Editing;

namespace MyKernel.RUI.Vue.AvalonEdit;

/// <summary>
///     Affiche les arguments d'une fonction au dessus de l'ecriture
/// </summary>
public sealed class FormuleOverloadInsightWindow : OverloadInsightWindow
{
    public FormuleOverloadInsightWindow(TextArea area) : base(area)
    {
    }

    protected override void OnSourceInitialized(EventArgs e)
    {
        base.OnSourceInitialized(e);
        // Moves the insight window up so it shows above the line being written instead of covering
        // it.
        Top -= 33;
    }
}
