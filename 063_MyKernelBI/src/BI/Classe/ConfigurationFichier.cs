/*
 * Describes how one data file is reached and how its contents are laid out. It pairs a structure
 * object (Excel, text or XML/JSON) with an access object (local, drive or web service), each
 * chosen from an enum value. Initialiser(typeStructure, typeAcces) builds both objects, and
 * Charger and Copy call it before filling them, so a parameterless instance has neither object
 * until one of those runs. Saving stores the two enum values under the keys "AccesFichier" and
 * "StructureFichier", then lets the access and structure objects save and load their own settings.
 * Three legacy fields read at load time feed MigrerDepuisGray, which sets the Excel cell path.
 */
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyFile.Data.Helper;
using GalroVik.FW.Helper;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.MyEnum;
using System;

namespace MyKernel.BI.BI.Classe;

[ClasseAutomatized(
    Cle = "Configuration",
    HasPreCharger = true,
    HasPostCharger = true,
    HasPostEnregistrer = true,
    HasPreCopy = true
    )]
public sealed class ConfigurationFichier : IHeritable, ICopyable, IEnregistrable
{
    /// <summary>
    /// These three fields are read by Charger(groupe) from the keys FormatNumeriqueParDefaut,
    /// CheminCellules and NumFeuille, with defaults true, empty and 0. They are used only by
    /// MigrerDepuisGray.
    /// </summary>
    private bool _isFormatNumeriqueParDefaut;
    private string _formatNumeriqueParDefaut;
    private int _numeroFeuille;
    private StructureFichierBase _structureFichier;
    private AccesFichierBase _accesFichier;
    private EnumAcces _enumAcces;
    private EnumStructure _enumStructure;
    private readonly Heritage _heritage;
    /// <summary>
    /// Leaves StructureFichier and AccesFichier null. IsValide and the other members that use them
    /// need Charger, Copy or the two-argument constructor to have run first.
    /// </summary>
    public ConfigurationFichier()
    {
        this._heritage = new Heritage(0);
        this.Initialiser();
    }
    /// <summary>
    /// Il est possible de creer un Configuration Fichier stocké dans Google Drive par exemple ou il faut conserver le type du stockage en memoire même si c'est un Xml , un Texte ou un excel.
    /// </summary>
    /// <param name="typeStructure"></param>
    /// <param name="typeAcces"></param>
    public ConfigurationFichier(EnumStructure typeStructure , EnumAcces typeAcces):this()
    {
        this.Initialiser(typeStructure, typeAcces);
    }

  [ProprieteAutomatized(IsPersistant = false , TypeDeCopie = EnumCasDeCopie.TypeDObjet , IsInitialiser = false )]
    public StructureFichierBase StructureFichier
    {
        get => _structureFichier;
        set => _structureFichier = value;
    }

    [ProprieteAutomatized(IsPersistant = false, TypeDeCopie = EnumCasDeCopie.TypeDObjet, IsInitialiser = false)]
    public AccesFichierBase AccesFichier
    {
        get => _accesFichier;
        set => _accesFichier = value;
    }

    /// <summary>
    /// Set from the "AccesFichier" key by Charger(groupe) and written back under that key by
    /// Enregistrer. It decides which access object Initialiser creates.
    /// </summary>
    [ProprieteAutomatized(Cle = "TypeAcces" , IsInitialiser = false , ConditionCharger = "false")]
    public EnumAcces TypeAcces
    {
        get => _enumAcces;
        set => _enumAcces = value;
    }

    [ProprieteAutomatized(Cle = "TypeStructure" , IsInitialiser = false , ConditionCharger = "false")]
    public EnumStructure TypeStructure
    {
        get => _enumStructure;
        set => _enumStructure = value;
    }

