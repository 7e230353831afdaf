using System;

using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;

using MyKernel.BI.Persistance.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyCore.FW.Classe;
using MyException.FW.Classe;

namespace MyKernel.BI.BI.Classe;

/// <summary>
/// Représente un projet serveur MySystem, permettant la gestion du projet côté serveur et l'accès à sa persistance.
/// </summary>
/// <remarks>
/// Cette classe centralise toutes les informations et opérations liées au projet côté serveur :
/// - Gestion de l’identifiant du projet en base de données.
/// - Configuration locale du projet.
/// - Accès à la persistance du projet.
/// - Gestion des données serveur (InfoCompte, Projet, etc.).
/// </remarks>
[ClasseAutomatized(HasPostCharger = true)]
public sealed class SourceProjetServeur : SourceProjetBase, IEquatable<SourceProjetServeur>, IEnregistrable, ICopyable
{
    /// <summary>
    /// Identifiant unique du projet dans la base de données.
    /// </summary>
    private int? _id;

    /// <summary>
    /// Persistance du projet côté serveur.
    /// </summary>
    private PersistanceProjetServeur _persistanceProjet;

    #region Constructeur

    public SourceProjetServeur()
    {
    }
    /// <summary>
    /// Uses product MySystem_4_0 and a new, empty InfoCompte.
    /// </summary>
    public SourceProjetServeur(ConfigurationMySystemLocal configuration, string nomProjet):this(EnumProduit.MySystem_4_0, configuration, nomProjet,new InfoCompte())
    {
        
    }
    /// <summary>
    /// Initialise un nouveau projet serveur avec la configuration spécifiée et le nom du projet.
    /// </summary>
    /// <param name="produit">Produit MySystem associé au projet.</param>
    /// <param name="configuration">Configuration locale du projet.</param>
    /// <param name="nomProjet">Nom du projet.</param>
    /// <param name="infoCompte">Informations du compte associé au projet.</param>
    public SourceProjetServeur( EnumProduit produit, ConfigurationMySystemLocal configuration, string nomProjet, InfoCompte infoCompte): base(produit, configuration, nomProjet)
    {
        Configuration = configuration;
        PersistanceProjet = FabriquePersistanceProjet.Creer(Produit,configuration,Nom,infoCompte);
    }
    /// <summary>
    /// Initialise un nouveau projet serveur avec la configuration spécifiée et le nom du projet.
    /// </summary>
    /// <param name="configuration">Configuration locale du projet.</param>
    /// <param name="nomProjet">Nom du projet.</param>
    /// <param name="infoCompte">Informations du compte associé au projet.</param>
    /// <param name="nomFichierPersistance">Persistance à utiliser.( donné par les autres )</param>
    /// <param name="projet">Projet déjà existant qui permet de savoir à quoi va ressembler le nouveau projet</param>
    public SourceProjetServeur( ConfigurationMySystemLocal configuration, string nomProjet, InfoCompte infoCompte, string nomFichierPersistance,Projet projet =null) : this(EnumProduit.MySystem_4_0, configuration, nomProjet, infoCompte ?? new InfoCompte())
    {
        NomFichierPersistance = nomFichierPersistance; 
        // A given project replaces the one the persistence created and takes the new name, so its
        // old name is overwritten.
        if (projet != null)
        {
            PersistanceProjet.Projet =  projet;
            PersistanceProjet.Projet.Nom =  nomProjet;
            
        }
    }

    #endregion Constructeur

    #region PersistanceProjet

    /// <summary>
    /// Persistance du projet côté serveur.
    /// </summary>
    public PersistanceProjetServeur PersistanceProjet
    {
        get => _persistanceProjet;
        private set => _persistanceProjet = value;
    }

    #region PersistanceProjetOld

    public override PersistanceProjetBase PersistanceProjetOld => PersistanceProjet;

    #endregion PersistanceProjetOld
    
    /// <summary>
    /// Retourne le projet principal du serveur.
    /// </summary>
    /// <returns>Projet principal.</returns>
    public override Projet GetProjet()
    {
        return PersistanceProjet.Projet;
    }

    /// <summary>
    /// Retourne la persistance MySystem côté serveur pour la lecture.
    /// </summary>
    /// <returns>Persistance serveur en lecture seule.</returns>
    public override PersistanceMySystemClientLecture GetPersistance()
    {
        return PersistanceProjet.GetPersistance();
    }

    #endregion PersistanceProjet

    #region Configuration

