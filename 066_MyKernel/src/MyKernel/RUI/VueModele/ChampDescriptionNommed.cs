/*
 * Pairs a display name with a readable description for a field, where the description is the
 * field's formula translated from identifiers into names.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Moteur;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.RUI.VueModele.Interface;

namespace MyKernel.RUI.VueModele
{
  public class ChampDescriptionNommed : IDescriptionNommed
  {
    private readonly string _nom;
    private readonly string _description;

    internal ChampDescriptionNommed(Champ champ, ContainerGenerateurIdentifiantChamp generateur, IReadOnlyTableCorrespondanceOwner tableCorrespondanceOwner, string nom)
    {
      _nom = nom;
      // An empty original formula text gives a null description; otherwise the formula is
      // translated in the identifier-to-name direction using the correspondence table.
      _description = champ.TexteFormule.TexteOrigine == string.Empty ? null
        : MoteurTraductionChampFormule.TraduireIdentifiantEtNom(champ.TexteFormule, generateur, EnumSensTraductionChamp.IdentifiantVersNom, tableCorrespondanceOwner);
    }

    /// <summary>
    /// Builds the name by wrapping the translated identifier in a leading and trailing C, so a
    /// translated name Prix becomes CPrixC.
    /// </summary>
    public ChampDescriptionNommed(Champ champ, ContainerGenerateurIdentifiantChamp generateur, IReadOnlyTableCorrespondanceOwner tableCorrespondanceOwner)
      : this(champ, generateur, tableCorrespondanceOwner, $"C{MoteurTraductionChampFormule.TraduireIdentifiantChampEnNom(champ.Identifiant, generateur)}C")
    {
    }

    /// <summary>
    /// Indique si l'élément est valide.
    /// Cette méthode est utilisé pour gérer les DescriptionNom invalide dans la ComboBoxNomFonctionsFormuleApercu
    /// </summary>
    public virtual bool IsOk()
    {
      // Pour cette implémentation, les champs sont toujours valides.
      return true;
    }

    public string Nom => _nom;

    public string Description => _description;
  }
}
