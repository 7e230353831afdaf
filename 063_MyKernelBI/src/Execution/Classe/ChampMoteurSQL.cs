/*
 * Pairs a source IChampSQL with the destination Champ it feeds. The destination is wrapped in a
 * ChampDestMoteurSQL for the given execution type, so its aggregation and type are resolved here.
 */
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Moteur.MyEnum;
using System.Diagnostics;
namespace MyKernel.BI.Execution.Classe
{
    [DebuggerDisplay("ChampSource = {ChampSource}, ChampDestination = {ChampDestination}")]
    public sealed partial class ChampMoteurSQL
    {
        private readonly IChampSQL _champSource;
        private readonly ChampDestMoteurSQL _champDestination;
        public ChampMoteurSQL(IChampSQL champSource, Champ champDest, EnumTypeExecution execution)
        {
            _champSource = champSource;
            // A new wrapper is made for each instance, so two ChampMoteurSQL over the same Champ
            // do not share destination text.
            _champDestination = new ChampDestMoteurSQL(champDest, execution);
        }

        public IChampSQL ChampSource => _champSource;
        public ChampDestMoteurSQL ChampDestination => _champDestination;

    }
}
