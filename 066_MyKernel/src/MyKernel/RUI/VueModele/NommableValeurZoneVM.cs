/*
 * Describes a named zone setting. It is built either from an existing Zone, which keeps its
 * reference and is marked as not new, or from explicit settings for a new zone with an empty
 * reference. The display name joins the title or zone name with the reference, after two
 * ZoneService strings are stripped from it. Only IsNouvelleZone notifies on set. The other
 * properties are plain fields, so callers changing Titre or ZoneExcel call MettreAJourNom to
 * refresh bindings on Nom.
 */
using MyKernel.RUI.VueModele.Interface;
using MyTableur.FW.FW.Service;
using MyTableur.FW.FW.Struct;
using GalroVik.FW.Helper;
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele.Interface;
using System;

namespace MyKernel.RUI.VueModele
{
    public sealed class NommableValeurZoneVM : NommableValeurBaseVM
    {
        /// <summary>
        /// Set only by the constructors and read by Nom for the bracketed address.
        /// </summary>
        readonly String m_Range;
        string m_Titre;
        string m_ZoneExcel;
        string m_ValeurParDefaut;
        int m_NbValeursSelectionnable;
        bool m_IsAfficherValeurTout;
        bool m_IsAfficherValeurVide;
        bool m_IsRafraichirAutoInvite;

        bool m_IsNouvelleZone;
        static readonly string NomPropertyIsNouvelleZone;

        #region Constructeur

        /// <summary>
        /// Nouvelle instance existante (a partie d'une zone du classeur)
        /// </summary>
        /// <param name="titre"></param>
        /// <param name="zone"></param>
        public NommableValeurZoneVM(string titre, Zone zone, ISelecteur selecteur) : base(selecteur)
        {
            // From an existing zone only the title, reference and name are taken. The remaining
            // settings keep their field defaults: null, 0 and false.
            Titre = titre;
            m_Range = zone.Reference;
            ZoneExcel = zone.Nom;
            IsNouvelleZone = false;
        }

        /// <summary>
        /// Nouvelle instance (contenu vide)
        /// </summary>
        /// <param name="titre"></param>
        /// <param name="isAfficherTout"></param>
        /// <param name="isAfficherVide"></param>
        /// <param name="isRafraichirAutoInvite"></param>
        public NommableValeurZoneVM(string titre, string zoneExcel, string valeurParDefaut, int nbValeursSelectionnable,
            bool isAfficherTout, bool isAfficherVide, bool isRafraichirAutoInvite, ISelecteur selecteur) : base(selecteur)
        {
            Titre = titre;
            ZoneExcel = zoneExcel;
            ValeurParDefaut = valeurParDefaut;
            NbValeursSelectionnable = nbValeursSelectionnable;
            IsAfficherValeurTout = isAfficherTout;
            IsAfficherValeurVide = isAfficherVide;
            IsRafraichirAutoInvite = isRafraichirAutoInvite;
            // An empty reference means Nom shows no bracketed address.
            m_Range = string.Empty;

            IsNouvelleZone = true;
        }
        #endregion

        static NommableValeurZoneVM()
        {
            System.Linq.Expressions.ParameterExpression param = System.Linq.Expressions.Expression.Parameter(typeof(NommableValeurZoneVM), "x");
            NomPropertyIsNouvelleZone = ReflexionHelper<NommableValeurZoneVM>.GetNomMembreAvecAjout(System.Linq.Expressions.Expression.Lambda<Func<NommableValeurZoneVM, bool>>(System.Linq.Expressions.Expression.Property(param, typeof(NommableValeurZoneVM).GetMethod("get_IsNouvelleZone")), param));
        }

        #region Propriétés

        public override string Nom
        {
            get
            {
                // Titre takes priority over ZoneExcel, and when both are empty the name stays
                // empty. For example, Titre "Ventes" with m_Range "Feuil1!A1:B2" (neither stripped
                // string present) gives "Ventes [Feuil1!A1:B2]". With an empty m_Range the result
                // is just "Ventes".
                string nom = string.Empty;
                if ((string.IsNullOrEmpty(Titre) == false))
                {
                    nom = Titre;
                }
                else if (string.IsNullOrEmpty(ZoneExcel) == false)
                {
                    nom = ZoneExcel;
                }
                // Each of the two ZoneService strings is replaced by an empty string, ignoring
                // case, before testing whether any address remains. A range made only of those
                // strings therefore adds no brackets.
                var adresseSansOnglet = m_Range.Remplacer(ZoneService.OngletCommentaireNom, string.Empty, StringComparison.OrdinalIgnoreCase).Remplacer(ZoneService.OngletClasseurGenerique, string.Empty, StringComparison.OrdinalIgnoreCase);
                if (string.IsNullOrEmpty(adresseSansOnglet) == false)
                {
                    nom = nom + " [" + adresseSansOnglet + "]";
                }
                return nom;
            }
        }

        /// <summary>
        /// Nom depends on Titre and ZoneExcel, whose setters raise nothing, so this must be called
        /// after changing them for the display to follow.
        /// </summary>
        public void MettreAJourNom()
        {
            OnPropertyChanged(NomName);
        }

        public string Titre
        {
            get { return m_Titre; }
            set { m_Titre = value; }
        }

        public string ZoneExcel
        {
            get { return m_ZoneExcel; }
            set { m_ZoneExcel = value; }
        }

        public string ValeurParDefaut
        {
            get { return m_ValeurParDefaut; }
            set { m_ValeurParDefaut = value; }
        }


        public int NbValeursSelectionnable
        {
            get { return m_NbValeursSelectionnable; }
            set { m_NbValeursSelectionnable = value; }
        }

        public bool IsAfficherValeurTout
        {
            get { return m_IsAfficherValeurTout; }
            set { m_IsAfficherValeurTout = value; }
        }

        public bool IsAfficherValeurVide
        {
            get { return m_IsAfficherValeurVide; }
            set { m_IsAfficherValeurVide = value; }
        }

        public bool IsRafraichirAutoInvite
        {
            get { return m_IsRafraichirAutoInvite; }
            set { m_IsRafraichirAutoInvite = value; }
        }

        public bool IsNouvelleZone
        {
            get { return m_IsNouvelleZone; }
            set
            {
                // Notifies on every set, even when the value is unchanged.
                m_IsNouvelleZone = value;
                // On prévient les "autres" de changer directement :)
                OnPropertyChanged(NomPropertyIsNouvelleZone);
            }
        }

        #endregion
    }
}
