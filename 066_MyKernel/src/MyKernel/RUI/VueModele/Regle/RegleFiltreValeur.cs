/*
 * Validates the values entered for a dynamic value filter when the value filter type is chosen
 * with an operator that takes values. It checks that the first list is filled and that
 * single-value operators get only one value. For a two-operand operator, the second value must
 * exist and must not come before the first for the selected field's type. The empty marker is
 * allowed only with multi-value operators. All failures are collected into one description, one
 * line each.
 */
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele.Services;
using MyTranslation.FW;
using System;
using System.Globalization;
using System.Linq;

namespace MyKernel.RUI.VueModele.Regle
{
    public sealed class RegleFiltreValeur : RegleFiltreBase
    {
        /// <summary>
        /// Same object as the base _Parent, kept under its own name.
        /// </summary>
        private readonly ProprieteFiltreBaseVM _Filtre;
        /// <summary>
        /// Supplies the two value lists, Valeurs1 and Valeur2, and the lookup for the empty marker.
        /// </summary>
        private readonly FiltreValeurVM _FiltreVM;

        public RegleFiltreValeur(ProprieteFiltreBaseVM filtre, FiltreValeurVM filtreValeur) :
            base(filtre)
        {
            _Filtre = filtre;
            _FiltreVM = filtreValeur;
        }

