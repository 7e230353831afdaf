/*
 * Loads a user's attribute values into a value collector for every attribute formula used by the
 * WHERE filters, the HAVING filters and the field formulas, in that order. Nothing is loaded when
 * there is no user. Items that are Filtre with IsAttributeNotSet set are skipped. Each attribute
 * identifier is fetched from the user only once, however many formulas refer to it.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Securite.Classe;
using MyKernel.Engine.Moteur.Interface;
using System.Collections.Generic;
using System.Linq;

namespace MyKernel.Engine.Moteur.Helper
{
    public static class RecuperateurValeursAttributsInitialisationHelper
    {
        public static void RemplirRecuperateurValeursAttributs(this IRecuperateurValeursInitialisation recuperateur, Utilisateur? utilisateur,
            IEnumerable<IFormuleBI> champs, IFiltreGroupeExecution? filtreWhere, IFiltreGroupeExecution? filtreHaving)
        {
            if (utilisateur is null) return;

            if (filtreWhere is not null)
            {
                recuperateur.RemplirGroupeExecution(utilisateur, filtreWhere);
            }
            if (filtreHaving is not null)
            {
                recuperateur.RemplirGroupeExecution(utilisateur, filtreHaving);
            }

            recuperateur.RemplirChamps(utilisateur, champs);
        }

        private static void RemplirGroupeExecution(this IRecuperateurValeursInitialisation recuperateur, Utilisateur utilisateur, IFiltreGroupeExecution filtre)
        {
            // Items that are not Filtre give null, and null != true is true, so they are kept.
            // Only Filtre items with IsAttributeNotSet set are dropped.
            foreach (IFiltreExecution item in filtre.Enumerer().OfType<IFiltreExecution>().Where(f1 => (f1 as Filtre)?.IsAttributeNotSet != true))
            {
                recuperateur.InterneRemplirRecuperateurValeursZonesFromFormuleAttribut(utilisateur, item.FormuleTelbeZa);
            }
        }

        private static void RemplirChamps(this IRecuperateurValeursInitialisation recuperateur, Utilisateur utilisateur, IEnumerable<IFormuleBI> champs)
        {
            foreach (IFormuleBI item in champs.Where(f1 => (f1 as Filtre)?.IsAttributeNotSet != true))
            {
                recuperateur.InterneRemplirRecuperateurValeursZonesFromFormuleAttribut(utilisateur, item.FormuleTelbeZa);
            }
        }

        public static void InterneRemplirRecuperateurValeursZonesFromFormuleAttribut(this IRecuperateurValeursInitialisation recuperateur, Utilisateur utilisateur, FormuleBase formule)
        {
            // Attribute formulas are listed once from the formula tree before any lookup is done.
            FormuleAttribut[] formulesAttribut = formule.EnumererFormulesAttribut().ToArray();

            foreach (FormuleAttribut formuleAttribut in formulesAttribut)
            {
                // An identifier that is already present is skipped. For example, two filters using
                // the same attribute lead to a single GetAttributsUtilisateur call.
                if (!recuperateur.HasAttribut(formuleAttribut.Identifiant))
                {
                    List<AttributExecution> valeurs = utilisateur.GetAttributsUtilisateur(formuleAttribut.Identifiant);
                    recuperateur.AjouterAttribut(formuleAttribut.Identifiant, valeurs);
                }
            }
        }
    }
}
