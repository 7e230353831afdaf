using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Execution.Interface;
using MyKernel.BI.Moteur.Interface;
using MyKernel.BI.Moteur.MyEnum;
using System.Collections.Generic;
using System.Linq;

namespace MyKernel.BI.Execution.Helper;

public static partial class FabriqueFormuleExecution
{
    /// <summary>
    /// Uses the calculation mode already stored on the field, so no SQL or spreadsheet capability
    /// check is made here.
    /// </summary>
    public static IFormuleExecutionBI<Champ> CreerChampFormuleExecutionBI(Champ champ) => CreerChampFormuleExecutionBI(champ, champ.Calcul);
    public static IFormuleExecutionBI<Champ> CreerChampFormuleExecutionBI(Champ champ, bool isAutoriserCalculTableur, bool isAutoriseCalculSQL, IGestionnaireChamp gestionnaireChamp, bool isTraductionFonctionSQLPossible, EnumTypeExecution execution)
    {
        // The mode is chosen by ExecutionHelper.DetermineTypeCalcul from the field's TelbeZa
        // formula and the allowed SQL and spreadsheet options, then passed to the overload below.
        return CreerChampFormuleExecutionBI(champ,
            ExecutionHelper.DetermineTypeCalcul(champ, champ.FormuleTelbeZa, isAutoriserCalculTableur,
            isAutoriseCalculSQL, gestionnaireChamp, isTraductionFonctionSQLPossible, execution));
    }

    /// <summary>
    /// Every overload ends here; the executable object takes the field's TelbeZa formula and
    /// aggregation along with the chosen mode.
    /// </summary>
    public static IFormuleExecutionBI<Champ> CreerChampFormuleExecutionBI(Champ champ, EnumCalcul calcul)=> new ChampFormuleExecutionBI<Champ>(champ, champ.FormuleTelbeZa, champ.Agregation, calcul);

    /// <summary>
    /// Only internal filters count. Every formula of a filter must be a FormuleChamp, or Cast
    /// throws once the sequence is enumerated.
    /// </summary>
    public static IEnumerable<IFormuleExecutionBI<Champ>> GetChampsFiltreInterne(IFiltreGroupeExecution groupe) => from filtre in groupe.Enumerer().OfType<IFiltreExecution>().Where(f => f.Calcul == EnumCalcul.Interne && f.FormuleTelbeZa != null)
        from champ in from formule in filtre.FormuleTelbeZa.EnumererFormulesChamp()
            select formule.Champ
        select CreerChampFormuleExecutionBI(champ);

    /// <summary>
    /// Same as GetChampsFiltreInterne but over all filters whatever their type; a field used by
    /// several formulas yields one object per use.
    /// </summary>
    public static IEnumerable<IFormuleExecutionBI<Champ>> GetChampsFiltre(IFiltreGroupeExecution groupe) => from filtre in groupe.Enumerer().OfType<IFiltreExecution>().Where(f => f.FormuleTelbeZa != null)
        from champ in from formule in filtre.FormuleTelbeZa.EnumererFormulesChamp()
            select formule.Champ
        select CreerChampFormuleExecutionBI(champ);
}
