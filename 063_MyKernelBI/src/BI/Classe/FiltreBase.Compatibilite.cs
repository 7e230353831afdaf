using System.Collections.Generic;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Moteur.MyEnum;

namespace MyKernel.BI.BI.Classe;

public abstract partial class FiltreBase : IMyComposite<FiltreBase, FiltreGroupe, List<FiltreBase>>
{
    /// <summary>
    /// Compatibilité du filtre (ou du groupe) avec le type d'exécution donné.
    /// </summary>
    public abstract EnumCompatibiliteExecutionFiltre GetCompatibilite(EnumTypeExecution typeExecution, bool isForcerEnfantMemeExecution, bool isTraductionSQLPossible);

    /// <inheritdoc cref="ICopyable.CreerInstance" />
    public abstract ICopyable CreerInstance();
}
