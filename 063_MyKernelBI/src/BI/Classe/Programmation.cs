/*
 * A named schedule that holds a list of programs together with a Frequence, error-email settings
 * and flags, and that reads and writes itself through keyed persistence groups. Command-line and
 * maintenance programs are stored inline with their type, and any other program is stored only by
 * identifier and looked up in the owning project when loading. Loading appends only programs whose
 * identifier is not already in the list. Enregistrer does not write the last-execution date;
 * CreateDerniereExecutionGroupe writes it into its own binary group.
 */
using glo = MyTranslation.FW.Traduction;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyFile.Data.Helper;
using GalroVik.FW.Interface;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MyKernel.BI.BI.Classe;

[ClasseAutomatized(Cle = "Programmation",
    HasPostCharger = true,
    HasPreEnregistrer = true,
    HasPostInitialiser = true,
    InitialiserAuCharger = false)]
public sealed partial class Programmation : INom, IInfoExtension, IIdentifiableModifiable, IIdentifiable, IChargerHeritable, IEnregistrable, ICopyable
{
    /// <summary>
    /// Starts at -1 and is read and written only through NiveauHeritageAEnregistrer.
    /// </summary>
    private int _niveauDheritage = -1;
    /// <summary>
    /// Set only by the public constructor, so instances made by CreerInstance hold no project.
    /// ChargerProgrammes uses it to look up programs that were saved by identifier.
    /// </summary>
    private readonly IProjetProgrammation _projet;

    #region Constructeur

    private Programmation()
    {
        InitialiserDansConstructeur();
    }
    public Programmation(string nom, IProjetProgrammation projet) : this()
    {
        this._projet = projet;
        Nom = nom;
        // Nom is assigned first because it is passed to the generator.
        Identifiant = GenerateurIdentifiant.GenererIdentifiant<IProgrammable>(projet, true, Nom);
    }

    #endregion

    #region IChargerHeritable

    public int NiveauHeritageAEnregistrer
    {
        get => _niveauDheritage;
        set => _niveauDheritage = value;
    }

    public void SetNiveauAEnregistrer(int niveau)
    {
        NiveauHeritageAEnregistrer = niveau;
    }

    /// <summary>
    /// Uses the constructor's reset, so Identifiant, DateDerniereExecution and an existing
    /// Frequence object are kept.
    /// </summary>
    public void InitialiserHeritable()
    {
        InitialiserDansConstructeur();
    }

    #endregion

    #region IIdentifiableInterne

    /// <summary>
    /// Explicit implementation, so the identifier can be changed only through an
    /// IIdentifiableModifiable reference.
    /// </summary>
    void IIdentifiableModifiable.SetIdentifiant(string identifiant)
    {
        Identifiant = identifiant;
    }

    #endregion

    #region IProgramation

    #region public

    [ProprieteAutomatized(Cle = "Name")]
    public string? Nom { get; set; }

    [ProprieteAutomatized(Cle = "ID", IsInitialiser = false)]
    public string? Identifiant { get; private set; }

    [ProprieteAutomatized(IsPersistant = false, ValeurParDefaut = false)]
    internal bool IsCharge { get; private set; }

