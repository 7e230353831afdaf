using System.Collections.ObjectModel;
using System.Linq;
using GalroVik.RUI.Vue;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.Commun.Regle;
using MyKernel.RUI.VueModele;

/// <summary>
/// The new model's dialog: the kinds a model can be made as (a file model's query kinds, else its own kind), the rule
/// that its name is set and a valid file name, Creer closing the dialog as accepted when every rule holds, Annuler as
/// refused.
/// </summary>
internal sealed partial class CreateModelVM
{
    private static ObservableCollection<ItemListeVM<EnumTypeModele>> InitialiserListeTypeModele(Modele modele)
    {
        EnumTypeModele[] types = modele is ModeleFichier
            ? new[] { EnumTypeModele.Simple, EnumTypeModele.Excel, EnumTypeModele.Texte, EnumTypeModele.WebService }
            : new EnumTypeModele[0];
        return new ObservableCollection<ItemListeVM<EnumTypeModele>>(types.Union(new[] { modele.GetTypeModele() })
            .Select(type => new ItemListeVM<EnumTypeModele>(type, () => type.GetLibelle())));
    }

    private NomFichierValide GetRegleModeleNonVide() => _nomFichierValide;

    private bool CanCreer() => Regles.All(regle => regle.IsRespected);

    private void Creer() => WindowManager.CloseWindow(this, true, true);

    private void Annuler() => WindowManager.CloseWindow(this, false, true);
}
