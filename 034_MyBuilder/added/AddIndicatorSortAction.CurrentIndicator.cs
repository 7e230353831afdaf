using MyBuilder.BI.BI.Classe;

internal sealed partial class AddIndicatorSortAction
{
    /// <summary>
    /// The sort item that this action added: the one on its indicator.
    /// </summary>
    private bool EstIndicateurCourant(ItemTriIndicateur item) => item.Indicateur == this.indicateur;
}
