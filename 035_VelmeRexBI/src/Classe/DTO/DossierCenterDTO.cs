/*
 * Holds one Center folder as a tree: a name and an id, child folders of the same type, dashboards,
 * distributions, an extension object and a favourite flag. Both constructors run Initialiser
 * first, so every list and the extension object exist before Charger, Enregistrer or Copy use
 * them. The binary-group constructor converts its input to a dictionary group and hands it to
 * Charger. Charger and Enregistrer use the same PersistanceCenterConstante keys and the same
 * defaults, so what one writes the other reads back. Copy writes another instance's values into
 * this one's existing lists and extension object rather than taking the source's references.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using KellermanSoftware.CompareNetObjects;
using VelmeRex.BI.Classe.DTO;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Helper;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyPersistanceCenter.Interface.Classes.DTO;

namespace VelmeRex.BI.Classe.DTO {
    /// <summary>
    ///     Représente un dossier Center.
    /// </summary>
    [ClasseAutomatized(Cle = "DossierCenter")]
    public sealed class DossierCenterDTO : IObjetComparable, ICopyable, IEnregistrable {
        /// <summary>
        ///     Constructeur.
        /// </summary>
        public DossierCenterDTO() {
            // Runs before anything else so that the lists and InfoExtension are never null;
            // Charger, Enregistrer and Copy dereference them without checks.
            Initialiser();
        }

        /// <summary>
        ///     Constructeur à partir d'un groupe persistant binaire.
        /// </summary>
        /// <param name="groupe">Le groupe.</param>
        public DossierCenterDTO(GroupePersistantBinaire groupe) : this() {
            // The chained this() has already initialised every member, and Charger initialises
            // again before filling from the converted dictionary; the error list Charger returns
            // is discarded here.
            Charger(groupe.ToGroupePersistantDico());
        }

        /// <summary>
        ///     Le nom du dossier Center.
        /// </summary>
        [ProprieteAutomatized(Cle = "name", ValeurParDefaut = "")]
        public string Name { get; set; }

        /// <summary>
        ///     L'identifiant du dossier Center.
        /// </summary>
        [ProprieteAutomatized(Cle = "id", ValeurParDefaut = "")]
        public string Id { get; set; }

        /// <summary>
        ///     Les dossiers Center fils.
        /// </summary>
        [ProprieteAutomatized(Cle = "Groups", ValeurParDefaut = "$_ => new DossierCenterDTO()$",
            TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
        public List<DossierCenterDTO> DossiersCenter { get; set; }

        /// <summary>
        ///     Les tableaux de bord fils.
        /// </summary>
        [ProprieteAutomatized(Cle = "Dashboards", ValeurParDefaut = "$_ => new DashboardDTO()$",
            TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
        public List<DashboardDTO> Dashboards { get; set; }

        /// <summary>
        ///     Les diffusions.
        /// </summary>
        [ProprieteAutomatized(Cle = "Distributions", ValeurParDefaut = "$_ => new DistributionExecutionDTO()$",
            TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
        public List<DistributionExecutionDTO> Diffusions { get; set; }

        /// <summary>
        ///     Les informations d'extension.
        /// </summary>
        [ProprieteAutomatized(Cle = "infoExtension", ValeurParDefaut = "$new CenterInfoExtensionDTO()$",
            TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public CenterInfoExtensionDTO InfoExtension { get; set; }

        /// <summary>
        ///     Indique si le dossier center est dans les favoris.
        /// </summary>
        [ProprieteAutomatized(Cle = "IsFavori", ValeurParDefaut = false)]
        [DataMember(Name = "isFavori")]
        public bool IsFavori { get; set; }

        /// <inheritdoc />
        public void SetConfiguration(ComparisonConfig configurationACompleter) {
            // Makes comparison treat an empty Name or Id the same as a null one, in line with the
            // string.Empty defaults used when loading and saving.
            configurationACompleter.TreatStringEmptyAndNullTheSame = true;
        }

        /// <inheritdoc />
        public ICopyable CreerInstance() {
            // Returns a new, initialised instance of the same type, with empty lists and a new
            // extension object.
            return new DossierCenterDTO();
        }

        /// <inheritdoc />
        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args = EnumEnregistrerArgs.TousSauf_Id,
            bool isChargerDepuisGray = false) {
            // Resets every member first, so values from an earlier load on a reused instance are
            // replaced before the group is read.
            Initialiser();

            // Only the three list loads add to this result; the scalar reads and the extension
            // load add nothing.
            var retourChargement = new RetourAvecListErreur();

            // The third argument is the fallback, string.Empty, the same default used by
            // Initialiser and by Enregistrer.
            Name = groupe.GetProprieteAndRemove(PersistanceCenterConstante.Name, null, string.Empty);
            Id = groupe.GetProprieteAndRemove(PersistanceCenterConstante.Id, null, string.Empty);
            // The freshly created lists are passed in to be filled, and the lambda supplies a new
            // element of the right type for each entry.
            retourChargement.AddRange(groupe.GetListAndRemove(DossiersCenter, isChargerDepuisGray, args,
                PersistanceCenterConstante.Groups, valeurDefaut: _ => new DossierCenterDTO()));
            retourChargement.AddRange(groupe.GetListAndRemove(Dashboards, isChargerDepuisGray, args,
                PersistanceCenterConstante.Dashboards, valeurDefaut: _ => new DashboardDTO()));
            retourChargement.AddRange(groupe.GetListAndRemove(Diffusions, isChargerDepuisGray, args,
                PersistanceCenterConstante.Distributions, valeurDefaut: _ => new DistributionExecutionDTO()));
            // Loads into the InfoExtension object that Initialiser just created instead of
            // assigning a new one; its outcome is not added to retourChargement.
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, InfoExtension, PersistanceCenterConstante.InfoExtension);
            // The false fallback matches Initialiser and the default passed in Enregistrer.
            IsFavori = groupe.GetProprieteAndRemove(PersistanceCenterConstante.IsFavori, null, false);

            return retourChargement;
        }

        /// <inheritdoc />
        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args) {
            // Each call uses the same key and default as the matching read in Charger, so a saved
            // group loads back into equal values; a key or default changed in one method needs the
            // same change in the other.
            groupe.AjouterValeur(Name, PersistanceCenterConstante.Name, string.Empty);
            groupe.AjouterValeur(Id, PersistanceCenterConstante.Id, string.Empty);
            // args is forwarded to each child list, as Charger forwards it when reading them.
            groupe.AjouterFromList(args, DossiersCenter, PersistanceCenterConstante.Groups);
            groupe.AjouterFromList(args, Dashboards, PersistanceCenterConstante.Dashboards);
            groupe.AjouterFromList(args, Diffusions, PersistanceCenterConstante.Distributions);
            groupe.AjouterIEnregistrable(args, InfoExtension, cleGroupePersistant: PersistanceCenterConstante.InfoExtension);
            groupe.AjouterValeur(IsFavori, PersistanceCenterConstante.IsFavori, false);
        }

        /// <inheritdoc />
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs) {
            // Only another DossierCenterDTO can be copied; any other type raises InterneException
            // naming both types.
            if (elementACopier is not DossierCenterDTO folderCenterParams)
                throw new InterneException("Impossible de copier un objet de type " + elementACopier.GetType() + " en objet de type " +
                                           GetType());

            Name = folderCenterParams.Name;
            Id = folderCenterParams.Id;
            // The targets are the lists this instance already holds, and copyArgs is passed on to
            // each list copy.
            Cloneur.CopyList(DossiersCenter, folderCenterParams.DossiersCenter, copyArgs);
            Cloneur.CopyList(Dashboards, folderCenterParams.Dashboards, copyArgs);
            Cloneur.CopyList(Diffusions, folderCenterParams.Diffusions, copyArgs);
            // Copies into this instance's own extension object instead of sharing the source's
            // reference.
            InfoExtension.Copy(folderCenterParams.InfoExtension, copyArgs);
            IsFavori = folderCenterParams.IsFavori;
        }

        /// <summary>
        ///     Initialise le dossier center.
        /// </summary>
        private void Initialiser() {
            // These values match the ProprieteAutomatized defaults and the fallbacks used in
            // Charger and Enregistrer.
            Name = string.Empty;
            Id = string.Empty;
            // New empty lists, not cleared ones, so a list handed out before a reload keeps its
            // entries.
            DossiersCenter = [];
            Dashboards = [];
            Diffusions = [];
            InfoExtension = new CenterInfoExtensionDTO();
            IsFavori = false;
        }

        /// <inheritdoc />
        public string Cle => PersistanceGrayConstante.DossierCenter;
    }
}
