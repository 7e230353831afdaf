using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyException.FW.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyCore.FW.Classe;
using System.Collections.Generic;

namespace MyBuilder.BI.BI.Classe
{
    /// <summary>
    /// Classe contenant les champs calculed et champs calculés de report.
    /// </summary>
    [MyKernel.BI.Attribut.ClasseAutomatizedAttribute(Cle = "MyCalculatedFields")]
    public sealed class MesChampsCalculed : ICopyable, IEnregistrable
    {
        /// <summary>
        /// Readonly and set by the owner constructor, which CreerInstance also uses, so a copy
        /// keeps the same owner.
        /// </summary>
        private readonly IChampOwner _Owner;

        /// <summary>
        /// Constructeur sans paramètre.
        /// </summary>
        private MesChampsCalculed()
        {
            // Both lists exist as soon as the object is built, so Charger, Enregistrer and Copy
            // never see null lists.
            Constructeur();
        }

        /// <summary>
        /// Constructeur.
        /// </summary>
        /// <param name="owner">Le propriétaire des champs calculés.</param>
        internal MesChampsCalculed(IChampOwner owner)
            : this()
        {
            _Owner = owner;
        }

        /// <summary>
        /// Les champs calculés report.
        /// </summary>
        [MyKernel.BI.Attribut.ProprieteAutomatizedAttribute(Cle = "ReportCalculatedFields", ValeurParDefaut = "$d => new ChampCalculedReport()$",
            TypeDeCopie = MyKernel.BI.Attribut.EnumCasDeCopie.ListeDObjet)]
        public List<ChampCalculedReport> ChampsCalculedReport { get; private set; }

        /// <summary>
        /// Les champs calculés. old
        /// </summary>
        [MyKernel.BI.Attribut.ProprieteAutomatizedAttribute(Cle = "CalculatedFields", ValeurParDefaut = "$d => new ChampCalculed(_Owner)$",
            TypeDeCopie = MyKernel.BI.Attribut.EnumCasDeCopie.ListeDObjet)]
        public List<ChampCalculed> ChampsCalculed { get; private set; }

        #region ICopyable Membres

        /// <summary>
        /// Création d'une nouvelle instance compatible pour la copie.
        /// </summary>
        /// <returns>Le résultat de la copie.</returns>
        public ICopyable CreerInstance()
        {
            // Built with the same owner, so the ChampCalculed items the copy creates get that
            // owner too.
            return new MesChampsCalculed(_Owner);
        }

        #endregion

        #region IEnregistrable Membres

        /// <summary>
        /// Chargement du groupe persistant dico.
        /// </summary>
        /// <param name="groupe">Le groupe persistant dico.</param>
        /// <param name="args">Les arguments de chargement/enregistrement.</param>
        /// <param name="isChargerDepuisGray">dit si l'on charge depuis le dossier Gray.</param>
        /// <returns>Liste des Erreurs liées au groupePersistant.</returns>
        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // The lists are replaced with new empty ones before reading, so loading replaces what
            // was there and never adds to it.
            Constructeur();
            RetourAvecListErreur retour = new RetourAvecListErreur();
            retour.AddRange(groupe.GetListAndRemove(ChampsCalculedReport, isChargerDepuisGray, args, Cst.CLE_ChampsCalculedReport, null, d => new ChampCalculedReport()));

            // Each ChampCalculed is built through this instance so that it gets the same owner.
            retour.AddRange(groupe.GetListAndRemove(ChampsCalculed, isChargerDepuisGray, args, Cst.CLE_ChampsCalculed, null, CreerChampCalculed));

            return retour;
        }

        /// <summary>
        /// Enregistrement dans le groupe persistant dico.
        /// </summary>
        /// <param name="groupe">Le groupe persistant dico.</param>
        /// <param name="args">Les arguments de chargement/enregistrement.</param>
        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // The keys and their order match Charger, so a saved group can be loaded back.
            groupe.AjouterFromList(args, ChampsCalculedReport, Cst.CLE_ChampsCalculedReport);
            groupe.AjouterFromList(args, ChampsCalculed, Cst.CLE_ChampsCalculed);
        }

        #endregion

        #region ICle Membres

        /// <summary>
        /// Retourne la clé de la classe.
        /// </summary>
        public string Cle
        {
            get { return Cst.CLE_MesChampsCalculed; }
        }

        #endregion

        /// <summary>
        /// Copie de l'élément par paramètre dans cet élément.
        /// </summary>
        /// <param name="elementACopier">l'élément à copier dans cet élément.</param>
        /// <param name="copyArgs">Les arguments pour la copie.</param>
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            MesChampsCalculed autre = elementACopier as MesChampsCalculed;
            if (autre == null)
            {
                // A copy between different types is a programming error, so it throws instead of
                // returning a failure.
                throw new InterneException("Impossible de copier la classe depuis le type '" + elementACopier.GetType() +
                                           "' dans le type '" + GetType() + "'.");
            }
            // The lists are copied into this instance's own lists, so the references held by the
            // source object are not shared.
            Cloneur.CopyList(ChampsCalculedReport, autre.ChampsCalculedReport, copyArgs);
            Cloneur.CopyList(ChampsCalculed, autre.ChampsCalculed, copyArgs);
        }

        /// <summary>
        /// Initialise les listes de champs calculés.
        /// </summary>
        private void Constructeur()
        {
            ChampsCalculedReport = new List<ChampCalculedReport>();
            ChampsCalculed = new List<ChampCalculed>();
        }

        /// <summary>
        /// Permet de créer une instance de Champ Calculed pour le GroupDico
        /// </summary>
        /// <param name="groupePersistant">Le groupe persistant.</param>
        /// <returns>Le champ calculé créé.</returns>
        private ChampCalculed CreerChampCalculed(GroupePersistantDico groupePersistant)
        {
            return new ChampCalculed(_Owner);
        }
    }
}
