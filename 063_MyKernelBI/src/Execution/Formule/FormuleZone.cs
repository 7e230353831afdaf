using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyKernel.BI.BI.MyEnum;
using MyTranslation.FW;
using System;

// ReSharper disable once InconsistentNaming

namespace MyKernel.BI.Execution.Formule
{
    /// <summary>
    /// Formule au niveau d'une zone
    /// </summary>
    public class FormuleZone : FormuleBase
    {

        /// <summary>
        /// Nom de la zone
        /// </summary>
        private readonly string zoneName;

        /// <summary>
        /// Valeur de formule
        /// </summary>
        private object storedValue;

        /// <summary>
        /// Indique si la première vérification est faite
        /// </summary>
        private bool isParsed;

        /// <summary>
        /// Constructeur
        /// </summary>
        /// <param name="formule">Type de formule</param>
        /// <param name="nomZone">Nom de la zone</param>
        internal FormuleZone(EnumFormule formule, string nomZone) : base(formule)
        {
            this.zoneName = nomZone;
            this.isParsed = false;
        }

        /// <summary>
        /// Nom de la zone
        /// </summary>
        public string NomZone
        {
            get { return this.zoneName; }
        }

        /// <summary>
        /// Valeur de la zone
        /// </summary>
        public object Valeur
        {
            get
            {
                return this.storedValue;
            }
            set
            {
                this.storedValue = value;
                // Assigning a new value must clear the cached parse state, otherwise a value that
                // failed to convert earlier would keep returning the error after a valid entry
                // replaces it.
                this.isParsed = false; // Cas formule fonctionne avec rinter zone mais pas avec rinter et saisie
            }
        }

        /// <summary>
        /// Remplace les noms de la zone par leurs valeurs
        /// </summary>
        /// <param name="enteteValeur">Entete à modifier</param>
        /// <returns>Entete modifiée</returns>
        public string ReplaceNomZone(string enteteValeur)
        {
            return ReplaceNomZone(enteteValeur, this.NomZone, this.Valeur, this.GetChampType());
        }

        /// <summary>
        /// Remplace les noms de la zone par leurs valeurs
        /// </summary>
        /// <param name="enteteValeur">Entete à modifier</param>
        /// <param name="nomZone">Nom du champ</param>
        /// <param name="valeur">Valeur</param>
        /// <param name="typeRetour">Type de valeur de la zone</param>
        /// <returns>Entete modifiée</returns>
        public static string ReplaceNomZone(string enteteValeur, string nomZone, object valeur, EnumChamp typeRetour)
        {
            // Each prefixed placeholder form is replaced before the bare zone name, because the
            // bare name is a substring of every prefixed form and replacing it first would leave
            // the prefix text behind in the header.
            enteteValeur = StringHelper.Remplacer(enteteValeur, String.Format(Traduction.rs_InviteX, nomZone), ValeurToString(valeur, typeRetour), StringComparison.OrdinalIgnoreCase);
            enteteValeur = StringHelper.Remplacer(enteteValeur, String.Format(Traduction.rs_ListeX, nomZone), ValeurToString(valeur, typeRetour), StringComparison.OrdinalIgnoreCase);
            enteteValeur = StringHelper.Remplacer(enteteValeur, String.Format(Traduction.rs_ZoneX, nomZone), ValeurToString(valeur, typeRetour), StringComparison.OrdinalIgnoreCase);
            enteteValeur = StringHelper.Remplacer(enteteValeur, String.Format(Traduction.rs_ListeDeroulanteX, nomZone), ValeurToString(valeur, typeRetour), StringComparison.OrdinalIgnoreCase);
            enteteValeur = StringHelper.Remplacer(enteteValeur, String.Format(Traduction.rs_SaisieLibreX, nomZone), ValeurToString(valeur, typeRetour), StringComparison.OrdinalIgnoreCase);
            // The bare zone name goes last and is matched case-insensitively, so any other text in
            // the header equal to the name is also replaced.
            enteteValeur = StringHelper.Remplacer(enteteValeur, nomZone, ValeurToString(valeur, typeRetour), StringComparison.OrdinalIgnoreCase);
            return enteteValeur;
        }

