/*
 * Holds a version identifier as a GUID that is generated fresh for each new instance and can be
 * regenerated on demand. Two instances compare equal when their GUIDs match. Saving writes the
 * GUID as a string under the version tag. Loading reads and removes that entry, and falls back to
 * a new GUID when the entry cannot be parsed. Copying takes over another instance's GUID, so the
 * two then compare equal.
 */
using System;
using System.Diagnostics;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Interface;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.BI.Classe;

[DebuggerDisplay("IdVersion : {_IdVersion}")]
[ClasseAutomatized(Cle = "Version", HasPreCharger = true, HasPreEnregistrer = true)]
public sealed partial class IdVersion : IEquatable<IdVersion>, ICopyable, IEnregistrable
{
    [ProprieteAutomatized(Cle = "IdVersion", IsInitialiser = false, IsPersistant = false)]
    private Guid _IdVersion = CreerNouvelIdVersion();

    public IdVersion()
    {
        Init();
    }

    public void RegenererIdentifiant()
    {
        _IdVersion = CreerNouvelIdVersion();
    }

    private static Guid CreerNouvelIdVersion()
    {
        return Guid.NewGuid();
    }

    public static bool operator ==(IdVersion left, IdVersion right)
    {
        // Two nulls compare equal; a null left operand against a non-null right is unequal, and a
        // null right operand is handled by Equals returning false.
        if (left is null)
        {
            return right is null;
        }

        return left.Equals(right);
    }

    public static bool operator !=(IdVersion left, IdVersion right)
    {
        return !(left == right);
    }

    public bool Equals(IdVersion other)
    {
        if (other is null)
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        return _IdVersion.Equals(other._IdVersion);
    }

    public override bool Equals(object? obj)
    {
        if (ReferenceEquals(this, obj))
        {
            return true;
        }

        return obj is IdVersion idVersion && Equals(idVersion);
    }

    /// <summary>
    /// Hashes only the GUID, matching Equals, so equal instances land in the same bucket.
    /// </summary>
    public override int GetHashCode()
    {
        return HashCodeHelper.GetHashCode(_IdVersion);
    }

    #region Chargement et Enregistrement

    private void EnregistrementHook(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
        groupe.AjouterValeur(_IdVersion.ToString(), ConstantePropriete.TABLEAU_TAG_VERSION);
    }

    private RetourAvecErreur ChargementHook(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
        // On parse failure TryParse leaves Guid.Empty in the field, and regenerating replaces it,
        // so a missing or malformed entry still yields a usable identifier and the load reports
        // success.
        if (!Guid.TryParse(groupe.GetProprieteAndRemove(ConstantePropriete.TABLEAU_TAG_VERSION), out _IdVersion))
        {
            RegenererIdentifiant();
        }
        
        return RetourAvecErreur.OperationReussie;
    }

    public ICopyable CreerInstance()
    {
        return new IdVersion();
    }

    /// <summary>
    /// The returned list stays empty unless the hook fails, so an empty list means the load
    /// succeeded.
    /// </summary>
    public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        Init();
        var retour = new RetourAvecListErreur();

        var retourChargementHook = ChargementHook(groupe, args);
        if (!retourChargementHook.IsOperationReussie)
        {
            retour.Add(retourChargementHook);
            return retour;
        }

        return retour;
    }

    public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
        EnregistrementHook(groupe, args);
    }

    public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
        if (elementACopier is not IdVersion ic)
        {
            // Copying from any other ICopyable type throws instead of leaving the GUID unchanged.
            throw new InterneException($"Impossible de copier l'objet du type {elementACopier.GetType()} dans l'objet de type {GetType()} car il n'est pas du bon type.");
        }

        _IdVersion = ic._IdVersion;
    }

    #endregion Chargement et Enregistrement

    private void Init()
    {
    }


    /// <summary>
    /// Same tag the hooks use to store and read the GUID.
    /// </summary>
    public string Cle => ConstantePropriete.TABLEAU_TAG_VERSION;

}
