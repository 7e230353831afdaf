/*
 * Represents a published folder that groups references to models held by an IFournisseurModele
 * owner rather than the models themselves. Saving writes each model's identifier and full name
 * under a Folders list; loading resolves entries back through the owner, by name from a Folder
 * list or else by identifier from Folders, and drops entries that no longer resolve. Name handling
 * depends on the save or load mode: TCP/IP execution carries both the displayed name and the
 * pre-translation name, while persistence stores the pre-translation name under Name when one is
 * set. Charger reinitialises first, so a load replaces earlier model references.
 */
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using System.Collections.Generic;
using System.Linq;

namespace MyKernel.BI.BI.Classe;

[ClasseAutomatized(Cle = "FolderPublied", HasPreEnregistrer = true, HasPostCharger = true)]
public sealed partial class DossierPublied : IDossierPublied
{
    #region initialisation
    /// <summary>
    /// Runs Initialiser so Modeles is never null; CreerInstance uses this constructor.
    /// </summary>
    private DossierPublied()
    {
        Initialiser();
    }

    /// <summary>
    /// Owner is needed later by ChargerModeles to resolve saved references into models.
    /// </summary>
    public DossierPublied(IFournisseurModele owner, string nom) : this()
    {
        Owner = owner;
        Nom = nom;
    }
    #endregion

    #region proprietes
    private string? _nom;
    [ProprieteAutomatized(IsInitialiser = false, Cle = "Name", CleGray = nameof(Nom), ValeurParDefaut = "", IsChargerSiPropExiste = true, ConditionEnregistrer = "args == EnumEnregistrerArgs.ExecutionTCPIP || String.IsNullOrEmpty(NomAvantTraduction)")]
    public string? Nom { get => _nom; set => _nom = value; }

    private string? _nomAvantTraduction;
    [ProprieteAutomatized(Cle = "NameOrigin", ValeurParDefaut = "", IsChargerSiPropExiste = true, ConditionCharger = "args == EnumEnregistrerArgs.ExecutionTCPIP", ConditionEnregistrer = "args == EnumEnregistrerArgs.ExecutionTCPIP")]
    [ProprieteAutomatized(Cle = "Name", ValeurParDefaut = "", ConditionCharger = "false", ConditionEnregistrer = "args == EnumEnregistrerArgs.Persistance && !String.IsNullOrEmpty(NomAvantTraduction)")]
    public string? NomAvantTraduction { get => _nomAvantTraduction; set => _nomAvantTraduction = value; }


