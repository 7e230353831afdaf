/*
 * Describes regional formatting for numbers and dates: a system-option flag, the decimal,
 * thousands and date separators, and a short date format. The automation attributes take their
 * defaults from constants, while InitialiserValeurs, Charger and Enregistrer use string-resource
 * defaults. Charger and Enregistrer share the same default for each setting, so a value left at
 * its default round-trips unchanged. Charger passes a second, alternate key for every string
 * setting, but none for IsOptionSystem. IsEquivalentTo compares all five settings by value.
 */
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Execution.Formule;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyKernel.BI.BI.MyEnum;

namespace MyKernel.BI.BI.Classe
{
    [ClasseAutomatized(Cle = "CultureOption")]
    public sealed class OptionRegionale : ICopyable, IEnregistrable
    {
        /// <summary>
        /// Defaults referenced by the ProprieteAutomatized attributes below. The methods take their
        /// string defaults from resources instead.
        /// </summary>
        public const bool IS_OPTION_SYSTEM_PAR_DEFAUT = true;
        public const string SEPARATEUR_DECIMALE_PAR_DEFAUT = ".";
        public const string SEPARATEUR_MILLIER_PAR_DEFAUT = ",";
        public const string SEPARATEUR_DATE_PAR_DEFAUT = "/";
        public const string FORMAT_DATE_PAR_DEFAUT = "dd/MM/yyyy";

        public OptionRegionale()
        {
            InitialiserValeurs();
        }

        [ProprieteAutomatized(Cle = "IsOptionSystem", ValeurParDefaut = IS_OPTION_SYSTEM_PAR_DEFAUT)]
        public bool IsOptionSystem { set; get; }

        [ProprieteAutomatized(Cle = "DecimalSeparator", CleGray = "SeparateurDecimale", ValeurParDefaut = SEPARATEUR_DECIMALE_PAR_DEFAUT)]
        public string SeparateurDecimale { set; get; }

        [ProprieteAutomatized(Cle = "ThousandSeparator", CleGray = "SeparateurMillier", ValeurParDefaut = SEPARATEUR_MILLIER_PAR_DEFAUT)]
        public string SeparateurMillier { set; get; }

        [ProprieteAutomatized(Cle = "DateSeparator", CleGray = "SeparateurDate", ValeurParDefaut = SEPARATEUR_DATE_PAR_DEFAUT)]
        public string SeparateurDate { set; get; }

        [ProprieteAutomatized(Cle = "ShortDateFormat", CleGray = "FormatDateCourte", ValeurParDefaut = FORMAT_DATE_PAR_DEFAUT)]
        public string FormatDate { set; get; }

        /// <summary>
        /// Returns true only when the other object is non-null and all five settings match. String
        /// equality is ordinal and case-sensitive, so for example "/" and "-" date separators make
        /// two options differ.
        /// </summary>
        internal bool IsEquivalentTo(OptionRegionale objetComparaison)
        {
            return
                objetComparaison != null &&
                IsOptionSystem == objetComparaison.IsOptionSystem &&
                SeparateurDecimale == objetComparaison.SeparateurDecimale &&
                SeparateurMillier == objetComparaison.SeparateurMillier &&
                SeparateurDate == objetComparaison.SeparateurDate &&
                FormatDate == objetComparaison.FormatDate;
        }

        #region ICopyable
        
        public ICopyable CreerInstance()
        {
            return new OptionRegionale();
        }

        #endregion
        #region IEnregistrable

        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // Resets to defaults first, so any entry missing from the group ends up at its default
            // rather than keeping a previous value.
            InitialiserValeurs();
            var retour = new RetourAvecListErreur();
            
            IsOptionSystem = groupe.GetProprieteAndRemove(StringResources.GetString(-2049159339), null, IS_OPTION_SYSTEM_PAR_DEFAUT);
            // Each string setting is read with a primary key, an alternate key and a default. That
            // default is the same one Enregistrer passes when writing.
            SeparateurDecimale = groupe.GetProprieteAndRemove(StringResources.GetString(-2049159352), StringResources.GetString(-2049159327), StringResources.GetString(-2049177913));
            SeparateurMillier = groupe.GetProprieteAndRemove(StringResources.GetString(-2049159400), StringResources.GetString(-2049159376), StringResources.GetString(-2049159384));
            SeparateurDate = groupe.GetProprieteAndRemove(StringResources.GetString(-2049161008), StringResources.GetString(-2049161020), StringResources.GetString(-2049172910));
            FormatDate = groupe.GetProprieteAndRemove(StringResources.GetString(-2049160961), StringResources.GetString(-2049161071), StringResources.GetString(-2049161078));
            
            return retour;
        }

        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // Each value is written with its default as the last argument, matching the fallback
            // Charger uses when it reads the entry back.
            groupe.AjouterValeur(IsOptionSystem, StringResources.GetString(-2049159339), IS_OPTION_SYSTEM_PAR_DEFAUT);
            groupe.AjouterValeur(SeparateurDecimale, StringResources.GetString(-2049159352), StringResources.GetString(-2049177913));
            groupe.AjouterValeur(SeparateurMillier, StringResources.GetString(-2049159400), StringResources.GetString(-2049159384));
            groupe.AjouterValeur(SeparateurDate, StringResources.GetString(-2049161008), StringResources.GetString(-2049172910));
            groupe.AjouterValeur(FormatDate, StringResources.GetString(-2049160961), StringResources.GetString(-2049161078));
        }

        #endregion
        #region ICopiable

        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            var autre = elementACopier as OptionRegionale;
            // Only an OptionRegionale is accepted. Any other type raises InterneException with
            // both type names in the message.
            if (autre == null) throw new InterneException(StringResources.GetString(-2049177044) + elementACopier.GetType() + StringResources.GetString(-2049176684) + GetType());
            // Only the five plain settings are copied. There are no nested objects to clone.
            IsOptionSystem = autre.IsOptionSystem;
            SeparateurDecimale = autre.SeparateurDecimale;
            SeparateurMillier = autre.SeparateurMillier;
            SeparateurDate = autre.SeparateurDate;
            FormatDate = autre.FormatDate;
        }
        
        #endregion
        
        /// <summary>
        /// Shared by the constructor and Charger, so both begin from identical resource defaults.
        /// </summary>
        private void InitialiserValeurs()
        {
            IsOptionSystem = IS_OPTION_SYSTEM_PAR_DEFAUT;
            SeparateurDecimale = StringResources.GetString(-2049177913);
            SeparateurMillier = StringResources.GetString(-2049159384);
            SeparateurDate = StringResources.GetString(-2049172910);
            FormatDate = StringResources.GetString(-2049161078);
        }

        #region IEnregistrableRoot

        /// <summary>
        /// Key that identifies this element, taken from the string resources.
        /// </summary>
        public string Cle => StringResources.GetString(-2049174069);
        
        #endregion
    }
}
