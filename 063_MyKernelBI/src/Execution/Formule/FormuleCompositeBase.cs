/*
 * Abstract base for formulas that yield several columns instead of one value. A subclass reports
 * how many columns it has and evaluates a given column index in each of the six result types,
 * returning a RetourAvecErreur that carries either the value or the failure.
 */
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.BI.MyEnum;
using System;

namespace MyKernel.BI.Execution.Formule;
public abstract class FormuleCompositeBase : FormuleBase
{
    internal abstract int GetNombreColonnes();
    internal abstract RetourAvecErreur<bool?> EvaluerBooleenColonne(IChampResolver resolver, int colonne);
    internal abstract RetourAvecErreur<string> EvaluerTexteColonne(IChampResolver resolver, int colonne);
    internal abstract RetourAvecErreur<int?> EvaluerEntierColonne(IChampResolver resolver, int colonne);
    internal abstract RetourAvecErreur<decimal?> EvaluerDecimalColonne(IChampResolver resolver, int colonne);
    internal abstract RetourAvecErreur<DateTime?> EvaluerDateHeureColonne(IChampResolver resolver, int colonne);
    internal abstract RetourAvecErreur<TimeSpan?> EvaluerHeureColonne(IChampResolver resolver, int colonne);

    protected FormuleCompositeBase(EnumFormule typeFormule)
        : base(typeFormule)
    {
    }
}
