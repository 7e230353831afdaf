/*
 * Represents a folder in a project tree that holds an ordered list of child project items, and
 * also offers static helpers that build a model of the right kind from a persisted group. Loading
 * runs the base load, then reads the name, rebuilds the children through the project's item
 * factory with this folder as parent, and reads the extension data. When loading from the older
 * format it also reads migration owner and visibility values, which PostMigration later turns into
 * access rights. Saving writes the name only outside persistence and export and never writes the
 * children. Copy duplicates the name and, unless the copy arguments are empty, the children, then
 * re-parents them.
 */
using Irony.Ast;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Interface;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Securite.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace MyKernel.BI.BI.Classe;


[DebuggerDisplay("Dossier Nom = {Nom} - {IdInstance}")]
[ClasseAutomatized(Cle = "Folder", HasPostCopy = true, HasPostCharger = true)]
public partial class Dossier : ItemProjetBase, IMyGroupe<ItemProjetBase, Dossier, List<ItemProjetBase>>
{
    #region initialisation
    public Dossier() : this(null)
    {

    }

    /// <summary>
    /// The parent goes to the base constructor; the item list and collaborative container are
    /// created here because they are readonly or get-only and cannot be assigned later.
    /// </summary>
    public Dossier(Dossier? parent) : base(parent)
    {
        items = [];
        Collaboratif = new ConteneurCollaboratif();
    }

    public override EnumItemProjetType ItemProjetType => EnumItemProjetType.Dossier;

    #endregion
    #region proprietes

    private string? nom;
    [ProprieteAutomatized(IsInitialiser = false, Cle = "Name", CleGray = "Nom", ValeurParDefaut = "", ConditionEnregistrer = "!args.IsIn(EnumEnregistrerArgs.Persistance, EnumEnregistrerArgs.Export)")]
    public override string? Nom { get => nom; set => nom = value; }

    private readonly List<ItemProjetBase> items;
    [ProprieteAutomatized(Cle = "Items", ValeurParDefaut = "$gp => GetProjet().GetItemProjet(gp, this)$", TypeDeCopie = EnumCasDeCopie.ListeDObjet, IsInitialiser = false, IsChargerSiPropExiste = true, ConditionEnregistrer = "false", ConditionCopy = "!copyArgs.IsVide")]
    public List<ItemProjetBase> Liste => items;

    /// <summary>
    /// A folder is locked when any direct child reports locked; child folders apply the same rule,
    /// so a lock anywhere below propagates up, and an empty folder is unlocked.
    /// </summary>
    public override bool IsVerrouilled
    {
        get => Liste.Any(e => e.IsVerrouilled);
        // The lock state is derived only, so assigning it throws.
        set => throw new InterneException($"Pas accessible pour le type {nameof(Dossier)}");
    }