    /// <summary>
    /// Checks the structure first and returns its failure as is; only if it passes is the file path
    /// checked. For an Excel type whose structure is a StructureExcel, its IsInstanceEnCours value
    /// is passed to ValiderCheminFichier; any other case passes false.
    /// </summary>
    public RetourAvecErreur IsValide()
    {
        RetourAvecErreur valideStructure = this.StructureFichier.IsValide();
        if (!valideStructure.IsOperationReussie)
        {
            return valideStructure;
        }

        bool isForcerDoublonStructureAndAccess;
        if (this.TypeStructure == EnumStructure.Excel && this.StructureFichier is StructureExcel structureExcel)
            isForcerDoublonStructureAndAccess = structureExcel.IsInstanceEnCours;
        else
            isForcerDoublonStructureAndAccess = false;

        RetourAvecErreur valideAccesFichier = this.AccesFichier.ValiderCheminFichier(isForcerDoublonStructureAndAccess);
        if (!valideAccesFichier.IsOperationReussie)
        {
            return valideAccesFichier;
        }

        return RetourAvecErreur.OperationReussie;
    }
    /// <summary>
    /// Replaces both objects with new ones of the requested types, discarding any settings they
    /// held, and records the types. Any enum value not listed throws InterneException.
    /// </summary>
    private void Initialiser(EnumStructure typeStructure, EnumAcces typeAcces)
    {
            switch (typeStructure)
        {
            case EnumStructure.Excel:
                this.StructureFichier = new StructureExcel();
                this.TypeStructure = EnumStructure.Excel;
                break;
            case EnumStructure.Texte:
                this.StructureFichier = new StructureTexte();
                this.TypeStructure = EnumStructure.Texte;
                break;
            case EnumStructure.XmlJson:
                this.StructureFichier = new StructureXMLJson();
                this.TypeStructure = EnumStructure.XmlJson;
                break;
            default:
                throw new InterneException("Type de structure non géré");
        }

        switch (typeAcces)
        {
            case EnumAcces.Fichier:
                this.AccesFichier = new AccesLocal();
                this.TypeAcces = EnumAcces.Fichier;
                break;
            case EnumAcces.Drive:
                // A drive file is reached through a local access object, which carries the drive
                // settings.
                this.AccesFichier = new AccesLocal();
                this.TypeAcces = EnumAcces.Drive;
                break;
            case EnumAcces.WebService:
                this.AccesFichier = new AccesWebServiceModele();
                this.TypeAcces = EnumAcces.WebService;
                break;
            default:
                throw new InterneException("Type d'accès non géré");
        }
    }
    /// <summary>
    /// Only acts on an Excel structure; other types return success untouched. The access object is
    /// cast to AccesLocal, so a web-service access raises an exception, which is logged and
    /// returned as an error.
    /// </summary>
    public RetourAvecErreur MigrerDepuisGray(string cheminMySystem)
    {
        try
        {
            if (this.TypeStructure == EnumStructure.Excel)
            {
                MyPath cheminReference;
                // A relative file path is resolved under cheminMySystem, so the workbook is looked
                // for inside the system folder; an absolute path is used as stored.
                if (((AccesLocal)this.AccesFichier).IsCheminFichierRelatif())
                {
                    cheminReference = new MyPath(PathHelper.Combiner(new string[] { cheminMySystem, ((AccesLocal)this.AccesFichier).CheminFichier.GetPath(false) }));
                }
                else
                {
                    cheminReference = ((AccesLocal)this.AccesFichier).CheminFichier;
                }

                // When the legacy flag is false, the stored CheminCellules string is copied as is.
                // When it is true, the name of sheet _numeroFeuille in the workbook is used
                // instead. If the file is missing, nothing is set and success is still returned.
                if (!this._isFormatNumeriqueParDefaut)
                {
                    ((StructureExcel)this.StructureFichier).CheminCellules = this._formatNumeriqueParDefaut;
                }
                else if (FileHelper.IsFichierExiste(cheminReference.GetPath(false)))
                {
                    // The workbook is opened in the secondary spreadsheet application and disposed
                    // by the using block once the sheet name is read.
                    using (RetourAvecErreurDisposable<TableurBase> classeur = FabriqueTableur.OuvrirClasseur(TableurApplication.TableurSecondaire, cheminReference.GetPath(false), false, false, EnumFiger.No, false))
                    {
                        if (!classeur.IsOperationReussie)
                        {
                            return classeur.ToRetourAvecErreur();
                        }

                        ((StructureExcel)this.StructureFichier).CheminCellules = classeur.Retour.GetFeuille(this._numeroFeuille, false).Nom;
                    }
                }

                return RetourAvecErreur.OperationReussie;
            }

            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception exception)
        {
            Journal.EcrireException(exception);
            return new RetourAvecErreur(exception);
        }
    }
    public bool IsSynchroChampsViaNom()
    {
        return this.StructureFichier.IsSynchroChampsViaNom();
    }
    /// <summary>
    /// Reads the enum values before calling Initialiser, so the objects built match the saved
    /// types; without a group, the current TypeStructure and TypeAcces are used. Each value read is
    /// removed from the group by GetProprieteAndRemove.
    /// </summary>
    private RetourAvecErreur Charger(GroupePersistantDico groupe )
    {
        //Ancienne version quand ConfigurationFichier n'était pas persisté par le PersistanceManager
        if (groupe != null)
        {
            if (groupe.Contains("AccesFichier"))
            {
                this.TypeAcces = groupe.GetProprieteAndRemove<EnumAcces>("AccesFichier");
            }
            if (groupe.Contains("StructureFichier"))
            {
                this.TypeStructure = groupe.GetProprieteAndRemove<EnumStructure>("StructureFichier");
            }
        }
        this.Initialiser(this.TypeStructure, this.TypeAcces);

        if (groupe != null)
        {
            this._isFormatNumeriqueParDefaut = groupe.GetProprieteAndRemove(string.Empty, "FormatNumeriqueParDefaut", true);
            this._formatNumeriqueParDefaut = groupe.GetProprieteAndRemove(string.Empty, "CheminCellules", string.Empty);
            this._numeroFeuille = groupe.GetProprieteAndRemove(string.Empty, "NumFeuille", 0);
        }
        return RetourAvecErreur.OperationReussie;
    }
    /// <summary>
    /// The access object loads before the structure, both from the same group. The list returned is
    /// the one created here, and neither call fills it.
    /// </summary>
    private RetourAvecListErreur ChargerContenu(GroupePersistantDico groupe, EnumEnregistrerArgs args , bool isChargerDepuisGray)
    {
        RetourAvecListErreur retour = new RetourAvecListErreur();

        this.AccesFichier.Charger( groupe, args, isChargerDepuisGray );
        this.StructureFichier.Charger(groupe, args, isChargerDepuisGray);

        return retour;
    }
    private void EnregistrerContenu(GroupePersistantDico groupe, EnumEnregistrerArgs args )
    {
        this.AccesFichier.Enregistrer( groupe, args );
        this.StructureFichier.Enregistrer(groupe, args);
    }
    /// <summary>
    /// Builds new objects of the source's types, so Copy has targets of the right classes before
    /// copying into them.
    /// </summary>
    private void Initialiser(ConfigurationFichier configuration)
    {
        this.Initialiser(configuration.TypeStructure, configuration.TypeAcces);
    }
    /// <summary>
    /// Null returns false. Types are compared before settings, so EstEquivalent and IsSameSettings
    /// are only reached when the types match.
    /// </summary>
    internal bool IsMemeConfiguration(ConfigurationFichier configFichier)
    {
        if ( configFichier == null)
        {
            return false;
        }

        return  this.TypeAcces == configFichier.TypeAcces &&
                this.AccesFichier.EstEquivalent(configFichier.AccesFichier) &&
                this.TypeStructure == configFichier.TypeStructure &&
                this.StructureFichier.IsSameSettings(configFichier.StructureFichier);
    }
    public Heritage Heritage
    {
        get
        {
            return this._heritage;
        }
    }
    public ICopyable CreerInstance()
    {
        return new ConfigurationFichier();
    }
    /// <summary>
    /// Load order: Charger(groupe) rebuilds the objects from the saved types, then ChargerContenu
    /// fills them. If the first step fails, its error is returned alone and no contents are loaded.
    /// </summary>
    public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args , bool isChargerDepuisGray)
    {
        this.Initialiser();

        RetourAvecListErreur retour = new RetourAvecListErreur();

        RetourAvecErreur resDebut = this.Charger(groupe);
        if (!resDebut.IsOperationReussie)
        {
            retour.Add(resDebut);
            return retour;
        }

        RetourAvecListErreur res = this.ChargerContenu(groupe, args, isChargerDepuisGray);
        if (!res.IsOperationReussie)
        {
            retour.AddRange(res);
        }

        return retour;
    }
    /// <summary>
    /// Writes the enum values under the same keys that Charger(groupe) reads, so a reload rebuilds
    /// the same object types, then saves the access and structure contents.
    /// </summary>
    public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
        groupe.AjouterValeur(this.TypeAcces, "AccesFichier");
        groupe.AjouterValeur(this.TypeStructure, "StructureFichier");
        this.EnregistrerContenu(groupe, args);
    }
    /// <summary>
    /// Throws InterneException for any other type. The source's types decide which objects are
    /// built, then structure and access settings are copied into them.
    /// </summary>
    public void Copy(ICopyable elementACopier , CopyArgs copyArgs )
    {
        if (!(elementACopier is ConfigurationFichier configuration))
        {
            throw new InterneException("Impossible de copier un element de type :" + elementACopier.GetType() + " dans un element de type :" + this.GetType());
        }

        this.Initialiser(configuration );

        this.StructureFichier.Copy(configuration.StructureFichier, copyArgs);
        this.AccesFichier.Copy(configuration.AccesFichier, copyArgs);

        this.TypeAcces = configuration.TypeAcces;
        this.TypeStructure = configuration.TypeStructure;
    }

    private void Initialiser()
    {
    }
    public string Cle => "Configuration";
}
