/*
 * Holds a named, described version of a dashboard together with its UpdateVersionDTO entries, and
 * moves it to and from a GroupePersistantDico group. Charger resets the object through Initialiser
 * and then reads Name, Description and Updates under their nameof keys, the same keys Enregistrer
 * writes. Copy fills this instance from another DistributionVersionDTO.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Helper;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace VelmeRex.BI.Classe.DTO;

/// <summary>Représente une version de mise à jour pour un dashboard</summary>
[DataContract]
[ClasseAutomatized(Cle = "DistributionVersion")]
public sealed class DistributionVersionDTO : ICopyable, IEnregistrable
{
    #region Attributs
    private string nom;
    private string description;
    /// <summary>
    /// Has no initializer; Initialiser gives it the empty list that Charger and Copy fill.
    /// </summary>
    private List<UpdateVersionDTO> updates;
    #endregion

    #region Constructeur
    /// <inheritdoc />
    public DistributionVersionDTO()
    {
        Initialiser();
    }
    #endregion

    #region Properties
    /// <summary>Nom de la nouvelle version publié</summary>
    [DataMember(Name = "name")]
    [ProprieteAutomatized("name")]
    public string Name
    {
        get { return nom; }
        set { nom = value; }
    }

    /// <summary>Description de la version du dashboard et les grandes étapes du changements</summary>
    [DataMember(Name = "description")]
    [ProprieteAutomatized("description")]
    public string Description
    {
        get { return description; }
        set { description = value; }
    }

    /// <summary>Liste des updates de la version</summary>
    [DataMember(Name = "updates")]
    [ProprieteAutomatized("updates", TypeDeCopie = EnumCasDeCopie.ListeDObjet, ValeurParDefaut = "$_ => new UpdateVersionDTO()$")]
    public List<UpdateVersionDTO> Updates
    {
        get { return updates; }
        set { updates = value; }
    }
    #endregion

    public ICopyable CreerInstance()
    {
        return new DistributionVersionDTO();
    }

    public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        // Resets first, so a missing key leaves a null Name or Description and an empty Updates
        // list rather than values from a previous load.
        Initialiser();
        RetourAvecListErreur retour = new RetourAvecListErreur();
        Name = groupe.GetProprieteAndRemove(nameof(Name));
        Description = groupe.GetProprieteAndRemove(nameof(Description));
        // Errors from loading the Updates list are collected in retour and returned to the caller.
        retour.AddRange(groupe.GetListAndRemove(Updates, isChargerDepuisGray, args, nameof(Updates), valeurDefaut: x => new UpdateVersionDTO()));

        return retour;
    }

    public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
        groupe.AjouterValeur(Name, nameof(Name));
        groupe.AjouterValeur(Description, nameof(Description));
        groupe.AjouterFromList(args, Updates, nameof(Updates));
    }

    public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
        // If the source is of another type, InterneException is thrown with both type names.
        DistributionVersionDTO? updateVersionACopier = elementACopier as DistributionVersionDTO;
        if (updateVersionACopier == null)
        {
            throw new InterneException($"Impossible de copier {elementACopier.GetType()} vers {GetType()}");
        }
        Name = updateVersionACopier.Name;
        Description = updateVersionACopier.Description;
        // Updates are copied into this instance's existing list through Cloneur, so the source
        // list is not shared.
        Cloneur.CopyList(this.Updates, updateVersionACopier.Updates, copyArgs);
    }

    private void Initialiser()
    {
        Name = null;
        Description = null;
        Updates = new List<UpdateVersionDTO>();
    }

    /// <summary>
    /// Matches the Cle in the ClasseAutomatized attribute on the class.
    /// </summary>
    public string Cle => "DistributionVersion";
}
