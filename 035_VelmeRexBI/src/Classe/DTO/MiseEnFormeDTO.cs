/*
 * Holds up to three optional KPI formats, one each for positive, zero and negative values, plus a
 * flag for showing the indicator label, and moves them to and from a GroupePersistantDico and
 * between instances. Charger resets everything through Initialiser. It then creates a detail
 * object only for each format whose key is in the group, and each created detail loads itself.
 * Enregistrer writes the same four entries under the same nameof keys, and Copy takes the flag
 * directly and hands the formats to CopyMiseEnFormePostCopy.
 */
namespace VelmeRex.BI.Classe.DTO;

using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using BICE = VelmeRex.BI.Constante.Gray.MiseEnForme.BIConstanteMiseEnFormeKPIGraySerial;

/// <summary>
/// Classe de formattage automatique d'un kpi dépendemment des critères captés.
/// </summary>
[ClasseAutomatizedAttribute(Cle = "MiseEnForme", HasPreCharger = true, HasPostCopy = true)]
[DataContract]
public class MiseEnFormeDTO : ICopyable, IEnregistrable
{
    /// <summary>
    /// Initialiser is virtual, so an override is called from here before a derived class's
    /// constructor body has run.
    /// </summary>
    public MiseEnFormeDTO()
    {
        Initialiser();
    }

    /// <summary>
    /// Charger and Enregistrer key this property by nameof, not by the serialised name
    /// "positiveFormat", so renaming the property changes what is read and written.
    /// </summary>
    [DataMember(Name = "positiveFormat")]
    [ProprieteAutomatized(Cle = "positiveFormat", TypeDeCopie = EnumCasDeCopie.TypeDObjet, ValeurParDefaut = null, ConditionCharger = nameof(MiseEnFormeValeurPositive) + " is not null", IsCopyable = false)]
    public MiseEnFormeDetailDTO? MiseEnFormeValeurPositive { get; set; }

    [DataMember(Name = "neutralFormat")]
    [ProprieteAutomatized(Cle = "neutralFormat", TypeDeCopie = EnumCasDeCopie.TypeDObjet, ValeurParDefaut = null, ConditionCharger = nameof(MiseEnFormeValeurNulle) + " is not null", IsCopyable = false)]
    public MiseEnFormeDetailDTO? MiseEnFormeValeurNulle { get; set; }

    [DataMember(Name = "negativeFormat")]
    [ProprieteAutomatized(Cle = "negativeFormat", TypeDeCopie = EnumCasDeCopie.TypeDObjet, ValeurParDefaut = null, ConditionCharger = nameof(MiseEnFormeValeurNegative) + " is not null", IsCopyable = false)]
    public MiseEnFormeDetailDTO? MiseEnFormeValeurNegative { get; set; }

    [DataMember(Name = "isDisplayIndicatorLabel")]
    [ProprieteAutomatized(Cle = "isDisplayIndicatorLabel", ValeurParDefaut = false)]
    public bool IsAfficherLibelleIndicateur { get; set; }

    /// <summary>
    /// Decides which formats get loaded. Each format whose property name is a key in groupe gets a
    /// new default detail object, and a missing one keeps the null Initialiser gave it. For
    /// example, a group holding only MiseEnFormeValeurNegative leaves the positive and neutral
    /// formats null.
    /// </summary>
    private RetourAvecErreur ChargerProprieteNulleAvantCharger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        if (groupe.Contains(nameof(MiseEnFormeValeurPositive)))
        {
            MiseEnFormeValeurPositive = new MiseEnFormeDetailDTO();
        }

        if (groupe.Contains(nameof(MiseEnFormeValeurNulle)))
        {
            MiseEnFormeValeurNulle = new MiseEnFormeDetailDTO();
        }

        if (groupe.Contains(nameof(MiseEnFormeValeurNegative)))
        {
            MiseEnFormeValeurNegative = new MiseEnFormeDetailDTO();
        }

        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// Each present format is copied into a fresh detail object, so the copy never shares a detail
    /// instance with the source. A format that is null on the source is set to null on the target
    /// as well.
    /// </summary>
    private void CopyMiseEnFormePostCopy(MiseEnFormeDTO elementACopier, CopyArgs copyArgs)
    {
        MiseEnFormeValeurPositive = elementACopier.MiseEnFormeValeurPositive?.Cloner(copyArgs);
        MiseEnFormeValeurNulle = elementACopier.MiseEnFormeValeurNulle?.Cloner(copyArgs);
        MiseEnFormeValeurNegative = elementACopier.MiseEnFormeValeurNegative?.Cloner(copyArgs);
    }

