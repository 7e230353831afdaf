using MyKernel.BI.BI.MyEnum;

namespace MyKernel.BI.Execution.Formule
{
    /// <summary>
    /// Formule évaluée selon le contexte d'exécution (cumul, enregistrement précédent...).
    /// </summary>
    public abstract class FormuleContexteBase : FormuleBase
    {
        protected FormuleContexteBase(EnumFormule typeFormule) : base(typeFormule)
        {
        }
    }

    /// <summary>
    /// Variable de contexte donnant le nom de la base de données.
    /// </summary>
    public abstract class FormuleContextDBName : FormuleBase
    {
        protected FormuleContextDBName() : base(EnumFormule.DatabaseName)
        {
        }
    }
}
