/*
 * Loads the list of values of one field for a report in preview mode. It runs as a background
 * worker's work handler and leaves its outcome in e.Result. It first builds a group filter from
 * the report's where clauses for the logged-in user. It then makes sure the report's source file
 * manager can be generated. Finally it asks the builder's value refresher for the values, under
 * the preference's memory cap. Every path, including a caught exception, stores a
 * RetourAvecErreur<List<Enregistrement>>, so the caller reads success or failure from one type.
 */
using MyBuilder.BI.BI.Classe;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyFile.Data.Interface;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.MyPreference;
using MyKernel.BI.Securite.Classe;
using MyKernel.Engine.Interface.Moteur;
using MyKernel.Engine.Moteur;
using MyKernel.Engine.Moteur.Classe;
using MyKernel.RUI.VueModele;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;


internal sealed class ChampValueLoader : VoirValeurChampVM
{
    private readonly ReportExecutableBase _report;


    internal ChampValueLoader(Champ champ, ReportExecutableBase report, BaseDeDonnee baseDeDonnee, WorkerManager workerManager,
        PreferenceBase preferenceBase, GestionnaireFichierSource gestionnaireFichierSource) :
        base(((MyBuilder.BI.BI.Classe.SourceReportProjetBuilder)report.Source)?.SourceProjet, null, baseDeDonnee, champ, workerManager, preferenceBase,
            gestionnaireFichierSource, EnumTypeExecution.Previsualisation)
    {
        _report = report;
    }

    protected override void InternalLaunch(object sender, DoWorkEventArgs e)
    {
        try
        {

            // The configuration stays null unless the source has a persistence project, and the
            // refresher receives it as is.
            ConfigurationServeur configuration = null;
            if (_Source?.PersistanceProjet != null)
            {
                configuration = _Source.Configuration;
            }

            GestionUtilisateurs gestionUtilisateurs = _report.Source.GetGestionUtilisateurs();
            Utilisateur utilisateur = _report.Source.GetUtilisateurLogged();
            FiltreGroupe filtre = new FiltreGroupe("Liste valeur Builder", null);
            // The filter starts empty and is filled from the report's where clauses for this user
            // before the values are fetched.
            _report.RemplirFiltreWherePourExecution(filtre, true, gestionUtilisateurs, utilisateur);

            IRetourAvecErreur gestionnaireFichierSource = _report.GenererGestionnaireFichier();
            // If the file manager can't be generated, its error is returned and no values are
            // fetched.
            if (!gestionnaireFichierSource.IsOperationReussie)
            {
                e.Result = new RetourAvecErreur<List<Enregistrement>>(gestionnaireFichierSource);
                return;
            }

            // The preference is cast to the builder's preference type to read the memory limit
            // handed to the refresher.
            int maxMemory = ((MyBuilder.BI.MyPreference.Classe.PreferenceBuilder)_Preference).MaxAllowedMemory;
            var retourValeurs = MyBuilder.Engine.Moteur.GenerateurRafraichirValeurChampBuilder.RafraichirValeursChamp(new RecuperateurValeurs(), _report, Champ, filtre, true, configuration, gestionUtilisateurs, utilisateur, maxMemory);
            if (retourValeurs.IsOperationReussie)
            {
                List<RetourAvecListErreur<Enregistrement>> resultats = retourValeurs.Retour.ToList();
                // If any per-record result failed, only the first failure is reported and all
                // retrieved records are discarded.
                if (resultats.Any(r => !r.IsOperationReussie))
                {
                    e.Result = new RetourAvecErreur<List<Enregistrement>>(resultats.First(r => !r.IsOperationReussie));
                }
                else
                {
                    // On full success each result's record is unwrapped, keeping the refresher's
                    // order.
                    List<Enregistrement> liste = resultats.Select(r => r.Retour).ToList();
                    e.Result = RetourAvecErreurHelper.Create(liste);
                }
            }
            else
            {
                e.Result = new RetourAvecErreur<List<Enregistrement>>(retourValeurs);
            }
        }
        catch (System.Exception ex)
        {
            Journal.EcrireException(ex);
            // The exception is logged and also turned into an error result, so the worker never
            // ends with an unhandled fault.
            e.Result = new RetourAvecErreur<List<Enregistrement>>(ex);
        }
    }
}
