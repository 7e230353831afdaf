/*
 * Abstract base for recipient entries. The constructor and Reset both run the virtual Initialiser,
 * and Charger only re-initialises and returns an empty result. Enregistrer, Copy and Initialiser
 * do nothing here, so subclasses supply the fields, defaults, persistence, CreerInstance and Cle.
 */
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using Debug = System.Diagnostics.Debug;

namespace MyMessenger.BI.BI.Classe;

/// <summary>
/// Il s'agit de la classe de base pour les destinataires.
/// </summary>
[ClasseAutomatized]
public abstract class IdDestinataireBase : IEnregistrable, ICopyable
{
    public abstract ICopyable CreerInstance();
    public abstract string Cle { get; }

    #region Constructeur

    protected IdDestinataireBase()
    {
        // This is a virtual call in a constructor, so a subclass override runs before the subclass
        // constructor body.
        Initialiser();
    }

    #endregion Constructeur

    #region Methodes

    /// <summary>
    /// Restores the defaults on an existing instance, for callers inside the assembly.
    /// </summary>
    internal void Reset()
    {
        Initialiser();
    }

    #endregion Methodes

    #region Methodes impléments

    public virtual RetourAvecListErreur Charger(GroupePersistantDico? groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        Initialiser();
        return new RetourAvecListErreur();
    }

    public virtual void Enregistrer(GroupePersistantDico? groupe, EnumEnregistrerArgs args)
    {
    }

    public virtual void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
    }

    #endregion Methodes impléments

    #region Methodes redéfinissable

    protected virtual void Initialiser()
    {
    }

    #endregion Methodes redéfinissable
}
