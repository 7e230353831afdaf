/*
 * Holds the map field styling (representation, marker and main colours, shading flags, the colour
 * list, the colour count and the thresholds) and persists, reloads and copies it. Initialiser sets
 * the defaults, including five default colours and four default thresholds, and both the
 * constructor and Charger run it first. Charger then reads the current keys and afterwards replays
 * older keys through ChargerInitialisant, so legacy values override current ones when both are
 * present. Enregistrer skips the two colours and the thresholds while they equal their defaults,
 * whereas the colour list is always written.
 */
using MyBuilder.BI.BI.MyEnum;
using VelmeRex.BI.Classe.Theme;
using VelmeRex.BI.MyEnum.Theme;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelmeRex.BI.Classe
{
    [ClasseAutomatized(Cle = "MapFieldProperties", HasPostInitialiser =true, HasPostCharger = true)]
    public sealed class ProprieteChampCarte : ICopyable, IEnregistrable
    {

        #region Champs
        /// <summary>
        /// Default templates: Initialiser hands out clones of the two colours, and Enregistrer
        /// compares against these fields to decide whether the colours and thresholds are written.
        /// </summary>
        private readonly CouleurNuancier _CouleurMarqueurParDefaut = new CouleurNuancier(new IdentifiantCouleur(EnumTypeCouleur.Palette, 3), 100);
        private readonly CouleurNuancier _CouleurPrincipaleParDefaut = new CouleurNuancier(new IdentifiantCouleur(EnumTypeCouleur.Palette, 0), 100);
        private readonly IReadOnlyList<double> _SeuilsParDefaut = new List<double>() { 0.2, 0.4, 0.6, 0.8 };
        /// <summary>
        /// Five shades of palette colour 0 whose last constructor argument rises 20, 40, 60, 80,
        /// 100; alongside the four thresholds above, this matches the default NombreCouleurs of 5.
        /// </summary>
        private readonly IReadOnlyList<CouleurNuancier> _CouleursParDefaut = new List<CouleurNuancier>() { new CouleurNuancier(EnumTypeCouleur.Palette, 0, 20), new CouleurNuancier(EnumTypeCouleur.Palette, 0, 40), new CouleurNuancier(EnumTypeCouleur.Palette, 0, 60), new CouleurNuancier(EnumTypeCouleur.Palette, 0, 80), new CouleurNuancier(EnumTypeCouleur.Palette, 0, 100) };
        #endregion        
        #region Méthodes privées
       
        /// <summary>
        /// Appends to the lists Initialiser has just created empty, so after initialisation
        /// Couleurs holds five entries and Seuils four.
        /// </summary>
        private void InitialiserPlus()
        {
            Couleurs.AddRange(_CouleursParDefaut);
            Seuils.AddRange(_SeuilsParDefaut);
        }
        /// <summary>
        /// Reads keys from the older format after the current ones. The old colour count is stored
        /// one lower: a stored 4 becomes NombreCouleurs = 5, with 4 as the fallback passed to the
        /// read, also giving 5. Because it runs after ColorsCount is read, this value replaces it.
        /// </summary>
        private RetourAvecListErreur ChargerInitialisant(GroupePersistantDico x, EnumEnregistrerArgs y, bool isChargerDepuisGray)
        {
            RetourAvecListErreur retour = new RetourAvecListErreur();
            if (x.Contains(nameof(NombreCouleurs)))
            {
                NombreCouleurs = x.GetProprieteAndRemove(nameof(NombreCouleurs), 4) + 1;
            }
            ChargerSuitePourNeocV5_16(x);
            return retour;
        }

        /// <summary>
        /// Each older colour key is read only if present, so missing keys keep what Charger already
        /// loaded. A "ColorGroup" list replaces Couleurs entirely: the list is cleared and one
        /// CouleurNuancier is built per dictionary entry, while OfType skips entries of other
        /// kinds. A null list returns before the clear, keeping the current colours.
        /// </summary>
        private void ChargerSuitePourNeocV5_16(GroupePersistantDico x)
        {
            if (x.Contains(nameof(CouleurMarqueur)))
            {
                CouleurMarqueur = x.GetProprieteAsIEnregistrableAndRemove(nameof(CouleurMarqueur), _CouleurMarqueurParDefaut, id => new CouleurNuancier(id));
            }
            if (x.Contains(nameof(CouleurPrincipale)))
            {
                CouleurPrincipale = x.GetProprieteAsIEnregistrableAndRemove(nameof(CouleurPrincipale), _CouleurPrincipaleParDefaut, id => new CouleurNuancier(id));
            }
            if (x.Contains("ColorGroup"))
            {
                GroupePersistantList listTemp = x.GetGroupeListAndRemove("ColorGroup");
                if (listTemp == null)
                {
                    return;
                }
                Couleurs.Clear();
                IEnumerable<GroupePersistantDico> noeudDesCouleurs = listTemp.OfType<GroupePersistantDico>();
                foreach (GroupePersistantDico groupePersistantDicoColor in noeudDesCouleurs)
                {
                    Couleurs.Add(groupePersistantDicoColor.GetProprieteAsIEnregistrable(null, id => new CouleurNuancier(id)));
                }
            }
        }
        #endregion
        #region Constructeur
        public ProprieteChampCarte()
        {
            Initialiser();
        }
        #endregion
        #region Proprietes enregistrables
        [ProprieteAutomatized(Cle = "MapRepresentation", ValeurParDefaut = EnumRepresentationCarte.Choroplethe)]
        public EnumRepresentationCarte RepresentationCarte { get; set; }
        [ProprieteAutomatized(Cle = "MarkerNuancedColor", ValeurParDefaut = "$_CouleurMarqueurParDefaut.Cloner()$", ConditionEnregistrer ="!CouleurMarqueur.Equals(_CouleurMarqueurParDefaut)", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public CouleurNuancier CouleurMarqueur { get; set; }
        [ProprieteAutomatized(Cle = "IsShadedColor", ValeurParDefaut = true)]
        public bool IsCouleurDegraded { get; set; }
        [ProprieteAutomatized(Cle = "MainNuancedColor", ValeurParDefaut = "$_CouleurPrincipaleParDefaut.Cloner()$", ConditionEnregistrer = "!CouleurPrincipale.Equals(_CouleurPrincipaleParDefaut)", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public CouleurNuancier CouleurPrincipale { get; set; }
        [ProprieteAutomatized(Cle = "IsColorForMaximum", ValeurParDefaut = true)]
        public bool IsCouleurPourMax { get; set; }
        [ProprieteAutomatized(Cle = "ColorsNuanced", IsChargerSiPropExiste = true, TypeDeCopie = EnumCasDeCopie.ListeDObjet, ValeurParDefaut = "$_ => new CouleurNuancier(EnumTypeCouleur.Palette, 0)$")]
        public List<CouleurNuancier> Couleurs { get; set; }
        [ProprieteAutomatized(Cle = "AreStepsAuto", ValeurParDefaut = true)]
        public bool IsSeuilAuto { get; set; }
        [ProprieteAutomatized(Cle = "ColorsCount", ValeurParDefaut = 5)]
        public int NombreCouleurs { get; set; }
        [ProprieteAutomatized(Cle = "ArePercentSteps", ValeurParDefaut = true)]
        public bool IsSeuilPourcent { get; set; }
        [ProprieteAutomatized(Cle = "Steps", TypeDeCopie = EnumCasDeCopie.ListeDeTypeDeBase, IsChargerSiPropExiste = true, ConditionEnregistrer = "!Seuils.AreListPareil(_SeuilsParDefaut)")]
        public List<double> Seuils { get; set; }
        #endregion

        #region Interfaces
        public ICopyable CreerInstance()
        {
            return new ProprieteChampCarte();
        }
        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            Initialiser();
            RetourAvecListErreur retourFinal = new RetourAvecListErreur();
            RepresentationCarte = groupe.GetProprieteAndRemove(nameof(RepresentationCarte), EnumRepresentationCarte.Choroplethe);
            // The marker and main colours are passed as the instances Initialiser just created,
            // under the same keys Enregistrer uses for them.
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, CouleurMarqueur, "peldevioColorMarker");
            IsCouleurDegraded = groupe.GetProprieteAndRemove("IsColorShaded", true);
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, CouleurPrincipale, "peldevioColorMain");
            IsCouleurPourMax = groupe.GetProprieteAndRemove("IsColorMaximum", true);
            // The colour list and the thresholds are read only when their keys exist; otherwise
            // the defaults from InitialiserPlus remain.
            if (groupe.Contains(nameof(Couleurs)))
            {
                retourFinal.AddRange(groupe.GetListAndRemove(Couleurs, isChargerDepuisGray, args, nameof(Couleurs), null, group => new CouleurNuancier(new IdentifiantCouleur())));
            }
            IsSeuilAuto = groupe.GetProprieteAndRemove(nameof(IsSeuilAuto), true);
            // Current colour count key; ChargerInitialisant may replace it afterwards with the
            // legacy value.
            NombreCouleurs = groupe.GetProprieteAndRemove("ColorsCount", 5);
            IsSeuilPourcent = groupe.GetProprieteAndRemove(nameof(IsSeuilPourcent), true);
            if (groupe.Contains(nameof(Seuils)))
            {
                groupe.FillIListAndRemove(Seuils, nameof(Seuils), null);
            }
            // Must run last so that legacy keys override the current values read above; only a
            // failing result is merged.
            RetourAvecListErreur retour =  ChargerInitialisant(groupe, args, isChargerDepuisGray);
            if (!retour.IsOperationReussie)
            {
                retourFinal.AddRange(retour);
            }
            return retourFinal;

        }
        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterValeur(RepresentationCarte, nameof(RepresentationCarte), EnumRepresentationCarte.Choroplethe);
            // A colour equal to its default is not written; on load Initialiser restores the same
            // default, so the value round-trips.
            if (!CouleurMarqueur.Equals(_CouleurMarqueurParDefaut))
            {
                groupe.AjouterIEnregistrable(args, CouleurMarqueur, false, "peldevioColorMarker");
            }
            groupe.AjouterValeur(IsCouleurDegraded, "IsColorShaded", true);
            if (!CouleurPrincipale.Equals(_CouleurPrincipaleParDefaut))
            {
                groupe.AjouterIEnregistrable(args, CouleurPrincipale, false, "peldevioColorMain");
            }
            groupe.AjouterValeur(IsCouleurPourMax, "IsColorMaximum", true);
            // The colour list is written unconditionally, unlike the thresholds below.
            groupe.AjouterFromList(args, Couleurs, nameof(Couleurs));
            groupe.AjouterValeur(IsSeuilAuto, nameof(IsSeuilAuto), true);
            groupe.AjouterValeur(NombreCouleurs, "ColorsCount", 5);
            groupe.AjouterValeur(IsSeuilPourcent, nameof(IsSeuilPourcent), true);
            // The thresholds are omitted unless AreListPareil reports a difference from the four
            // defaults.
            if (!Seuils.AreListPareil(_SeuilsParDefaut))
            {
                groupe.AjouterFromIList(Seuils, nameof(Seuils));
            }
        }
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            ProprieteChampCarte source = elementACopier as ProprieteChampCarte;
            if (source == null)
            {
                throw new MyCore.FW.Classe.InterneException("La copie est impossible entre le type " + elementACopier.GetType() + " et " + GetType());
            }
            RepresentationCarte = source.RepresentationCarte;
            // The colours are copied into the existing instances, so this object keeps its own
            // colour objects, and Couleurs goes through CopyList.
            CouleurMarqueur.Copy(source.CouleurMarqueur, copyArgs);
            IsCouleurDegraded = source.IsCouleurDegraded;
            CouleurPrincipale.Copy(source.CouleurPrincipale, copyArgs);
            IsCouleurPourMax = source.IsCouleurPourMax;
            Couleurs.CopyList(source.Couleurs, copyArgs);
            IsSeuilAuto = source.IsSeuilAuto;
            NombreCouleurs = source.NombreCouleurs;
            IsSeuilPourcent = source.IsSeuilPourcent;
            // A new list is built, so later edits to either object's thresholds do not affect the
            // other.
            Seuils = new List<double>(source.Seuils);
        }

        public string Cle { get; } = "peldevioMapFieldProps";
        #endregion

        #region Privée
        private void Initialiser()
        {
            RepresentationCarte = EnumRepresentationCarte.Choroplethe;
            // Cloned so the instance never holds the default field itself: Copy later mutates
            // these colours in place, and Enregistrer compares them against the untouched
            // defaults.
            CouleurMarqueur = _CouleurMarqueurParDefaut.Cloner();
            IsCouleurDegraded = true;
            CouleurPrincipale = _CouleurPrincipaleParDefaut.Cloner();
            IsCouleurPourMax = true;
            // Fresh empty lists are needed before InitialiserPlus appends the defaults; reusing
            // the old lists would add entries again on every Charger.
            Couleurs = new List<CouleurNuancier>();
            IsSeuilAuto = true;
            NombreCouleurs = 5;
            IsSeuilPourcent = true;
            Seuils = new List<double>();
            InitialiserPlus();
        }
        #endregion
    }
}
