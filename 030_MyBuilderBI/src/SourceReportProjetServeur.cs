/*
 * Adapts a SourceProjetServeur to the SourceReportProjetBase contract by forwarding requests to
 * that source, its configuration, or its PersistanceProjet and the project it holds. The only
 * state is the wrapped source and a file manager built once from its configuration. A few members
 * return fixed null or empty values instead of delegating.
 */
using System.Collections.Generic;

using MyBuilder.BI.BI.Classe;

using MyException.FW.Classe;
using MyException.FW.Interface;

using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;

namespace MyBuilder.BI
{
    internal sealed partial class SourceReportProjetServeur : SourceReportProjetBase
    {
        private readonly SourceProjetServeur
            source;

        private readonly GestionnaireFichierSource
            gestionnaireFichierSource;
        public SourceReportProjetServeur(SourceProjetServeur source)
        {
            this.source = source;
            // Built once here, so GetGestionnaireFichier hands every caller the same instance,
            // tied to the configuration the source had at construction.
            this.gestionnaireFichierSource = new GestionnaireFichierSource(new ManagerCheminFichier(source.Configuration));
        }

        public override string Nom
        {
            get
            {
                return this.source.Nom;
            }
        }

        /// <summary>
        /// Returns null, so callers get no model complement for this kind of source.
        /// </summary>
        public override ComplementModele GetComplementModele(IModeleSource modeleSource)
        {
            return null;
        }

        internal override GestionnaireFichierSource GetGestionnaireFichier()
        {
            return this.gestionnaireFichierSource;
        }

        public override GestionUtilisateurs GetGestionUtilisateurs()
        {
            // Reads through PersistanceProjet.Projet on each call, so it reflects whichever
            // project is loaded at that moment.
            return this.source.PersistanceProjet.Projet.GestionUtilisateurs;
        }

        public override SourceBase GetSource()
        {
            return this.source;
        }

        public override RetourAvecErreur IsValide()
        {
            return this.source.Configuration.IsValide();
        }

        public override Projet GetProjet()
        {
            return this.source.PersistanceProjet.Projet;
        }

        internal override RetourAvecErreur<Projet> CreerProjet()
        {
            return this.source.PersistanceProjet.CreerProjet(null);
        }

        public override IReadOnlyList<DossierPublied> GetDossier()
        {
            return this.source.PersistanceProjet.Projet.DossierPublies;
        }

        public override ConfigurationServeur GetConfigurationServeur()
        {
            return null;
        }

        public override PersistanceProjetBase GetPersistance()
        {
            return this.source.PersistanceProjet;
        }

        /// <summary>
        /// The language identifier is an empty string here, not null.
        /// </summary>
        public override string GetIdLangue()
        {
            return string.Empty;
        }

        public override IRetourAvecErreur ChargerModeleEtConnexion(Modele modele)
        {
            // Passes false as the second argument to the source's own loader.
            return this.source.ChargerModeleEtConnexion(modele, false);
        }
    }
}
