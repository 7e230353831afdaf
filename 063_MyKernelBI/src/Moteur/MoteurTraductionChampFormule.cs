/*
 * Translates field references inside formula text between identifier form and display-name form,
 * and lists the fields a formula references. The public TraduireIdentifiantEtNom finds the field
 * matches with TexteFormuleHelper and computes a replacement for each according to the direction.
 * It substitutes each '|'-delimited match in the text, then runs a second pass that rewrites
 * lookup-table references through the IReadOnlyTableCorrespondanceOwner. Field lookups go through
 * the generators of ContainerGenerateurIdentifiantChamp, and the first generator that yields a
 * field decides the result. Lookups that find nothing fall back to the input text instead of
 * failing.
 */
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Execution.Formule.Helper;
using MyKernel.BI.Helper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MyKernel.BI.Moteur
{
    /// <summary>
    /// Stateless: every method works only on its arguments and the objects they reach.
    /// </summary>
    public static class MoteurTraductionChampFormule
    {
        /// <summary>
        /// On récupère les champs de la formule
        /// </summary>
        public static IEnumerable<RetourAvecErreur<Champ>> RetrouverChampsDansFormuleParIdentifiant(string texteformule, ContainerGenerateurIdentifiantChamp generateur, bool isQuoteString)
        {
            // Only the matched text (Item1) is used. The Select calls are deferred, so
            // FindChampByName runs each time the result is enumerated, against the generator's
            // state at that moment.
            var Result = TexteFormuleHelper.RechercherChampsDansFormule(texteformule, isQuoteString)
                 .Select(t => t.Item1)
                .Select<string, RetourAvecErreur<Champ>>(nom => generateur.FindChampByName(nom));

            return Result;
        }

        /// <summary>
        /// Parse une formule pour mettre les id/nom en fonction du sens
        /// </summary>
        public static string TraduireIdentifiantEtNom(TexteFormule formule, ContainerGenerateurIdentifiantChamp fournisseurChamp, EnumSensTraductionChamp sensTraductionChamp, IReadOnlyTableCorrespondanceOwner owner)
        {
            // OrderBy is stable and puts matches whose Item2 is false before those where it is
            // true, so those are substituted first. Item2 is also passed as the isQuote flag of
            // the name-to-identifier lookup.
            IOrderedEnumerable<Tuple<string, bool>> tuples = TexteFormuleHelper.RechercherChampsDansFormule(formule.TexteOrigine, false).OrderBy(t => t.Item2);
            string texteTraduit = formule.TexteOrigine;

            foreach (Tuple<string, bool> tuple in tuples)
            {
                // Stays empty when the direction matches no branch, which leaves the text
                // unchanged for this match.
                string ch = string.Empty;

                if (EnumSensTraductionChamp.NomVersIdentifiant == sensTraductionChamp)
                {
                    // Yields 'id|name|': name Montant resolved to X1 gives 'X1|Montant|', and an
                    // unresolved name gives 'Montant|Montant|'.
                    ch = TraduireNomVersIdentifiant(tuple.Item1, tuple.Item2, fournisseurChamp);
                }
                else if (EnumSensTraductionChamp.IdentifiantVersNom == sensTraductionChamp)
                {
                    // Only matches containing '|' are translated, from the part before the first
                    // '|'. Other matches give an empty string and are skipped.
                    ch = TraduireIdChampVersNom(tuple.Item1, fournisseurChamp);
                }
                else if (EnumSensTraductionChamp.IdentifiantVersIdentifiantNom == sensTraductionChamp)
                {
                    // A plain identifier becomes '|id|[name]'. Text already holding '|' is
                    // returned as is.
                    ch = TraduireNomVersIdentifiant(tuple.Item1, fournisseurChamp);
                }

                // Each substitution works on the text produced by the previous one.
                texteTraduit = TraduireIdentifiantEtNom(texteTraduit, tuple, ch, sensTraductionChamp);
            }

            // Second pass for lookup tables, keeping the original formula's language.
            var ResultatTraduction = TraduireIdentifiantEtNom(new TexteFormule(texteTraduit, formule.Langue), sensTraductionChamp, fournisseurChamp, owner);

            return ResultatTraduction;
        }

        /// <summary>
        /// On traduit l'identifiant du champ en texte friendly
        /// </summary>
        public static string TraduireIdentifiantChampEnNom(string identifiant, ContainerGenerateurIdentifiantChamp fournisseurChamp)
        {
            // Generators are tried in order, and the first one that returns a field for this
            // identifier decides the result. Null generators are skipped.
            foreach (IChampOwner source in fournisseurChamp.GetGenerateurs())
            {
                Champ champ = null;

                if (source != null)
                {
                    champ = source.GetChampByIdentifiant<Champ>(identifiant);
                }

                if (champ != null)
                {
                    bool isChampDest = false;

                    // A field counts as a destination field only when the source is a Modele
                    // flagged IsModeleMySystem that also exposes it as a destination field. Such
                    // fields are never table-qualified.
                    if (source is Modele modele)
                    {
                        isChampDest = modele.IsModeleMySystem && modele.GetChampDestByIdentifiant<Champ>(identifiant) != null;
                    }

                    if (!isChampDest && champ.Owner is Table table)
                    {
                        // Table-owned fields are qualified by the table alias: alias T and label
                        // Montant give '[T][Montant]'.
                        return "[" + table.Alias + "]" + "[" + champ.LibellePourFormule(source) + "]";
                    }

                    // Report fields get brackets only when their generator asks for double
                    // brackets for that field.
                    if (champ.IsChampReport && source.IsAjouterDoubleCrochet(champ))
                    {
                        return StringHelper.AjouterCrochet(champ.LibellePourFormule(source));
                    }

                    return champ.LibellePourFormule(source);
                }
            }

            // No generator knows the identifier, so it survives translation unchanged.
            return identifiant;
        }

        #region TraduireIdentifiantEtNom
        /// <summary>
        /// Sens id -> id/nom
        /// </summary>
        static string TraduireNomVersIdentifiant(string identifiant, ContainerGenerateurIdentifiantChamp fournisseurChamp)
        {
            // Text containing '|' is treated as already translated and returned unchanged.
            if (!identifiant.Contains("|", StringComparison.OrdinalIgnoreCase))
            {
                if (identifiant.Contains("[", StringComparison.OrdinalIgnoreCase))
                {
                    // Bracketed reference: resolved through the name-to-identifier overload with
                    // isQuote false, and brackets are stripped from its 'id|name|' result.
                    return StringHelper.EnleverCrochet(TraduireNomVersIdentifiant(identifiant, false, fournisseurChamp));
                }

                // Identifier X1 with label Montant gives '|X1|[Montant]'. The name has its
                // brackets stripped by EnleverCrochet before being wrapped in one pair.
                return string.Format(@"|{0}|[{1}]", identifiant, StringHelper.EnleverCrochet(TraduireIdentifiantChampEnNom(identifiant, fournisseurChamp)));
            }

            return identifiant;
        }

        /// <summary>
        /// Sens  id -> Nom
        /// </summary>
        static string TraduireIdChampVersNom(string texte, ContainerGenerateurIdentifiantChamp fournisseurChamp)
        {
            if (texte.Contains("|", StringComparison.OrdinalIgnoreCase))
            {
                // The identifier is the part before the first '|', so 'X1|Montant|' is looked up
                // as X1.
                return TraduireIdentifiantChampEnNom(texte.Substring(0, texte.IndexOf('|')), fournisseurChamp);
            }

            return string.Empty;
        }

        /// <summary>
        /// Sens Nom -> id
        /// </summary>
        static string TraduireNomVersIdentifiant(string nom, bool isQuote, ContainerGenerateurIdentifiantChamp fournisseurChamp)
        {
            // Input already holding '|' is returned as is, so a second run does not wrap it again.
            if (!nom.Contains("|", StringComparison.OrdinalIgnoreCase))
            {
                return string.Format(@"{0}|{1}|", TraduireIdChampVersNom(nom, isQuote, fournisseurChamp), nom);
            }

            return nom;
        }

        /// <summary>
        /// Sens Nom -> id
        /// </summary>
        static string TraduireIdChampVersNom(string nom, bool isQuote, ContainerGenerateurIdentifiantChamp fournisseurChamp)
        {
            if (nom.Contains("[", StringComparison.OrdinalIgnoreCase))
            {
                // A qualified reference such as '[T][Montant]' is split into table name or alias
                // and field name.
                RegexHelper.RecupererTableEtNomChamp(nom, out string nomOuAlias, out string nomChamp);

                Champ champ = fournisseurChamp.FindChamp(nomOuAlias, nomChamp, false, true);

                if (champ != null)
                {
                    return champ.Identifiant;
                }
            }
            else
            {
                IChampBase champ = null;

                // Quoted names are searched only among the destination fields of non-null
                // generators.
                if (isQuote)
                {
                    foreach (var source in fournisseurChamp.GetGenerateurs().Where(o => o != null))
                    {
                        champ = NomHelper.GetByNomOrDefault<Champ>(source.EnumererChampDest<Champ>(), nom, s => s.LibellePourFormule(source));

                        if (champ != null)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    foreach (var source in fournisseurChamp.GetGenerateurs())
                    {
                        // Generators using double brackets are searched by their source fields,
                        // others by their destination fields. Fields are matched on their formula
                        // label, and the first match ends the loop.
                        if (source.IsUtiliseDoubleCrochet)
                        {
                            champ = NomHelper.GetByNomOrDefault<Champ>(source.EnumererChampSource<Champ>(String.Empty), nom, s => s.LibellePourFormule(source));
                        }
                        else
                        {
                            champ = NomHelper.GetByNomOrDefault<Champ>(source.EnumererChampDest<Champ>(), nom, s => s.LibellePourFormule(source));
                        }

                        if (champ != null)
                        {
                            break;
                        }
                    }
                }

                if (champ != null)
                {
                    return champ.Identifiant;
                }
            }

            // Unresolved: the name itself is returned, which the caller turns into 'name|name|'.
            return nom;
        }

        /// <summary>
        /// On modifie la formule avec le nouvel identifiant ou le nouveau nom
        /// </summary>
        static string TraduireIdentifiantEtNom(string texteFormule, Tuple<string, bool> champ, string traduction, EnumSensTraductionChamp sens)
        {
            string texte = texteFormule;

            // An empty translation leaves the text unchanged. Otherwise the '|'-delimited match is
            // replaced by the translation inside the same delimiters, ignoring case.
            if (!string.IsNullOrEmpty(traduction))
            {
                if (champ.Item2 && EnumSensTraductionChamp.NomVersIdentifiant == sens)
                {
                    texte = StringHelper.Remplacer(texte, @"|" + champ.Item1 + @"|", @"|" + traduction + @"|", StringComparison.OrdinalIgnoreCase);
                }
                else
                {
                    texte = StringHelper.Remplacer(texte, @"|" + champ.Item1 + @"|", @"|" + traduction + @"|", StringComparison.OrdinalIgnoreCase);
                }
            }

            return texte;
        }

        /// <summary>
        /// On retraduit la formule pour la parser 
        /// On parse la formule et on remet les identifant réels en fonction des corespondances INSERSER_ENFACE
        /// On reparse en INSERER_DEPUIS pour remettre le contexte d'execution
        /// </summary>
        static string TraduireIdentifiantEtNom(TexteFormule formule, EnumSensTraductionChamp sens, ContainerGenerateurIdentifiantChamp fournisseurChamp, IReadOnlyTableCorrespondanceOwner owner)
        {
            // Without an owner or its tables, lookup-table references are not rewritten.
            if (owner == null)
            {
                return formule.TexteOrigine;
            }

            if (owner.ReadOnlyTablesCorrespondance == null)
            {
                return formule.TexteOrigine;
            }

            switch (sens)
            {
                case EnumSensTraductionChamp.IdentifiantVersNom:
                    {
                        return TraduireIdentifiantVersNom(formule.TexteOrigine, owner);
                    }
                case EnumSensTraductionChamp.NomVersIdentifiant:
                    {
                        return RemplacerTablesCorrespondanceFormule(formule, fournisseurChamp, owner);
                    }
                // IdentifiantVersIdentifiantNom leaves lookup-table references as they are.
                case EnumSensTraductionChamp.IdentifiantVersIdentifiantNom:
                    {
                        return formule.TexteOrigine;
                    }
                default:
                    // Reached only when the owner and its tables are present. The field pass
                    // silently skips an unknown direction instead.
                    throw new ArgumentOutOfRangeException(nameof(sens));
            }
        }

        /// <summary>
        /// Retraduit la formule Nom to Id
        /// </summary>
        internal static string RemplacerTablesCorrespondanceFormule(TexteFormule formule, ContainerGenerateurIdentifiantChamp fournisseurChamp, IReadOnlyTableCorrespondanceOwner owner)
        {
            // The formula is interpreted to find which lookup-table references it actually uses.
            // If interpretation fails, the text is returned unchanged.
            var RetourTraduction = MyKernel.BI.Execution.Interpreteur.Interpreter(formule.TexteOrigine, formule.Langue, true, fournisseurChamp, null, owner, null, null, null);

            if (RetourTraduction.IsOperationReussie)
            {
                string formuleFinale = formule.TexteOrigine;

                foreach (var correspondanceformule in RetourTraduction.Retour.EnumerateCorrespondances())
                {
                    // Only correspondences whose value is a resolved field are rewritten. The
                    // function name is taken in the formula's language.
                    if (correspondanceformule.GetFormuleValeur() is FormuleChamp champ && champ.Champ != null)
                    {
                        string nomcorrespontdance = correspondanceformule.TableCorrespondance.Nom;
                        string idcorrespontdance = correspondanceformule.TableCorrespondance.Identifiant;
                        formuleFinale = RegexHelper.RemplacerNomTableCorresParIdentifiant(formuleFinale, FormuleBIHelper.GetNomFormule(EnumFormule.Correspondance, formule.Langue), nomcorrespontdance, idcorrespontdance);
                    }
                }

                return formuleFinale;
            }

            return formule.TexteOrigine;
        }

        /// <summary>
        /// Sens Id -> Nom
        /// </summary>
        static string TraduireIdentifiantVersNom(string texte, IReadOnlyTableCorrespondanceOwner owner)
        {
            string texteTraduit = texte;

            // Replacements are chained in the owner's enumeration order, each applied to the
            // previous output: a table with identifier TC1 named Pays turns '|TC1|' into '|Pays|'.
            foreach (TableCorrespondance t in owner.ReadOnlyTablesCorrespondance)
            {
                texteTraduit = StringHelper.Remplacer(texteTraduit, @"|" + t.Identifiant + @"|", @"|" + t.Nom + @"|", StringComparison.OrdinalIgnoreCase);
            }

            return texteTraduit;
        }
        #endregion
    }
}