    /// <summary>
    /// Configuration locale du projet.
    /// </summary>
    [ProprieteAutomatized( Cle = "Configuration", ValeurParDefaut = "$new ConfigurationMySystemLocal(\"\", Produit)$", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
    public ConfigurationMySystemLocal Configuration { get; private set; }

    #region Verification

    /// <summary>
    /// Vérifie que la configuration du projet est valide.
    /// </summary>
    /// <returns>Résultat de la validation.</returns>
    public override RetourAvecErreur IsValide()
    {
        return Configuration.IsValide();
    }

    #endregion Verification

    #endregion Configuration

    #region Équivalence de fonction serveur

    /// <summary>
    /// Charge le DTO du projet pour l’API ou le serveur.
    /// </summary>
    /// <param name="idCompte">Identifiant du compte associé.</param>
    /// <returns>DTO du projet.</returns>
    public ProjectDTO LoadDTO(int? idCompte)
    {
        var path = Configuration.GetCheminMySystemNormalise();
        // A project with no database id is sent with id 0.
        return new ProjectDTO(_id ?? default, idCompte, Nom, path);
    }

    /// <summary>
    /// Charge une instance de SourceProjetServeur à partir d’un DTO.
    /// </summary>
    /// <param name="project">DTO du projet.</param>
    /// <param name="info">Informations du compte associé.</param>
    /// <param name="produit">Produit MySystem associé.</param>
    /// <returns>Instance de SourceProjetServeur.</returns>
    public static SourceProjetServeur LoadSourceProjetServeur( ProjectDTO project, InfoCompte info, EnumProduit produit)
    {
        // The product given here only sets up the configuration. The instance itself is always
        // created as MySystem_4_0.
        var configuration = new ConfigurationMySystemLocal(produit);
        configuration.SetCheminMySystem(project.Path);

        // _id is set in the object initializer, after the constructor has already built the
        // persistence.
        return new SourceProjetServeur(EnumProduit.MySystem_4_0, configuration, project.Nom, info)
        {
            _id = project.Id
        };
    }

    #endregion Équivalence de fonction serveur

    #region Méthodes publiques

    /// <summary>
    /// Modifie le nom du projet et de la configuration locale.
    /// </summary>
    /// <param name="nouveauNom">Nouveau nom du projet.</param>
    public void SetNom(string nouveauNom)
    {
        // Nom and the configuration name are kept the same. The persistence is not rebuilt here,
        // so it keeps the name it was created with until the next load.
        Nom = nouveauNom;
        // Mais il faut mettre à jour également le nom dans la configuration
        Configuration.NomProjet = nouveauNom;
    }

    /// <summary>
    /// Rafraîchit la persistance du projet.
    /// </summary>
    /// <returns>Résultat du rafraîchissement.</returns>
    private RetourAvecListErreur RafraichirPersistance()
    {
        var infoCompte = PersistanceProjet?.InfoCompte ?? new InfoCompte();
        PersistanceProjet = FabriquePersistanceProjet.Creer(Produit,PersistanceProjet?.Configuration ?? Configuration,Nom,infoCompte);
        return new RetourAvecListErreur();
    }

    #endregion Méthodes publiques
    #region Egalite

     public  bool Equals(SourceProjetServeur other)
        {
            if (other == null) return false;
            if(ReferenceEquals(this, other)) return true;

            // Nom is not compared. Two sources with the same id, persistence and configuration are
            // equal even with different names.
            return _id == other._id && Equals(PersistanceProjet, other.PersistanceProjet) && Equals(Configuration, other.Configuration);
        }

      public override bool Equals(object obj)
        {
        
            return ReferenceEquals(this, obj) || obj is SourceProjetServeur other && Equals(other);
        }

      public override int GetHashCode()
        {
            // Uses the same three members as Equals. If any of them changes, the hash changes too.
            return HashCode.Combine(_id, PersistanceProjet, Configuration);
        }

    #endregion Egalite

    #region ICopyable

    /// <summary>
    /// Crée une nouvelle instance vide de SourceProjetServeur.
    /// </summary>
    /// <returns>Nouvelle instance de SourceProjetServeur.</returns>
    public override ICopyable CreerInstance()
    {
        return new SourceProjetServeur();
    }
    public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        var retour = new RetourAvecListErreur();
        var retourBase = base.Charger(groupe,args,isChargerDepuisGray);
        if (!retourBase.IsOperationReussie)
        {
            return retourBase;
        }
        
        // Loads into the Configuration object that already exists, the one created in Initialiser,
        // so the reference is not replaced.
        groupe.ChargerIEnregistrable(isChargerDepuisGray, args, Configuration, nameof(Configuration));
        
        // Rebuilt after the configuration is loaded, but with the persistence's own configuration
        // and account. It takes its name from the current Nom.
        var retourPersistance = RafraichirPersistance();
        if (!retourPersistance.IsOperationReussie)
            retour.AddRange(retourPersistance);
        
        return retour;
    }

    public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
        base.Enregistrer(groupe,args);
        groupe.AjouterIEnregistrable(args,Configuration,false,nameof(Configuration));
    }

    public override void Copy(ICopyable elementACopier , CopyArgs copyArgs ) 
    {
        base.Copy(elementACopier,copyArgs);

       

        if ( elementACopier is not SourceProjetServeur sourceProjetServeur)
        {
            throw new InterneException("On ne peut copier un objet de type " + elementACopier.GetType() + " vers un objet de type " +  GetType());
        }

        // Copies into the existing Configuration rather than sharing the source's object. _id and
        // the persistence are not copied.
        Configuration.Copy(sourceProjetServeur.Configuration,copyArgs);    
    }
    protected override void Initialiser()
    {
        base.Initialiser();
        // Starts with an empty project name for the current Produit, and loading or copying then
        // writes into this object.
        Configuration = new ConfigurationMySystemLocal(string.Empty,Produit);
    }
    #endregion ICopyable
}