    /// <inheritdoc />
    public virtual ICopyable CreerInstance()
    {
        return new MiseEnFormeDTO();
    }

    /// <inheritdoc />
    public virtual RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        // This reset must come before ChargerProprieteNulleAvantCharger, which only sets formats
        // and never clears them. Without it, a format from an earlier load would survive when the
        // new group lacks its key.
        Initialiser();
        RetourAvecListErreur retourAvecListErreurs = new RetourAvecListErreur();
        RetourAvecErreur retourAvecErreurProprieteNulle = ChargerProprieteNulleAvantCharger(groupe, args, isChargerDepuisGray);

        if (!retourAvecErreurProprieteNulle.IsOperationReussie)
        {
            retourAvecListErreurs.Add(retourAvecErreurProprieteNulle);
            return retourAvecListErreurs;
        }

        // At this point only the details created by ChargerProprieteNulleAvantCharger are
        // non-null, so a detail is loaded exactly when its key is present in the group.
        if (MiseEnFormeValeurPositive is not null)
        {
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, MiseEnFormeValeurPositive, nameof(MiseEnFormeValeurPositive));
        }

        if (MiseEnFormeValeurNulle is not null)
        {
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, MiseEnFormeValeurNulle, nameof(MiseEnFormeValeurNulle));
        }

        if (MiseEnFormeValeurNegative is not null)
        {
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, MiseEnFormeValeurNegative, nameof(MiseEnFormeValeurNegative));
        }

        IsAfficherLibelleIndicateur = groupe.GetProprieteAndRemove<bool>(nameof(IsAfficherLibelleIndicateur));
        return retourAvecListErreurs;
    }

    /// <inheritdoc />
    public virtual void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
        // These keys must match the nameof keys that ChargerProprieteNulleAvantCharger looks for,
        // or a saved format is left null on the next load.
        groupe.AjouterIEnregistrable(args, MiseEnFormeValeurPositive, cleGroupePersistant: nameof(MiseEnFormeValeurPositive));
        groupe.AjouterIEnregistrable(args, MiseEnFormeValeurNulle, cleGroupePersistant: nameof(MiseEnFormeValeurNulle));
        groupe.AjouterIEnregistrable(args, MiseEnFormeValeurNegative, cleGroupePersistant: nameof(MiseEnFormeValeurNegative));
        groupe.AjouterValeur(IsAfficherLibelleIndicateur, nameof(IsAfficherLibelleIndicateur), false);
    }

    /// <inheritdoc />
    public virtual void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
        // Only a MiseEnFormeDTO or a subclass of it is accepted. Any other ICopyable throws
        // InterneException before this instance changes.
        if (elementACopier is not MiseEnFormeDTO param)
        {
            throw new MyCore.FW.Classe.InterneException("L'élément à copier n'est pas de type : '" + elementACopier.GetType() + "' mais de type : '" + GetType() + "'");
        }

        IsAfficherLibelleIndicateur = param.IsAfficherLibelleIndicateur;
        // The three format properties are reassigned outright, so any detail objects this instance
        // held before are dropped.
        CopyMiseEnFormePostCopy(param, copyArgs);
    }

    /// <summary>
    /// Sets the empty state that both the constructor and Charger start from: no format at all and
    /// the label flag off. Charger relies on this reset, so an override should still clear these
    /// four members.
    /// </summary>
    protected virtual void Initialiser()
    {
        MiseEnFormeValeurPositive = null;
        MiseEnFormeValeurNulle = null;
        MiseEnFormeValeurNegative = null;
        IsAfficherLibelleIndicateur = false;
    }

    /// <inheritdoc />
    public virtual string Cle
    {
        // The group key comes from the BICE constants class, not from the Cle given in the class
        // attribute.
        get { return BICE.Cle.GroupePersistantCle; }
    }
}
