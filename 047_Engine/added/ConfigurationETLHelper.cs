namespace MyETL.Engine.Moteur;

/// <summary>
/// The key of the group that the ETL launcher fills with the models' query results and sends with the run
/// (LanceurETL.Preparer/PreparerMiseAJourIndex); nothing in the build reads it back by its key, which is
/// its own name.
/// </summary>
internal static class ConfigurationETLHelper
{
    internal const string ClefResultQuery = nameof(ClefResultQuery);
}
