/*
 * Writes the attribute values held by a collector back into the formulas of the WHERE filters, the
 * HAVING filters and the fields, which is the counterpart of the initialisation helper. The same
 * IsAttributeNotSet filtering is used. A displayed dynamic-header filter also gets its header text
 * rebuilt from the values it receives. Within each formula, a comparison or two-parameter shape
 * whose direct operand is an attribute is handled as a whole. Otherwise, each nested attribute
 * formula receives its values one by one.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Formule;
using MyKernel.Engine.Moteur.Interface;
using System.Collections.Generic;
using System.Linq;

namespace MyKernel.Engine.Moteur.Helper
{
    public static partial class RecuperateurValeursAttributsUtilisationHelper
    {
        public static void AffecterValeursAttributs(this IReadOnlyRecuperateurValeursUtilisation recuperateur,
            IFiltreGroupeExecution? filtreWhere, IFiltreGroupeExecution? filtreHaving, IEnumerable<IFormuleBI> champs)
        {
            if (filtreWhere is not null)
            {
                recuperateur.AffecterGroupeExecution(filtreWhere);
            }
            if (filtreHaving is not null)
            {
                recuperateur.AffecterGroupeExecution(filtreHaving);
            }

            recuperateur.AffecterChamps(champs);
        }

        private static void AffecterGroupeExecution(this IReadOnlyRecuperateurValeursUtilisation recuperateur, IFiltreGroupeExecution filtre)
        {
            foreach (IFiltreExecution item in filtre.Enumerer().OfType<IFiltreExecution>().Where(f1 => (f1 as Filtre)?.IsAttributeNotSet != true))
            {
                // The filter's formula is replaced by the formula that is returned.
                item.FormuleTelbeZa = recuperateur.InterneAffecterValeursAttributsToFormuleAttribut(item.FormuleTelbeZa);

                // spécial filtre entete dynamique
                if (item is Filtre filtreEnteteDynamique && filtreEnteteDynamique.FiltreType == EnumFiltre.Entete
                    && filtreEnteteDynamique.IsEnteteValeurDynamique && filtreEnteteDynamique.IsAfficher && !filtreEnteteDynamique.IsAttributeNotSet)
                {
                    // The header text joins every value of every attribute formula with ";". For
                    // example, values A and B give "A;B".
                    List<ValeurAttribut> valeurs = [];

                    foreach (FormuleAttribut formuleAtt in item.FormuleTelbeZa.EnumererFormulesAttribut())
                    {
                        valeurs.AddRange(formuleAtt.Valeurs.SelectMany(v => v.Valeurs));
                    }

                    filtreEnteteDynamique.EnteteValeur = string.Join(";", valeurs.Select(v => v.Valeur));
                }

                if (item is Filtre filtreNotSet && filtreNotSet.IsAttributeNotSet)
                {
                    filtreNotSet.EnteteValeur = "<NotSet>";
                }
            }
        }

        private static void AffecterChamps(this IReadOnlyRecuperateurValeursUtilisation recuperateur, IEnumerable<IFormuleBI> champs)
        {
            foreach (IFormuleBI item in champs.Where(f1 => (f1 as Filtre)?.IsAttributeNotSet != true))
            {
                // As with the filters, each field's formula is replaced by the returned formula.
                item.FormuleTelbeZa = recuperateur.InterneAffecterValeursAttributsToFormuleAttribut(item.FormuleTelbeZa);
            }
        }

        public static FormuleBase InterneAffecterValeursAttributsToFormuleAttribut(this IReadOnlyRecuperateurValeursUtilisation recuperateur, FormuleBase formule)
        {
            // A formula with no attribute formulas is returned unchanged.
            if (!formule.EnumererFormulesAttribut().Any())
            {
                return formule;
            }

            // The first matching case wins. For tests, an attribute on the left is checked before
            // one on the right. For two-parameter formulas, the second parameter is checked before
            // the first. Tests pass their operator, while two-parameter formulas pass
            // EnumOperateur.Aucun.
            switch (formule)
            {
                case FormuleTest formuleTest when formuleTest.Parametre1 is FormuleAttribut f1:
                    {
                        return Affecter(recuperateur, formuleTest.Operateur, formule.Formule, formuleTest.Parametre2, f1);
                    }

                case FormuleTest formuleTest when formuleTest.Parametre2 is FormuleAttribut f2:
                    {
                        return Affecter(recuperateur, formuleTest.Operateur, formule.Formule, formuleTest.Parametre1, f2);
                    }

                case Formule2Parametre formule2p when formule2p.Parametre2 is FormuleAttribut f3:
                    {
                        return Affecter(recuperateur, EnumOperateur.Aucun, formule.Formule, formule2p.Parametre1, f3);
                    }

                case Formule2Parametre formule2p when formule2p.Parametre1 is FormuleAttribut f4:
                    {
                        return Affecter(recuperateur, EnumOperateur.Aucun, formule.Formule, formule2p.Parametre2, f4);
                    }
            }

            // For any other shape, each attribute formula in the tree is filled separately, and
            // the same instance is returned.
            foreach (FormuleAttribut formuleAttribut in formule.EnumererFormulesAttribut())
            {
                Affecter(recuperateur, formuleAttribut);
            }

            return formule;
        }

        /// <summary>
        /// Rebuilds the collector's attributes for one identifier and assigns them to the attribute
        /// formula.
        /// </summary>
        private static void Affecter(IReadOnlyRecuperateurValeursUtilisation recuperateur, FormuleAttribut formuleAttribut)
        {
            List<AttributExecution> attributs = [];

            foreach (AttributExecution attribut in recuperateur.GetAttribut(formuleAttribut.Identifiant))
            {
                List<string> valeurs = [.. attribut.Valeurs.Select(v => v.Valeur)];
                // An attribute with no values gets one value made of two double-quote characters,
                // so it never reaches the formula empty.
                if (valeurs.Count == 0)
                {
                    valeurs.Add(@"""""");
                }

                IEnumerable<ValeurAttribut> valeurs1 = valeurs.Select(v => new ValeurAttribut(v));

                attributs.Add(new AttributExecution(valeurs1, attribut.IsAttributGroupe, attribut.Groupe));
            }

            // When the collector has nothing for the identifier, one empty, non-group attribute
            // with an empty group name is assigned, so the formula always receives at least one
            // attribute.
            if (!attributs.Any())
            {
                attributs.Add(new AttributExecution([], false, string.Empty));
            }

            formuleAttribut.AffecterValeurs(attributs);
        }
    }
}
