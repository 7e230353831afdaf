using MyKernel.BI.BI.Classe;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;

/// <summary>
/// A local field created in a file source's configuration, new or copied from the given field, under its group or
/// among the destination fields.
/// </summary>
internal sealed class ChampCreationUndoRedo : NewChampUndoRedo<ChampLocalVM, ChampBaseLocalBaseVM, ChampGroupeLocalVM, MyObservableChampLocalCollection>
{
    private readonly ConfigurationFichierBaseVM _Configuration;
    private readonly Modele _Modele;

    internal ChampCreationUndoRedo(ChampGroupeLocalVM? groupe, MyObservableChampLocalCollection? liste, ConfigurationFichierBaseVM configuration, int index, Champ? champ, Modele modele, ISelecteur selecteur, ChampLocalVM? vm)
        : base(groupe, liste ?? configuration.ChampsDestinations, modele, index, champ, selecteur, vm)
    {
        _Configuration = configuration;
        _Modele = modele;
    }

    protected override ChampLocalVM CreateItem(Champ champ) => new(champ, _Modele.GetProjet(), _Configuration, Selector, EnumTypeExecution.AvecTableuir, ParentGroup);
}
