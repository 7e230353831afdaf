#region

using MyCore.FW.Helper;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Execution.Helper;
using MyKernel.Engine.Moteur.Interface;
using System.Collections.Generic;
using System.Linq;

#endregion

namespace MyKernel.Engine.Moteur.Helper
{
    /// <summary>
    /// Classe permettant d'affecter les valeurs des zones en tâche paralléle et en utilisation
    /// </summary>
    public static class RecuperateurValeursZoneKernelUtilisationHelper
    {
        /// <summary>
        /// Affecter les valeurs des zones à ses filtres
        /// </summary>
        /// <param name="recuperateur">Le récupérateur des valeurs</param>
        /// <param name="filtres">Les filtres associés au récupérateur</param>
        /// <param name="isZoneVideDonneAll">Indique si les zones vide donne ALL</param>
        public static void AffecterValeursZonesToFiltres(this IReadOnlyRecuperateurValeursUtilisation recuperateur,
                                                         IFiltreGroupeExecution filtres,
                                                         bool isZoneVideDonneAll)
        {
            // Only leaf filters with a formula get zone values. isFromCenter stays false here, so
            // empty zones become TOUT or VIDE.
            foreach (var filtre in filtres.Enumerer().OfType<IFiltreExecution>().Where(x => x.FormuleTelbeZa != null))
            {
                recuperateur.AffecterValeursZonesToFormuleZone(filtre.FormuleTelbeZa, isZoneVideDonneAll);
            }
        }

        /// <summary>
        /// Affecter les valeurs des zones à ses filtres
        /// </summary>
        /// <param name="recuperateur">Le récupérateur des valeurs</param>
        /// <param name="champ">Le champ qui est associé au récupérateur</param>
        /// <param name="isZoneVideDonneAll">Indique si les zones vide donne ALL</param>
        /// <param name="isFromCenter">Indique si on est dans la centrale</param>
        public static void AffecterValeursZonesToUnChampCalcule(this IReadOnlyRecuperateurValeursUtilisation recuperateur,
                                                                IFormuleBI champ,
                                                                bool isZoneVideDonneAll,
                                                                bool isFromCenter)
        {
            // This matches the Somme and Calcule filter used at initialisation. Other fields never
            // had their zones read, so they are left alone.
            if (champ.Calcul.IsIn(EnumCalcul.Somme, EnumCalcul.Calcule) && champ.FormuleTelbeZa != null)
            {
                recuperateur.AffecterValeursZonesToFormuleZone(champ.FormuleTelbeZa, isZoneVideDonneAll, isFromCenter);
            }
        }

        /// <summary>
        /// Affecter les valeurs des zones à ses filtres
        /// </summary>
        /// <param name="recuperateur">Le récupérateur des valeurs</param>
        /// <param name="formule">La formule qui est associée au récupérateur</param>
        /// <param name="isZoneVideDonneAll">Indique si les zones vide donne ALL</param>
        /// <param name="isFromCenter">Indique si on est dans la centrale</param>
        public static void AffecterValeursZonesToFormuleZone(this IReadOnlyRecuperateurValeursUtilisation recuperateur,
                                                             FormuleBase formule,
                                                             bool isZoneVideDonneAll,
                                                             bool isFromCenter = false)
        {
            // Every zone is written back in place into the formula's zone objects.
            foreach (var zone in formule.EnumererFormulesZone())
            {
                var retourValeurs = recuperateur.GetZone(zone.NomZone);

                // A zone whose values are all null counts as empty. This also applies when GetZone
                // returns no values at all, since All over an empty sequence is true.
                if (retourValeurs.All(x => x == null))
                {
                    // In the centrale an empty zone becomes null. Elsewhere it becomes the TOUT or
                    // the VIDE identifier, depending on isZoneVideDonneAll.
                    if (isFromCenter)
                        zone.Valeur = null;
                    else
                        zone.Valeur = isZoneVideDonneAll ? IdentifiableHelper.IDENTIFIANT_TOUT : IdentifiableHelper.IDENTIFIANT_VIDE;
                }
                else
                {
                    var liste = new List<object>();

                    foreach (var retourValeur in retourValeurs)
                    {
                        // A null entry in a zone that is not entirely empty becomes VIDE, not
                        // TOUT.
                        if (retourValeur == null)
                        {
                            liste.Add(IdentifiableHelper.IDENTIFIANT_VIDE);
                            continue;
                        }
                        var valeur = retourValeur as string;
                        // Values that are not strings are added as they are.
                        if (valeur == null)
                        {
                            liste.Add(retourValeur);
                            continue;
                        }

                        // An empty string counts as a missing value and becomes VIDE.
                        if (string.IsNullOrEmpty(valeur))
                            liste.Add(IdentifiableHelper.IDENTIFIANT_VIDE);
                        else
                        {
                            // Both replacements run in turn on every non-empty string.
                            valeur = ToutEmptyHelper.ReplaceIsTout(valeur);
                            valeur = ToutEmptyHelper.ReplaceIsVide(valeur);
                            liste.Add(valeur);
                        }
                    }

                    // A single value keeps its own type. Several values are joined into one string
                    // with ";". For example, "A", 3 and null give "A;3;" followed by the VIDE
                    // identifier.
                    if (liste.Count == 1)
                        zone.Valeur = liste.First();
                    else
                        zone.Valeur = liste.Aggregate((current, next) => current + ";" + next);
                }
            }
        }
    }
}
