#region

using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Execution.Interface;
using MyKernel.BI.Service.Requeteur;
using MyKernel.BI.Service.Requeteur.Interface;
using MyKernel.Engine.Moteur.Interface;
using System.Collections.Generic;
using System.Linq;

#endregion

namespace MyKernel.Engine.Moteur.Helper
{
    /// <summary>
    /// Classe permettant d'affecter les valeurs des zones en tâche paralléle et en initialisation
    /// </summary>
    public static class RecuperateurValeursZoneKernelInitialisationHelper
    {
        /// <summary>
        /// Récupérer les valeurs des zones en initialisation
        /// </summary>
        /// <param name="recuperateur">Le récupérateur des valeurs</param>
        /// <param name="modele">Modèle associé au récupérateur</param>
        /// <param name="configuration">Configuration associé au récupérateur</param>
        /// <param name="gestionnaire">Gestionnaire des fichiers source</param>
        /// <param name="filtreWhere">Filtre where du récupérateur</param>
        /// <param name="filtreHaving">Filtre having du récupérateur</param>
        /// <param name="champs">Les champs</param>
        public static RetourAvecErreur RemplirRecuperateurValeursZones(this IRecuperateurValeursInitialisation recuperateur,
                                                                       ModeleFichier modele,
                                                                       ConfigurationServeur configuration,
                                                                       GestionnaireFichierSource gestionnaire,
                                                                       IFiltreGroupeExecution filtreWhere,
                                                                       IFiltreGroupeExecution filtreHaving,
                                                                       IEnumerable<IFormuleExecutionBI<IFormuleBI>> champs)
        {
            // Zone values are only fetched for the Excel requeteur type; every other type
            // returns success without filling anything.
            if (modele.TypeRequeteur == EnumTypeRequeteur.Excel)
            {
                // A connection identifier is only passed for a local file with an absolute path.
                // For a relative path or another kind of access it stays null.
                IdentifiantConnexion identifiantConnexion = null;
                var accesLocal = modele.Configuration.AccesFichier as AccesLocal;
                if (accesLocal != null && !accesLocal.IsCheminFichierRelatif())
                    identifiantConnexion = modele.GetProjet()?.IdentifiantConnexion;
                // The cast assumes that CreerRequeteur returns a RequeteurClientExcel for this
                // type; if it does not, it throws.
                var requeteur = (RequeteurClientExcel) RequeteurHelper.CreerRequeteur(configuration, modele.TypeRequeteur, modele.GetTimeOut());
                // The field list is empty because the requeteur is only opened here to read zones,
                // not to query any fields.
                var parametre = new ParametreRequeteurExcel(identifiantConnexion, modele, new List<Champ>(), gestionnaire);
                // If initialisation fails, its error is returned and no zone is read.
                var retour = requeteur.InitialiserRequetePourConfiguration(parametre);
                if (!retour.IsOperationReussie)
                    return retour;

                // Steps run in the order where, having, then fields, and the first failure stops
                // everything; zones added before the failure stay in the récupérateur.
                if (filtreWhere != null)
                {
                    var retourFiltreWhere = recuperateur.Remplir(requeteur, filtreWhere);
                    if (!retourFiltreWhere.IsOperationReussie)
                        return retourFiltreWhere;
                }

                if (filtreHaving != null)
                {
                    var retourFiltreHaving = recuperateur.Remplir(requeteur, filtreHaving);
                    if (!retourFiltreHaving.IsOperationReussie)
                        return retourFiltreHaving;
                }

                // The fields go last, and their result becomes the overall result.
                return recuperateur.Remplir(requeteur, champs);
            }
            
            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Remplir le récupérateur des zones en initialisation pour les filtres (recherche récursif sur les sous filtres)
        /// </summary>
        /// <param name="recuperateur">Le récupérateur</param>
        /// <param name="requeteur">Le client Excel</param>
        /// <param name="groupe">Le groupe à inspecter</param>
        private static RetourAvecErreur Remplir(this IRecuperateurValeursInitialisation recuperateur, RequeteurClientExcel requeteur, IFiltreGroupeExecution groupe)
        {
            // The first filter whose zones cannot be read ends the walk and returns that error.
            foreach (var filtre in groupe.Enumerer().OfType<IFiltreExecution>().Where(x => x.FormuleTelbeZa != null))
            {
                var retourFormuleBase = recuperateur.Remplir(requeteur, filtre.FormuleTelbeZa);
                if (!retourFormuleBase.IsOperationReussie)
                    return retourFormuleBase;
            }
            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Remplir le récupérateur des zones en initialisation des formules
        /// </summary>
        /// <param name="recuperateur">Le récupérateur</param>
        /// <param name="requeteur">Le client Excel</param>
        /// <param name="champs">Les champs</param>
        private static RetourAvecErreur Remplir(this IRecuperateurValeursInitialisation recuperateur, RequeteurClientExcel requeteur, IEnumerable<IFormuleExecutionBI<IFormuleBI>> champs)
        {
            foreach (var champ in champs)
            {
                // Only Somme and Calcule fields have their zones read; the utilisation step
                // applies zones to the same two kinds.
                if (champ.Calcul.IsIn(EnumCalcul.Somme, EnumCalcul.Calcule))
                {
                    var retourFormuleBase = recuperateur.Remplir(requeteur, champ.FormuleTelbeZa);
                    if (!retourFormuleBase.IsOperationReussie)
                        return retourFormuleBase;
                }
            }
            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Remplir le récupérateur des zones en initialisation d'une formule
        /// </summary>
        /// <param name="recuperateur">Le récupérateur</param>
        /// <param name="requeteur">Le client Excel</param>
        /// <param name="formule">Formule à inspecter</param>
        private static RetourAvecErreur Remplir(this IRecuperateurValeursInitialisation recuperateur, RequeteurClientExcel requeteur, FormuleBase formule)
        {
            // A null formula is treated as having no zones, so a field with no formula does not
            // fail.
            if (formule != null)
            {
                foreach (var zone in formule.EnumererFormulesZone())
                {
                    // HasZone keeps each zone to a single read of the file, even when many
                    // formulas name it.
                    if (!recuperateur.HasZone(zone.NomZone))
                    {
                        // A failed read is returned as a new error that carries only the message.
                        var retourValeurs = requeteur.RecupererValeursZone(zone.NomZone);
                        if (retourValeurs.IsOperationReussie)
                            recuperateur.AjouterZone(zone.NomZone, retourValeurs.Retour);
                        else
                            return new RetourAvecErreur(false, retourValeurs.MessageErreur);
                    }
                }
            }
            return RetourAvecErreur.OperationReussie;
        }
    }
}
