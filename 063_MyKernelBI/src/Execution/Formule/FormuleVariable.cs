/*
 * Holds a named variable whose value arrives as text through AffecterValeur and is converted only
 * when a formula evaluation asks for a typed result. The formula kind given at construction
 * decides the field type that GetChampType reports. Each Parse method still tries its own
 * conversion of the stored string whatever that kind is. An unset or empty value gives a
 * successful null result rather than an error, while text that fails to parse gives an error
 * result with a translated message. The Evaluer...Colonne overrides present the variable as a
 * one-column formula by forwarding to the matching Parse method.
 */
namespace MyKernel.BI.Execution.Formule
{
    public sealed partial class FormuleVariable : FormuleCompositeBase
    {
        /// <summary>
        /// Set once in the constructor and exposed read-only through Identifiant.
        /// </summary>
        private readonly string identifiant;
        /// <summary>
        /// Raw text value; it stays null until AffecterValeur is called, and the parse methods
        /// treat null the same as an empty string.
        /// </summary>
        private string valeur;

        /// <summary>
        /// The constructor is internal, so variables can only be created inside this assembly; the
        /// identifier is stored as given, with no null or empty check.
        /// </summary>
        internal FormuleVariable(MyKernel.BI.BI.MyEnum.EnumFormule formule, string identifiantVariable)
            : base(formule)
        {
            identifiant = identifiantVariable;
        }

        public string Identifiant
        {
            get
            {
                return identifiant;
            }
        }

        internal string GetValeur()
        {
            return valeur;
        }

        private void SetValeur(string nouvelleValeur)
        {
            valeur = nouvelleValeur;
        }

        /// <summary>
        /// Accepts any string, including null, and does not check it against the variable's type,
        /// so a bad value only shows up as an error result when a Parse method runs.
        /// </summary>
        public void AffecterValeur(string valeur)
        {
            SetValeur(valeur);
        }

        /// <summary>
        /// Maps each of the seven variable formula kinds to a field type; VariableFloat reports
        /// Decimal. The constructor accepts any formula kind, so a variable built with some other
        /// kind throws an internal exception here.
        /// </summary>
        internal override MyKernel.BI.BI.MyEnum.EnumChamp GetChampType()
        {
            switch (this.Formule)
            {
                    case MyKernel.BI.BI.MyEnum.EnumFormule.VariableString:
                    {
                        return MyKernel.BI.BI.MyEnum.EnumChamp.Texte;
                    }

                    case MyKernel.BI.BI.MyEnum.EnumFormule.VariableInteger:
                    {
                        return MyKernel.BI.BI.MyEnum.EnumChamp.Entier;
                    }

                    case MyKernel.BI.BI.MyEnum.EnumFormule.VariableFloat:
                    {
                        return MyKernel.BI.BI.MyEnum.EnumChamp.Decimal;
                    }

                    case MyKernel.BI.BI.MyEnum.EnumFormule.VariableDate:
                    {
                        return MyKernel.BI.BI.MyEnum.EnumChamp.Date;
                    }

                    case MyKernel.BI.BI.MyEnum.EnumFormule.VariableDateTime:
                    {
                        return MyKernel.BI.BI.MyEnum.EnumChamp.DateHeure;
                    }

                    case MyKernel.BI.BI.MyEnum.EnumFormule.VariableTime:
                    {
                        return MyKernel.BI.BI.MyEnum.EnumChamp.Heure;
                    }

                    case MyKernel.BI.BI.MyEnum.EnumFormule.VariableBoolean:
                    {
                        return MyKernel.BI.BI.MyEnum.EnumChamp.Booleen;
                    }

                default:
                {
                    throw new MyCore.FW.Classe.InterneException(StringResources.arw(-2049141801));
                }
            }
        }

