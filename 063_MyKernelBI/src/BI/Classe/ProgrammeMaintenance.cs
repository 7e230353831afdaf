/*
 * Describes a maintenance program that has only an identifier, a name and a description.
 * Enregistrer writes them under "ID", "Name" and "Description", and Charger clears the fields and
 * then reads those keys back. Unlike ProgrammeEtl, the name is written in every save mode. The
 * constructor is internal, so only this assembly creates instances; each one gets an
 * "ACTION_MAINTENANCE_" plus GUID identifier.
 */
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyKernel.BI.Moteur.Interface;
using GalroVik.FW.Interface;
using MyKernel.BI.Attribut;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using System;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;

namespace MyKernel.BI.BI.Classe;
[ClasseAutomatized(Cle = "Maintenance")]
public sealed class ProgrammeMaintenance :
    IProgrammable,INom
{
    private string _identifiant;
    private string _Nom;
    private string _description;
    /// <SUMMARY>
    ///Clé identifiant le modèle de donn_tranformer
    /// </SUMMARY>
    [ProprieteAutomatized(Cle = "ID", ValeurParDefaut = "")]
    public string Identifiant
    {
        get
        {
            return _identifiant;
        }
        private set => _identifiant = value;
    }
    public EnumTypeProgramme TypeProgramme => EnumTypeProgramme.Maintenance;
    /// <SUMMARY>
    /// Donne un nom à l'ETL
    /// </SUMMARY>
    [ProprieteAutomatized(Cle = "Name",ValeurParDefaut = "")]

    public string Nom
    {
        get { return _Nom; }
        internal set => _Nom = value;

    }

    /// <SUMMARY>
    ///Description de l'ETL
    /// </SUMMARY>
    [ProprieteAutomatized(Cle = "Description", IsAvecRetourChariot = true, ValeurParDefaut = null)]
    public string Description
    {
        get { return _description; }
        private set => _description = value;

    }
   


    #region Implémentation de ICopyable
    /// <see cref="ICopyable.CreerInstance" />
    public ICopyable CreerInstance()
    {
        return new ProgrammeMaintenance();
    }
    #endregion

    #region Surcharge de IEnregistrable

    /// <SUMMARY>
    ///Récupères les variables au chargement
    /// </SUMMARY>
    
    /// <see cref="IChargerHeritable.Charger" />
    public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        // Clears all three fields first, which also drops the identifier given by the constructor
        // before the loaded "ID" replaces it.
        InitialiserHeritable();
            RetourAvecListErreur retour = new RetourAvecListErreur();

            #region Identifiant
            Identifiant = groupe.GetProprieteAndRemove("ID");
            #endregion


            Nom = groupe.GetProprieteAndRemove("Name");
            // OterDiese here pairs with AjouterDiese in Enregistrer; changing one means changing
            // the other.
            Description = groupe
                .GetProprieteAndRemove("Description").OterDiese();
            return retour;

    }
    /// <see cref="IEnregistrerHeritage.Enregistrer" />
    public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {

        #region Identifiant
        groupe.AjouterValeur(Identifiant, "ID");

        #endregion

        #region Nom
        groupe.AjouterValeur(Nom, "Name");
        #endregion

        #region Description
        groupe.AjouterValeur(Description.AjouterDiese(), "Description");
        #endregion
    }

    #endregion

    /// <summary>
    /// Methode qui permet de copier rapidement un ETL
    /// </summary>
    /// <param name="elementACopier"></param>
    /// <param name="copyArgs"></param>
    public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
        // Only another ProgrammeMaintenance is accepted; any other type throws InterneException
        // naming both types.
        if (!(elementACopier is ProgrammeMaintenance actionMaintenanceACopier))
        {
            throw new InterneException(
                $"Il n'est pas possible de copier un élément de type {elementACopier.GetType()} à un élément de type {this.GetType()}");
        }
        #region IProgrammeinterface
        Identifiant = actionMaintenanceACopier.Identifiant;
        Nom = actionMaintenanceACopier.Nom;
        Description = actionMaintenanceACopier.Description;
        #endregion
    }

    /// <summary>
    /// Internal, so code outside this assembly cannot create a maintenance program.
    /// </summary>
    internal ProgrammeMaintenance()
    {
       InitialiserHeritable();
       // Replaces the empty identifier set just above with a GUID-based one, so each instance
       // starts distinct.
       Identifiant = "ACTION_MAINTENANCE_" + System.Guid.NewGuid().ToString();
    }

    /// <summary>
    /// Private here, unlike ProgrammeEtl's public version, and it generates no identifier.
    /// </summary>
    private void InitialiserHeritable()
    {
        _identifiant = string.Empty;
        _Nom = string.Empty;
        _description = null;
    }

    /// <summary>
    /// Same key as the Cle in the ClasseAutomatized attribute.
    /// </summary>
    public string Cle => "Maintenance";
}
