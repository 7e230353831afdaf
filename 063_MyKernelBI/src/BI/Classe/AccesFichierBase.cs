/*
 * Abstract base for file-access settings that can be copied and persisted. The constructor and
 * Charger both call the virtual Initialiser, so a subclass override resets its own fields. The
 * base Enregistrer and Copy do nothing. Subclasses supply path validation, equivalence, key and
 * instance creation.
 */
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.BI.Classe;
[ClasseAutomatized]
public abstract class AccesFichierBase : ICopyable, IEnregistrable
{
    protected AccesFichierBase()
    {
        // Because this virtual call runs in the base constructor, a subclass override executes
        // before the subclass constructor body.
        Initialiser();
    }

    public virtual RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        Initialiser();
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

    internal abstract RetourAvecErreur ValiderCheminFichier(bool isUriRelatifVerif);

    internal abstract bool EstEquivalent(AccesFichierBase objet);

    public abstract string Cle { get; }

    public abstract ICopyable CreerInstance();
}
