/*
 * Describes a REST data model that loads and saves its settings through a persisted group, copies
 * itself from another instance, and prepares a cloned REST database object for a query. Charger
 * and Enregistrer read and write the same keys with the same defaults that Initialiser sets, so a
 * group with missing keys loads into the same state as a fresh model. The connection-string
 * parameter list is handled on its own: PreCharger, PreCopy and PostEnregistrer move it as one
 * text value. CompleterBaseDeDonneeClonedPourRequete turns the format, identifier, extra
 * parameters and RSD list into the clone's model parameters and additional parameters.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Attribut;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.BI.Classe
{
    [DebuggerDisplay("Nom = {Nom} - {IdInstance}")]
    [ClasseAutomatized(HasPostEnregistrer = true, HasPreCharger = true, HasPreCopy = true)]
    public sealed partial class ModeleRest : Modele, ICopyable, IEnregistrable
    {
        #region Constructeur
        /// <summary>
        /// Takes its name from a catalog entry and has no parent. CreerInstance depends on this
        /// constructor, and Charger or Copy fill in the real state afterwards.
        /// </summary>
        private ModeleRest() : this(StringCatalog.arw(-2049159974), null, false)
        {
            // Constructeur utiliser pour le chargement à partir d'un groupe
        }

        public ModeleRest(string nom, Dossier parent) : this(nom, parent, false)
        { }

        public ModeleRest(string nom, Dossier parent, bool isBuilderAndCo) : base(nom, parent, isBuilderAndCo)
        {
            // In builder mode the model loads as Differentiel, and otherwise as TableauComplet.
            // Charger and Copy in this class never change this value.
            ChargementETL = IsBuilderAndCo ? EnumChargementETL.Differentiel : EnumChargementETL.TableauComplet;
        }
        #endregion

        #region Property

        /// <summary>
        /// Holds the extra connection-string entries. Each entry with a non-empty Libelle is
        /// written into the clone's parameters by CompleterBaseDeDonneeClonedPourRequete.
        /// </summary>
        [ProprieteAutomatized(
            Cle = "ParametreSupplementaire",
            ValeurParDefaut = "$g => new ParametreSupplementaireCData()$",
            TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
        public List<ParametreSupplementaireCData> ParametreSupplementaireConnecString { get; set; }

        [ProprieteAutomatized(Cle = "Pagination", ValeurParDefaut = EnumPaginationCData.Aucun)]
        public EnumPaginationCData TypePagination { get; set; }

        /// <summary>
        /// Paging counts as enabled for every TypePagination value except Aucun. In auto RSD mode
        /// this sends the additional parameters through RsdEditionHelper.ToRsdDictionary.
        /// </summary>
        public bool IsPagingEnable => TypePagination != EnumPaginationCData.Aucun;

        [ProprieteAutomatized(
            Cle = "CustomPaginationParametre",
            ValeurParDefaut = "$g => new ParametreSupplementaireCData()$",
            TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
        public List<ParametreSupplementaireCData> ParametrePaginationPersonnalise { get; set; }

        /// <summary>
        /// Builds the parameters as a list of name and sub-parameter pairs and stores them on the
        /// clone as connection-string text. It then picks at most one source for
        /// AdditionalParametres: the embedded raw-data RSD, the merged manual RSDs, or, in auto
        /// mode with RSDs outside creation, the paging dictionary or the merged RSDs. In auto mode
        /// while creating an RSD, or when there are no RSDs, AdditionalParametres is left as the
        /// clone already had it.
        /// </summary>
        public void CompleterBaseDeDonneeClonedPourRequete(BaseDeDonneeCDataRest baseDeDonneeCloned, bool isCreationRsd, bool isVoirDonneeBruteREST)
        {
            List<(string parametre, string sousParametre)> parametres;
            string concatenerLibelleRsd;
            Dictionary<string, string> value;
            Dictionary<string, string> value2;
            string valeur;
            parametres = new List<(string, string)>();
            ConnectionStringHelper.AddOrReplaceParametreIfNotEmpty(parametres, StringCatalog.arw(-2049160141), EnumFormatDonneeRESTHelper.GetLibelle(Format));
            ConnectionStringHelper.AddOrReplaceParametreIfNotEmpty(parametres, StringCatalog.arw(-2049160130), Identifiant);
            if (IsRsdModeAuto && isCreationRsd)
            {
                // Picks the RSD label. With no RSD it is the model's Nom, with exactly one it is
                // that RSD's Nom, and with two or more it is empty.
                concatenerLibelleRsd = ListRsd.Count switch
                {
                    0 => Nom,
                    // Si un seul Rsd, on prend son nom pour le mettre dans la connexion String
                    1 => ListRsd[0].Nom,
                    _ => string.Empty,
                };
                ConnectionStringHelper.AddOrReplaceParametre(parametres, StringCatalog.arw(-2049159725), StringCatalog.arw(-2049159735));
                // An empty label skips the sub-parameter. This happens with several RSDs, or when
                // the chosen Nom is itself empty.
                if (concatenerLibelleRsd != string.Empty)
                {
                    ConnectionStringHelper.AddOrReplaceSousParametre(parametres, StringCatalog.arw(-2049159685), StringCatalog.arw(-2049167742), concatenerLibelleRsd);
                }
            }
            foreach (ParametreSupplementaireCData parametre in ParametreSupplementaireConnecString)
            {
                valeur = parametre.RecupererValeurParametre();
                // Entries with a null or empty Libelle are dropped even when they have a value.
                if (!parametre.Libelle.IsStringNullOrEmpty())
                {
                    // Only the entry with this one label is path-encoded by
                    // HttpUtility.UrlPathEncode, so for example a space becomes %20. All other
                    // values are written as they are.
                    if (parametre.Libelle == StringCatalog.arw(-2049159705))
                    {
                        ConnectionStringHelper.AddOrReplaceParametre(parametres, parametre.Libelle, HttpUtility.UrlPathEncode(valeur));
                    }
                    else
                    {
                        ConnectionStringHelper.AddOrReplaceParametre(parametres, parametre.Libelle, valeur);
                    }
                }
            }
            // This must be set before the raw-data branch, because BuildRsdWithConnection receives
            // ParametreModele.
            baseDeDonneeCloned.ParametreModele = parametres.ToConnexionString();
            baseDeDonneeCloned.ComplementURL = ComplementURL;
            if (isVoirDonneeBruteREST)
            {
                // The raw-data view ignores IsRsdModeAuto and ListRsd and uses the embedded
                // resource RSD instead.
                baseDeDonneeCloned.AdditionalParametres = RsdEditionHelper.BuildRsdWithConnection(baseDeDonneeCloned, GetRsdDonneeBrute(), baseDeDonneeCloned.ParametreModele);
                return;
            }
            if (!IsRsdModeAuto)
            {
                // In manual mode every RSD writes into one shared dictionary, in list order.
                value = new Dictionary<string, string>();
                ListRsd.ForEach(delegate (RsdCDataRest rsd)
                {
                    rsd.CompleterInfosDictionnary(value);
                });
                baseDeDonneeCloned.AdditionalParametres = value;
                return;
            }
            // Runs only in auto mode. While an RSD is being created, the RSD list is not turned
            // into additional parameters.
            if (ListRsd.Any() && !isCreationRsd)
            {
                if (IsPagingEnable)
                {
                    baseDeDonneeCloned.AdditionalParametres = RsdEditionHelper.ToRsdDictionary(this);
                }
                else
                {
                    value2 = new Dictionary<string, string>();
                    ListRsd.ForEach(delegate (RsdCDataRest rsd)
                    {
                        rsd.CompleterInfosDictionnary(value2);
                    });
                    baseDeDonneeCloned.AdditionalParametres = value2;
                }
            }
        }

        public override bool IsModeleMySystem => true;
        #endregion

        #region Methodes

        public override string Cle => StringCatalog.arw(-2049167499);

        public override EnumTypeModele GetTypeModele() => EnumTypeModele.Rest;

        /// <summary>
        /// Reads the whole embedded resource as text and wraps it in a new RsdCDataRest on each
        /// call.
        /// </summary>
        private static RsdCDataRest GetRsdDonneeBrute()
        {
            using Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(StringCatalog.arw(-2049159783));
            using StreamReader streamReader = new StreamReader(manifestResourceStream);
            return new RsdCDataRest(StringCatalog.arw(-2049159766), streamReader.ReadToEnd());
        }

        /// <summary>
        /// Returns a new instance on every call, so a caller can change it without affecting later
        /// calls.
        /// </summary>
        public static RsdCDataRest GetDefaultRsd()
        {
            using Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(StringCatalog.arw(-2049159847));
            using StreamReader streamReader = new StreamReader(manifestResourceStream);
            return new RsdCDataRest(StringCatalog.arw(-2049159830), streamReader.ReadToEnd());
        }

        /// <summary>
        /// Reads the connection-string text stored under this key and removes it from the group,
        /// using an empty string when it is absent. It splits the text on ';' into
        /// ParametresConnexionsString and always reports success.
        /// </summary>
        private RetourAvecErreur PreCharger(GroupePersistantDico groupe)
        {
            ConnectionStringHelper.AddOrReplaceParametre(ParametresConnexionsString, groupe.GetProprieteAndRemove(StringCatalog.arw(-2049159911), string.Empty), ';');
            return RetourAvecErreur.OperationReussie;
        }

        private void PreCopy(ModeleRest modeleACopier)
        {
            // Goes through connection-string text, so this model gets its own parameter list
            // rather than a reference to the source's list.
            ParametresConnexionsString.SetParametres(modeleACopier.ParametresConnexionsString.ToConnexionString());
        }

        private void PostEnregistrer(GroupePersistantDico groupe)
        {
            // Writes under the same key that PreCharger reads and removes, so the two stay paired.
            groupe.AjouterValeur(ParametresConnexionsString.ToConnexionString(), StringCatalog.arw(-2049159911));
        }

        public override ICopyable CreerInstance()
        {
            return new ModeleRest();
        }

        /// <summary>
        /// Runs the base load first and returns the base result unchanged if it failed. The
        /// connection-string parameters are read next. Each following property is taken out of the
        /// group, with a default that matches Initialiser. Errors from the list loads are
        /// collected, and loading carries on after them.
        /// </summary>
        public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray = false)
        {
            RetourAvecListErreur retour;
            RetourAvecListErreur baseResult;
            RetourAvecErreur paramResult;

            retour = new RetourAvecListErreur();

            baseResult = base.Charger(groupe, args, isChargerDepuisGray);
            if (!baseResult.IsOperationReussie)
            {
                return baseResult;
            }

            paramResult = PreCharger(groupe);
            if (!paramResult.IsOperationReussie)
            {
                retour.Add(paramResult);
                return retour;
            }

            // Uses the same key that Enregistrer writes ComplementURL under. An empty string is
            // the default.
            ComplementURL = groupe.GetProprieteAndRemove(StringCatalog.arw(-2049159880), null, string.Empty, null);

            retour.AddRange(groupe.GetListAndRemove(ParametreSupplementaireConnecString, isChargerDepuisGray, args, StringCatalog.arw(-2049159892), null, (GroupePersistantDico g) => new ParametreSupplementaireCData()));
            retour.AddRange(groupe.GetListAndRemove(ListRsd, isChargerDepuisGray, args, StringCatalog.arw(-2049174722), null, (GroupePersistantDico g) => new RsdCDataRest()));

            // The defaults here are JSON and true, the same values that Enregistrer passes and
            // Initialiser sets.
            Format = groupe.GetProprieteAndRemove(StringCatalog.arw(-2049160141), null, EnumFormatDonneeREST.JSON, null);
            IsRsdModeAuto = groupe.GetProprieteAndRemove(StringCatalog.arw(-2049159474), null, true, null);

            TypePagination = groupe.GetProprieteAndRemove(StringCatalog.arw(-2049159454), null, EnumPaginationCData.Aucun, null);
            Pageoffsetparam = groupe.GetProprieteAndRemove(StringCatalog.arw(-2049159535), null, string.Empty, null);
            Pagesizeparam = groupe.GetProprieteAndRemove(StringCatalog.arw(-2049159541), null, string.Empty, null);
            Pagenumberparam = groupe.GetProprieteAndRemove(StringCatalog.arw(-2049159489), null, string.Empty, null);
            // Pagesize falls back to 1, matching Initialiser and Enregistrer.
            Pagesize = groupe.GetProprieteAndRemove(StringCatalog.arw(-2049159599), null, 1, null);
            Pageurlpath = groupe.GetProprieteAndRemove(StringCatalog.arw(-2049159614), null, string.Empty, null);

            // Custom pagination parameters are loaded last, after the scalar pagination settings.
            retour.AddRange(groupe.GetListAndRemove(ParametrePaginationPersonnalise, isChargerDepuisGray, args, StringCatalog.arw(-2049159568), null, (GroupePersistantDico g) => new ParametreSupplementaireCData()));

            return retour;
        }

        /// <summary>
        /// Writes every key that Charger reads, each with the same default value. PostEnregistrer
        /// runs last to add the connection-string text.
        /// </summary>
        public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            base.Enregistrer(groupe, args);

            groupe.AjouterValeur(ComplementURL, StringCatalog.arw(-2049159880), string.Empty);
            groupe.AjouterFromList(args, ParametreSupplementaireConnecString, StringCatalog.arw(-2049159892));
            groupe.AjouterFromList(args, ListRsd, StringCatalog.arw(-2049174722));

            // The defaults passed here must stay equal to the ones in Charger, or saved and
            // reloaded values could differ.
            groupe.AjouterValeur(Format, StringCatalog.arw(-2049160141), EnumFormatDonneeREST.JSON);
            groupe.AjouterValeur(IsRsdModeAuto, StringCatalog.arw(-2049159474), true);

            groupe.AjouterValeur(TypePagination, StringCatalog.arw(-2049159454), EnumPaginationCData.Aucun);
            groupe.AjouterValeur(Pageoffsetparam, StringCatalog.arw(-2049159535), string.Empty);
            groupe.AjouterValeur(Pagesizeparam, StringCatalog.arw(-2049159541), string.Empty);
            groupe.AjouterValeur(Pagenumberparam, StringCatalog.arw(-2049159489), string.Empty);
            groupe.AjouterValeur(Pagesize, StringCatalog.arw(-2049159599), 1);
            groupe.AjouterValeur(Pageurlpath, StringCatalog.arw(-2049159614), string.Empty);
            groupe.AjouterFromList(args, ParametrePaginationPersonnalise, StringCatalog.arw(-2049159568));
            PostEnregistrer(groupe);
        }

        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // The base copy runs before the type check. When the source is not a ModeleRest, the
            // base part is already copied when the exception is thrown.
            base.Copy(elementACopier, copyArgs);

            if (elementACopier is not ModeleRest modeleACopier)
            {
                // The message names the actual source type and this model's type.
                throw new InterneException(StringCatalog.arw(-2049177044) + elementACopier.GetType() + StringCatalog.arw(-2049176684) + GetType());
            }

            PreCopy(modeleACopier);

            ComplementURL = modeleACopier.ComplementURL;
            // The three lists are copied with CopyList and the same copyArgs. Scalar settings are
            // assigned directly.
            ParametreSupplementaireConnecString.CopyList(modeleACopier.ParametreSupplementaireConnecString, copyArgs, null);
            ListRsd.CopyList(modeleACopier.ListRsd, copyArgs, null);
            Format = modeleACopier.Format;
            IsRsdModeAuto = modeleACopier.IsRsdModeAuto;
            TypePagination = modeleACopier.TypePagination;
            Pageoffsetparam = modeleACopier.Pageoffsetparam;
            Pagesizeparam = modeleACopier.Pagesizeparam;
            Pagenumberparam = modeleACopier.Pagenumberparam;
            Pagesize = modeleACopier.Pagesize;
            Pageurlpath = modeleACopier.Pageurlpath;
            ParametrePaginationPersonnalise.CopyList(modeleACopier.ParametrePaginationPersonnalise, copyArgs, null);
        }

        /// <summary>
        /// Sets the same defaults that Charger and Enregistrer use. Every list starts empty rather
        /// than null, so the foreach loops and CopyList calls always have a list to work on.
        /// </summary>
        protected override void Initialiser()
        {
            base.Initialiser();
            ParametresConnexionsString = new List<(string parametre, string sousParametre)>();
            ComplementURL = string.Empty;
            ParametreSupplementaireConnecString = new List<ParametreSupplementaireCData>();
            ListRsd = new List<RsdCDataRest>();
            Format = EnumFormatDonneeREST.JSON;
            // New models start in auto RSD mode. This sends CompleterBaseDeDonneeClonedPourRequete
            // down its auto branches.
            IsRsdModeAuto = true;
            TypePagination = EnumPaginationCData.Aucun;
            Pageoffsetparam = string.Empty;
            Pagesizeparam = string.Empty;
            Pagenumberparam = string.Empty;
            // A page size of 1 matches the default that Charger reads and Enregistrer writes.
            Pagesize = 1;
            Pageurlpath = string.Empty;
            ParametrePaginationPersonnalise = new List<ParametreSupplementaireCData>();
        }
        #endregion
    }
}