    [ProprieteAutomatized(IsPersistant = false, Cle = "", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
    public List<Modele> Modeles { get; private set; }
    #endregion

    #region méthodes

    /// <summary>
    /// The count is passed when the list group is created; on load only the Id of these Folders
    /// entries is used.
    /// </summary>
    private void EnregistrerModele(GroupePersistantDico groupe)
    {
        GroupePersistantList listeModele = groupe.AjouterGroupeList(EnumGroupe.Folders, Modeles.Count);
        foreach (Modele modele in Modeles)
        {
            GroupePersistantDico gpModele = listeModele.AjouterGroupe(EnumGroupe.Folder);
            gpModele.AjouterValeur(modele.Identifiant, EnumGroupe.Id);
            gpModele.AjouterValeur(modele.NomComplet, EnumGroupe.Name);
        }
    }

    /// <summary>
    /// A Folder list takes precedence and is resolved by name; Folders is read only when no Folder
    /// list exists. Unresolved entries are skipped without error, e.g. three saved entries with one
    /// deleted model give two Modeles.
    /// </summary>
    private RetourAvecListErreur ChargerModeles(GroupePersistantDico groupe)
    {
        GroupePersistantList? liste = groupe.GetGroupeListAndRemove(EnumGroupe.Folder);
        if (liste != null)
        {
            foreach (GroupePersistantDico groupePublied in liste.OfType<GroupePersistantDico>())
            {
                Modele? modele = Owner!.GetModeles().GetByNomOrDefault(groupePublied.GetProprieteAndRemove(EnumGroupe.Name));
                if (modele != null)
                {
                    Modeles.Add(modele);
                }
            }
        }
        else
        {
            liste = groupe.GetGroupeListAndRemove(EnumGroupe.Folders);
            if (liste != null)
            {
                foreach (GroupePersistantDico groupePublied in liste.OfType<GroupePersistantDico>())
                {
                    string id = groupePublied.GetProprieteAndRemove(EnumGroupe.Id)!;
                    Modele? modele = Owner.GetByIdentifiant(id, (Modele)null);
                    if (modele != null)
                    {
                        Modeles.Add(modele);
                    }
                }
            }
        }
        return new RetourAvecListErreur();
    }

    public ICopyable CreerInstance()
    {
        return new DossierPublied();
    }

    /// <summary>
    /// Initialiser runs first so models from an earlier load do not remain. The name is read via
    /// the Name and Colonne keys, the pre-translation name only in TCP/IP execution, and Ordre
    /// defaults to 0.
    /// </summary>
    public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        Initialiser();
        RetourAvecListErreur retour = new();
        if (groupe.Contains(EnumGroupe.Name, EnumGroupe.Colonne))
        {
            Nom = groupe.GetProprieteAndRemove(EnumGroupe.Name, EnumGroupe.Colonne);
        }

        if (groupe.Contains(EnumGroupe.NameOrigin) && args == EnumEnregistrerArgs.ExecutionTCPIP)
        {
            NomAvantTraduction = groupe.GetProprieteAndRemove(EnumGroupe.NameOrigin);
        }
        Ordre = groupe.GetProprieteAndRemove(nameof(Ordre), null, 0);

        RetourAvecListErreur retourCharger = ChargerModeles(groupe);
        if (!retourCharger.IsOperationReussie)
        {
            retour.AddRange(retourCharger);
        }
        return retour;
    }

    /// <summary>
    /// Example: with Persistance and NomAvantTraduction "X", Name is saved as "X" and Nom is not
    /// written; with ExecutionTCPIP, Name gets Nom and NameOrigin gets the pre-translation name.
    /// </summary>
    public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
        EnregistrerModele(groupe);
        groupe.AjouterValeur(Ordre, nameof(Ordre), 0);
        if ((args == EnumEnregistrerArgs.ExecutionTCPIP || string.IsNullOrEmpty(NomAvantTraduction)))
        {
            groupe.AjouterValeur(Nom, EnumGroupe.Name, string.Empty);
        }
        if (args == EnumEnregistrerArgs.ExecutionTCPIP)
        {
            groupe.AjouterValeur(NomAvantTraduction, EnumGroupe.NameOrigin, string.Empty);
        }
        if (args == EnumEnregistrerArgs.Persistance && !string.IsNullOrEmpty(NomAvantTraduction))
        {
            groupe.AjouterValeur(NomAvantTraduction, EnumGroupe.Name, string.Empty);
        }
    }

    /// <summary>
    /// A source of another type throws before any field changes.
    /// </summary>
    public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
        if (elementACopier is not DossierPublied dossier)
        {
            throw new InterneException($"Copie d'un {elementACopier.GetType()} impossible en {GetType()}");
        }

        Nom = dossier.Nom;
        NomAvantTraduction = dossier.NomAvantTraduction;
        NomAvantTraduction = dossier.NomAvantTraduction;
        Modeles.CopyList(dossier.Modeles, copyArgs);
    }
    #endregion

    #region methodes privées
    /// <summary>
    /// Clears the pre-translation name and starts an empty model list; Nom is left unchanged.
    /// </summary>
    private void Initialiser()
    {
        NomAvantTraduction = string.Empty;
        NomAvantTraduction = string.Empty;
        Modeles = [];
    }
    #endregion

    public string Cle => nameof(EnumGroupe.FolderPublied);
}
