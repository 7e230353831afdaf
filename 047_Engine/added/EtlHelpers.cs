using System;
using System.Globalization;
using MyKernel.BI.BI;
using MyKernel.BI.BI.Classe;
using MyTranslation.FW;

/// <summary>The name of the ETL's document in its error logs.</summary>
internal static class DocumentNomHelper
{
    internal const string ETLNomDocument = "ETL";
}

/// <summary>How the ETL's error logs show a date and time (the one format of its CSV logs).</summary>
internal static class AppelantETLHelper
{
    internal static string GetFormatDateTimeAffichage() => Constante.FormatDateTimeCsv;
}

/// <summary>The text of an exception met by a step, as its diagnostic log shows it.</summary>
internal static class MessageHelper
{
    internal static string GetMessageExceptionPourInterface(object source, Exception ex, string contexte, string message, string detail) =>
        $"{contexte} ({source.GetType().Name}) : {message ?? ex.Message}{Environment.NewLine}{detail ?? ex.ToString()}";
}

namespace MyETL.Engine.Processus
{
    /// <summary>The ETL's own texts, read by their name from the translation resources in the current language.</summary>
    internal static class Sentences
    {
        internal static string LogError => Traduction.GetRessource(nameof(LogError), CultureInfo.CurrentUICulture);
    }

    internal static class MyI18n
    {
        internal static class Sentences
        {
            internal static string DisplayHello => Traduction.GetRessource(nameof(DisplayHello), CultureInfo.CurrentUICulture);
        }
    }

    /// <summary>The options of a field that the ETL's log reads.</summary>
    internal enum EnumOptionChampsDonnees
    {
        /// <summary>A field whose values have no column in a warehouse (binary data).</summary>
        DonneesNonImportableDansDW
    }

    internal static class ChampOptionHelper
    {
        internal static bool IsOptionActive(this Champ champ, EnumOptionChampsDonnees option) =>
            option == EnumOptionChampsDonnees.DonneesNonImportableDansDW && champ.IsBlob;
    }
}

/// <summary>The order of two models in a run: a model comes after the models that it reads.</summary>
internal static class CalculateurRangModeleHelper
{
    internal static int DefinitionBToanB(this MyKernel.BI.Moteur.CalculateurRangModele calculateur, MyKernel.BI.BI.Interface.IModeleRang a, MyKernel.BI.BI.Interface.IModeleRang b) =>
        calculateur.GetRang(a).CompareTo(calculateur.GetRang(b));
}

/// <summary>
/// A model whose load takes part in the run's pause, resume and cancel: one that the ETL loads into a destination.
/// </summary>
internal static class ModeleBlocageHelper
{
    extension(Modele modele)
    {
        internal bool BlocageModelesParallele => modele.ConfigurationETL?.DestinationETL != null;
    }
}
