/*
 * Serves a fixed set of models and sources given at construction, and finds sources by project
 * name and models by identifier. Loading a model complement always succeeds without doing any
 * work. The report category is always the report builder, whatever key is asked. The remote
 * project counts as available only when at least one source was supplied.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Interface;
using MyBuilder.BI.BI.MyEnum;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.MyManager.Classe;
using System.Collections.Generic;
using System.Linq;

namespace MyBuilder.BI.Classe
{
    /// <summary>
    /// Classe de gestion d'une source remote pour un projet
    /// </summary>
    public sealed class ManagerProjetRemote : IManagerReport, IManagerSource
    {
        #region Fields

        private readonly IReadOnlyList<Modele> _modeles;
        private readonly List<SourceBase> _sources;

        #endregion

        #region Constructors

        public ManagerProjetRemote(IReadOnlyList<Modele> modeles, IReadOnlyList<SourceBase> sources)
        {
            _modeles = modeles;
            // A null source list leaves an empty list, so GetSource and IsProjetRemoteDisponible
            // still work; a list that is given is copied by ToList.
            _sources = new List<SourceBase>();
            if (sources != null)
            {
                _sources = sources.ToList();
            }
        }

        #endregion

        #region Methods

        public SourceBase GetSource(string nomProjet, string nomServeur, bool isUniquementMySystem)
        {
            // Only the project name is used; the server name and the system-only flag are ignored.
            return _sources.GetByNomOrDefault(nomProjet);
        }

        public IRetourAvecErreur ChargerComplementModele(ComplementModele complement, SourceBase source)
        {
            return RetourAvecErreur.OperationReussie;
        }

        public EnumCategorieReport GetEnumCategorieReport(string cle)
        {
            return EnumCategorieReport.ReportBuilder;
        }

        #endregion

        #region
        internal Modele GetModele(string cle)
        {
            return _modeles.GetByIdentifiant(cle);           
        }

        internal bool IsProjetRemoteDisponible()
        {
            return _sources.Any();
        }
        #endregion
    }


}
