/*
 * Holds the settings of a top or bottom ranking on a report dimension field: how many rows to keep
 * and from which end, whether and how leftover rows are grouped and labelled, and three display
 * formats. Charger first resets everything through Initialiser and then reads each value from a
 * persisted group. For loads from the Gray source, ChargerDepuisGray then reads the older keys and
 * rewrites row references. PostCharger must follow a load: it turns the stored indicator
 * identifier back into a field and adjusts the dimension's sort. Enregistrer writes the same keys
 * back, after PreEnregistrer refreshes the identifier from Indicateur.
 */
using System;
using System.Collections.Generic;
using MyBuilder.BI.BI.Helper;
using MyBuilder.BI.BI.Interface;
using MyBuilder.BI.BI.Manager;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.Engine.Interface;
using MyBuilder.Engine.MyEnum;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.BI.Structure;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using GalroVik.FW.Interface;
using GalroVik.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyCore.FW.Helper;
using MyTableur.FW.FW.Interface;
using MyTranslation.FW;

namespace MyBuilder.BI.BI.Classe
{
    [ClasseAutomatized(Cle =  "Podium", HasPreEnregistrer = true, HasPostCharger = true)]
    public partial class Podium : IReadOnlyPodium, ICopyable, IEnregistrable
    {
        #region variables
        /// <summary>
        /// The dimension field this podium belongs to, set only by the public constructor.
        /// PostCharger reads its IsPodium, and InverserSiTriCroissant reads and replaces its Tri.
        /// Instances built through the protected constructor have none.
        /// </summary>
        private readonly ChampReport champDimension;
        /// <summary>
        /// Set only by ChargerDepuisGray from the older sort direction, and read by
        /// InverserSiTriCroissant. Enregistrer does not write it and Copy does not copy it, so it
        /// only affects the load it came from.
        /// </summary>
        private bool isTriCroissant;
        /// <summary>
        /// Persisted form of Indicateur. Charger fills it, PostCharger resolves it into a field and
        /// rewrites it, and PreEnregistrer refreshes it from Indicateur before saving.
        /// </summary>
        [ProprieteAutomatized(Cle = "RIndic", ValeurParDefaut = "")]
        private string identifiantIndicateur;
        #endregion
        #region construct
        /// <summary>
        /// Runs Initialiser so every property has its default and the three format objects exist
        /// before Charger or Copy write into them.
        /// </summary>
        protected Podium()
        {
            Initialiser();
        }


        /// <summary>
        /// Chains to this() so the defaults and formats are in place before the dimension is
        /// stored.
        /// </summary>
        public Podium(ChampReport champDimension) : this()
        {
            this.champDimension = champDimension;
        }
        #endregion
        #region Protected 
        /// <summary>
        /// Always clears any sort on the dimension by replacing Tri with a new EnumTri.Aucun
        /// instance. Only for Gray loads whose older direction was ascending does it then swap the
        /// active end. For example, with IsParLeHaut true and ValeurHaut "5", the result is
        /// IsParLeBas true and ValeurBasse "5", taking the top format. With neither flag set,
        /// nothing is swapped.
        /// </summary>
        private void InverserSiTriCroissant(bool isChargerDepuisGray)
        {
            if (this.champDimension.Tri.TypeTri != EnumTri.Aucun)
                this.champDimension.Tri = this.champDimension.InstancierTri(EnumTri.Aucun);
            if (!isChargerDepuisGray)
                return;
            if (!this.IsTriCroissant())
                return;
            if (this.IsParLeHaut)
            {
                this.IsParLeHaut = false;
                this.IsParLeBas = true;
                this.ValeurBasse = this.ValeurHaut;
                // This assigns the reference, so afterwards both format properties point to the
                // same object.
                this.FormatParLeBas = this.FormatParLeHaut;
            }
            else
            {
                if (!this.IsParLeBas)
                    return;
                this.IsParLeBas = false;
                this.IsParLeHaut = true;
                this.ValeurHaut = this.ValeurBasse;
                this.FormatParLeHaut = this.FormatParLeBas;
            }
        }

        private bool IsTriCroissant()
        {
            return this.isTriCroissant;
        }

        private void SetTriCroissant(bool valeur)
        {
            this.isTriCroissant = valeur;
        }
        #endregion
        #region Public

        /// <summary>
        /// Not persisted itself. It is saved as identifiantIndicateur and rebuilt by PostCharger
        /// after a load.
        /// </summary>
        public IChampIndicateur Indicateur { get; set; }

        [ProprieteAutomatized(Cle = "ValueTop", ValeurParDefaut = "5")]
        public string ValeurHaut { get; set; }

