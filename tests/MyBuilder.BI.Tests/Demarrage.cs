using System.Runtime.CompilerServices;
using MyBuilder.BI.BI.Classe;

namespace MyBuilder.BI.Tests
{
    /// <summary>
    /// Ce que le démarrage du programme renseigne, une fois pour l'assemblage de tests : la fabrique des reports du
    /// builder, sans verrou (deux classes de tests lancées en parallèle ne peuvent pas l'inscrire chacune).
    /// </summary>
    internal static class Demarrage
    {
        [ModuleInitializer]
        internal static void Initialiser() => ReportBuilder.InitialiserFabrique();
    }
}
