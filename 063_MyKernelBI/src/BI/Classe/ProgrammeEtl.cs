/*
 * Describes an ETL program: its name, description, the identifiers of models to include and to
 * exclude, an execution mode and an extension block, plus run-time state (last execution date and
 * progress state) that is kept apart from the saved definition. Charger reads the definition keys
 * from a GroupePersistantDico and then calls Finir, which reads "ExecutionDate" and "State" from
 * the same group. Enregistrer writes the definition keys back but never the run-time state; that
 * state is packaged on its own by CreerGroupePourExecution. Both constructors and
 * InitialiserHeritable go through Initialiser, so the lists and InfoExtension exist before
 * Charger, Copy or the model checks use them.
 */
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Interface;
using MyKernel.BI.Attribut;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.Moteur.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;

namespace MyKernel.BI.BI.Classe;

/// <summary>
/// Représente l'description logique d'un traitement
/// Il représente un ensemble de dat_mod_transformer_request, d'requetes permettant de fabriquer une nouvelle
/// table de fait sur un channel_id donné(habituellement) à partir des données de la base de transformation.
/// </summary>
[ClasseAutomatized(Cle = "ETL", HasPostCharger = true, InitialiserAuCharger = false)]
public sealed class ProgrammeEtl :
    IProgrammable,
    INom,
    IEnregistrerHeritage,
    IIdentifiableModifiable,
    IChargerHeritable,
    IInfoExtension
{
    private string _identifiant;
    private bool _isCharged;
    private string _nom;
    private string _description;
    private List<string> _modelesACharger;
    private List<string> _modelesAEnlever;
    private DateTime? _dateDerniereExecution;
    private EnumEtatProgression _etat;
    private EnumParallelisation _typeExecution;
    private InfoExtension _infoExtension;
    /// <summary>
    /// Starts at -1; only the NiveauHeritageAEnregistrer setter and SetNiveauAEnregistrer change
    /// it.
    /// </summary>
    private int _niveauHeritageAEnregistrer = -1;

    #region Constructeur
    /// <summary>
    /// Constructeur de la classe Etl
    /// </summary>
    public ProgrammeEtl()
    {
        // Must run first: it creates the model lists and InfoExtension and sets the identifier to
        // empty, which the next line then replaces.
        Initialiser();

        // Each new instance gets its own "ETL_" plus GUID identifier, so GenererEtModifierIdETL
        // without isForcer leaves it unchanged.
        Identifiant = "ETL_" + System.Guid.NewGuid().ToString();
    }

    /// <summary>
    /// Chains to the default constructor, so the lists and a generated identifier exist before the
    /// name is set.
    /// </summary>
    public ProgrammeEtl(string nomETL) : this()
    {
        Nom = nomETL;
    }

    /// <inheritdoc />
    public void InitialiserHeritable()
    {
        // Unlike the constructor, this leaves the identifier empty and generates no new one; the
        // lists and InfoExtension are replaced by new empty ones.
        Initialiser();
    }
    #endregion
    #region Implementation of IProgrammable

    /// <see cref="IProgrammable.TypeProgramme" />
    public EnumTypeProgramme TypeProgramme => EnumTypeProgramme.ETL;
    #endregion

    #region Implementation of IEnregistrerHeritage

    public int NiveauHeritageAEnregistrer
    {
        get => _niveauHeritageAEnregistrer;
        set => _niveauHeritageAEnregistrer = value;
    }

    public void SetNiveauAEnregistrer(int niveau)
    {
        NiveauHeritageAEnregistrer = niveau;
    }
    #endregion

    #region Implementation of IIdentifiableModifiable
    /// <SUMMARY>
    ///Clé unique d'un dat_mod_transformer
    /// </SUMMARY>
    [ProprieteAutomatized(Cle = "ID", ValeurParDefaut = "")]
    public string Identifiant
    {
        get => _identifiant;
        private set => _identifiant = value;
    }

    /// <summary>
    /// The identifier setter is private, so outside this class only this explicit interface member,
    /// Charger and Copy replace it.
    /// </summary>
    void IIdentifiableModifiable.SetIdentifiant(string idVoulu)
    {
        Identifiant = idVoulu;
    }
    #endregion
    /// <SUMMARY>
    /// Informe s'il les dat_mod_transformer pour pouvoir générer les Data ont déjà été chargés ou non
    /// </SUMMARY>
    [ProprieteAutomatized(IsPersistant = false, ValeurParDefaut = false)]
    public bool IsCharged
    {
        // The getter is internal, so only this assembly can read the flag, while any caller can
        // set it; the attribute marks it as not saved.
        internal get => _isCharged;
        set => _isCharged = value;
    }

    /// <summary>
    /// Donne un nom à l'ETL
    /// </summary>
    [ProprieteAutomatized(Cle = "Name", ValeurParDefaut = "", ConditionEnregistrer = "args == EnumEnregistrerArgs.ExecutionTCPIP")]

    public string Nom
    {
        get => _nom;
        set => _nom = value;

    }

    /// <SUMMARY>
    ///Description de l'ETL
    /// </SUMMARY>
    [ProprieteAutomatized(Cle = "Description", IsAvecRetourChariot = true, ValeurParDefaut = null)]
    public string Description
    {
        get => _description;
        set => _description = value;

    }

    /// <SUMMARY>
    ///List des root_package_project
    /// contenant les root_package_project des data à charger
    /// </SUMMARY>
    [ProprieteAutomatized(Cle = "Model", TypeDeCopie = EnumCasDeCopie.ListeDeTypeDeBase,
        ConditionEnregistrer = "ModelesACharger.Any()", ValeurParDefaut = null)]
    public List<string> ModelesACharger
    { get => _modelesACharger;
        set => _modelesACharger = value;
    }

    /// <summary>
    /// Identifiers of excluded models, saved under "ModelsUnChecked" and only when the list has
    /// entries.
    /// </summary>
    [ProprieteAutomatized(Cle = "ModelsUnChecked", TypeDeCopie = EnumCasDeCopie.ListeDeTypeDeBase,
        ConditionEnregistrer = "ModelesAEnlever.Any()", ValeurParDefaut = null)]
    public List<string> ModelesAEnlever
    {
        get => _modelesAEnlever;
        set => _modelesAEnlever = value;
    }

    /// <summary>
    /// Matches on the model's Identifiant string with List.Contains, so the comparison is exact and
    /// case-sensitive.
    /// </summary>
    public bool IsModeleSelectionne(Modele modele) => ModelesACharger.Contains(modele.Identifiant);

    /// <summary>
    /// Checked independently of ModelesACharger; nothing here stops one identifier from being both
    /// selected and excluded.
    /// </summary>
    public bool IsModeleExclu(Modele modele) => ModelesAEnlever.Contains(modele.Identifiant);

    /// <summary>
    /// Date à la quelle l'etl a été éxecuté pour la dernière fois
    /// </summary>
    [ProprieteAutomatized(IsPersistant = false, IsInitialiser = false)]
    public DateTime? DateDerniereExecution
    { get => _dateDerniereExecution;
        set => _dateDerniereExecution = value;
    }

    /// <summary>
    /// Etat de la progression de l'etl
    ///</summary>
    [ProprieteAutomatized(IsPersistant = false, IsInitialiser = false, IsCopyable=false)]
    public EnumEtatProgression Etat
    { get => _etat;
        set => _etat = value;
    }

    /// <SUMMARY>
    /// La manière dont sera executé l'exécution
    /// </SUMMARY>
    [ProprieteAutomatized(Cle = "ExecutionMode", ValeurParDefaut = EnumParallelisation.Task)]
    public EnumParallelisation TypeExecution
    {
        get => _typeExecution;
        set => _typeExecution = value;

    }

    /// <summary>
    /// Renseigner des elements extensibles
    /// </summary>
    [ProprieteAutomatized(Cle = "InfoExtension", ValeurParDefaut = "$new InfoExtension()$"
        , TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
    public InfoExtension InfoExtension
    {
        get => _infoExtension;
        private set => _infoExtension = value;

    }

    /// <summary>
    /// Returns data only once a last execution date exists; an ETL that has never run yields
    /// GroupePersistantBinaire.Empty, whatever Etat holds.
    /// </summary>
    public GroupePersistantBinaire CreerGroupePourExecution()
    {
        if (DateDerniereExecution.HasValue)
        {
            // Uses the same "ExecutionDate" and "State" keys that Finir reads back.
            GroupePersistantDico groupeGenerateur = new GroupePersistantDico("ExecutionInfo");
            groupeGenerateur.AjouterValeur(DateDerniereExecution.Value, "ExecutionDate");
            groupeGenerateur.AjouterValeur(Etat, "State");
            return groupeGenerateur.ToGroupePersistantBinaire();
        }

        return GroupePersistantBinaire.Empty;
    }

    /// <summary>
    /// Permet d'attribuer le bon ID à l'etl , ce qui est indispensable à l'excecution de l'Etl via TCP/IP
    /// </summary>
    public void GenererEtModifierIdETL(IGenerateurIdentifiant<ProgrammeEtl> generateur, bool isForcer)
    {
        // Regenerates only when forced or when the identifier is null or empty, for example after
        // InitialiserHeritable has cleared it.
        if (isForcer || string.IsNullOrEmpty(Identifiant))
        {
            // The new identifier is the generator's prefix, then "_ETL_", then a GUID; a prefix
            // "P1" gives "P1_ETL_<guid>".
            GenerateurIdentifiant.ModifierId(generateur, this, 
                generateur.GetPrefixeIdentifiant(this) + "_ETL_" + System.Guid.NewGuid());
        }
    }

    /// <summary>
    /// Called last by Charger, so it reads the run-time keys from the same group after the
    /// definition keys have been taken out.
    /// </summary>
    private RetourAvecListErreur Finir(GroupePersistantDico groupe)
    {
        RetourAvecListErreur retour = new RetourAvecListErreur();
        #region Date de dernière execution
        DateDerniereExecution = groupe.GetProprieteDateTimeAndRemove("ExecutionDate");

        #endregion
        #region Etat de progression


        // Passes EnumEtatProgression.Inconnu as the fallback value for the "State" key.
        Etat = groupe.GetProprieteAndRemove("State", EnumEtatProgression.Inconnu);

        #endregion

        return retour;
    }


    #region Implémentation de ICopyable
    /// <see cref="ICopyable.CreerInstance" />
    public ICopyable CreerInstance()
    {
        // Returns a fresh instance with its own generated identifier; Copy then overwrites it with
        // the source's identifier.
        return new ProgrammeEtl();
    }
    #endregion
    #region Surcharge de IEnregistrable

    /// <SUMMARY>
    ///Récupères les variables au chargement
    /// </SUMMARY>

    /// <see cref="IChargerHeritable.Charger" />
    public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        RetourAvecListErreur retour = new RetourAvecListErreur();

        // Charger does not call Initialiser; the model lists are filled in place as the same list
        // objects, and InfoExtension is loaded into the existing instance.
        Identifiant = groupe.GetProprieteAndRemove("ID");
        Nom = groupe.GetProprieteAndRemove("Name");
        // Description is written through AjouterDiese in Enregistrer and read back through
        // OterDiese here, so the two calls must stay paired.
        Description = groupe.GetProprieteAndRemove("Description").OterDiese();
        groupe.FillIListAndRemove(ModelesACharger, "Model");
        groupe.FillIListAndRemove(ModelesAEnlever, "ModelsUnChecked");
        TypeExecution = groupe.GetProprieteAndRemove("ExecutionMode",EnumParallelisation.Task);
        groupe.ChargerIEnregistrable(isChargerDepuisGray, args, InfoExtension);

        // Errors from Finir are added to the result only when Finir reports that it failed.
        RetourAvecListErreur retourFinir = Finir(groupe);
        if (!retourFinir.IsOperationReussie)
        {
            retour.AddRange(retourFinir);
        }

        return retour;
    }
    /// <see cref="IEnregistrerHeritage.Enregistrer" />
    public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
        #region Identifiant

        groupe.AjouterValeur(Identifiant, "ID");

        #endregion
        #region Nom

        // Name is written only for TCP/IP execution, matching ConditionEnregistrer on Nom; a group
        // saved in any other mode carries no "Name" key.
        if (args == EnumEnregistrerArgs.ExecutionTCPIP)
        {
            groupe.AjouterValeur(Nom, "Name");
        }

        groupe.AjouterValeur(Description.AjouterDiese(), "Description");
        // Each model list is written only when it has entries, matching the ConditionEnregistrer
        // conditions on the two properties.
        if (ModelesACharger.Any())
        {
            groupe.AjouterFromIList(ModelesACharger, "Model");
        }
        if (ModelesAEnlever.Any())
        {
            groupe.AjouterFromIList(ModelesAEnlever, "ModelsUnChecked");
        }

        #region Execution
        groupe.AjouterValeur(TypeExecution, "ExecutionMode",EnumParallelisation.Task);

        #endregion

        // DateDerniereExecution and Etat are not written here; CreerGroupePourExecution carries
        // them instead.
        groupe.AjouterIEnregistrable(args, InfoExtension, false);
        #endregion
    }
    #endregion

    /// <summary>
    /// Methode qui permet de copier rapidement un ETL
    /// </summary>
    /// <param name="elementACopier"></param>
    /// <param name="copyArgs"></param>
    public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
        // Any other ICopyable type makes this throw InterneException naming both types.
        if (!(elementACopier is ProgrammeEtl etlACopier))
        {
            throw new InterneException(
                $"Il n'est pas possible de copier un élément de type {elementACopier.GetType()} à un élément de type {this.GetType()}");
        }

        #region IProgrammeinterface

        Identifiant = etlACopier.Identifiant;
        IsCharged = etlACopier.IsCharged;
        Nom = etlACopier.Nom;
        Description = etlACopier.Description;
        // New lists are made, so later edits to one ETL's model lists do not reach the other; Etat
        // is left as it is, matching IsCopyable=false.
        ModelesACharger= new List<string>(etlACopier.ModelesACharger);
        ModelesAEnlever = new List<string>(etlACopier.ModelesAEnlever);
        DateDerniereExecution = etlACopier.DateDerniereExecution;
        TypeExecution = etlACopier.TypeExecution;
        // Copies into the existing InfoExtension rather than sharing the source's instance.
        InfoExtension.Copy(etlACopier.InfoExtension, copyArgs);

        #endregion
    }

    /// <summary>
    /// Resets neither DateDerniereExecution and Etat (both marked IsInitialiser = false) nor the
    /// inheritance level.
    /// </summary>
    private void Initialiser()
    {
        _identifiant = string.Empty;
        _isCharged = false;
        _nom = string.Empty;
        _description = null;
        _modelesACharger = new List<string>();
        _modelesAEnlever = new List<string>();
        _typeExecution = EnumParallelisation.Task;
        InfoExtension = new InfoExtension();
    }

    /// <summary>
    /// Same key as the Cle in the ClasseAutomatized attribute.
    /// </summary>
    public string Cle => "ETL";
}