        [ProprieteAutomatized(Cle = "ValueBottom", ValeurParDefaut = "5")]
        public string ValeurBasse { get; set; }

        [ProprieteAutomatized(Cle = "IsOther", CleGray = "IsAutre", ValeurParDefaut = false)]
        public bool IsAutre { get; set; }

        [ProprieteAutomatized(Cle = "OtherLabel", CleGray = "LibAutre", ValeurParDefaut = "$Traduction.rs_Autre$")]
        public string LibelleAutre { get; set; }

        [ProprieteAutomatized(Cle = "IsByTheTop", ValeurParDefaut = true)]
        public bool IsParLeHaut { get; set; }

        [ProprieteAutomatized(Cle = "IsByTheBack", ValeurParDefaut = false)]
        public bool IsParLeBas { get; set; }

        [ProprieteAutomatized(Cle = "TypeBottomPodium", ValeurParDefaut = EnumPodium.Vide)]
        public EnumPodium TypePodiumBas { get; set; }

        [ProprieteAutomatized(Cle = "TypeTopPodium", ValeurParDefaut = EnumPodium.Vide)]
        public EnumPodium TypePodiumHaut { get; set; }

        [ProprieteAutomatized(Cle = "TypeOtherRegroupment", CleGray = "TypeRegroupementAutre", ValeurParDefaut = EnumRegroupement.Regrouped)]
        public EnumRegroupement TypeRegroupementAutre { get; set; }

