/*
 * Startup routines for the application. InitialiserCli sends unhandled exceptions to the journal
 * and to the console prompt, and switches on command-line mode. Initialiser sets up translated
 * exception messages, persistence and the journal in that order, then the diagnostics from the
 * startup arguments.
 */
using System;
using System.Collections.Generic;
using System.CommandLine.IO;
using GalroVik.FW.Classe;
using GalroVik.FW.Diagnostics;
using GalroVik.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Persistance;
using MyIdentity.BI.MyEditeur;


namespace MyKernel.BI.Helper
{
    public static class InitialiserAppHelperBI
    {
        public static void InitialiserCli()
        {
            AppDomain.CurrentDomain.UnhandledException += (_, e) =>
            {
                var exception = (Exception)e.ExceptionObject;
                Journal.EcrireException(exception);
                Prompt.ShowException(exception, true);
            };

            // The prompt is set up here because the exception handler above reports exceptions
            // through it.
            Prompt.Initialiser(new MyMessageBoxCommandLine(null, new SystemConsole()));
            MyApplication.IsLigneDeCommande = true;
        }

        public static void Initialiser(MyIdentity.BI.MyEditeur.MyEnum.EnumProduit produit, IEnumerable<string> args)
        {
            // This must be set before the journal is created, because the AppData path passed to
            // it depends on IsServeur.
            MyApplication.IsServeur = false;
            MyException.FW.Classe.InjecteurDependance.Initialiser(s => MyTranslationFW.Traducteur.Tr(s),
                () => MyTranslationFW.Configuration.CodeLangueEnCours);
            InjecteurPersistance.Initialiser();
            Journal.Initialiser(Editeur.GetLibelle(produit), AppDataHelper.GetCheminAppData(MyApplication.IsServeur),
                Editeur.VersionComplete, Editeur.GitRevision, Editeur.CompileDateTime);

            Diagnostics.Initialiser(args);

            ConsoleHelper.WriteLine("Dossier de travail  : " + AppDomain.CurrentDomain.FriendlyName);
        }
    }
}
