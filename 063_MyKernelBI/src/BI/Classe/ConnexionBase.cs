/*
 * Abstract base for project items that are connections, adding a description and a timeout to the
 * folder data of Dossier. Subclasses state whether they are datawarehouse or database connections
 * and must supply CreerInstance. Charger, Enregistrer, Initialiser and Copy all run the base step
 * first and then handle the description and timeout. The description goes through
 * StringHelper.AjouterDiese on save and StringHelper.OterDiese on load.
 */
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW;
using System;

namespace MyKernel.BI.BI.Classe;

[ClasseAutomatized]
public abstract class ConnexionBase : Dossier
{
    /// <summary>
    /// Renvoi TRUE si cette connexion est de type datawarehouse mais indique que cet objet n'a pas forcement de connexion
    /// </summary>
    public abstract bool IsDatawarehouse { get; }

    /// <summary>
    /// Renvoi TRUE si cette connexion est de type Database
    /// </summary>
    public abstract bool IsConnexionDatabase { get; }

    #region Attribut/Accesseur

    private string m_description;

    [ProprieteAutomatized(Cle = "Description", ValeurParDefaut = "", IsAvecRetourChariot = true)]
    public string Description
    {
        get
        {
            return m_description;
        }
        set
        {
            m_description = value;
        }
    }

    private TimeSpan m_timeOut;

    [ProprieteAutomatized(Cle = "TimeOut", ValeurParDefaut = "$Constante.DEFAULT_TIMEOUT$")]
    public TimeSpan TimeOut
    {
        get
        {
            return m_timeOut;
        }
        set
        {
            m_timeOut = value;
        }
    }

    /// <summary>
    /// IsCharged is not persisted, copied or initialised by this class.
    /// </summary>
    public bool IsCharged
    {
        get;
        set;
    }

    #endregion Attribut/Accesseur

    /// <summary>
    /// Fixes the project item type to Connexion for every subclass that does not override it again.
    /// </summary>
    public override EnumItemProjetType ItemProjetType
    {
        get
        {
            return EnumItemProjetType.Connexion;
        }
    }

    protected ConnexionBase(Dossier parent) : base(parent) // constructeur utilisé pour instancier un dossier            
    {
    }

    #region Interface ICopyable

    public abstract override ICopyable CreerInstance();

    #endregion

    #region Persistance

    /// <summary>
    /// If the base load fails, its result is returned at once and neither Description nor TimeOut
    /// is read.
    /// </summary>
    public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        RetourAvecListErreur retour = new RetourAvecListErreur();

        RetourAvecListErreur retourBase = base.Charger(groupe, args, isChargerDepuisGray);
        if (!retourBase.IsOperationReussie)
        {
            return retourBase;
        }

        // The stored text is passed through OterDiese here and AjouterDiese in Enregistrer, so a
        // change to one step needs the matching change to the other.
        Description = StringHelper.OterDiese(groupe.GetProprieteAndRemove(ConstanteApi.KEY_DESCRIPTION, defaut: string.Empty));
        // A missing key falls back to Constante.DEFAULT_TIMEOUT, the same value Initialiser sets.
        TimeOut = groupe.GetProprieteAndRemove(ConstanteApi.KEY_TIMEOUT, defaut: Constante.DEFAULT_TIMEOUT);

        return retour;
    }

    public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
        base.Enregistrer(groupe, args);

        groupe.AjouterValeur(StringHelper.AjouterDiese(Description), ConstanteApi.KEY_DESCRIPTION, string.Empty);
        // The timeout is saved with Constante.DEFAULT_TIMEOUT as its default value, the same
        // fallback Charger uses.
        groupe.AjouterValeur(TimeOut, ConstanteApi.KEY_TIMEOUT, Constante.DEFAULT_TIMEOUT);
    }

    #endregion Persistance

    protected override void Initialiser()
    {
        base.Initialiser();

        Description = string.Empty;
        TimeOut = Constante.DEFAULT_TIMEOUT;
    }

    #region Implements ICopyable<MyConnection.BI.Interface.ICopyable>

    /// <summary>
    /// The base copy runs before the type check; a source that is not a ConnexionBase throws
    /// InterneException naming both types, and then neither Description nor TimeOut is copied.
    /// </summary>
    public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
        base.Copy(elementACopier, copyArgs);

        ConnexionBase tuple = elementACopier as ConnexionBase;
        if (tuple == null)
        {
            throw new InterneException(Traduction.rs_ImpossibleDeCopierLElementDeTypeDifferent + elementACopier.GetType() + Traduction.rs_ImpossibleDeCopierLElementDeTypeDifferent2 + GetType());
        }

        Description = tuple.Description;

        TimeOut = tuple.TimeOut;
    }

    #endregion Implements ICopyable<MyConnection.BI.Interface.ICopyable>
}
