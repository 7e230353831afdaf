/*
 * Rewrites a calculated field's formula text when the field's type changes, by stripping, adding
 * or swapping the outermost conversion function. ChangerFormuleEnFonctionType parses the current
 * formula to learn its result type and outermost function. It then picks, from a fixed table keyed
 * on that result type and the requested type, a function name to strip and/or one to wrap around
 * the text. ModifierFormule edits the text, re-parses it, and writes the text, source field and
 * cleared FormuleTelbeZa back onto the field only when that parse succeeds. Pairs the table does
 * not cover leave the field untouched and still report success.
 */
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Execution.Formule.Helper;
using MyKernel.BI.Execution.Helper;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;
using MyTranslation.FW.MyEnum;
using System;

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// Stateless helper: every call works only on the field view model and manager passed in, so
    /// concurrent calls on different fields share nothing here.
    /// </summary>
    public static class ConvertisseurFormuleVM

    {
        /// <summary>
        /// Returns a failure carrying a message when the formula is empty or fails to parse, or
        /// when the chosen edit cannot be re-parsed. Otherwise it returns success, whether or not
        /// the formula was changed. The parameter type is the requested type and is compared
        /// against the parsed formula's result type, so asking for the type the formula already
        /// returns matches no inner case and changes nothing.
        /// </summary>
        public static RetourAvecErreur ChangerFormuleEnFonctionType(IProprieteChampCalculedVM<Champ> champ, EnumChamp type, IGestionnaireChamp gestionnaire, EnumTypeExecution execution)
        {
            // Empty or null text is rejected before any parsing, with the same generic
            // invalid-formula message that ModifierFormule uses.
            if (string.IsNullOrEmpty(champ.TexteFormuleAvecIdentifiant))
            {
                return new RetourAvecErreur(false, Traduction.rs_FormuleInvalide);
            }

            // The `as` cast gives null when the manager is not a ModeleFichier, and both regional
            // format arguments below are then passed as null.
            ModeleFichier? model = gestionnaire as ModeleFichier;
            // This first parse only inspects the formula, to read its result type and outermost
            // function. Nothing on the field is modified here, and the text is rebuilt later from
            // TexteFormuleAvecIdentifiant.
            IRetourAvecErreur<FormuleBase> retour = Interpreteur.Interpreter(
                                                                                champ.ObjetBinded.TexteFormule!,
                                                                                true,
                                                                                new ContainerGenerateurIdentifiantChamp(gestionnaire),
                                                                                null,
                                                                                null,
                                                                                model != null ? OptionRegionaleHelper.GetNumberFormatInfo(model) : null,
                                                                                model != null ? OptionRegionaleHelper.GetDateTimeFormatInfo(model) : null);
            // A parse failure is passed back with the interpreter's own message, and the field
            // stays as it was.
            if (!retour.IsOperationReussie)
            {
                return new RetourAvecErreur(false, retour.MessageErreur);
            }

            // Once the parse reports success, the result object is taken to be non-null.
            FormuleBase formuleSrc = retour.Retour!;
            // Function names are fetched in the field's language so that the names stripped or
            // added match the language the formula text is written in.
            EnumLangue langue = champ.Langue;
            // The outer switch keys on what the formula currently returns, and the inner switch on
            // the requested type. In each inner case, a matching outermost function is unwrapped
            // or swapped, and anything else gets a new conversion wrapper.
            switch (formuleSrc.TypeRetour)
            {
                // For a formula returning En_fonction, a matching outermost function of the
                // requested type is stripped. Example: requested Boolean and outermost Boolean
                // gives ModifierFormule(name of Boolean, empty), which unwraps it. Any other
                // formula is wrapped in the matching Fonction_vers_* function.
                case EnumChamp.En_fonction:
                    switch (type)
                    {
                        case EnumChamp.Boolean:
                            if (formuleSrc.Formule == EnumFormule.Boolean)
                                return ModifierFormule(champ, FormuleBIHelper.GetNomFormule(EnumFormule.Boolean, langue), string.Empty, gestionnaire, execution);
                            return ModifierFormule(champ, string.Empty, FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_boolean, langue), gestionnaire, execution);
                        case EnumChamp.Date:
                            if (formuleSrc.Formule == EnumFormule.Date)
                                return ModifierFormule(champ, FormuleBIHelper.GetNomFormule(EnumFormule.Date, langue), string.Empty, gestionnaire, execution);
                            return ModifierFormule(champ, string.Empty, FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_date, langue), gestionnaire, execution);
                        case EnumChamp.DateHeure:
                            if (formuleSrc.Formule == EnumFormule.Date_heure)
                                return ModifierFormule(champ, FormuleBIHelper.GetNomFormule(EnumFormule.Date_heure, langue), string.Empty, gestionnaire, execution);
                            return ModifierFormule(champ, string.Empty, FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_date_heure, langue), gestionnaire, execution);
                        case EnumChamp.Entier:
                            if (formuleSrc.Formule == EnumFormule.Entier)
                                return ModifierFormule(champ, FormuleBIHelper.GetNomFormule(EnumFormule.Entier, langue), string.Empty, gestionnaire, execution);
                            return ModifierFormule(champ, string.Empty, FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_entier, langue), gestionnaire, execution);
                        case EnumChamp.Montant:
                            if (formuleSrc.Formule == EnumFormule.Montant)
                                return ModifierFormule(champ, FormuleBIHelper.GetNomFormule(EnumFormule.Montant, langue), string.Empty, gestionnaire, execution);
                            return ModifierFormule(champ, string.Empty, FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_montant, langue), gestionnaire, execution);
                        case EnumChamp.Reel:
                            if (formuleSrc.Formule == EnumFormule.Reel)
                                return ModifierFormule(champ, FormuleBIHelper.GetNomFormule(EnumFormule.Reel, langue), string.Empty, gestionnaire, execution);
                            return ModifierFormule(champ, string.Empty, FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_reel, langue), gestionnaire, execution);
                    }
                    // Reached when the requested type has no case in the inner switch. It falls to
                    // the final success return with the formula unchanged.
                    break;

                // A Boolean result is handled only for En_fonction, DateHeure and Date targets.
                // Entier, Montant and Reel requests fall through with no change.
                case EnumChamp.Boolean:
                    switch (type)
                    {
                        case EnumChamp.En_fonction:
                            if (EnumFormule.Fonction_vers_boolean == formuleSrc.Formule)
                                return ModifierFormule(champ, FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_boolean, langue), string.Empty, gestionnaire, execution);
                            return ModifierFormule(champ, string.Empty, FormuleBIHelper.GetNomFormule(EnumFormule.Boolean, langue), gestionnaire, execution);
                        case EnumChamp.DateHeure:
                            if (EnumFormule.Date_heure_vers_boolean == formuleSrc.Formule)
                                return ModifierFormule(champ, FormuleBIHelper.GetNomFormule(EnumFormule.Date_heure_vers_boolean, langue), string.Empty, gestionnaire, execution);
                            return ModifierFormule(champ, string.Empty, FormuleBIHelper.GetNomFormule(EnumFormule.Boolean_vers_date_heure, langue), gestionnaire, execution);
                        case EnumChamp.Date:
                            if (EnumFormule.Date_vers_boolean == formuleSrc.Formule)
                                return ModifierFormule(champ, FormuleBIHelper.GetNomFormule(EnumFormule.Date_vers_boolean, langue), string.Empty, gestionnaire, execution);
                            return ModifierFormule(champ, string.Empty, FormuleBIHelper.GetNomFormule(EnumFormule.Boolean_vers_date, langue), gestionnaire, execution);
                    }
                    break;

                // For a Date result, several targets check for a Fonction_vers_date wrapper and
                // swap it for the target's own Fonction_vers_* wrapper, keeping the inner
                // expression.
                case EnumChamp.Date:
                    switch (type)
                    {
                        case EnumChamp.Boolean:
                            if (EnumFormule.Boolean_vers_date == formuleSrc.Formule)
                                return ModifierFormule(champ, FormuleBIHelper.GetNomFormule(EnumFormule.Boolean_vers_date, langue), string.Empty, gestionnaire, execution);
                            return ModifierFormule(champ, string.Empty, FormuleBIHelper.GetNomFormule(EnumFormule.Date_vers_boolean, langue), gestionnaire, execution);
                        case EnumChamp.En_fonction:
                            if (EnumFormule.Fonction_vers_date == formuleSrc.Formule)
                                return ModifierFormule(champ, FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_date, langue), string.Empty, gestionnaire, execution);
                            return ModifierFormule(champ, string.Empty, FormuleBIHelper.GetNomFormule(EnumFormule.Date, langue), gestionnaire, execution);
                        case EnumChamp.Entier:
                            // Example of a swap, with names shown unlocalised:
                            // "Fonction_vers_date(F)" loses its wrapper to become "F", then is
                            // rewrapped as "Fonction_vers_entier(F)". Any other date formula is
                            // wrapped in Date_vers_entier instead.
                            if (EnumFormule.Fonction_vers_date == formuleSrc.Formule)
                                return ModifierFormule(champ, FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_date, langue), FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_entier, langue), gestionnaire, execution);
                            return ModifierFormule(champ, string.Empty, FormuleBIHelper.GetNomFormule(EnumFormule.Date_vers_entier, langue), gestionnaire, execution);
                        case EnumChamp.Montant:
                            if (EnumFormule.Fonction_vers_date == formuleSrc.Formule)
                                return ModifierFormule(champ, FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_date, langue), FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_montant, langue), gestionnaire, execution);
                            if (EnumFormule.Fonction_vers_date == formuleSrc.Formule)
                                return ModifierFormule(champ, FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_date, langue), FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_montant, langue), gestionnaire, execution);
                            return ModifierFormule(champ, string.Empty, FormuleBIHelper.GetNomFormule(EnumFormule.Date_vers_montant, langue), gestionnaire, execution);
                        case EnumChamp.Reel:
                            if (EnumFormule.Fonction_vers_date == formuleSrc.Formule)
                                return ModifierFormule(champ, FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_date, langue), FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_reel, langue), gestionnaire, execution);
                            if (EnumFormule.Reel_vers_date == formuleSrc.Formule)
                                return ModifierFormule(champ, FormuleBIHelper.GetNomFormule(EnumFormule.Reel_vers_date, langue), string.Empty, gestionnaire, execution);
                            // A date formula going to Reel is wrapped in Date_vers_reel.
                            return ModifierFormule(champ, string.Empty, FormuleBIHelper.GetNomFormule(EnumFormule.Date_vers_reel, langue), gestionnaire, execution);
                        // Date to DateHeure is handled only as a swap of a Fonction_vers_date
                        // wrapper. With no such wrapper, the break below leaves the formula as it
                        // is.
                        case EnumChamp.DateHeure:
                            if (EnumFormule.Fonction_vers_date == formuleSrc.Formule)
                                return ModifierFormule(champ, FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_date, langue), FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_date_heure, langue), gestionnaire, execution);
                            break;
                    }
                    break;

                // DateHeure results follow the same pattern as Date results. They use
                // Fonction_vers_date_heure as the wrapper to swap, and the same Date_vers_*
                // functions for wrapping.
                case EnumChamp.DateHeure:
                    switch (type)
                    {
                        case EnumChamp.Boolean:
                            if (EnumFormule.Boolean_vers_date_heure == formuleSrc.Formule)
                                return ModifierFormule(champ, FormuleBIHelper.GetNomFormule(EnumFormule.Boolean_vers_date_heure, langue), string.Empty, gestionnaire, execution);
                            return ModifierFormule(champ, string.Empty, FormuleBIHelper.GetNomFormule(EnumFormule.Date_heure_vers_boolean, langue), gestionnaire, execution);
                        case EnumChamp.En_fonction:
                            if (EnumFormule.Fonction_vers_date_heure == formuleSrc.Formule)
                                return ModifierFormule(champ, FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_date_heure, langue), string.Empty, gestionnaire, execution);
                            return ModifierFormule(champ, string.Empty, FormuleBIHelper.GetNomFormule(EnumFormule.Date_heure, langue), gestionnaire, execution);
                        case EnumChamp.Entier:
                            if (EnumFormule.Fonction_vers_date_heure == formuleSrc.Formule)
                                return ModifierFormule(champ, FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_date_heure, langue), FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_entier, langue), gestionnaire, execution);
                            return ModifierFormule(champ, string.Empty, FormuleBIHelper.GetNomFormule(EnumFormule.Date_vers_entier, langue), gestionnaire, execution);
                        case EnumChamp.Montant:
                            if (EnumFormule.Fonction_vers_date_heure == formuleSrc.Formule)
                                return ModifierFormule(champ, FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_date_heure, langue), FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_montant, langue), gestionnaire, execution);
                            if (EnumFormule.Fonction_vers_date_heure == formuleSrc.Formule)
                                return ModifierFormule(champ, FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_date_heure, langue), FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_montant, langue), gestionnaire, execution);
                            return ModifierFormule(champ, string.Empty, FormuleBIHelper.GetNomFormule(EnumFormule.Date_vers_montant, langue), gestionnaire, execution);
                        case EnumChamp.Reel:
                            if (EnumFormule.Fonction_vers_date_heure == formuleSrc.Formule)
                                return ModifierFormule(champ, FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_date_heure, langue), FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_reel, langue), gestionnaire, execution);
                            if (EnumFormule.Reel_vers_date == formuleSrc.Formule)
                                return ModifierFormule(champ, FormuleBIHelper.GetNomFormule(EnumFormule.Reel_vers_date, langue), string.Empty, gestionnaire, execution);
                            // A date-time formula going to Reel is wrapped in Date_vers_reel.
                            return ModifierFormule(champ, string.Empty, FormuleBIHelper.GetNomFormule(EnumFormule.Date_vers_reel, langue), gestionnaire, execution);
                        // DateHeure to Date only swaps a Fonction_vers_date_heure wrapper for
                        // Fonction_vers_date. Without that wrapper, nothing changes.
                        case EnumChamp.Date:
                            if (EnumFormule.Fonction_vers_date_heure == formuleSrc.Formule)
                                return ModifierFormule(champ, FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_date_heure, langue), FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_date, langue), gestionnaire, execution);
                            break;
                    }
                    break;

                // An Entier result has no fallback wrapper for Date, DateHeure, Montant or Reel
                // targets. Only the listed outermost functions lead to an edit, and anything else
                // reaches the final success with no change.
                case EnumChamp.Entier:
                    switch (type)
                    {
                        case EnumChamp.En_fonction:
                            if (EnumFormule.Fonction_vers_entier == formuleSrc.Formule)
                                return ModifierFormule(champ, FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_entier, langue), string.Empty, gestionnaire, execution);
                            return ModifierFormule(champ, string.Empty, FormuleBIHelper.GetNomFormule(EnumFormule.Entier, langue), gestionnaire, execution);
                        case EnumChamp.Date:
                            if (EnumFormule.Fonction_vers_entier == formuleSrc.Formule)
                                return ModifierFormule(champ, FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_entier, langue), FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_date, langue), gestionnaire, execution);
                            // Here the outermost Date_vers_entier is only stripped, so
                            // "Date_vers_entier(D)" becomes "D".
                            if (EnumFormule.Date_vers_entier == formuleSrc.Formule)
                                return ModifierFormule(champ, FormuleBIHelper.GetNomFormule(EnumFormule.Date_vers_entier, langue), string.Empty, gestionnaire, execution);
                            break;
                        case EnumChamp.DateHeure:
                            if (EnumFormule.Fonction_vers_entier == formuleSrc.Formule)
                                return ModifierFormule(champ, FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_entier, langue), FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_date_heure, langue), gestionnaire, execution);
                            if (EnumFormule.Date_vers_entier == formuleSrc.Formule)
                                return ModifierFormule(champ, FormuleBIHelper.GetNomFormule(EnumFormule.Date_vers_entier, langue), string.Empty, gestionnaire, execution);
                            break;
                        case EnumChamp.Montant:
                            // An Arrondir_en_entier wrapper is replaced by Formater_montant, so
                            // "Arrondir_en_entier(X)" becomes "Formater_montant(X)".
                            if (EnumFormule.Arrondir_en_entier == formuleSrc.Formule)
                                return ModifierFormule(champ, FormuleBIHelper.GetNomFormule(EnumFormule.Arrondir_en_entier, langue), FormuleBIHelper.GetNomFormule(EnumFormule.Formater_montant, langue), gestionnaire, execution);
                            if (EnumFormule.Fonction_vers_entier == formuleSrc.Formule)
                                return ModifierFormule(champ, FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_entier, langue), FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_montant, langue), gestionnaire, execution);
                            break;
                        case EnumChamp.Reel:
                            // For a Reel target, Arrondir_en_entier is simply stripped and nothing
                            // is wrapped in its place.
                            if (EnumFormule.Arrondir_en_entier == formuleSrc.Formule)
                                return ModifierFormule(champ, FormuleBIHelper.GetNomFormule(EnumFormule.Arrondir_en_entier, langue), string.Empty, gestionnaire, execution);
                            if (EnumFormule.Fonction_vers_entier == formuleSrc.Formule)
                                return ModifierFormule(champ, FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_entier, langue), FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_reel, langue), gestionnaire, execution);
                            break;
                    }
                    break;

                // Montant results mirror the Entier block. Formater_montant is the wrapper that
                // gets stripped or swapped, and Fonction_vers_montant swaps for the target's
                // Fonction_vers_* wrapper.
                case EnumChamp.Montant:
                    switch (type)
                    {
                        case EnumChamp.En_fonction:
                            if (EnumFormule.Fonction_vers_montant == formuleSrc.Formule)
                                return ModifierFormule(champ, FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_montant, langue), string.Empty, gestionnaire, execution);
                            return ModifierFormule(champ, string.Empty, FormuleBIHelper.GetNomFormule(EnumFormule.Montant, langue), gestionnaire, execution);
                        case EnumChamp.Date:
                            if (EnumFormule.Fonction_vers_montant == formuleSrc.Formule)
                                return ModifierFormule(champ, FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_montant, langue), FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_date, langue), gestionnaire, execution);
                            if (EnumFormule.Date_vers_montant == formuleSrc.Formule)
                                return ModifierFormule(champ, FormuleBIHelper.GetNomFormule(EnumFormule.Date_vers_montant, langue), string.Empty, gestionnaire, execution);
                            break;
                        case EnumChamp.DateHeure:
                            if (EnumFormule.Fonction_vers_montant == formuleSrc.Formule)
                                return ModifierFormule(champ, FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_montant, langue), FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_date_heure, langue), gestionnaire, execution);
                            if (EnumFormule.Date_vers_montant == formuleSrc.Formule)
                                return ModifierFormule(champ, FormuleBIHelper.GetNomFormule(EnumFormule.Date_vers_montant, langue), string.Empty, gestionnaire, execution);
                            break;
                        case EnumChamp.Entier:
                            // Formater_montant is swapped for Arrondir_en_entier, the reverse of
                            // the Entier-to-Montant swap above.
                            if (EnumFormule.Formater_montant == formuleSrc.Formule)
                                return ModifierFormule(champ, FormuleBIHelper.GetNomFormule(EnumFormule.Formater_montant, langue), FormuleBIHelper.GetNomFormule(EnumFormule.Arrondir_en_entier, langue), gestionnaire, execution);
                            if (EnumFormule.Fonction_vers_montant == formuleSrc.Formule)
                                return ModifierFormule(champ, FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_montant, langue), FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_entier, langue), gestionnaire, execution);
                            break;
                        case EnumChamp.Reel:
                            if (EnumFormule.Formater_montant == formuleSrc.Formule)
                                return ModifierFormule(champ, FormuleBIHelper.GetNomFormule(EnumFormule.Formater_montant, langue), string.Empty, gestionnaire, execution);
                            if (EnumFormule.Fonction_vers_montant == formuleSrc.Formule)
                                return ModifierFormule(champ, FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_montant, langue), FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_reel, langue), gestionnaire, execution);
                            break;
                    }
                    break;

                // Reel results are the only numeric block where the En_fonction, Date, DateHeure,
                // Entier and Montant targets all end in a fallback wrapper. So for these five
                // targets a Reel formula is always rewritten.
                case EnumChamp.Reel:
                    switch (type)
                    {
                        case EnumChamp.En_fonction:
                            if (EnumFormule.Fonction_vers_reel == formuleSrc.Formule)
                                return ModifierFormule(champ, FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_reel, langue), string.Empty, gestionnaire, execution);
                            return ModifierFormule(champ, string.Empty, FormuleBIHelper.GetNomFormule(EnumFormule.Reel, langue), gestionnaire, execution);
                        case EnumChamp.Date:
                            if (EnumFormule.Fonction_vers_reel == formuleSrc.Formule)
                                return ModifierFormule(champ, FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_reel, langue), FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_date, langue), gestionnaire, execution);
                            if (EnumFormule.Date_vers_reel == formuleSrc.Formule)
                                return ModifierFormule(champ, FormuleBIHelper.GetNomFormule(EnumFormule.Date_vers_reel, langue), string.Empty, gestionnaire, execution);
                            // A Reel formula with no matching wrapper is wrapped in Reel_vers_date
                            // for both Date and DateHeure targets.
                            return ModifierFormule(champ, string.Empty, FormuleBIHelper.GetNomFormule(EnumFormule.Reel_vers_date, langue), gestionnaire, execution);
                        case EnumChamp.DateHeure:
                            if (EnumFormule.Fonction_vers_reel == formuleSrc.Formule)
                                return ModifierFormule(champ, FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_reel, langue), FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_date_heure, langue), gestionnaire, execution);
                            if (EnumFormule.Date_vers_reel == formuleSrc.Formule)
                                return ModifierFormule(champ, FormuleBIHelper.GetNomFormule(EnumFormule.Date_vers_reel, langue), string.Empty, gestionnaire, execution);
                            return ModifierFormule(champ, string.Empty, FormuleBIHelper.GetNomFormule(EnumFormule.Reel_vers_date, langue), gestionnaire, execution);
                        case EnumChamp.Entier:
                            if (EnumFormule.Fonction_vers_reel == formuleSrc.Formule)
                                return ModifierFormule(champ, FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_reel, langue), FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_entier, langue), gestionnaire, execution);
                            // Any other Reel formula is wrapped in Arrondir_en_entier, so "X"
                            // becomes "Arrondir_en_entier(X)".
                            return ModifierFormule(champ, string.Empty, FormuleBIHelper.GetNomFormule(EnumFormule.Arrondir_en_entier, langue), gestionnaire, execution);
                        case EnumChamp.Montant:
                            if (EnumFormule.Fonction_vers_reel == formuleSrc.Formule)
                                return ModifierFormule(champ, FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_reel, langue), FormuleBIHelper.GetNomFormule(EnumFormule.Fonction_vers_montant, langue), gestionnaire, execution);
                            // Any other Reel formula is wrapped in Formater_montant.
                            return ModifierFormule(champ, string.Empty, FormuleBIHelper.GetNomFormule(EnumFormule.Formater_montant, langue), gestionnaire, execution);
                    }

                    break;
            }

            // Reached for every pair of result type and requested type with no edit in the table,
            // including a requested type equal to the current one. The field is left untouched,
            // and success is reported so callers can proceed with the type change.
            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// The parameter remplacee names the outermost function to strip, and nouvelle names the
        /// function to wrap around the result. Either may be empty, and giving both swaps one
        /// wrapper for another. The field is written only after the edited text parses, so on any
        /// failure its text, source field and FormuleTelbeZa keep their previous values.
        /// </summary>
        private static RetourAvecErreur ModifierFormule(IProprieteChampCalculedVM<Champ> champ, string remplacee, string nouvelle, IGestionnaireChamp gestionnaire, EnumTypeExecution execution)
        {
            // A conversion function that the formula engine does not name (no text for it) cannot be written.
            if (string.IsNullOrEmpty(remplacee) && string.IsNullOrEmpty(nouvelle))
            {
                return new RetourAvecErreur(false, Traduction.rs_FormuleInvalide);
            }

            // The edit starts from the text with identifiers, which is also what the final setter
            // below writes back, so identifiers are kept through the rewrite.
            string s = champ.TexteFormuleAvecIdentifiant;
            if (!string.IsNullOrEmpty(remplacee))
            {
                // The function name is replaced with empty text, ignoring case. That leaves the
                // parentheses that enclosed its argument, for example "Boolean(X)" becomes "(X)".
                s = StringHelper.Remplacer(s!, remplacee, string.Empty, StringComparison.OrdinalIgnoreCase);
                // Dropping the first '(' and then the last ')' turns "(X)" into "X". This needs at
                // least one of each to remain, because a missing character gives index -1 and
                // string.Remove then throws ArgumentOutOfRangeException.
                s = s.Remove(s.IndexOf('('), 1);
                s = s.Remove(s.LastIndexOf(')'), 1);
            }

            // Wrapping happens after stripping. So with both names given, "Fonction_vers_date(F)"
            // becomes "F" and then "Fonction_vers_entier(F)".
            if (!string.IsNullOrEmpty(nouvelle))
            {
                // The text is trimmed before wrapping so that spaces left by the removed name do
                // not end up inside the new parentheses.
                s = nouvelle + "(" + s!.Trim() + ")";
            }

            ModeleFichier? model = gestionnaire as ModeleFichier;
            // This re-parse validates the edited text. Unlike the first parse, it passes the
            // field's language and whether previous records are allowed for the given execution
            // type. A formula the edit made invalid is therefore caught here, before anything is
            // stored.
            IRetourAvecErreur<FormuleBase> retour = Interpreteur.Interpreter(
                                                                                                s,
                                                                                                champ.Langue,
                                                                                                TypeExecutionHelper.IsAutorisePreviousRecord(execution),
                                                                                                new ContainerGenerateurIdentifiantChamp(gestionnaire),
                                                                                                null,
                                                                                                null,
                                                                                                model != null ? OptionRegionaleHelper.GetNumberFormatInfo(model) : null,
                                                                                                model != null ? OptionRegionaleHelper.GetDateTimeFormatInfo(model) : null);
            // On failure the interpreter's message is returned, and none of the field's properties
            // have been touched yet.
            if (!retour.IsOperationReussie)
            {
                return new RetourAvecErreur(false, retour.MessageErreur);
            }

            // A source link is kept only when the re-parsed formula is a bare field reference
            // whose field is read as is (LuiMeme). Any other shape of formula clears the link.
            if (retour.Retour!.Formule == EnumFormule.FormuleChamp &&
                GestionnaireElementSourceChampHelper.RetrouverElementSource(((FormuleChamp)retour.Retour).Champ, execution) == EnumElementSource.LuiMeme)
            {
                champ.ObjetBinded.ChampSource = ((FormuleChamp)retour.Retour).Champ;
            }
            else
            {
                champ.ObjetBinded.ChampSource = null;
            }

            // The FormuleTelbeZa value is reset to null on every successful rewrite, whatever
            // shape the new formula has.
            champ.ObjetBinded.FormuleTelbeZa = null;
            // The trimmed text is stored last, after the source field has been set, and in the
            // field's language.
            champ.SetFormuleAvecIdentifiant(s!.Trim(), champ.Langue);
            // Success here means the field now carries the re-parsed text.
            return RetourAvecErreur.OperationReussie;
        }
    }
}