    [ProprieteAutomatized(IsPersistant = false, ValeurParDefaut = "$new List<IProgrammable>()$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
    public List<IProgrammable> Programmes { get; set; }

    [ProprieteAutomatized(Cle = "Frequence",
                          ValeurParDefaut = "$new Frequence()$",
                          TypeDeCopie = EnumCasDeCopie.TypeDObjet,
                          ConditionEnregistrer = "null != Frequence",
                          IsInitialiser = false)]
    public Frequence Frequence { get; set; }

    [ProprieteAutomatized(Cle = "DateLastSending",
                          IsInitialiser = false,
                          ValeurParDefaut = null,
                          ConditionEnregistrer = "false")]
    public DateTime? DateDerniereExecution { get; set; }

    [ProprieteAutomatized(Cle = "StopIfError",
                          ValeurParDefaut = true)]
    public bool IsArretSiErreur { get; set; }

    [ProprieteAutomatized(Cle = "ErrorEmail",
                          TypeDeCopie = EnumCasDeCopie.TypeDObjet,
                          ValeurParDefaut = "$new EmailInformation()$")]
    public EmailInformation EmailErreur { get; set; }

    [ProprieteAutomatized(Cle = "IsPublic",
                          ValeurParDefaut = false)]
    public bool IsPublic { get; set; }

    [ProprieteAutomatized(Cle = "InfoExtension",
                          ValeurParDefaut = "$new InfoExtension()$",
                          TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
    public InfoExtension InfoExtension { get; private set; }

    /// <summary>
    /// Returns null unless the error email is to be sent. Otherwise it is the temporary folder
    /// combined with Nom; for example, Nom "Nightly" gives a file named Nightly in that folder.
    /// </summary>
    public string? CheminLogTempErreur => !EmailErreur.IsEmailAEnvoyer ? null
        : PathHelper.Combiner(PathHelper.GetDossierTemporaire(), Nom!);

    #endregion

    #region Membres internals

    /// <summary>
    /// The date is stored under rs_DateLastSending in its own rs_Enumerateur group and converted to
    /// binary. GroupePersistantBinaire.Empty is returned when no execution date is set.
    /// </summary>
    internal GroupePersistantBinaire CreateDerniereExecutionGroupe()
    {
        if (DateDerniereExecution != null)
        {
            var result = new GroupePersistantDico(MyPersistance.FW.MyPersistance.rs_Enumerateur);
            result.AjouterValeur(DateDerniereExecution.Value, MyPersistance.FW.MyPersistance.rs_DateLastSending);
            return result.ToGroupePersistantBinaire();
        }

        return GroupePersistantBinaire.Empty;
    }

    #endregion

    #region Public

    public void DechargerProgrammation()
    {
        IsCharge = false;
    }

    /// <summary>
    /// Sets a private weekly schedule that starts today and runs on Saturday only, then appends a
    /// log-cleaning maintenance program. Calling it twice appends a second one.
    /// </summary>
    public void GenererProgrammationMaintenance()
    {
        IsPublic = false;
        Frequence.IsRecurrenceActive = true;
        Frequence.DateDebut = DateTime.Now.Date;
        Frequence.FrequenceType = EnumFrequenceMAJ.Hebdomadaire;
        Frequence.RecurrenceHebdomadaire = new List<DayOfWeek>{DayOfWeek.Saturday};

        var prog = new ProgrammeMaintenance
        {
            Nom = Traduction.rs_NettoyageFichierLogs,
        };
        Programmes.Add(prog);
    }

    /// <summary>
    /// Regenerates the identifier when forced or when it is empty, as the generator's prefix plus
    /// "_" plus a new GUID; for example, prefix "P" gives "P_" followed by the 36-character GUID.
    /// </summary>
    public void GenererEtModifierIdProgrammation(IGenerateurIdentifiant<Programmation> generateur, bool isForcer)
    {
        if (isForcer || string.IsNullOrEmpty(Identifiant))
        {
            GenerateurIdentifiant.ModifierId(generateur, this, generateur.GetPrefixeIdentifiant(this) + "_" + Guid.NewGuid());
        }
    }

    #endregion

    #region Private

    private RetourAvecListErreur ChargerProgrammes(GroupePersistantDico groupeProg, EnumEnregistrerArgs args)
    {
        //Ne pas nettoyer les programmes.
        if (groupeProg.GetGroupeListAndRemove(MyPersistance.FW.MyPersistance.rs_Programmes) is { } groupeListProgramme
            && groupeListProgramme.Any())
        {
            // Only dictionary entries are handled, and other entry kinds are skipped.
            foreach (var groupe in groupeListProgramme.OfType<GroupePersistantDico>())
            {
                var identifiant = groupe.GetPropriete(MyPersistance.FW.MyPersistance.rs_ID);
                // Entries without an identifier are ignored.
                if (identifiant is not null)
                {
                    // Skipping identifiers already in the list keeps a repeated load from
                    // duplicating programs.
                    if (!Programmes.Any(programme => programme.Identifiant == identifiant))
                    {
                        // The project is tried first, which resolves the entries that
                        // EnregistrerProgrammes saved as an identifier only.
                        var programme = _projet.GetByIdentifiant(identifiant, null);

                        if (programme is not null)
                        {
                            Programmes.Add(programme);
                        }
                        else
                        {
                            // An entry with no stored type is treated as a command line.
                            var typeProgramme = groupe.GetProprieteAndRemove(MyPersistance.FW.MyPersistance.rs_TypeProgramme, EnumTypeProgramme.LigneCommande);
                            if (typeProgramme == EnumTypeProgramme.Maintenance)
                            {
                                var prog = new ProgrammeMaintenance();
                                prog.Charger(groupe, EnumEnregistrerArgs.Projet, false);
                                Programmes.Add(prog);
                            }
                            else
                            {
                                var prog = new LigneCommande();
                                prog.Charger(groupe, EnumEnregistrerArgs.Projet, false);
                                // A command line whose Commande is empty after loading is dropped.
                                if (!string.IsNullOrEmpty(prog.Commande))
                                {
                                    Programmes.Add(prog);
                                }
                            }
                        }
                    }
                }
            }
        }

        if (groupeProg.Contains(MyPersistance.FW.MyPersistance.rs_IsPublic))
        {
            IsPublic = groupeProg.GetProprieteAndRemove<bool>(MyPersistance.FW.MyPersistance.rs_IsPublic);
        }

        return new RetourAvecListErreur();
    }

    private void EnregistrerProgrammes(GroupePersistantDico groupeProgramme, EnumEnregistrerArgs args)
    {
        // An empty list writes no group at all, and ChargerProgrammes then finds nothing and
        // leaves Programmes as it is.
        if (Programmes.Any())
        {
            var groupeListProgramme = new GroupePersistantList(MyPersistance.FW.MyPersistance.rs_Programmes, Programmes.Count);
            foreach (var p in Programmes)
            {
                var groupeProg = new GroupePersistantDico(MyPersistance.FW.MyPersistance.rs_Enumerateur);
                // Any program that is neither a command line nor a maintenance job is saved by
                // reference, as its identifier alone.
                if (!p.TypeProgramme.IsIn(EnumTypeProgramme.LigneCommande, EnumTypeProgramme.Maintenance))
                {
                    groupeProg.AjouterValeur(p.Identifiant, MyPersistance.FW.MyPersistance.rs_ID);
                }
                else
                {
                    // Written in the entry itself, where ChargerProgrammes reads the id and the program back.
                    p.Enregistrer(groupeProg, args);
                    // The type is added after the program's own values, so that ChargerProgrammes
                    // can choose between ProgrammeMaintenance and LigneCommande.
                    groupeProg.AjouterValeur(p.TypeProgramme, MyPersistance.FW.MyPersistance.rs_TypeProgramme);
                }
                groupeListProgramme.Add(groupeProg);
            }
            groupeProgramme.Add(groupeListProgramme);
        }
    }

    /// <summary>
    /// Resets most state but leaves Identifiant and DateDerniereExecution untouched, and creates a
    /// Frequence only when none exists yet.
    /// </summary>
    private void InitialiserDansConstructeur()
    {
        Nom = null;
        IsCharge = false;
        Programmes = new List<IProgrammable>();
        IsArretSiErreur = true;
        EmailErreur = new EmailInformation();
        IsPublic = false;
        InfoExtension = new InfoExtension();

        InitialiserDansConstructeurInternal();
    }

    private void InitialiserDansConstructeurInternal()
    {
        // The default email is switched off on every initialisation, after EmailErreur has been
        // replaced.
        EmailErreur.IsUtiliserEmailParDefaut = false;
        if (Frequence == null)
        {
            Frequence = new Frequence();
        }
    }

    public ICopyable CreerInstance()
    {
        return new Programmation();
    }

    /// <summary>
    /// Values are read into the existing state without a reset first. Frequence, EmailErreur and
    /// InfoExtension are loaded into the objects that already exist, so those objects must be set,
    /// which initialisation ensures.
    /// </summary>
    public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        var result = new RetourAvecListErreur();
        Nom = groupe.GetProprieteAndRemove(MyPersistance.FW.MyPersistance.rs_Name);
        Identifiant = groupe.GetProprieteAndRemove(MyPersistance.FW.MyPersistance.rs_ID);

        groupe.ChargerIEnregistrable(isChargerDepuisGray, args, Frequence, MyPersistance.FW.MyPersistance.rs_Frequence);
        DateDerniereExecution = groupe.GetProprieteDateTimeAndRemove(MyPersistance.FW.MyPersistance.rs_DateLastSending);
        IsArretSiErreur = groupe.GetProprieteAndRemove<bool>(MyPersistance.FW.MyPersistance.rs_StopIfError, null, true);
        groupe.ChargerIEnregistrable(isChargerDepuisGray, args, EmailErreur, MyPersistance.FW.MyPersistance.rs_ErrorEmail);
        IsPublic = groupe.GetProprieteAndRemove<bool>(MyPersistance.FW.MyPersistance.rs_IsPublic, null, false);
        groupe.ChargerIEnregistrable(isChargerDepuisGray, args, InfoExtension, MyPersistance.FW.MyPersistance.rs_InfoExtension);
        // Programs are loaded last and appended to whatever Programmes already holds.
        var resultChargeComposanat = ChargerProgrammes(groupe, args);
        // Entries from the program load are merged only when that load reports a failure.
        if (!resultChargeComposanat.IsOperationReussie)
        {
            result.AddRange(resultChargeComposanat);
        }

        return result;
    }

    /// <summary>
    /// Programs are written first, then the scalar values. Frequence is skipped when it is null,
    /// and DateDerniereExecution is never written here.
    /// </summary>
    public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
        EnregistrerProgrammes(groupe, args);
        groupe.AjouterValeur(Nom, MyPersistance.FW.MyPersistance.rs_Name);
        groupe.AjouterValeur(Identifiant, MyPersistance.FW.MyPersistance.rs_ID);
        if (Frequence != null)
        {
            groupe.AjouterIEnregistrable(args, Frequence, false, MyPersistance.FW.MyPersistance.rs_Frequence);
        }
        groupe.AjouterValeur(IsArretSiErreur, MyPersistance.FW.MyPersistance.rs_StopIfError, true);
        groupe.AjouterIEnregistrable(args, EmailErreur, false, MyPersistance.FW.MyPersistance.rs_ErrorEmail);
        groupe.AjouterValeur(IsPublic, MyPersistance.FW.MyPersistance.rs_IsPublic, false);
        groupe.AjouterIEnregistrable(args, InfoExtension, false, MyPersistance.FW.MyPersistance.rs_InfoExtension);
    }

    /// <summary>
    /// The sub-objects are copied into the existing instances rather than swapped by reference, and
    /// Programmes is handled through Cloneur.CopyList. The project and the inheritance level are
    /// not copied.
    /// </summary>
    public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
        if (elementACopier is not Programmation programmation)
        {
            throw new InterneException(glo.rs_Source + elementACopier.GetType() + glo.rs_CibleEst + GetType());
        }

        Nom = programmation.Nom;
        Identifiant = programmation.Identifiant;
        IsCharge = programmation.IsCharge;
        Cloneur.CopyList(Programmes, programmation.Programmes, copyArgs);
        Frequence.Copy(programmation.Frequence, copyArgs);
        DateDerniereExecution = programmation.DateDerniereExecution;
        IsArretSiErreur = programmation.IsArretSiErreur;
        EmailErreur.Copy(programmation.EmailErreur, copyArgs);
        IsPublic = programmation.IsPublic;
        InfoExtension.Copy(programmation.InfoExtension, copyArgs);
    }

    #endregion

    #endregion
    public string Cle => MyPersistance.FW.MyPersistance.rs_CleProgrammation;
}
