/*
 * Produces the filtered, aggregated and optionally distinct record stream for a local-source file
 * model. A preparation is first built from the destination fields, the WHERE filter and the fields
 * used by the HAVING filter. Raw records then come either from a requester client, for models
 * flagged IsModeleMySystem, or from a file execution created from the model configuration. Both
 * streams go through CalculerFiltrerAgreger with the same preparation and filters. A failed
 * initialisation or load is returned without any filtering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Helper;
using MyKernel.BI.Execution.Interface;
using MyKernel.BI.Moteur.Classe;
using MyKernel.BI.Service;
using MyKernel.BI.Service.Requeteur;
using MyKernel.BI.Service.Requeteur.Interface;

namespace MyKernel.BI.Moteur.Generateur
{
    public static class GenerateurListeEnregistrementSourceLocale
    {
        public static RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> GenererListeEnregistrementSourceLocale(
            ModeleFichier modeleFichier,
            IdentifiantConnexion identifiantConnexion,
            IReadOnlyList<IFormuleExecutionBI<Champ>> champsDestination,
            IFiltreGroupeExecution filtreWhere,
            IFiltreGroupeExecution filtreHaving,
            bool isDistinct,
            GestionnaireFichierSource gestionnaire,
            ConfigurationServeur configuration,
            bool isRemonterProblemeFiltre,
            Func<bool> isDemandeAnnuler)
        {
            // HAVING fields are gathered first so the preparation reads them from the source
            // alongside the destination fields; a run with no HAVING filter (null) has none.
            List<IFormuleExecutionBI<Champ>> champsFiltreHaving = filtreHaving == null ? new List<IFormuleExecutionBI<Champ>>() : FabriqueFormuleExecution.GetChampsFiltre(filtreHaving).ToList();
            // The preparation's ChampUtilises is the list of fields requested from the source in
            // both branches, so it must cover the destination, WHERE and HAVING fields.
            IReadOnlyPreparationMoteurNonSQL preparation =
                MoteurGenerationEnregistementNonSQL.CreerPreparationMoteurSQL(
                    champsDestination, filtreWhere,
                    champsFiltreHaving);
            if (modeleFichier.IsModeleMySystem)
            {
                // When no configuration is given, a principal server exists, and the file is an
                // uploaded local file of the project, the principal server's configuration
                // replaces the null.
                if (configuration == null
                    && ControleurServeurSecondaire.ServeurPrincipal != null
                    && gestionnaire.Manager?.GetConfigurationFichier()?.AccesFichier is AccesLocal accesLocal
                    && accesLocal.IsUploadedDansProjet)
                {
                    configuration = ControleurServeurSecondaire.ServeurPrincipal;
                }

                RequeteurClientBase client;

                // The client is built from the configuration, which may still be null here, the
                // model's requester type and its timeout.
                client = RequeteurHelper.CreerRequeteur(configuration, modeleFichier.TypeRequeteur, modeleFichier.GetTimeOut());

                // Excel and text parameters take the connection identifier and the file manager,
                // while a web service takes only the model and the fields. Any other requester
                // type throws ArgumentOutOfRangeException.
                IParametreRequeteur parametre = modeleFichier.TypeRequeteur switch
                {
                    EnumTypeRequeteur.Excel => new ParametreRequeteurExcel(identifiantConnexion, modeleFichier,
                        preparation.ChampUtilises.Select(p => p.FormuleBI).ToList(), gestionnaire),

                    EnumTypeRequeteur.Texte => new ParametreRequeteurTexte(identifiantConnexion, modeleFichier,
                        preparation.ChampUtilises.Select(p => p.FormuleBI).ToList(), gestionnaire),

                    EnumTypeRequeteur.WebService => new ParametreRequeteurWebService(modeleFichier, preparation.ChampUtilises.Select(p => p.FormuleBI).ToList()),

                    _ => throw new ArgumentOutOfRangeException()
                };

                // Initialisation must succeed before the client is enumerated.
                RetourAvecErreur initialisation = client.InitialiserRequete(parametre);

                if (!initialisation.IsOperationReussie)
                {
                    // The failure is converted to the method's generic return type so that its
                    // errors reach the caller.
                    return initialisation.ToRetour<IEnumerable<RetourAvecListErreur<Enregistrement>>>();
                }

                IEnumerable<RetourAvecListErreur<Enregistrement>> enumerables = RequeteurHelper
                    .EnumererRequeteur(client, isDemandeAnnuler);

                return MoteurGenerationEnregistementNonSQL.CalculerFiltrerAgreger(enumerables,
                    preparation, champsDestination, filtreWhere, filtreHaving, champsFiltreHaving,
                    isDistinct, false, isRemonterProblemeFiltre, isDemandeAnnuler);
            }

            RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> enumerableMySystem =
                ExecutionFichierBase.CreateExecution(
                    modeleFichier.Configuration,
                    gestionnaire,
                    modeleFichier.GetConnexionWebServiceParent(),
                    identifiantConnexion,
                    modeleFichier.Nom,
                    modeleFichier.GetNomDossierDataUnique(),
                    modeleFichier.GetTimeOut())
                .LoadEnregistrements(
                    modeleFichier,
                    preparation.ChampUtilises.Select(p => p.FormuleBI).ToList());
            if (!enumerableMySystem.IsOperationReussie)
            {
                return enumerableMySystem;
            }

            // Post-processing is identical to the requester branch, so both sources give the same
            // filtering, aggregation and distinct behaviour.
            return MoteurGenerationEnregistementNonSQL.CalculerFiltrerAgreger(
                enumerableMySystem.Retour,
                preparation, champsDestination, filtreWhere, filtreHaving, champsFiltreHaving,
                isDistinct, false, isRemonterProblemeFiltre, isDemandeAnnuler);
        }
    }
}
