/*
 * Holds the settings of one file to diffuse: its source, file name, destination and previous-file
 * paths, update and format choices, CSV delimiters and regional options. Initialiser sets the
 * defaults and runs both in the constructor and at the start of Charger, so any key absent from
 * the persisted group leaves its default. Charger and Enregistrer map each property to a key of a
 * GroupePersistantDico, and the MyPath and OptionRegionale objects are handled as nested entries.
 * Charger ends with ChargerIdDestinataire, which reads string-form paths and the TransferToSender
 * flag. Copy takes every persisted field from another instance.
 */
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyFile.Data.Helper;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyMessenger.BI.BI.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTableur.FW.FW.MyEnum;

namespace MyMessenger.BI.BI.Classe;

/// <summary>
/// The attribute key is the same value returned by the Cle property.
/// </summary>
[ClasseAutomatized(Cle = "File", HasPostCharger = true)]
public class FichierDiffused : ICopyable, IEnregistrable
{
    #region Constructeur

    public FichierDiffused()
    {
        // Initialiser must run here because Destination, PathAncienFichier and OptionRegionale are
        // created only there, and Copy writes into those existing instances instead of replacing
        // them.
        Initialiser();
    }

    #endregion Constructeur

    #region Propriété

    [ProprieteAutomatized(Cle = "Source", ValeurParDefaut = null)]
    public string? Source { get; set; }

    [ProprieteAutomatized(Cle = "FileName", ValeurParDefaut = "$EnumVariables.FileName.GetLibelle()$")]
    public string? NomDuFichier { get; set; }

    [ProprieteAutomatized(Cle = "MyFilePathDestination", ValeurParDefaut = "$new MyPath()$",
        TypeDeCopie = EnumCasDeCopie.TypeDObjet, OrdreEnregistrer = -4)]
    public MyPath Destination { get; set; }

    [ProprieteAutomatized(Cle = "FileData", ValeurParDefaut = EnumDonneeFichier.SansMiseAJour)]
    public EnumDonneeFichier DonneeDuFichier { get; set; }

    [ProprieteAutomatized(Cle = "Format", ValeurParDefaut = EnumFormat.Resultat)]
    public EnumFormat Format { get; set; }

    [ProprieteAutomatized(Cle = "ExistFile", ValeurParDefaut = EnumFichierExistant.Ecraser)]
    public EnumFichierExistant GestionFichierExistant { get; set; }

    [ProprieteAutomatized(Cle = "MyPathAncienFichier", ValeurParDefaut = "$new MyPath()$",
        TypeDeCopie = EnumCasDeCopie.TypeDObjet, OrdreEnregistrer = -4)]
    public MyPath PathAncienFichier { get; set; }

    /// <summary>
    /// ConditionCharger is false and Charger never reads IsRemoveComments. The value is loaded by
    /// ChargerIdDestinataire from TransferToSender, which is the key Enregistrer writes it under.
    /// </summary>
    [ProprieteAutomatized(Cle = "IsRemoveComments", ValeurParDefaut = true, ConditionCharger = "false",
        IsToujoursEnregistrer = true)]
    public bool IsSupprimerCommentairesTelbeZa { get; set; }

    [ProprieteAutomatized(Cle = "IsCarbonCopySender", ValeurParDefaut = true, IsToujoursEnregistrer = true)]
    public bool IsEnvoiCopieExpediteur { get; set; }

    [ProprieteAutomatized(Cle = "IsUpdatePivotTable", ValeurParDefaut = true)]
    public bool IsActualiserTcd { get; set; }

    [ProprieteAutomatized(Cle = "CSVSeparator", ValeurParDefaut = ";")]
    public string DelimiteurCSV { get; set; }

    [ProprieteAutomatized(Cle = "TextSeparator", ValeurParDefaut = "\"")]
    public string DelimiteurTexte { get; set; }

