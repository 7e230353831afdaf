/*
 * Describes a calculated field column. On top of the base Champ data it holds a formula-based
 * label, display switches for zero and empty values, a hyperlink, an optional column width and a
 * per-language table of name translations. Initialiser sets the defaults. The Charger, Enregistrer
 * and Copy overrides first delegate to the base class and then handle these members under fixed
 * keys, with the translations table handled last. Translations are looked up locally first and
 * then in the project-wide dictionary, and IntlNom uses that lookup to swap the displayed name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyBuilder.BI.BI.Interface;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyBuilder.BI.BI.Classe
{
    [ClasseAutomatizedAttribute(Cle = "CalculatedField", HasPostEnregistrer = true, HasPostCharger = true, HasPostCopy = true)]
    public partial class ChampCalculed : Champ, ICopyable
    {
        /// <summary>
        /// Owned formula object: Charger and Copy fill the existing instance set by Initialiser
        /// rather than replacing it, which is why the setter can stay private.
        /// </summary>
        private TexteFormule myLibelleCalculed;
        private bool myIsLibelleDynamique;
        private bool myIsAfficherZero;
        private bool myIsAfficherVide;
        private string myLienHypertexte;
        private int? myLargeurColonne;

        [ProprieteAutomatizedAttribute(Cle = "LibelleCalculed", ValeurParDefaut = "", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public TexteFormule LibelleCalculed
        {
            get { return myLibelleCalculed; }
            private set { myLibelleCalculed = value; }
        }

        [ProprieteAutomatizedAttribute(Cle = "IsDynamicLabel", CleGray = "IsLibelleDynamique", ValeurParDefaut = true)]
        public bool IsLibelleDynamique
        {
            get { return myIsLibelleDynamique; }
            set { myIsLibelleDynamique = value; }
        }

        /// <summary>
        /// The default is true only for the count aggregations NombreDe and NombreDeSansDoublon;
        /// the same expression is repeated in Initialiser, Charger and Enregistrer, so all four
        /// must change together.
        /// </summary>
        [ProprieteAutomatizedAttribute(Cle = "IsShowZero", CleGray = "IsAfficherZero", ValeurParDefaut = "$Agregation.IsIn(EnumAgregation.NombreDe, EnumAgregation.NombreDeSansDoublon)$")]
        public bool IsAfficherZero
        {
            get { return myIsAfficherZero; }
            set { myIsAfficherZero = value; }
        }

        [ProprieteAutomatizedAttribute(Cle = "IsShowEmpty", ValeurParDefaut = false)]
        public bool IsAfficherVide
        {
            get { return myIsAfficherVide; }
            set { myIsAfficherVide = value; }
        }

        [ProprieteAutomatizedAttribute(Cle = "Hyperlink", ValeurParDefaut = "")]
        public string LienHypertexte
        {
            get { return myLienHypertexte; }
            set { myLienHypertexte = value; }
        }

        /// <summary>
        /// Null means no width is set; Enregistrer writes the key only when a value exists, so a
        /// missing key is what loads back as null.
        /// </summary>
        [ProprieteAutomatizedAttribute(Cle = "ColumnWidth", ValeurParDefaut = null)]
        public int? LargeurColonne
        {
            get { return myLargeurColonne; }
            set { myLargeurColonne = value; }
        }

        /// <summary>
        /// Translations keyed by language id; every constructor builds it with OrdinalIgnoreCase,
        /// so "FR" and "fr" address the same entry.
        /// </summary>
        private readonly Dictionary<string, string> myTraductions;

        /// <summary>
        /// Parameterless instance returned by CreerInstance: it passes a new Guid string and two
        /// empty strings to the base, with no parent and no owner.
        /// </summary>
        private ChampCalculed()
            : base(Guid.NewGuid().ToString(), string.Empty, string.Empty, null, null)
        {
            myTraductions = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        public ChampCalculed(IChampOwner owner)
            : base(owner)
        {
            myTraductions = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        internal ChampCalculed(string nom, string legend, string id, ChampGroupe parent, IChampOwner owner)
            : base(nom, legend, id, parent, owner)
        {
            myTraductions = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        private Dictionary<string, string> GetDicoTraductions()
        {
            return myTraductions;
        }

        /// <summary>
        /// A null language or a missing translation leaves Nom unchanged; otherwise Nom is replaced
        /// by the translated text.
        /// </summary>
        internal void IntlNom(string idLangue, InternationalisationProjet internationalisationProperty)
        {
            if (idLangue == null)
                return;

            var intl = GetTraduction(idLangue, internationalisationProperty, null);
            
            if (intl != null)
            {
                // Only the first translation records the untranslated name, so after switching
                // from one language to another NomAvantTraduction still holds the original and not
                // the previous translation.
                if (string.IsNullOrEmpty(NomAvantTraduction)) NomAvantTraduction = Nom;
                Nom = intl;
            }
        }

        public Dictionary<string, string> GetTraductions()
        {
            // Returns a copy, so callers cannot change the stored table through it.
            return new Dictionary<string, string>(GetDicoTraductions());
        }

        public string GetTraduction(string idLangue, InternationalisationProjet dicoProjet, string valeurParDefaut)
        {
            string traduction;

            // A missing or empty local entry falls through to the project dictionary, looked up by
            // the field's original name. For example, local "fr" = "" with project "fr" = "Total"
            // yields "Total". If neither has text, or the project dictionary is null,
            // valeurParDefaut is returned.
            if (!GetDicoTraductions().TryGetValue(idLangue, out traduction) || string.IsNullOrEmpty(traduction))
            {
                traduction = dicoProjet?.GetTraduction(idLangue, TraduisibleHelper.GetNomOriginal(this), null);
            }

            if (string.IsNullOrEmpty(traduction))
                return valeurParDefaut;

            return traduction;
        }

        public void SetTraduction(string idLangue, string traduction)
        {
            // Adds or overwrites; because of the case-insensitive comparer, setting "FR" updates
            // an existing "fr" entry.
            if (GetDicoTraductions().ContainsKey(idLangue))
            {
                GetDicoTraductions()[idLangue] = traduction;
                return;
            }

            GetDicoTraductions().Add(idLangue, traduction);
        }

        public void SetTraductions(Dictionary<string, string> traductions)
        {
            GetDicoTraductions().Clear();
            // Entries with a null or empty language id are dropped; values are kept as given, even
            // when empty.
            GetDicoTraductions().AddRange(traductions.Where(x => !string.IsNullOrEmpty(x.Key)));
        }

        private void Enregistrer(GroupePersistantDico groupe)
        {
            // With no translations nothing is written, and Charger reads the absent Translations
            // list as an empty table.
            if (GetDicoTraductions().Count <= 0)
                return;

            var groupeSurLesTraductions = groupe.AjouterGroupeList("Translations", GetDicoTraductions().Count);
            foreach (var item in GetDicoTraductions().Where(x => !string.IsNullOrEmpty(x.Key)))
            {
                var groupePropriete = groupeSurLesTraductions.AjouterGroupe("Propriete");
                // Key and value pass through AjouterDiese here, and Charger reverses this with
                // OterDiese when loading.
                groupePropriete.AjouterValeur(StringHelper.AjouterDiese(item.Key), "KeyAsString");
                groupePropriete.AjouterValeur(StringHelper.AjouterDiese(item.Value), "Valeur");
            }
        }

        private RetourAvecListErreur Charger(GroupePersistantDico groupe)
        {
            var result = new RetourAvecListErreur();
            // Cleared before reading, so no earlier translations survive a load, even when the
            // group has no Translations list.
            GetDicoTraductions().Clear();

            GroupePersistantList groupSurLesId = groupe.GetGroupeListAndRemove("Translations");

            if (groupSurLesId == null)
                return result;

            foreach (GroupePersistantDico item in groupSurLesId)
            {
                string idLangue = StringHelper.OterDiese(item.GetProprieteAndRemove<string>("KeyAsString"));
                // A missing Valeur reads as an empty string, while an entry whose KeyAsString is
                // absent gives a null id and is skipped.
                string traduction = StringHelper.OterDiese(item.GetProprieteAndRemove("Valeur", string.Empty));

                if (idLangue != null)
                    SetTraduction(idLangue, traduction);
            }

            return result;
        }

        private void Copy(ChampCalculed champ)
        {
            // Replaces this field's translations with the source's table, filtered the same way as
            // SetTraductions.
            SetTraductions(champ.GetDicoTraductions());
        }

        public override ICopyable CreerInstance()
        {
            return new ChampCalculed();
        }

        public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            var retSur = new RetourAvecListErreur();
            // The base part is loaded first and a failed result is returned as is. The members
            // below, including the Agregation-based default for IsShowZero, are read only after
            // the base state is in place.
            var retour = base.Charger(groupe, args, isChargerDepuisGray);

            if (!retour.IsOperationReussie)
                return retour;

            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, LibelleCalculed, "LibelleCalculed");
            IsLibelleDynamique = groupe.GetProprieteAndRemove("IsDynamicLabel", "IsLibelleDynamique", true);
            IsAfficherZero = groupe.GetProprieteAndRemove("IsShowZero", "IsAfficherZero", Agregation.IsIn(EnumAgregation.NombreDe, EnumAgregation.NombreDeSansDoublon));
            IsAfficherVide = groupe.GetProprieteAndRemove("IsShowEmpty", false);
            LienHypertexte = groupe.GetProprieteAndRemove("Hyperlink", string.Empty);
            // Gives null when the ColumnWidth key is absent.
            LargeurColonne = groupe.GetProprieteAsNullableAndRemove<int>("ColumnWidth");

            // Translations are read last, and only their errors end up in the returned list.
            var retourTrad = Charger(groupe);

            if (!retourTrad.IsOperationReussie)
            {
                retSur.AddRange(retourTrad);
            }

            return retSur;
        }

        public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            base.Enregistrer(groupe, args);
            // Uses the same keys and defaults as Charger; the two methods must stay in step, or a
            // saved value will load under a different default.
            groupe.AjouterIEnregistrable(args, LibelleCalculed, false, "LibelleCalculed");
            groupe.AjouterValeur(IsLibelleDynamique, "IsDynamicLabel", true);
            groupe.AjouterValeur(IsAfficherZero, "IsShowZero", Agregation.IsIn(EnumAgregation.NombreDe, EnumAgregation.NombreDeSansDoublon));
            groupe.AjouterValeur(IsAfficherVide, "IsShowEmpty", false);
            groupe.AjouterValeur(LienHypertexte, "Hyperlink", string.Empty);

            if (LargeurColonne != null)
                groupe.AjouterValeur(LargeurColonne.Value, "ColumnWidth");

            // The Translations list is appended after all other members.
            Enregistrer(groupe);
        }

        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // base.Copy runs before the type check below.
            base.Copy(elementACopier, copyArgs);
            ChampCalculed copie = elementACopier as ChampCalculed;

            if (copie == null)
            {
                throw new InterneException("Copie d'un élément " + elementACopier.GetType() + "dans un élément " + GetType());
            }

            LibelleCalculed.Copy(copie.LibelleCalculed, copyArgs);
            IsLibelleDynamique = copie.IsLibelleDynamique;
            IsAfficherZero = copie.IsAfficherZero;
            IsAfficherVide = copie.IsAfficherVide;
            LienHypertexte = copie.LienHypertexte;
            LargeurColonne = copie.LargeurColonne;

            Copy(copie);
        }

        protected override void Initialiser()
        {
            base.Initialiser();

            // Defaults are a new empty formula, dynamic label on, empty values hidden, no link and
            // no width; the zero flag follows the current Agregation.
            LibelleCalculed = new TexteFormule();
            IsLibelleDynamique = true;
            IsAfficherZero = Agregation.IsIn(EnumAgregation.NombreDe, EnumAgregation.NombreDeSansDoublon);
            IsAfficherVide = false;
            LienHypertexte = string.Empty;
            LargeurColonne = null;
        }

        public override string Cle
        {
            get { return "CalculedField"; }
        }
    }
}