        /// <summary>
        /// Convertit une valeur en string
        /// </summary>
        /// <param name="valeur">Valeur</param>
        /// <param name="typeRetour">Type de valeur</param>
        /// <returns>Chaine</returns>
        public static string ValeurToString(object valeur, EnumChamp typeRetour)
        {
            // A null value becomes an empty string, so a placeholder for an unset zone disappears
            // from the header instead of showing text.
            if (valeur == null)
            {
                return string.Empty;
            }

            // Only a DateTime in a Date zone is shortened to the short date form; a DateTime in a
            // DateHeure zone keeps its full ToString output including the time.
            if (valeur is DateTime && typeRetour == EnumChamp.Date)
            {
                return ((DateTime)valeur).ToShortDateString();
            }

            return (valeur).ToString();
        }

        /// <summary>
        /// Converti la formule vers un type des zones
        /// </summary>
        /// <returns>Type de zone</returns>
        /// <exception cref="Exception"></exception>
        internal override EnumChamp GetChampType()
        {
            // The zone type is derived from the formula kind only, never from the runtime type of
            // the stored value.
            return MapFormuleToChamp(this.Formule);
        }

        /// <summary>
        /// Converti la formule vers un type des zones
        /// </summary>
        /// <param name="formuleZone">Formule de la zone</param>
        /// <returns>Type de zone</returns>
        /// <exception cref="Exception"></exception>
        private static EnumChamp MapFormuleToChamp(EnumFormule formuleZone)
        {
            switch (formuleZone)
            {
                case EnumFormule.ZoneString:
                    return EnumChamp.Texte;
                case EnumFormule.ZoneInteger:
                    return EnumChamp.Entier;
                case EnumFormule.ZoneFloat:
                    return EnumChamp.Decimal;
                case EnumFormule.ZoneDate:
                    return EnumChamp.Date;
                case EnumFormule.ZoneDateTime:
                    return EnumChamp.DateHeure;
                case EnumFormule.ZoneTime:
                    return EnumChamp.Heure;
                case EnumFormule.ZoneBoolean:
                    return EnumChamp.Booleen;
            }

            // Any formula kind other than the seven zone kinds is a construction error for this
            // class and throws instead of falling back to a default type.
            throw new InterneException("Formule.3-Formule Inconnue");
        }

        /// <summary>
        /// Valeur de la formule de la zone en booléen
        /// </summary>
        /// <param name="context">Contexte d'éxécution</param>
        /// <returns>Valeur en booléen</returns>
        internal override RetourAvecErreur<bool?> ParseBoolean(IChampResolver context)
        {
            if (Valeur == null)
            {
                return RetourAvecErreurHelper.Create<bool?>(null);
            }

            // A value that already has the target type is returned as is, with no parsing and no
            // change to isParsed.
            if (Valeur is bool)
            {
                var a = (bool)Valeur;
                return a;
            }

            // isParsed caches a failed conversion: once set, later Parse calls skip straight to
            // the error until Valeur is reassigned, which resets the flag.
            if (!this.isParsed)
            {
                var s = Valeur.ToString();
                if (String.IsNullOrEmpty(s))
                {
                    // An empty entry is normalised to null so that later calls, whatever the
                    // target type, take the null branch and return a null result without an error.
                    Valeur = null;
                    return RetourAvecErreurHelper.Create<bool?>(null);
                }

                bool b;
                if (Boolean.TryParse(s, out b))
                {
                    // Going through the Valeur setter first resets isParsed to false, so the flag
                    // must be set to true after this assignment, not before.
                    Valeur = b;
                    this.isParsed = true;
                    return b;
                }

                // Marking a failed parse as done keeps the unconverted value, so the error message
                // below shows the text exactly as it was entered.
                this.isParsed = true;
            }

            return new MyException.FW.Classe.RetourAvecErreur<bool?>(string.Format(Traduction.rs_LaValeurXNestPasConvertibleEnYE, Valeur, EnumChamp.Booleen.GetLibelle()));
        }

