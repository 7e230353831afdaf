/*
 * Carries one format detail: a colour string and where that colour is applied. It loads, saves and
 * copies those two values. Initialiser, Charger and Enregistrer each repeat the same defaults,
 * BICE.Default.Couleur and CouleurFond, so a change to one default has to be made in all three
 * places.
 */
namespace VelmeRex.BI.Classe.DTO;

using VelmeRex.BI.Classe.DTO.Enum;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using BICE = VelmeRex.BI.Constante.Gray.MiseEnForme.BIConstanteMiseEnFormeDetailKPIGrayDataContract;

/// <summary>
/// Classe qui contient les propriétés propre au détail de mise en forme du kpi.
/// </summary>
[ClasseAutomatizedAttribute(Cle = "MiseEnFormeDetail")]
[DataContract]
public sealed class MiseEnFormeDetailDTO : ICopyable, IEnregistrable
{
    public MiseEnFormeDetailDTO()
    {
        Initialiser();
    }

    /// <summary>
    /// Couleur du style.
    /// </summary>
    [ProprieteAutomatized(Cle = "color", ValeurParDefaut = "#FFF", TypeDeCopie = default)]
    [DataMember(Name = "color")]
    public string Couleur { get; set; }

    /// <summary>
    /// Position de la couleur.
    /// </summary>
    [ProprieteAutomatized(Cle = "applyTo", ValeurParDefaut = EnumMiseEnFormeKPIDTO.CouleurFond)]
    [DataMember(Name = "applyTo")]
    public EnumMiseEnFormeKPIDTO ApplicationMiseEnForme { get; set; }

    /// <inheritdoc />
    public ICopyable CreerInstance()
    {
        return new MiseEnFormeDetailDTO();
    }

    /// <inheritdoc />
    public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        Initialiser();
        RetourAvecListErreur retourAvecListErreurs = new RetourAvecListErreur();
        // The defaultValue arguments repeat the values Initialiser has just set. The returned list
        // is always empty, since nothing is ever added to it.
        Couleur = groupe.GetProprieteAndRemove(nameof(Couleur), defaultValue: BICE.Default.Couleur);
        ApplicationMiseEnForme = groupe.GetProprieteAndRemove(nameof(ApplicationMiseEnForme), defaultValue: EnumMiseEnFormeKPIDTO.CouleurFond);
        return retourAvecListErreurs;
    }

    /// <inheritdoc />
    public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
        groupe.AjouterValeur(Couleur, nameof(Couleur), BICE.Default.Couleur);
        groupe.AjouterValeur(ApplicationMiseEnForme, nameof(ApplicationMiseEnForme), defaut: EnumMiseEnFormeKPIDTO.CouleurFond);
    }

    /// <inheritdoc />
    public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
        // Any ICopyable that is not a MiseEnFormeDetailDTO throws InterneException before either
        // field changes.
        if (elementACopier is not MiseEnFormeDetailDTO param)
        {
            throw new InterneException("L'élément à copier n'est pas de type : '" + elementACopier.GetType() + "' mais de type : '" + GetType() + "'");
        }

        // One value is an immutable string and the other an enum, so plain assignment leaves no
        // shared mutable state between the source and the copy.
        Couleur = param.Couleur;
        ApplicationMiseEnForme = param.ApplicationMiseEnForme;
    }

    private void Initialiser()
    {
        Couleur = BICE.Default.Couleur;
        ApplicationMiseEnForme = EnumMiseEnFormeKPIDTO.CouleurFond;
    }

    /// <inheritdoc />
    public string Cle
    {
        get { return BICE.Cle.GroupePersistantCle; }
    }
}
