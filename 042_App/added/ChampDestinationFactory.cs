using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;

namespace MyData.RUI.VueModele
{
    /// <summary>
    /// The view model of a field inside a destination group: a group for a group, a destination field otherwise,
    /// attached to its parent group.
    /// </summary>
    internal static class ChampDestinationFactory
    {
        internal static ChampBaseDestinationBaseVM Fabrique(ChampBase champ, ChampGroupeDestinationVM parent, ConstructionModeleVM constructionModele, ISelecteur selecteur, IGestionnaireChamp gestionnaireChamp, Projet projet)
        {
            ChampBaseDestinationBaseVM fille = champ is ChampGroupe groupe
                ? new ChampGroupeDestinationVM(groupe, constructionModele, selecteur, gestionnaireChamp, projet)
                : new ChampDestinationVM((Champ)champ, constructionModele, selecteur, gestionnaireChamp, projet);
            fille.SetParent(parent);
            return fille;
        }
    }

    /// <summary>
    /// The candidates to replace an obsolete element: a group of candidates for a group, a candidate field otherwise,
    /// the obsolete element itself left out.
    /// </summary>
    internal static class ChampSubstitutionFactory
    {
        internal static ChampSubstitutionBaseVM? Factory(ChampBase champ, ChampSubstitutionGroupeVM parent, ISelecteur selecteur, IElementObsolete element)
        {
            ChampSubstitutionBaseVM? fille = champ switch
            {
                ChampGroupe groupe => new ChampSubstitutionGroupeVM(groupe, selecteur, element),
                Champ candidat when !ReferenceEquals(candidat, element) => new App.Views.FieldSubstitutionVM(candidat, selecteur),
                _ => null,
            };
            fille?.SetParent(parent);
            return fille;
        }
    }
}