        /// <summary>
        /// Valeur de la formule de la zone en string
        /// </summary>
        /// <param name="context">Contexte d'éxécution</param>
        /// <returns>Valeur en string</returns>
        internal override RetourAvecErreur<string> GetStringValue(IChampResolver context)
        {
            if (Valeur == null)
            {
                return RetourAvecErreurHelper.Create<string>(null);
            }

            var s = Valeur as string;
            if (s != null)
            {
                // Cas formule inter zone bloque sur zone à blanc
                // Raison : Retour faux pour comparaison BasicOperator.EG.fonction le format n'est pas respecté
                if (s == EnumChampHelper.ChampVideTexteCalcul)
                {
                    return MyTranslation.FW.Traduction.rs_Tout;
                }

                return s == EnumChampHelper.ChampVideTexteAffichage ? MyTranslation.FW.Traduction.rs_Vide : s;

            }
            else
            {
                // Values already converted to int, decimal, DateTime, TimeSpan or bool are
                // returned through their own ToString, so the result follows the current culture.
                return Valeur.ToString();
            }
        }

        /// <summary>
        /// Valeur de la formule de la zone en int?
        /// </summary>
        /// <param name="context">Contexte d'éxécution</param>
        /// <returns>Valeur en int?</returns>
        internal override RetourAvecErreur<int?> ParseInteger(IChampResolver context)
        {
            if (Valeur == null)
            {
                return RetourAvecErreurHelper.Create<int?>(null);
            }

            if (Valeur is int)
            {
                var a = (int)Valeur;
                return a;
            }

            if (!this.isParsed)
            {
                var s = Valeur.ToString();
                // The display marker for an empty field counts as no value here, like an empty
                // string, and yields null rather than a conversion error.
                if (String.IsNullOrEmpty(s) || s == EnumChampHelper.ChampVideTexteAffichage)
                {
                    Valeur = null;
                    return RetourAvecErreurHelper.Create<int?>(null);
                }

                int i;
                // TryParse uses the current culture, so "1,5" parses as a decimal in a
                // comma-decimal culture, while in an int zone any separator makes the parse fail.
                if (int.TryParse(s, out i))
                {
                    Valeur = i;
                    this.isParsed = true;
                    return i;
                }

                this.isParsed = true;
            }

            return new MyException.FW.Classe.RetourAvecErreur<int?>(string.Format(Traduction.rs_LaValeurXNestPasConvertibleEnYE, Valeur, EnumChamp.Entier.GetLibelle()));
        }

        /// <summary>
        /// Valeur de la formule de la zone en decimal
        /// </summary>
        /// <param name="context">Contexte d'éxécution</param>
        /// <returns>Valeur en decimal</returns>
        internal override RetourAvecErreur<decimal?> ParseDecimal(IChampResolver context)
        {
            if (Valeur == null)
            {
                return RetourAvecErreurHelper.Create<decimal?>(null);
            }

            if (Valeur is decimal)
            {
                var a = (decimal)Valeur;
                return a;
            }

            if (!this.isParsed)
            {
                var s = Valeur.ToString();
                if (String.IsNullOrEmpty(s) || s == EnumChampHelper.ChampVideTexteAffichage)
                {
                    Valeur = null;
                    return RetourAvecErreurHelper.Create<decimal?>(null);
                }

                decimal i;
                if (decimal.TryParse(s, out i))
                {
                    Valeur = i;
                    this.isParsed = true;
                    return i;
                }

                this.isParsed = true;
            }

            return new MyException.FW.Classe.RetourAvecErreur<decimal?>(string.Format(Traduction.rs_LaValeurXNestPasConvertibleEnYE, Valeur, EnumChamp.Decimal.GetLibelle()));
        }

