/*
 * Keeps three lock flags for one client project source and passes each change on to the project's
 * persistence. The three flags cover the correspondence tables, ETL management and the published
 * models. Each setter compares the request with its cached flag and returns early when they match,
 * so repeated calls with the same value reach the persistence only once. The flags start false, so
 * a first call with false does nothing.
 */
namespace IxbeRix.RUI.Classe
{
    public sealed class VerrouillageProjet
    {
        private readonly MyKernel.BI.BI.Classe.SourceProjetClient _source;
        private bool _tablesCorrespondanceIsVerrouille;
        private bool _gestionETLIsVerrouille;
        private bool _publicationModified;

        public VerrouillageProjet(MyKernel.BI.BI.Classe.SourceProjetClient source)
        {
            _source = source;
        }

        /// <summary>
        /// Retourne la persistance de l'objet client de lecture seule, à ne pas utiliser pour écrire en base de donnée !
        /// </summary>
        /// <returns></returns>
        private MyKernel.BI.Persistance.Classe.PersistanceMySystemClientLecture _getPersistance()
        {
            // Each lock change fetches the persistence from the source again instead of keeping a
            // reference.
            return _source.PersistanceProjet.GetPersistance();
        }

        public void SetTablesCorrespondanceVerrouillageForOther(bool isVerrouilled)
        {
            if (_tablesCorrespondanceIsVerrouille == isVerrouilled)
            {
                return;
            }
            // The flag is updated before the persistence call, so it already holds the requested
            // state if that call throws.
            _tablesCorrespondanceIsVerrouille = isVerrouilled;
            if (isVerrouilled)
            {
                _getPersistance().VerrouillerTablesCorrespondances();
            }
            else
            {
                _getPersistance().DeverrouillerTablesCorrespondances();
            }
        }

        public void SetGestionETLVerrouillageForOther(bool isVerrouilled)
        {
            if (_gestionETLIsVerrouille == isVerrouilled)
            {
                return;
            }
            _gestionETLIsVerrouille = isVerrouilled;
            if (isVerrouilled)
            {
                _getPersistance().VerrouillerGestionETL();
            }
            else
            {
                _getPersistance().DeverrouillerGestionETL();
            }
        }

        /// <summary>
        /// Retourne si des objets publiés ont été modifié
        /// </summary>
        public bool IsPublicationModified => _publicationModified;

        private void _setPublicationModified(bool value)
        {
            _publicationModified = value;
        }

        /// <summary>
        /// Follows the same early-return pattern as the other two setters. This flag is also
        /// exposed through IsPublicationModified, so callers can read whether the published models
        /// are currently marked as modified and locked.
        /// </summary>
        public void SetPublicationModificationEtVerrouillage(bool isModified)
        {
            if (this.IsPublicationModified == isModified)
            {
                return;
            }
            _setPublicationModified(isModified);
            if (isModified)
            {
                _getPersistance().VerrouillerModelesPublied();
            }
            else
            {
                _getPersistance().DeverrouillerModelesPublied();
            }
        }
    }
}
