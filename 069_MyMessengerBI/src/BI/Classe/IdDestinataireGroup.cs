/*
 * Stores one recipient-group reference: a group id and a Heritage object that starts as
 * EnumTypeHeritage.Anciens. The id is always persisted under IdGroup. Heritage is written and read
 * as a nested entry only when the args are not EnumEnregistrerArgs.Serialiser. Charger resets both
 * fields through Initialiser before reading, and Copy takes the id and copies Heritage into the
 * existing instance.
 */
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyMessenger.BI.BI.Classe;

[ClasseAutomatized(Cle = "RecipientGroups", HasPostEnregistrer = true, HasPostCharger = true)]
public sealed partial class IdDestinataireGroup : IHeritable, ICopyable, IEnregistrable
{
    #region Constructeur

    internal IdDestinataireGroup()
    {
        Initialiser();
        // Repeats what Initialiser has just done, so Heritage starts as Anciens either way.
        Heritage = new Heritage(EnumTypeHeritage.Anciens);
    }

    /// <summary>
    /// Skips Initialiser and sets the same two fields directly, using the supplied id.
    /// </summary>
    internal IdDestinataireGroup(string idGroupe)
    {
        IdGroupe = idGroupe;
        Heritage = new Heritage(EnumTypeHeritage.Anciens);
    }

    #endregion Constructeur

    #region Propriété

    /// <summary>
    /// L'ID du groupe destinataire (provient d'attribut)
    /// </summary>
    [ProprieteAutomatized(Cle = "IdGroup", ValeurParDefaut = "")]
    public string IdGroupe { get; set; }
    
    /// <summary>
    /// Permet de savoir si les destinataires sont hérités d'anciennes versions ou non.
    /// </summary>
    [ProprieteAutomatized(IsPersistant = false, ValeurParDefaut = "$new Heritage()$",
        TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
    public Heritage Heritage { get; set; }

    #endregion Propriété

    #region Methodes

    /// <summary>
    /// Writes Heritage as a nested entry unless serialising, so serialised output carries only
    /// IdGroup.
    /// </summary>
    private void CharferEntiteHeritage(GroupePersistantDico? g, EnumEnregistrerArgs args)
    {
        if (args != EnumEnregistrerArgs.Serialiser)
        {
            g.AjouterIEnregistrable(args, Heritage, false);
        }
    }

    /// <summary>
    /// Matches the save step: Heritage is loaded only when not serialising; otherwise it keeps the
    /// Anciens value set by Initialiser. It adds no errors of its own.
    /// </summary>
    private RetourAvecListErreur ChargerEntiteHeritage(GroupePersistantDico? g, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        var retour = new RetourAvecListErreur();
        if (args != EnumEnregistrerArgs.Serialiser)
        {
            g.ChargerIEnregistrable(false, args, Heritage);
        }
        return retour;
    }
    #endregion Methodes

    #region Methodes impléments

    public ICopyable CreerInstance()
    {
        return new IdDestinataireGroup();
    }

    public RetourAvecListErreur Charger(GroupePersistantDico? groupe, EnumEnregistrerArgs args,
        bool isChargerDepuisGray)
    {
        // Resets IdGroupe and Heritage first, so a group without IdGroup loads with an empty id
        // instead of a stale one.
        Initialiser();
        var retour = new RetourAvecListErreur();
        IdGroupe = groupe.GetProprieteAndRemove<string>("IdGroup", null, string.Empty);
        var r = ChargerEntiteHeritage(groupe, args, isChargerDepuisGray);
        if (!r.IsOperationReussie)
        {
            retour.AddRange(r);
        }
        return retour;
    }

    public void Enregistrer(GroupePersistantDico? groupe, EnumEnregistrerArgs args)
    {
        groupe.AjouterValeur(IdGroupe, "IdGroup", string.Empty);
        CharferEntiteHeritage(groupe, args);
    }

    public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
        // Only another IdDestinataireGroup is accepted; any other type throws InterneException.
        var idDestinataireGroupe = elementACopier as IdDestinataireGroup;
        if (idDestinataireGroupe == null)
        {
            throw new InterneException("! Impossible, l'élément AE doit être de type " +
                                       elementACopier.GetType() + " autorisé pour " + GetType());
        }
        IdGroupe = idDestinataireGroupe.IdGroupe;
        // Heritage is copied into this object's own instance and not shared with the source.
        Heritage.Copy(idDestinataireGroupe.Heritage, copyArgs);
    }

    #endregion Methodes impléments

    #region Methodes redéfinissable

    private void Initialiser()
    {
        IdGroupe = string.Empty;
        Heritage = new Heritage(EnumTypeHeritage.Anciens);
    }

    #endregion Methodes redéfinissable

    #region Implémentation de l'interface

    #endregion Implémentation de l'interface
    /// <summary>
    /// Same key as the ClasseAutomatized attribute on the class.
    /// </summary>
    public string Cle => "RecipientGroups";
}
