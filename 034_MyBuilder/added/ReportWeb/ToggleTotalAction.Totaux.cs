using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;

internal sealed partial class ToggleTotalAction
{
    /// <summary>
    /// The field's sub-total switched on is the one that ShowSousTotal reads as on: a single count of the non-null
    /// values under its default label.
    /// </summary>
    private void DoTotal()
    {
        proprieteTotal.Totaux.Add(new Total(ProprieteTotal.GetLibelle(EnumAgregation.NombreDe, true)) { AgregationGenerale = EnumAgregation.NombreDe });
        objetBinded.NotifierShowSousTotal();
    }

    /// <summary>
    /// Switching off removes every total of the field; undo puts them back.
    /// </summary>
    private void DoSousTotal()
    {
        uniqueTotalRemove = proprieteTotal.Totaux.ToList();
        proprieteTotal.Totaux.Clear();
        objetBinded.NotifierShowSousTotal();
    }
}
