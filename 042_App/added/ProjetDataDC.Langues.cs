using System.Linq;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;

namespace MyData.RUI.VueModele;

/// <summary>
/// The project's data shown in one of its translation languages.
/// </summary>
public sealed partial class ProjetDataDC
{
    /// <summary>
    /// Every translatable name of the project (its items, their fields) takes its translation in the language, read from
    /// its name before translation, which is kept; the tree shows the names again.
    /// </summary>
    private void ChangerLangueProjet(TraductionLangue langue)
    {
        var internationalisation = ((Projet)ObjetBinded).InternationalisationProjet;
        var elements = ObjetBinded.EnumererArbreItemProjet().OfType<INomTraduisible>()
            .Concat(ObjetBinded.GetModeles().SelectMany(m => ChampHelper.EnumererArbreChamp(m.ChampDestinations)).OfType<INomTraduisible>());
        foreach (INomTraduisible element in elements.ToList())
        {
            if (string.IsNullOrEmpty(element.NomAvantTraduction))
                element.NomAvantTraduction = element.Nom;
            element.Nom = internationalisation.GetTraduction(langue.Identifiant, element.NomAvantTraduction, element.NomAvantTraduction);
        }

        OnPropertyChanged(ListePropertyName);
    }
}
