/*
 * Defines the consolidation model: it is always created with ETL loading, reports the Conso model
 * type and allows SQL calculation only for Report executions. IsRequeterDW decides from a table's
 * source model whether that table is read from the data warehouse.
 */
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Moteur.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.BI.Classe
{
    [ClasseAutomatized(Cle = "ConsoModel")]
    public sealed class ModeleConso : Modele, ICopyable
    {
        private ModeleConso()
        {
        }

        public ModeleConso(string nom, Dossier parent, bool isBuilderAndCo) : base(nom, parent, isBuilderAndCo)
        {
            ChargementETL = EnumChargementETL.AvecETL;
        }

        public override EnumTypeModele GetTypeModele() => EnumTypeModele.Conso;

        public override bool IsCocheModeleSourceAutomatique => false;

        /// <summary>
        /// True when the table has no source model, or when its source model is loaded through ETL;
        /// a source model set to SansETL makes this return false.
        /// </summary>
        public bool IsRequeterDW(TableDW table)
        {
            return table.ModeleSource == null || table.ModeleSource.ChargementETL == EnumChargementETL.AvecETL;
        }

        public override bool IsAutoriserCalculSQL(EnumTypeExecution execution)
        {
            return execution == EnumTypeExecution.Report;
        }

        public override ICopyable CreerInstance() => new ModeleConso();

        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            base.Copy(elementACopier, copyArgs);
        }

        public override string Cle => "FF57B814-88BF-4C62-9C27-72B38A0AF1AD";
    }
}
