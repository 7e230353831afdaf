/*
 * Binds a TriSurIndicateur to the TriBaseVM view model, adding nothing beyond the base
 * constructor.
 */
using MyBuilder.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele;

internal sealed class SortIndicateurVM : TriBaseVM<TriSurIndicateur>
{   
    public SortIndicateurVM(TriSurIndicateur objetSerializable) : base(objetSerializable)
    {
    }
}
