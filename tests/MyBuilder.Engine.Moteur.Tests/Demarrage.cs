using System.Runtime.CompilerServices;
using MyBuilder.BI.BI.Classe;

namespace MyBuilder.Engine.Moteur.Tests
{
    /// <summary>
    /// Ce que le démarrage du programme renseigne, une fois pour l'assemblage de tests : la fabrique des reports du
    /// builder refuse une seconde inscription de sa catégorie, et les connecteurs de 043 s'inscrivent dans une fabrique
    /// sans verrou (deux classes de tests lancées en parallèle ne peuvent pas les inscrire chacune).
    /// </summary>
    internal static class Demarrage
    {
        [ModuleInitializer]
        internal static void Initialiser()
        {
            ReportBuilder.InitialiserFabrique();
            MyDatabase.Data.FabriqueConnecteurCoreInitialiseur.Initialiser(false);
        }
    }
}