    private InfoExtension? infoExtension;
    [ProprieteAutomatized(Cle = "InfoExtension", ValeurParDefaut = "$new InfoExtension()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
    public override InfoExtension? InfoExtension
    {
        get => infoExtension; protected set => infoExtension = value;
    }

    [ProprieteAutomatized(IsPersistant = false, IsInitialiser = false, TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
    public ConteneurCollaboratif Collaboratif { get; }

    #region propriété gray
    public string? ProprietaireMigrationGray { get; private set; }
    public bool IsVisisbleMigrationGray { get; private set; }

    #endregion

    #endregion

    #region méthodes

    /// <summary>
    /// Converts the binary group to dictionary form, creates the model kind named by its Type
    /// entry, then loads the model from the group with isChargerDepuisGray false.
    /// </summary>
    public static Modele CreerEtChargerModele(GroupePersistantBinaire groupeModele, string nom, Dossier? parent, bool isBuilderAndCo, EnumEnregistrerArgs execution)
    {
        Modele modele = CreerModele(groupeModele.ToGroupePersistantDico(), nom, parent, isBuilderAndCo);
        modele.Charger(groupeModele.ToGroupePersistantDico(), execution, false);
        return modele;
    }

    public static Modele CreerModele(GroupePersistantDico groupeModele, string nom, Dossier? parent, bool isBuilderAndCo)
    {
        // Empty-string default: a group with no Type entry matches no arm and ends in
        // ArgumentException.
        string type = groupeModele.GetProprieteAndRemove(nameof(EnumGroupeOld.Type), string.Empty)!;
        // Text, Excel and WebService all yield ModeleFichier and differ only by EnumTypeModele,
        // e.g. "Excel" gives ModeleFichier with EnumTypeModele.Excel.
        return type switch
        {
            nameof(EnumGroupeOld.Modele) => new Modele(nom, parent, isBuilderAndCo),
            nameof(EnumGroupeOld.Text) => new ModeleFichier(nom, parent, EnumTypeModele.Texte, isBuilderAndCo),
            nameof(EnumGroupeOld.Excel) => new ModeleFichier(nom, parent, EnumTypeModele.Excel, isBuilderAndCo),
            nameof(EnumGroupeOld.WebService) => new ModeleFichier(nom, parent, EnumTypeModele.WebService, isBuilderAndCo),
            nameof(EnumGroupeOld.Rest) => new ModeleRest(nom, parent, isBuilderAndCo),
            nameof(EnumGroupeOld.Conso) => new ModeleConso(nom, parent, isBuilderAndCo),
            _ => throw new ArgumentException(),
        }; ;
    }

    /// <summary>
    /// Matches on NomComplet rather than Nom across the enumerated Dossier items, returning the
    /// first hit or null when none matches.
    /// </summary>
    internal Dossier? FindFolderByName(string folderName)
    {
        return Liste.EnumererArbreOfType<Dossier>().FirstOrDefault(e => e.NomComplet == folderName);
    }

    public override void PostMigration()
    {
        // Items owned by Constante.Proprietaire become publicly modifiable with no per-user right
        // added.
        if (ProprietaireMigrationGray == Constante.Proprietaire)
        {
            Droit.AccesPublic = EnumDroit.Modification;
        }
        else
        {
            // Otherwise public access follows the visibility flag; e.g. an empty owner with
            // visibility false gives EnumDroit.Aucun and no user right.
            Droit.AccesPublic = IsVisisbleMigrationGray ? EnumDroit.Modification : EnumDroit.Aucun;

            if (!string.IsNullOrEmpty(ProprietaireMigrationGray) && ProprietaireMigrationGray != Constante.Proprietaire)
            {
                // An owner login that resolves to no user is ignored, leaving only the public
                // access set above.
                Utilisateur? proprietaire = GetProjet().GestionUtilisateurs.GetUtilisateurByLogin(ProprietaireMigrationGray!, false);
                if (proprietaire != null)
                {
                    Droit.DroitUtilisateursBase.Add(new ItemDroitUtilisateurBase(proprietaire, EnumDroit.Proprietaire));
                }
            }
        }
    }

    public void SetProprietesGray(string? proprietaireMigrationGray, bool isVisisbleMigrationGray)
    {
        ProprietaireMigrationGray = proprietaireMigrationGray;
        IsVisisbleMigrationGray = isVisisbleMigrationGray;
    }

    #endregion

    #region methodes privées
    /// <summary>
    /// Points every direct child back to this folder, so items brought in by Copy have this folder
    /// as Parent.
    /// </summary>
    private void AttachChildrenToThis()
    {
        foreach (ItemProjetBase item in this)
        {
            item.Parent = this;
        }
    }

    /// <summary>
    /// Runs only when isCopy is true, which Charger passes from isChargerDepuisGray; it assigns a
    /// new GUID when no identifier exists and stores the ProprietaireTmp and IsVisisbleTmp values
    /// (visibility defaulting to false) for PostMigration. It returns a new result with no errors
    /// added.
    /// </summary>
    private RetourAvecListErreur LoadMigrationProperties(GroupePersistantDico groupe, bool isCopy)
    {
        if (isCopy)
        {
            if (string.IsNullOrEmpty(Identifiant))
            {
                ((IIdentifiableModifiable)this).SetIdentifiant(Guid.NewGuid().ToString());
            }
            SetProprietesGray(groupe.GetProprieteAndRemove(string.Empty, "ProprietaireTmp"), groupe.GetProprieteAndRemove(string.Empty, "IsVisisbleTmp", false));
        }
        return new RetourAvecListErreur();
    }
    #endregion

    #region IMyGroupe
    IList IMyGroupe.Liste => Liste;
    public IEnumerator<ItemProjetBase> GetEnumerator() => Liste.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    /// <summary>
    /// Unlike GetEnumerator, which yields direct children only, this walks the whole subtree.
    /// </summary>
    public IEnumerable<ItemProjetBase> Enumerer() => this.EnumererArbre<ItemProjetBase, Dossier, List<ItemProjetBase>>();
    #endregion

    public int Count => Liste.Count;
    #region iluminablecollection

    public override ICopyable CreerInstance()
    {
        return new Dossier();
    }



    /// <summary>
    /// Order matters: a failed base load is returned at once and nothing else is read. Children are
    /// rebuilt only when an Items entry exists, through CreateChildItem, and migration values are
    /// read last.
    /// </summary>
    public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        RetourAvecListErreur retour = new();

        RetourAvecListErreur retour1 = base.Charger(groupe, args, isChargerDepuisGray);
        if (!retour1.IsOperationReussie)
        {
            return retour1;
        }
        Nom = groupe.GetProprieteAndRemove(nameof(Nom), Constante.Tous, string.Empty);
        if (groupe.Contains(EnumGroupe.Items))
        {
            retour.AddRange(groupe.GetListAndRemove(Liste, isChargerDepuisGray, args, EnumGroupe.Items, null, CreateChildItem));
        }
        groupe.ChargerIEnregistrable(isChargerDepuisGray, args, InfoExtension, EnumGroupe.InfoExtension);

        RetourAvecListErreur retourCopy = LoadMigrationProperties(groupe, isChargerDepuisGray);
        if (!retourCopy.IsOperationReussie)
        {
            retour.AddRange(retourCopy);
        }
        return retour;

    }

    public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
        base.Enregistrer(groupe, args);
        if (!args.IsIn(EnumEnregistrerArgs.Persistance, EnumEnregistrerArgs.Export))
        {
            // Matches the ConditionEnregistrer on Nom: the name is skipped for Persistance and
            // Export saves.
            groupe.AjouterValeur(Nom, nameof(Nom), string.Empty);

        }
        groupe.AjouterIEnregistrable(args, InfoExtension, false, EnumGroupe.InfoExtension);
    }

    /// <summary>
    /// The base copy runs before the type check, so a mismatched source throws InterneException
    /// only after base state was copied.
    /// </summary>
    public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
        base.Copy(elementACopier, copyArgs);
        if (elementACopier is not Dossier dossier)
        {
            throw new InterneException($"Copie d'un {elementACopier.GetType()} impossible en {GetType()}");
        }

        Nom = dossier.Nom;

        // si le copyArgs est vide, on ne copie pas le contenu
        if (!copyArgs.IsVide)
        {
            // Empty copy arguments leave the child list as it is while name, extension and
            // collaborative data are still copied.
            Liste.CopyList(dossier.Liste, copyArgs);
        }

        InfoExtension!.Copy(dossier.InfoExtension, copyArgs);
        Collaboratif!.Copy(dossier.Collaboratif, copyArgs);
        // Re-parenting comes last so it also covers the children just copied.
        AttachChildrenToThis();
    }

    /// <summary>
    /// Gives each initialised folder a fresh InfoExtension, which Copy and Charger then fill.
    /// </summary>
    protected override void Initialiser()
    {
        base.Initialiser();
        InfoExtension = new InfoExtension();
    }

    public override string Cle => nameof(EnumGroupe.Folder);
    #endregion
    /// <summary>
    /// Item factory handed to GetListAndRemove; the project builds the child with this folder as
    /// parent and may return null.
    /// </summary>
    private ItemProjetBase? CreateChildItem(GroupePersistantDico groupe)
    {
        return GetProjet().GetItemProjet(groupe, this);
    }


}