    [ProprieteAutomatized(Cle = "CultureOption", ValeurParDefaut = "$new OptionRegionale()$",
        TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
    public OptionRegionale OptionRegionale { get; private set; }

    /// <summary>
    /// Cette propriété permet de savoir le nombre d'élements obsolets qui ont été trouvés dans le rapport.
    /// </summary>
    public int NombreElementsObsoletes { get; set; }

    #endregion Propriété

    #region Methodes internes

    /// <summary>
    /// Runs last in Charger and handles two kinds of entry: the flag stored under TransferToSender
    /// and paths saved as plain strings. It adds no errors of its own to the result.
    /// </summary>
    private RetourAvecListErreur ChargerIdDestinataire(GroupePersistantDico g)
    {
        var retour = new RetourAvecListErreur();
        // When TransferToSender is absent, the flag becomes false, not the true set by
        // Initialiser, so a group saved without this key loads with the option off.
        if (g.Contains("TransferToSender"))
        {
            IsSupprimerCommentairesTelbeZa = g.GetProprieteAndRemove("TransferToSender", null, true);
        }
        else
        {
            IsSupprimerCommentairesTelbeZa = false;
        }
        // If a non-empty string is found under the two keys passed here, it is parsed into the
        // MyPath that Charger has already loaded. An empty or missing value leaves Destination as
        // it is.
        var sauvegardePathDestination = g.GetProprieteAndRemove("MyFilePathDestination", "MyFilePathDestination", string.Empty);
        if (!string.IsNullOrEmpty(sauvegardePathDestination))
        {
            Destination.StringToPath(sauvegardePathDestination);
        }
        // Handles the previous-file path the same way, read with the keys MyPathAncienFichier and
        // PathAncienFichier.
        var sauvegardePathAncien = g.GetProprieteAndRemove("MyPathAncienFichier", "PathAncienFichier", string.Empty);
        if (!string.IsNullOrEmpty(sauvegardePathAncien))
        {
            PathAncienFichier.StringToPath(sauvegardePathAncien);
        }
        return retour;
    }

    #endregion Methodes internes

    #region Methodes

    /// <summary>
    /// Permet de savoir si le fichier source doit être transférer ou si il est déjà dans le projet.
    /// </summary>
    public bool IsUploadDansProjet()
    {
        return IsUploadDansProjet(Source!);
    }

    public static bool IsUploadDansProjet(string path)
    {
        // Returns the negation of PathHelper.IsCheminAbsolu, so a path that helper reports as
        // absolute gives false and any other path gives true.
        return !PathHelper.IsCheminAbsolu(path);
    }

    #endregion Methodes

    #region Methodes impléments

    /// <summary>
    /// Returns a fresh instance holding the defaults. The subclass overrides it to return its own
    /// type.
    /// </summary>
    public virtual ICopyable CreerInstance()
    {
        return new FichierDiffused();
    }

    public virtual RetourAvecListErreur Charger(GroupePersistantDico? groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        // Resets every field first, so values from an earlier load never survive and missing keys
        // fall back to defaults. In a subclass this call reaches the overriding Initialiser.
        Initialiser();
        var retour = new RetourAvecListErreur();
        Source = groupe.GetProprieteAndRemove<string>("Source");
        NomDuFichier = groupe.GetProprieteAndRemove("FileName", null, EnumVariablesHelper.GetLibelle(EnumVariables.FileName));
        // Destination is loaded as a nested entry into the MyPath instance that Initialiser has
        // just created.
        groupe.ChargerIEnregistrable(isChargerDepuisGray, args, Destination, "MyFilePathDestination");
        DonneeDuFichier = groupe.GetProprieteAndRemove("FileData", null, EnumDonneeFichier.SansMiseAJour);
        Format = groupe.GetProprieteAndRemove("Format", null, EnumFormat.Resultat)!;
        GestionFichierExistant = groupe.GetProprieteAndRemove("ExistFile", null, EnumFichierExistant.Ecraser)!;
        groupe.ChargerIEnregistrable(isChargerDepuisGray, args, PathAncienFichier, "MyPathAncienFichier");
        IsEnvoiCopieExpediteur = groupe.GetProprieteAndRemove("IsCarbonCopySender", null, true);
        IsActualiserTcd = groupe.GetProprieteAndRemove("IsUpdatePivotTable", null, true);
        DelimiteurCSV = groupe.GetProprieteAndRemove("CSVSeparator", null, ";")!;
        DelimiteurTexte = groupe.GetProprieteAndRemove("TextSeparator", null, "\"")!;
        groupe.ChargerIEnregistrable(isChargerDepuisGray, args, OptionRegionale, "CultureOption");
        // Runs after the nested loads, so a string-form path found here replaces the nested one.
        // Any errors it reports are added to the result.
        var r = ChargerIdDestinataire(groupe);
        if (!r.IsOperationReussie)
        {
            retour.AddRange(r);
        }
        return retour;
    }

    public virtual void Enregistrer(GroupePersistantDico? groupe, EnumEnregistrerArgs args)
    {
        // The two MyPath entries are written before the scalar values. Where a third argument is
        // given below, it equals the fallback Charger uses for that key.
        groupe.AjouterIEnregistrable(args, Destination, false, "MyFilePathDestination");
        groupe.AjouterIEnregistrable(args, PathAncienFichier, false, "MyPathAncienFichier");
        groupe.AjouterValeur(Source, "Source");
        groupe.AjouterValeur(NomDuFichier, "FileName", EnumVariablesHelper.GetLibelle(EnumVariables.FileName));
        groupe.AjouterValeur(DonneeDuFichier, "FileData", EnumDonneeFichier.SansMiseAJour);
        groupe.AjouterValeur(Format, "Format", EnumFormat.Resultat);
        groupe.AjouterValeur(GestionFichierExistant, "ExistFile", EnumFichierExistant.Ecraser);
        // Saved under TransferToSender, the key that ChargerIdDestinataire reads back.
        // IsRemoveComments is never written here.
        groupe.AjouterValeur(IsSupprimerCommentairesTelbeZa, "TransferToSender");
        groupe.AjouterValeur(IsEnvoiCopieExpediteur, "IsCarbonCopySender");
        groupe.AjouterValeur(IsActualiserTcd, "IsUpdatePivotTable", true);
        groupe.AjouterValeur(DelimiteurCSV, "CSVSeparator", ";");
        groupe.AjouterValeur(DelimiteurTexte, "TextSeparator", "\"");
        groupe.AjouterIEnregistrable(args, OptionRegionale, false, "CultureOption");
    }

    public virtual void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
        // Accepts any FichierDiffused, including subclasses, and throws InterneException for
        // anything else. The nested objects are copied through their own Copy into this instance's
        // MyPath and OptionRegionale objects, so no reference is shared with the source.
        var elementFichierDiffusion = elementACopier as FichierDiffused;
        if (elementFichierDiffusion == null)
        {
            throw new InterneException("! Impossible, l'élément AE doit être de type " + elementACopier.GetType() +
                                       " autorisé pour " + GetType());
        }
        // NombreElementsObsoletes is not among the copied fields, so it keeps this instance's
        // value. It is also not loaded, saved or reset in this class.
        Source = elementFichierDiffusion.Source;
        NomDuFichier = elementFichierDiffusion.NomDuFichier;
        Destination.Copy(elementFichierDiffusion.Destination, copyArgs);
        DonneeDuFichier = elementFichierDiffusion.DonneeDuFichier;
        Format = elementFichierDiffusion.Format;
        GestionFichierExistant = elementFichierDiffusion.GestionFichierExistant;
        PathAncienFichier.Copy(elementFichierDiffusion.PathAncienFichier, copyArgs);
        IsSupprimerCommentairesTelbeZa = elementFichierDiffusion.IsSupprimerCommentairesTelbeZa;
        IsEnvoiCopieExpediteur = elementFichierDiffusion.IsEnvoiCopieExpediteur;
        IsActualiserTcd = elementFichierDiffusion.IsActualiserTcd;
        DelimiteurCSV = elementFichierDiffusion.DelimiteurCSV;
        DelimiteurTexte = elementFichierDiffusion.DelimiteurTexte;
        OptionRegionale.Copy(elementFichierDiffusion.OptionRegionale, copyArgs);
    }

    #endregion Methodes impléments

    #region Methodes redéfinissable

    /// <summary>
    /// It is virtual and called from the constructor, so a subclass override runs before that
    /// subclass's constructor body.
    /// </summary>
    protected virtual void Initialiser()
    {
        Source = null;
        NomDuFichier = EnumVariablesHelper.GetLibelle(EnumVariables.FileName);
        Destination = new MyPath();
        DonneeDuFichier = EnumDonneeFichier.SansMiseAJour;
        Format = default;
        GestionFichierExistant = EnumFichierExistant.Ecraser;
        PathAncienFichier = new MyPath();
        IsSupprimerCommentairesTelbeZa = true;
        IsEnvoiCopieExpediteur = true;
        IsActualiserTcd = true;
        DelimiteurCSV = ";";
        DelimiteurTexte = "\"";
        OptionRegionale = new OptionRegionale();
    }

    #endregion Methodes redéfinissable

    #region Implémentation de l'interface

    /// <summary>
    /// The CenterBE subclass returns the same key.
    /// </summary>
    public virtual string Cle => "File";
    #endregion Implémentation de l'interface
}