        protected override void InternalVerifier()
        {
            IsRespected = true;
            Description = string.Empty;

            // A non-dynamic filter is always respected.
            if (_Filtre.IsFormuleDynamique)
            {
                if(!_Filtre.SelectedTypeFiltre.Equals(EnumFiltre.Valeur))
                {
                    return;
                }
                
                if(OperateurHelper.IsOperateurSansValeur(_Filtre.SelectedOperateur))
                {
                    return;
                }

                // Each error passes the current description to GenererErreur and stores the
                // returned text with "=", so earlier text appears only once.
                if(!_FiltreVM.Valeurs1.Any())
                {
                    // Two-operand operators get their own variant of this message.
                    Description = GenererErreur(_Filtre.IsOperateur2Operandes ? Traduction.rs_AucuneValeurSelectionneeInf : Traduction.rs_AucuneValeurSelectionnee, Description);
                }

                // Example: a one-value operator with two entries in Valeurs1 adds this line; the
                // empty-list error above cannot fire at the same time.
                if(!_Filtre.IsOperateurPlusieursValeurs && (_FiltreVM.Valeurs1.Count > 1))
                {
                    Description = GenererErreur(Traduction.rs_ChoisirUneSeuleValeur, Description);
                }

                if(_Filtre.IsOperateur2Operandes)
                {
                    if(!_FiltreVM.Valeur2.Any())
                    {
                        Description = GenererErreur(Traduction.rs_AucuneValeurSelectionneeSup, Description);
                    }
                    else if(_Filtre.SelectedChamp != null)
                    {
                        // Ordering is checked only when a second value exists and a field is
                        // selected. It uses the first entry of each list, parsed according to the
                        // field type. A field type with no case here throws
                        // NotImplementedException, so any new type needs its own case.
                        switch (_Filtre.SelectedChamp.Type)
                        {
                            case EnumChamp.Date:
                            case EnumChamp.DateHeure:
                                // DateTime.TryParse uses the current culture; a null Nom, as from
                                // an empty Valeurs1, simply fails to parse.
                                bool isDateDu = DateTime.TryParse(_FiltreVM.Valeurs1.FirstOrDefault()?.Nom, out DateTime du);
                                bool isDateAu = DateTime.TryParse(_FiltreVM.Valeur2.FirstOrDefault()?.Nom, out DateTime au);

                                // Example: a second date earlier than the first adds an error;
                                // equal dates pass.
                                if(isDateDu && isDateAu)
                                {
                                    if(au < du)
                                    {
                                        Description = GenererErreur(Traduction.rs_Date2AntDate1, Description);
                                    }
                                }
                                else
                                {
                                    // A parse failure is reported only for a side that has values,
                                    // so an empty Valeurs1 produces only the empty-list error
                                    // above.
                                    if(!isDateDu && _FiltreVM.Valeurs1.Any())
                                    {
                                        Description = GenererErreur(Traduction.rs_Valeur1IsNotDate, Description);
                                    }

                                    if(!isDateAu && _FiltreVM.Valeur2.Any())
                                    {
                                        Description = GenererErreur(Traduction.rs_Valeur2IsNotDate, Description);
                                    }
                                }
                                break;

                            case EnumChamp.Heure:
                                bool isHeureDu = TimeSpan.TryParse(_FiltreVM.Valeurs1.FirstOrDefault()?.Nom, out var heureDu);
                                bool isHeureAu = TimeSpan.TryParse(_FiltreVM.Valeur2.FirstOrDefault()?.Nom, out var heureAu);

                                // Example: "08:30" then "07:00" adds an error because the second
                                // time is earlier; "07:00" twice passes.
                                if(isHeureDu && isHeureAu)
                                {
                                    if(heureAu < heureDu)
                                    {
                                        Description = GenererErreur(Traduction.rs_Heure2AntHeure1, Description);
                                    }
                                }
                                else
                                {
                                    if(!isHeureDu && _FiltreVM.Valeurs1.Any())
                                    {
                                        Description = GenererErreur(Traduction.rs_Valeur1IsNotHeure, Description);
                                    }

                                    if(!isHeureAu && _FiltreVM.Valeur2.Any())
                                    {
                                        Description = GenererErreur(Traduction.rs_Valeur2IsNotHeure, Description);
                                    }
                                }
                                break;

                            case EnumChamp.Entier:
                            case EnumChamp.Decimal:
                                // Both integer and decimal fields parse as double, so "3.5" is
                                // accepted for an integer field here.
                                bool isNumDu = double.TryParse(_FiltreVM.Valeurs1.FirstOrDefault()?.Nom, out double numDu);
                                bool isNumAu = double.TryParse(_FiltreVM.Valeur2.FirstOrDefault()?.Nom, out double numAu);

                                if(isNumDu && isNumAu)
                                {
                                    // Example: "10" then "5" adds an error; "5" then "10" passes.
                                    if(numAu < numDu)
                                    {
                                        Description = GenererErreur(Traduction.rs_Num2InfNum1, Description);
                                    }
                                }
                                else
                                {
                                    if(!isNumDu && _FiltreVM.Valeurs1.Any())
                                    {
                                        Description = GenererErreur(Traduction.rs_Valeur1IsNotNumerique, Description);
                                    }

                                    if(!isNumAu && _FiltreVM.Valeur2.Any())
                                    {
                                        Description = GenererErreur(Traduction.rs_Valeur2IsNotNumerique, Description);
                                    }
                                }
                                break;

                            case EnumChamp.Texte:
                                // Case-insensitive comparison in the current culture. "b" then "A"
                                // compares "b" above "a" and adds an error, while "a" then "A" are
                                // equal and pass. A null first value sorts lowest and never errs.
                                if(string.Compare(_FiltreVM.Valeurs1.FirstOrDefault()?.Nom, _FiltreVM.Valeur2.FirstOrDefault()?.Nom, true, CultureInfo.CurrentCulture) > 0)
                                {
                                    Description = GenererErreur(Traduction.rs_Valeur2InfValeur1, Description);
                                }
                                break;

                            default:
                                throw new NotImplementedException();
                        }
                    }
                }

                // Runs for every operand count: with an operator that does not accept several
                // values, the translated empty marker in either list adds an error.
                if ((!_Filtre.IsOperateurPlusieursValeurs) &&
                    (_FiltreVM.ValeurExisteDansValeur1(Traduction.rs_Vide)
                     || _FiltreVM.ValeurExisteDansValeur2(Traduction.rs_Vide)))
                {
                    Description = GenererErreur(string.Format(Traduction.rs_VideAutorisePour2Operateurs, Traduction.rs_Vide), Description);
                }
            }
        }
    }
}