        /// <summary>
        /// Valeur de la formule de la zone en dateTime?
        /// </summary>
        /// <param name="context">Contexte d'éxécution</param>
        /// <returns>Valeur en dateTime?</returns>
        internal override RetourAvecErreur<DateTime?> ParseDateTime(IChampResolver context)
        {
            if (Valeur == null)
            {
                return RetourAvecErreurHelper.Create<DateTime?>(null);
            }

            if (Valeur is DateTime)
            {
                var d = (DateTime)Valeur;
                return d;
            }

            if (!this.isParsed)
            {
                var s = Valeur.ToString();
                if (String.IsNullOrEmpty(s) || s == EnumChampHelper.ChampVideTexteAffichage)
                {
                    Valeur = null;
                    return RetourAvecErreurHelper.Create<DateTime?>(null);
                }

                DateTime date;
                // The error message names DateHeure even when the zone type is Date, because both
                // types go through this single method.
                if (DateTime.TryParse(s, out date))
                {
                    Valeur = date;
                    this.isParsed = true;
                    return date;
                }

                this.isParsed = true;
            }

            return new MyException.FW.Classe.RetourAvecErreur<DateTime?>(string.Format(Traduction.rs_LaValeurXNestPasConvertibleEnYE, Valeur, EnumChamp.DateHeure.GetLibelle()));
        }

        /// <summary>
        /// Valeur de la formule de la zone en heure
        /// </summary>
        /// <param name="context">Contexte d'éxécution</param>
        /// <returns>Valeur en heure</returns>
        internal override RetourAvecErreur<TimeSpan?> ParseTimeSpan(IChampResolver context)
        {
            if (Valeur == null)
            {
                return RetourAvecErreurHelper.Create<TimeSpan?>(null);
            }

            if (Valeur is TimeSpan)
            {
                var heure = (TimeSpan)Valeur;
                return heure;
            }

            if (!this.isParsed)
            {
                var s = Valeur.ToString();
                if (String.IsNullOrEmpty(s) || s == EnumChampHelper.ChampVideTexteAffichage)
                {
                    Valeur = null;
                    return RetourAvecErreurHelper.Create<TimeSpan?>(null);
                }

                TimeSpan heureFormule;
                if (TimeSpan.TryParse(s, out heureFormule))
                {
                    Valeur = heureFormule;
                    this.isParsed = true;
                    return heureFormule;
                }

                this.isParsed = true;
            }

            return new MyException.FW.Classe.RetourAvecErreur<TimeSpan?>(String.Format(Traduction.rs_LaValeurXNestPasConvertibleEnYE, Valeur, EnumChamp.Heure.GetLibelle()));
        }

        /// <summary>
        /// Non applicable
        /// </summary>
        /// <param name="typeFormule">Type d'arguments</param>
        /// <returns></returns>
        internal override System.Collections.Generic.IEnumerable<FormuleBase> EnumerateFormulas(EnumFormule? typeFormule)
        {
            // A zone is a leaf of the formula tree with no sub-formulas, so asking for them is
            // treated as an internal error.
            throw new InterneException("Formule.10-GetSousFormules Non applicable à cette formule");
        }

        /// <summary>
        /// Indique si la valeur contient deux points
        /// </summary>
        /// <returns>Vrai si la valeur contient deux points</returns>
        internal bool HasTwoPoints()
        {
            // A null value is reported as not containing the pattern, without calling the regex
            // helper.
            return Valeur != null && GalroVik.FW.Helper.RegexHelper.IsContient2Points(Valeur.ToString());
        }

        /// <summary>
        /// Indique si la valeur contient un point-virgule
        /// </summary>
        /// <returns>Vrai si la valeur contient un point-virgule</returns>
        internal bool ContainsSemicolon()
        {
            // Like HasTwoPoints, this inspects the ToString form, so a value already converted to
            // a number or date is tested on its formatted text.
            return Valeur != null && Valeur.ToString().Contains(';');
        }
    }
}