        /// <summary>
        /// Boolean.TryParse accepts "true" or "false" in any letter case with surrounding white
        /// space, so "True" gives true but "1" or "yes" gives an error result. The resolver is not
        /// used.
        /// </summary>
        internal override MyException.FW.Classe.RetourAvecErreur<System.Nullable<bool>> ParseBoolean(IChampResolver resolver)
        {
            if (System.String.IsNullOrEmpty(GetValeur()))
            {
                return MyException.FW.Classe.RetourAvecErreurHelper.Create<System.Nullable<bool>>(new bool? ());
            }

            bool result;
            if (System.Boolean.TryParse(GetValeur(), out result))
            {
                return MyException.FW.Classe.RetourAvecErreurHelper.Create<System.Nullable<bool>>(result);
            }

            return new MyException.FW.Classe.RetourAvecErreur<System.Nullable<bool>>(System.String.Format(MyTranslation.FW.Traduction.rs_LaValeurXNestPasConvertibleEnYE, GetValeur(), MyKernel.BI.BI.MyEnum.EnumChampHelper.GetLibelle(MyKernel.BI.BI.MyEnum.EnumChamp.Booleen)), null);
        }

        /// <summary>
        /// Returns the stored text unchanged as a success, including null when no value was
        /// assigned; nothing can fail here.
        /// </summary>
        internal override MyException.FW.Classe.RetourAvecErreur<string> GetStringValue(IChampResolver resolver)
        {
            return MyException.FW.Classe.RetourAvecErreurHelper.Create<string>(GetValeur());
        }

        /// <summary>
        /// Int32.TryParse uses the current culture: "42" gives 42, while "4.2" or a value outside
        /// Int32 range such as "3000000000" fails. The failure returns the error message with the
        /// integer field label.
        /// </summary>
        internal override MyException.FW.Classe.RetourAvecErreur<System.Nullable<int>> ParseInteger(IChampResolver resolver)
        {
            if (System.String.IsNullOrEmpty(GetValeur()))
            {
                return MyException.FW.Classe.RetourAvecErreurHelper.Create<System.Nullable<int>>(new int? ());
            }

            int result;
            if (System.Int32.TryParse(GetValeur(), out result))
            {
                return MyException.FW.Classe.RetourAvecErreurHelper.Create<System.Nullable<int>>(result);
            }

            return new MyException.FW.Classe.RetourAvecErreur<System.Nullable<int>>(System.String.Format(MyTranslation.FW.Traduction.rs_LaValeurXNestPasConvertibleEnYE, GetValeur(), MyKernel.BI.BI.MyEnum.EnumChampHelper.GetLibelle(MyKernel.BI.BI.MyEnum.EnumChamp.Entier)), null);
        }

        /// <summary>
        /// Decimal.TryParse follows the current culture, so whether "1,5" or "1.5" parses depends
        /// on the thread's number format. An unparsable value reports the decimal field label.
        /// </summary>
        internal override MyException.FW.Classe.RetourAvecErreur<System.Nullable<decimal>> ParseDecimal(IChampResolver resolver)
        {
            if (System.String.IsNullOrEmpty(GetValeur()))
            {
                return MyException.FW.Classe.RetourAvecErreurHelper.Create<System.Nullable<decimal>>(new decimal? ());
            }

            decimal result;
            if (System.Decimal.TryParse(GetValeur(), out result))
            {
                return MyException.FW.Classe.RetourAvecErreurHelper.Create<System.Nullable<decimal>>(result);
            }

            return new MyException.FW.Classe.RetourAvecErreur<System.Nullable<decimal>>(System.String.Format(MyTranslation.FW.Traduction.rs_LaValeurXNestPasConvertibleEnYE, GetValeur(), MyKernel.BI.BI.MyEnum.EnumChampHelper.GetLibelle(MyKernel.BI.BI.MyEnum.EnumChamp.Decimal)), null);
        }

        /// <summary>
        /// DateTime.TryParse uses the current culture, and text holding only a date parses to
        /// midnight of that day. The failure message names the date-time field label, even for a
        /// VariableDate.
        /// </summary>
        internal override MyException.FW.Classe.RetourAvecErreur<System.Nullable<System.DateTime>> ParseDateTime(IChampResolver resolver)
        {
            if (System.String.IsNullOrEmpty(GetValeur()))
            {
                return MyException.FW.Classe.RetourAvecErreurHelper.Create<System.Nullable<System.DateTime>>(new System.DateTime? ());
            }

            System.DateTime result;
            if (System.DateTime.TryParse(GetValeur(), out result))
            {
                return MyException.FW.Classe.RetourAvecErreurHelper.Create<System.Nullable<System.DateTime>>(result);
            }

            return new MyException.FW.Classe.RetourAvecErreur<System.Nullable<System.DateTime>>(System.String.Format(MyTranslation.FW.Traduction.rs_LaValeurXNestPasConvertibleEnYE, GetValeur(), MyKernel.BI.BI.MyEnum.EnumChampHelper.GetLibelle(MyKernel.BI.BI.MyEnum.EnumChamp.DateHeure)), null);
        }

