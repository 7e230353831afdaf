/*
 * Abstract base for system configurations. It supplies empty save and copy hooks and calls
 * Initialiser both from the constructor and at the start of Charger, so a subclass resets its
 * state before loading.
 */
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.BI.Classe;

[ClasseAutomatized(Cle = "Configuration")]
public abstract class ConfigurationMySystemBase : ICopyable, IEnregistrable
{
    public abstract RetourAvecErreur IsValide();

    public abstract ICopyable CreerInstance();

    /// <summary>
    /// Initialiser is virtual, so this call reaches a subclass override before the subclass
    /// constructor body runs.
    /// </summary>
    protected ConfigurationMySystemBase()
    {
        this.Initialiser();
    }

    public virtual RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        this.Initialiser();
        return new RetourAvecListErreur();
    }

    public virtual void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
    }

    public virtual void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
    }

    protected virtual void Initialiser()
    {
    }

    public virtual string Cle => "Configuration";

    /// <summary>
    /// Clé de la configuration du serveur dans le groupe d'une source
    /// </summary>
    public const string CLE_CONFIGURATION_SERVEUR = "Configuration";
}
