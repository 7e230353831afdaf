using System;
using MyKernel.RUI.VueModele;

/// <summary>
/// Each change of the formula's fields checks again that the formula reads only the consolidated model's source
/// fields, and that the other rules of the formula hold.
/// </summary>
internal sealed partial class InterpreteurFormuleChampConsoVM
{
    private void InitChampSourceConso(object sender = null, EventArgs e = null) => RegleHelper.Verifier(Regles);
}