        /// <summary>
        /// TimeSpan.TryParse reads "08:30" as 8 hours 30 minutes and "1.02:00" as one day and two
        /// hours. A failure reports the time field label.
        /// </summary>
        internal override MyException.FW.Classe.RetourAvecErreur<System.Nullable<System.TimeSpan>> ParseTimeSpan(IChampResolver resolver)
        {
            if (System.String.IsNullOrEmpty(GetValeur()))
            {
                return MyException.FW.Classe.RetourAvecErreurHelper.Create<System.Nullable<System.TimeSpan>>(new System.TimeSpan? ());
            }

            System.TimeSpan result;
            if (System.TimeSpan.TryParse(GetValeur(), out result))
            {
                return MyException.FW.Classe.RetourAvecErreurHelper.Create<System.Nullable<System.TimeSpan>>(result);
            }

            return new MyException.FW.Classe.RetourAvecErreur<System.Nullable<System.TimeSpan>>(System.String.Format(MyTranslation.FW.Traduction.rs_LaValeurXNestPasConvertibleEnYE, GetValeur(), MyKernel.BI.BI.MyEnum.EnumChampHelper.GetLibelle(MyKernel.BI.BI.MyEnum.EnumChamp.Heure)), null);
        }

        /// <summary>
        /// Returns a nested FormuleEnumerator that receives this instance and the optional formula
        /// type. A null formuleType is passed through as it is.
        /// </summary>
        internal override System.Collections.Generic.IEnumerable<FormuleBase> EnumerateFormulas(System.Nullable<MyKernel.BI.BI.MyEnum.EnumFormule> formuleType)
        {
            return new FormuleVariable.FormuleEnumerator(-2){gbu = this, gbw = formuleType};
        }

        /// <summary>
        /// A variable always counts as exactly one column, which is why the Evaluer...Colonne
        /// methods below ignore their column argument.
        /// </summary>
        internal override int GetNombreColonnes()
        {
            return 1;
        }

        /// <summary>
        /// Every column evaluation ignores colonne and forwards to the matching Parse method, so
        /// any column index gives the same result, empty-value and error cases included.
        /// </summary>
        internal override MyException.FW.Classe.RetourAvecErreur<System.Nullable<bool>> EvaluerBooleenColonne(IChampResolver resolver, int colonne)
        {
            return ParseBoolean(resolver);
        }

        /// <summary>
        /// Forwards to GetStringValue, so text evaluation never fails and returns null for an
        /// unassigned variable.
        /// </summary>
        internal override MyException.FW.Classe.RetourAvecErreur<string> EvaluerTexteColonne(IChampResolver resolver, int colonne)
        {
            return GetStringValue(resolver);
        }

        /// <summary>
        /// Forwards to ParseInteger; with a value such as "4.2" the caller receives an error
        /// result, not an exception.
        /// </summary>
        internal override MyException.FW.Classe.RetourAvecErreur<System.Nullable<int>> EvaluerEntierColonne(IChampResolver resolver, int colonne)
        {
            return ParseInteger(resolver);
        }

        /// <summary>
        /// Forwards to ParseDecimal, so the same culture-dependent parsing applies to decimal
        /// column evaluation.
        /// </summary>
        internal override MyException.FW.Classe.RetourAvecErreur<System.Nullable<decimal>> EvaluerDecimalColonne(IChampResolver resolver, int colonne)
        {
            return ParseDecimal(resolver);
        }

        /// <summary>
        /// Forwards to ParseDateTime, which serves both date and date-time variables.
        /// </summary>
        internal override MyException.FW.Classe.RetourAvecErreur<System.Nullable<System.DateTime>> EvaluerDateHeureColonne(IChampResolver resolver, int colonne)
        {
            return ParseDateTime(resolver);
        }

        internal override MyException.FW.Classe.RetourAvecErreur<System.Nullable<System.TimeSpan>> EvaluerHeureColonne(IChampResolver resolver, int colonne)
        {
            // Forwards to ParseTimeSpan, so an empty value gives a null time and not an error.
            return ParseTimeSpan(resolver);
        }
    }
}
