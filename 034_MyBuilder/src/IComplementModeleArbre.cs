/// <summary>
/// Contract to move a complement field in the tree and to save a ComplementModele.
/// </summary>
internal interface IComplementModeleArbre
{
    void ArbreMove(MyBuilder.RUI.VueModele.IChampBaseComplementVM champ, bool sens);

    void EnregistrerComplementModele(MyBuilder.BI.BI.Classe.ComplementModele complementModele);
}