        /// <summary>
        /// Created by CreerFormat in Initialiser. Charger and Copy fill the existing object in
        /// place; only Initialiser and the swap in InverserSiTriCroissant replace it.
        /// </summary>
        [ProprieteAutomatized(Cle = "FormatByTheTop", CleGray = "FormatParLeHaut", ValeurParDefaut = "$CreerFormat()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public IFormatPodium FormatParLeHaut { get; private set; }

        public IReadOnlyFormatPodium GetFormatParLeHaut()
        {
            return FormatParLeHaut;
        }

        [ProprieteAutomatized(Cle = "FormatByTheBack", CleGray = "FormatParLeBas", ValeurParDefaut = "$CreerFormat()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public IFormatPodium FormatParLeBas { get; private set; }

        public IReadOnlyFormatPodium GetFormatParLeBas()
        {
            return FormatParLeBas;
        }

        [ProprieteAutomatized(Cle = "OtherFormat", CleGray = "FormatAutre", ValeurParDefaut = "$CreerFormat()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public IFormatPodium FormatAutre { get; private set; }

        public IReadOnlyFormatPodium GetFormatAutre()
        {
            return FormatAutre;
        }

        /// <summary>
        /// Called three times by each Initialiser, once per format. A subclass can override it to
        /// supply another IFormatPodium implementation.
        /// </summary>
        protected virtual IFormatPodium CreerFormat()
        {
            return new Format();
        }

        /// <summary>
        /// Tries the Gray-converted spelling first and then the raw string. If both parses fail,
        /// Enum.TryParse leaves the enum's zero value in typePodium, and that value is returned.
        /// </summary>
        private static EnumPodium ConvertirTypePodium(string valeur)
        {
            EnumPodium typePodium;
            if (!Enum.TryParse(ConvertisseurGrayHelper.ConvertStringEnum(valeur), out typePodium))
                Enum.TryParse(valeur, out typePodium);
            return typePodium;
        }

        /// <summary>
        /// For Gray loads the stored text is looked up as a field name through
        /// GestionnaireChampHelper. Otherwise, or when that lookup yields null, it is looked up as
        /// an identifier on the owner. The identifier is then rewritten from the resolved field and
        /// becomes null if none was found. The sort handling runs only when the dimension is
        /// flagged IsPodium.
        /// </summary>
        internal void PostCharger(IChampOwner owner, bool isChargerDepuisGray)
        {
            if (isChargerDepuisGray)
                this.Indicateur = GestionnaireChampHelper.GetChampDestByNom<ChampReport>(owner, this.identifiantIndicateur);
            if (this.Indicateur == null)
                this.Indicateur = owner.GetChampByIdentifiant<ChampReport>(this.identifiantIndicateur);
            this.identifiantIndicateur = this.Indicateur?.Identifiant;
            if (!this.champDimension.IsPodium)
                return;
            this.InverserSiTriCroissant(isChargerDepuisGray);
        }

        /// <summary>
        /// Uses an empty string when there is no indicator, the same value Enregistrer passes as
        /// the default for this key.
        /// </summary>
        private void PreEnregistrer()
        {
            this.identifiantIndicateur = this.Indicateur != null ? this.Indicateur.Identifiant : string.Empty;
        }

        /// <summary>
        /// Does nothing unless loading from Gray, and always returns an empty result list. It runs
        /// after Charger's normal reads, so any value it sets overrides what those reads produced.
        /// </summary>
        private RetourAvecListErreur ChargerDepuisGray(GroupePersistantDico groupe, bool isChargerDepuisGray)
        {
            if (isChargerDepuisGray)
            {
                if (groupe.Contains(ConstanteXmlReport.Podium.ProprieteIsTop))
                {
                    // The older boolean maps to a grouping: true gives Top and false gives Bas.
                    bool isTop = groupe.GetProprieteAndRemove<bool>(ConstanteXmlReport.Podium.ProprieteIsTop, null, null);
                    this.TypeRegroupementAutre = isTop ? EnumRegroupement.Top : EnumRegroupement.Bas;
                }
                if (groupe.Contains(ConstanteXmlReport.Podium.ProprieteSensTri))
                {
                    // Read through the indexer, so the key stays in the group. A leading 't' is
                    // dropped before parsing; for example "tCroissant" becomes "Croissant", which
                    // marks the sort as ascending. Enum.Parse throws if the rest is not an EnumTri
                    // name.
                    string str = ((ProprieteString)groupe[ConstanteXmlReport.Podium.ProprieteSensTri]).GetValeurString();
                    if (!string.IsNullOrEmpty(str))
                    {
                        if (str[0] == 't')
                            str = str.Remove(0, 1);
                        this.SetTriCroissant((EnumTri)Enum.Parse(typeof(EnumTri), str) == EnumTri.Croissant);
                    }
                }
                // The direction key is removed from the group and parsed the same two-step way as
                // ConvertirTypePodium. A missing or empty value leaves the flags from Charger
                // unchanged.
                string obj = groupe.GetProprieteAndRemove(ConstanteXmlReport.Podium.ProprieteParLeTopBas, null);
                if (!string.IsNullOrEmpty(obj))
                {
                    EnumParLeHautBas sens;
                    if (!Enum.TryParse(ConvertisseurGrayHelper.ConvertStringEnum(obj), out sens))
                        Enum.TryParse(obj, out sens);
                    if (sens == EnumParLeHautBas.Haut)
                    {
                        IsParLeHaut = true;
                        IsParLeBas = false;
                        ValeurHaut = groupe.GetProprieteAndRemove(ConstanteXmlReport.Podium.ProprieteValueTop, null);
                        string typePodium = groupe.GetProprieteAndRemove(ConstanteXmlReport.Podium.ProprieteTypePodiumHaut, string.Empty);
                        TypePodiumHaut = !string.IsNullOrEmpty(typePodium) ? ConvertirTypePodium(typePodium) : EnumPodium.Vide;
                    }
                    else if (sens == EnumParLeHautBas.Bas)
                    {
                        IsParLeHaut = false;
                        IsParLeBas = true;
                        // This branch reads the same two keys as the Haut branch and stores them
                        // in the bottom-side properties. An empty type string falls back to Vide.
                        ValeurBasse = groupe.GetProprieteAndRemove(ConstanteXmlReport.Podium.ProprieteValueTop, null);
                        string typePodium = groupe.GetProprieteAndRemove(ConstanteXmlReport.Podium.ProprieteTypePodiumHaut, string.Empty);
                        TypePodiumBas = !string.IsNullOrEmpty(typePodium) ? ConvertirTypePodium(typePodium) : EnumPodium.Vide;
                    }
                }
                // When the value starts with ConstanteXml.Row, each zone name and type pair found
                // by RegexHelper is handled in turn. Both the short form RowDollar+name+DollarR
                // and the same form preceded by Row("type") are replaced, case-insensitively, by
                // ZoneReferenceStr followed by the trimmed name.
                if (ValeurHaut.StartsWith(ConstanteXml.Row, StringComparison.OrdinalIgnoreCase))
                {
                    foreach (KeyValuePair<string, string> keyValuePair in RegexHelper.RecupererNomZoneEtType(ValeurHaut))
                    {
                        string key = keyValuePair.Key;
                        string replacement = ConstanteXmlReport.Champ.ZoneReferenceStr + key.Trim();
                        string oldValue1 = ConstanteXml.RowDollar + key + ConstanteXml.DollarR;
                        ValeurHaut = StringHelper.Remplacer(ValeurHaut, oldValue1, replacement, StringComparison.OrdinalIgnoreCase);
                        oldValue1 = "Row(\"" + keyValuePair.Value + "\")" + ConstanteXml.RowDollar + key + ConstanteXml.DollarR;
                        ValeurHaut = StringHelper.Remplacer(ValeurHaut, oldValue1, replacement, StringComparison.OrdinalIgnoreCase);
                    }
                }
                // The same rewrite as above, applied to the bottom count.
                if (ValeurBasse.StartsWith(ConstanteXml.Row, StringComparison.OrdinalIgnoreCase))
                {
                    foreach (KeyValuePair<string, string> keyValuePair in RegexHelper.RecupererNomZoneEtType(ValeurBasse))
                    {
                        string key = keyValuePair.Key;
                        string replacement = ConstanteXmlReport.Champ.ZoneReferenceStr + key.Trim();
                        string oldValue2 = ConstanteXml.RowDollar + key + ConstanteXml.DollarR;
                        ValeurBasse = StringHelper.Remplacer(ValeurBasse, oldValue2, replacement, StringComparison.OrdinalIgnoreCase);
                        oldValue2 = "Row(\"" + keyValuePair.Value + "\")" + ConstanteXml.RowDollar + key + ConstanteXml.DollarR;
                        ValeurBasse = StringHelper.Remplacer(ValeurBasse, oldValue2, replacement, StringComparison.OrdinalIgnoreCase);
                    }
                }
            }
            return new RetourAvecListErreur();
        }
        #endregion
        #region Automatized
        /// <summary>
        /// Returns a new instance with defaults and no dimension field. Copy is then used to fill
        /// it from another podium.
        /// </summary>
        public virtual ICopyable CreerInstance()
        {
            Podium instance = new Podium();
            return instance;
        }
        /// <summary>
        /// Initialiser runs first, so keys missing from the group keep their defaults and the
        /// formats start fresh. Each read removes its key from the group, and the second key
        /// argument, where given, is the Gray name. The formats are loaded into the objects
        /// Initialiser just created. Indicateur is not resolved here; that is left to PostCharger.
        /// </summary>
        public virtual RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            Initialiser();
            RetourAvecListErreur result = new RetourAvecListErreur();
            identifiantIndicateur = groupe.GetProprieteAndRemove(ConstanteXmlReport.Podium.ProprieteRIndic, null, string.Empty, null);
            ValeurHaut = groupe.GetProprieteAndRemove(ConstanteXmlReport.Podium.ProprieteValueTop, null, ConstanteXml.Vrai, null);
            ValeurBasse = groupe.GetProprieteAndRemove(ConstanteXmlReport.Podium.ProprieteValueBtm, null, ConstanteXml.Vrai, null);
            IsAutre = groupe.GetProprieteAndRemove(ConstanteXmlReport.Podium.ProprieteIsOther, ConstanteGray.PodiumIsAutre, false, null);
            LibelleAutre = groupe.GetProprieteAndRemove(ConstanteXmlReport.Podium.ProprieteOtherLabel, ConstanteGray.PodiumLibelleAutre, Traduction.rs_Autre, null);
            IsParLeHaut = groupe.GetProprieteAndRemove(ConstanteXmlReport.Podium.ProprieteIsByTheTop, null, true, null);
            IsParLeBas = groupe.GetProprieteAndRemove(ConstanteXmlReport.Podium.ProprieteIsByTheBack, null, false, null);
            TypePodiumBas = groupe.GetProprieteAndRemove(ConstanteXmlReport.Podium.ProprieteTypePodiumBas, null, EnumPodium.Vide, null);
            TypePodiumHaut = groupe.GetProprieteAndRemove(ConstanteXmlReport.Podium.ProprieteTypePodiumHaut, null, EnumPodium.Vide, null);
            TypeRegroupementAutre = groupe.GetProprieteAndRemove(ConstanteXmlReport.Podium.ProprieteTypeRegroupementAuter, ConstanteGray.TypeRegroupementAutre, EnumRegroupement.Regrouped, null);
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, FormatParLeHaut, ConstanteXmlReport.Podium.ProprieteFormatParLeHaut, ConstanteGray.FormatParLeHaut);
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, FormatParLeBas, ConstanteXmlReport.Podium.ProprieteFormatParLeBas, ConstanteGray.FormatParLeBas);
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, FormatAutre, ConstanteXmlReport.Podium.ProprieteFormatAutre, ConstanteGray.FormatAutre);
            RetourAvecListErreur retourListe = this.ChargerDepuisGray(groupe, isChargerDepuisGray);
            // The Gray step's errors are added only when it reports failure.
            if (!retourListe.IsOperationReussie)
                result.AddRange((IEnumerable<RetourAvecErreur>)retourListe);
            return result;
        }

        /// <summary>
        /// The third argument of each call is the same default used in Charger and Initialiser.
        /// Adding a property means keeping all three places in step, plus Copy.
        /// </summary>
        public virtual void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            PreEnregistrer();
            groupe.AjouterValeur(identifiantIndicateur, ConstanteXmlReport.Podium.ProprieteRIndic, string.Empty);
            groupe.AjouterValeur(ValeurHaut, ConstanteXmlReport.Podium.ProprieteValueTop, ConstanteXml.Vrai);
            groupe.AjouterValeur(ValeurBasse, ConstanteXmlReport.Podium.ProprieteValueBtm, ConstanteXml.Vrai);
            groupe.AjouterValeur(IsAutre, ConstanteXmlReport.Podium.ProprieteIsOther, false);
            groupe.AjouterValeur(LibelleAutre, ConstanteXmlReport.Podium.ProprieteOtherLabel, Traduction.rs_Autre);
            groupe.AjouterValeur(IsParLeHaut, ConstanteXmlReport.Podium.ProprieteIsByTheTop, true);
            groupe.AjouterValeur(IsParLeBas, ConstanteXmlReport.Podium.ProprieteIsByTheBack, false);
            groupe.AjouterValeur(TypePodiumBas, ConstanteXmlReport.Podium.ProprieteTypePodiumBas, EnumPodium.Vide);
            groupe.AjouterValeur(TypePodiumHaut, ConstanteXmlReport.Podium.ProprieteTypePodiumHaut, EnumPodium.Vide);
            groupe.AjouterValeur(TypeRegroupementAutre, ConstanteXmlReport.Podium.ProprieteTypeRegroupementAuter, EnumRegroupement.Regrouped);
            groupe.AjouterIEnregistrable(args, FormatParLeHaut, false, ConstanteXmlReport.Podium.ProprieteFormatParLeHaut);
            groupe.AjouterIEnregistrable(args, FormatParLeBas, false, ConstanteXmlReport.Podium.ProprieteFormatParLeBas);
            groupe.AjouterIEnregistrable(args, FormatAutre, false, ConstanteXmlReport.Podium.ProprieteFormatAutre);
        }

        public virtual void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // Any Podium, including a subclass, is accepted; any other type raises
            // InterneException naming both types.
            if (!(elementACopier is Podium objCopie))
                throw new InterneException("Impossible de copier d'un objet de type "+elementACopier.GetType()+" vers un objet de type "+GetType());
            // Only the identifier is copied, not Indicateur, so the copy's Indicateur,
            // champDimension and isTriCroissant stay as they were.
            identifiantIndicateur = objCopie.identifiantIndicateur;
            ValeurHaut = objCopie.ValeurHaut;
            ValeurBasse = objCopie.ValeurBasse;
            IsAutre = objCopie.IsAutre;
            LibelleAutre = objCopie.LibelleAutre;
            IsParLeHaut = objCopie.IsParLeHaut;
            IsParLeBas = objCopie.IsParLeBas;
            TypePodiumBas = objCopie.TypePodiumBas;
            TypePodiumHaut = objCopie.TypePodiumHaut;
            TypeRegroupementAutre = objCopie.TypeRegroupementAutre;
            // The source formats are copied into this instance's own format objects rather than
            // shared, so later edits to one podium's formats do not reach the other.
            FormatParLeHaut.Copy(objCopie.FormatParLeHaut, copyArgs);
            FormatParLeBas.Copy(objCopie.FormatParLeBas, copyArgs);
            FormatAutre.Copy(objCopie.FormatAutre, copyArgs);
        }

        /// <summary>
        /// Resets every persisted value to the defaults Charger and Enregistrer also use. It
        /// replaces all three formats with new objects, so references to the old formats held
        /// elsewhere no longer belong to this podium.
        /// </summary>
        protected virtual void Initialiser()
        {
            identifiantIndicateur = string.Empty;
            ValeurHaut = ConstanteXml.Vrai;
            ValeurBasse = ConstanteXml.Vrai;
            IsAutre = false;
            LibelleAutre = Traduction.rs_Autre;
            IsParLeHaut = true;
            IsParLeBas = false;
            TypePodiumBas = EnumPodium.Vide;
            TypePodiumHaut = EnumPodium.Vide;
            TypeRegroupementAutre = EnumRegroupement.Regrouped;
            FormatParLeHaut = CreerFormat();
            FormatParLeBas = CreerFormat();
            FormatAutre = CreerFormat();
        }
        /// <summary>
        /// Name of the persisted element for a podium.
        /// </summary>
        public virtual string Cle => ConstanteXmlReport.Podium.Balise;
        #endregion

}
}
