/*
 * Stores one static delegate that builds a project-maintenance service from a server
 * configuration; Initialiser replaces it for all callers, and Fabriquer passes each configuration
 * to it.
 */
using MyKernel.BI.BI.Classe;
using System;

namespace MyKernel.BI.Service.Maintenance
{
    public class FabriqueMaintenanceProjet
    {
        private static Func<ConfigurationServeur, IMaintenanceProjetSimple> constructeurMaintenanceProjet;

        public FabriqueMaintenanceProjet()
        {
        }

        public static void Initialiser(Func<ConfigurationServeur, IMaintenanceProjetSimple> constructeur)
        {
            constructeurMaintenanceProjet = constructeur;
        }

        public static IMaintenanceProjetSimple Fabriquer(ConfigurationServeur configurationServeur)
        {
            // Throws NullReferenceException if Initialiser was never called.
            return constructeurMaintenanceProjet(configurationServeur);
        }
    }
}
