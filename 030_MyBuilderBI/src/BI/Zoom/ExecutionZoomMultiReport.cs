#nullable disable
using System.Collections.Generic;
using System.Linq;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Moteur.Classe.Zoom;
using MyKernel.BI.Moteur.MyEnum;

namespace MyBuilder.BI.BI.Zoom
{
    /// <summary>
    /// Classe de zoom pour les multi-report.
    /// </summary>
    public sealed class ExecutionZoomMultiReport : ExecutionZoomBase
    {
        #region Fields

        private int _nombreLigneZoom;

        #endregion

        #region Constructors

        internal ExecutionZoomMultiReport()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets le nombre de ligne à zommer. 
        /// </summary>
        /// <remarks>
        /// Le zoom provient des "modèles de config" ce qui définit le nombre de champ.
        /// Il est souvent plus rapide de zommer le projet plutôt que chaques "configurations de modèle".
        /// </remarks>
        public int NombreLigneZoom
        {
            // The value is only set here and then read back by NombreLignesZoom; it stays 0 until
            // assigned.
            set => _nombreLigneZoom = value;
        }

        public override bool IsExecutionMultiReport => true;

        #endregion

        #region Methods

        public override IEnumerable<Table> GetTablesDesChamps(IModeleSource modele, IEnumerable<Champ> champsDestination, FiltreGroupe where, FiltreGroupe having, EnumTypeExecution execution)
        {
            // Returns null rather than an empty sequence, so callers must check for null.
            return null;
        }

        public override IEnumerable<ChampBase> GetChampsZoom(IModeleSource modele)
        {
            // A multi-report zooms on every destination field of the model, which is why
            // IsUtiliseToutChampPourZoom returns true.
            return modele.EnumererChampDest<ChampBase>();
        }

        public override IEnumerable<ChampBase> GetChampsDesTables(IModeleSource modele, IEnumerable<Table> tables, IEnumerable<ChampBase> champCalculed)
        {
            if (champCalculed != null)
            {
                // Calculated fields are appended after the model fields; a null list adds nothing.
                return GetChampsZoom(modele).Concat(champCalculed);
            }
            return GetChampsZoom(modele);
        }

        public override RetourAvecErreur<int> NombreLignesZoom()
        {
            return RetourAvecErreurHelper.Create(_nombreLigneZoom);
        }

        public override RetourAvecErreur<List<string>> ColonnesZoom(IModeleSource modele)
        {
            // Only fields of type Champ are kept, and the column names are their aliases in the
            // model.
            return (RetourAvecErreur<List<string>>)GetChampsZoom(modele).OfType<Champ>().Select(c => c.Nom).ToList();
        }

        public override bool IsUtiliseToutChampPourZoom(IModeleSource modele)
        {
            return true;
        }
        #endregion
    }
}
