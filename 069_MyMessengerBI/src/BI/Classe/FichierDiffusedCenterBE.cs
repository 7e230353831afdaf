/*
 * Extends the diffused-file settings with version data: a version label, a count of updates to
 * keep and a version description. Each persistence and copy method runs the base version first and
 * then handles these three fields. The constructor relies on the base constructor calling
 * Initialiser, which dispatches to this override. A plain FichierDiffused can be copied in, and
 * then only the shared fields are taken.
 */
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyMessenger.BI.BI.Classe;

/// <summary>
/// CopyAccepteBase names FichierDiffused, matching Copy, which accepts a base-class source.
/// </summary>
[ClasseAutomatized(Cle = "File", CopyAccepteBase = typeof(FichierDiffused))]
public sealed class FichierDiffusedCenterBE : FichierDiffused
{
    #region Constructeur

    /// <summary>
    /// Empty because the base constructor already calls the virtual Initialiser, which reaches the
    /// override and sets the version defaults.
    /// </summary>
    public FichierDiffusedCenterBE()
    {
    }

    #endregion Constructeur

    #region Propriété

    /// <summary>
    /// Le numéro de version de la génération
    /// </summary>
    [ProprieteAutomatized(Cle = "VersionNumber", ValeurParDefaut = "Version 1", IsToujoursEnregistrer = true)]
    public string? NumeroVersion { get; set; }

    /// <summary>
    /// Le nombre de mise à jour à conserver
    /// </summary>
    [ProprieteAutomatized(Cle = "UpdatesKept", ValeurParDefaut = 100)]
    public int NombreMisesAJourConserved { get; set; }

    /// <summary>
    /// La description associée à cette version, lorsque la mise à jour est faite
    /// </summary>
    [ProprieteAutomatized(Cle = "DescriptionVersion", IsAvecRetourChariot = true, ValeurParDefaut = null)]
    public string? DescriptionVersion { get; set; }

    #endregion Propriété

    #region Methodes impléments

    public override ICopyable CreerInstance()
    {
        return new FichierDiffusedCenterBE();
    }

    public override RetourAvecListErreur Charger(GroupePersistantDico? groupe,EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        var retour = new RetourAvecListErreur();
        // base.Charger first calls Initialiser, so the version fields are reset to their defaults
        // before being read. On failure the base result is returned and the fields stay at those
        // defaults.
        var r = base.Charger(groupe, args, isChargerDepuisGray);
        if (!r.IsOperationReussie)
        {
            return r;
        }
        NumeroVersion = groupe.GetProprieteAndRemove<string>("VersionNumber", null, "Version 1");
        NombreMisesAJourConserved = groupe.GetProprieteAndRemove<int>("UpdatesKept", null, 100);
        // The description goes through OterDiese on load and AjouterDiese on save, so the two
        // helpers are applied as a pair.
        DescriptionVersion = StringHelper.OterDiese(groupe.GetProprieteAndRemove<string>("DescriptionVersion"));
        return retour;
    }

    public override void Enregistrer(GroupePersistantDico? groupe, EnumEnregistrerArgs args)
    {
        base.Enregistrer(groupe, args);
        groupe.AjouterValeur(NumeroVersion, "VersionNumber");
        // Only UpdatesKept gets a default argument here; VersionNumber is saved without one.
        groupe.AjouterValeur(NombreMisesAJourConserved, "UpdatesKept", 100);
        groupe.AjouterValeur(StringHelper.AjouterDiese(DescriptionVersion), "DescriptionVersion");
    }

    public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
        // base.Copy already throws for anything that is not a FichierDiffused. So when the cast
        // below fails, the source is a plain FichierDiffused, the method returns, and the version
        // fields keep their current values.
        base.Copy(elementACopier, copyArgs);
        var elementFichierDiffusionCenterBE = elementACopier as FichierDiffusedCenterBE;
        if (elementFichierDiffusionCenterBE == null)
        {
            if (elementACopier is FichierDiffused != false)
            {
                return;
            }
            throw new InterneException("! Impossible, l'élément AE doit être de type " + elementACopier.GetType() + " autorisé pour " + GetType());
        }
        NumeroVersion = elementFichierDiffusionCenterBE.NumeroVersion;
        NombreMisesAJourConserved = elementFichierDiffusionCenterBE.NombreMisesAJourConserved;
        DescriptionVersion = elementFichierDiffusionCenterBE.DescriptionVersion;
    }
    #endregion Methodes impléments

    #region Méthodes redéfinissables

    /// <summary>
    /// Called at construction and by base.Charger. It sets the same defaults ("Version 1", 100, no
    /// description) that Charger uses as fallbacks.
    /// </summary>
    protected override void Initialiser()
    {
        base.Initialiser();
        NumeroVersion = "Version 1";
        NombreMisesAJourConserved = 100;
        DescriptionVersion = null;
    }
    #endregion Méthodes redéfinissables
    
    #region Implémentation de l'interface

    public override string Cle => "File";
    #endregion Implémentation de l'interface
}
