using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// L'accès d'un modèle fichier à un web service : l'URL (et ses paramètres) qui s'ajoute à la connexion pour lire les données.
    /// </summary>
    public sealed class AccesWebServiceModele : AccesFichierBase
    {
        private const string CleSuffixeURLDonnees = "DataUrl";

        public MyURL SuffixeURLDonnees { get; private set; } = new MyURL();

        /// <summary>
        /// La propriété de la réponse qui donne l'URL de la page suivante (pagination par URL suivante).
        /// </summary>
        public string UrlSuivanteProprieteNom { get; set; } = string.Empty;

        /// <summary>
        /// La pagination des appels : son type, le paramètre qui porte le décalage (nom, méthode, valeur de départ, pas)
        /// et s'il est envoyé dès le premier appel.
        /// </summary>
        public EnumTypePagination TypePagination { get; set; }

        public string PaginationNomOffset { get; set; } = string.Empty;

        public EnumMethodeWebService MethodePagination { get; set; }

        public int? ValeurInitialeWebService { get; set; }

        public int PaginationValeurOffset { get; set; }

        public bool PaginationIsUtiliserOffsetPremierAppel { get; set; }

        internal override RetourAvecErreur ValiderCheminFichier(bool isUriRelatifVerif) => RetourAvecErreur.OperationReussie;

        internal override bool EstEquivalent(AccesFichierBase objet) => objet is AccesWebServiceModele autre && autre.SuffixeURLDonnees.Equals(SuffixeURLDonnees);

        public override string Cle => nameof(AccesWebServiceModele);

        public override ICopyable CreerInstance() => new AccesWebServiceModele();

        public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            RetourAvecListErreur retour = base.Charger(groupe, args, isChargerDepuisGray);
            SuffixeURLDonnees = new MyURL();
            retour.AddRange(groupe.ChargerIEnregistrable(isChargerDepuisGray, args, SuffixeURLDonnees, CleSuffixeURLDonnees));
            UrlSuivanteProprieteNom = groupe.GetProprieteAndRemove(nameof(UrlSuivanteProprieteNom), null, string.Empty);
            TypePagination = groupe.GetProprieteAndRemove(nameof(TypePagination), null, EnumTypePagination.Aucun);
            PaginationNomOffset = groupe.GetProprieteAndRemove(nameof(PaginationNomOffset), null, string.Empty);
            MethodePagination = groupe.GetProprieteAndRemove(nameof(MethodePagination), null, EnumMethodeWebService.GET);
            ValeurInitialeWebService = groupe.GetProprieteAndRemove(nameof(ValeurInitialeWebService), null, 0);
            PaginationValeurOffset = groupe.GetProprieteAndRemove(nameof(PaginationValeurOffset), null, 0);
            PaginationIsUtiliserOffsetPremierAppel = groupe.GetProprieteAndRemove(nameof(PaginationIsUtiliserOffsetPremierAppel), null, false);
            return retour;
        }

        public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            base.Enregistrer(groupe, args);
            groupe.AjouterIEnregistrable(args, SuffixeURLDonnees, false, CleSuffixeURLDonnees);
            groupe.AjouterValeur(UrlSuivanteProprieteNom, nameof(UrlSuivanteProprieteNom));
            groupe.AjouterValeur(TypePagination, nameof(TypePagination));
            groupe.AjouterValeur(PaginationNomOffset, nameof(PaginationNomOffset));
            groupe.AjouterValeur(MethodePagination, nameof(MethodePagination));
            groupe.AjouterValeur(ValeurInitialeWebService ?? 0, nameof(ValeurInitialeWebService));
            groupe.AjouterValeur(PaginationValeurOffset, nameof(PaginationValeurOffset));
            groupe.AjouterValeur(PaginationIsUtiliserOffsetPremierAppel, nameof(PaginationIsUtiliserOffsetPremierAppel));
        }

        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            base.Copy(elementACopier, copyArgs);
            if (elementACopier is not AccesWebServiceModele acces)
            {
                throw new InterneException(TypeCopieIncompatibleException.Message + elementACopier.GetType() + TypeCopieIncompatibleException.MessageCopieQuNotCopier + GetType());
            }
            SuffixeURLDonnees.Copy(acces.SuffixeURLDonnees, copyArgs);
            UrlSuivanteProprieteNom = acces.UrlSuivanteProprieteNom;
            TypePagination = acces.TypePagination;
            PaginationNomOffset = acces.PaginationNomOffset;
            MethodePagination = acces.MethodePagination;
            ValeurInitialeWebService = acces.ValeurInitialeWebService;
            PaginationValeurOffset = acces.PaginationValeurOffset;
            PaginationIsUtiliserOffsetPremierAppel = acces.PaginationIsUtiliserOffsetPremierAppel;
        }
    }
}
