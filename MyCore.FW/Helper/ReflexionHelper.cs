using System.Linq.Expressions;

namespace MyCore.FW.Helper
{
    /// <summary>
    ///     Noms de membres tirés d'expressions (x => x.Propriete), pour INotifyPropertyChanged et les DependencyProperty.
    /// </summary>
    public static partial class ReflexionHelper<T>
    {
        public static string GetNomMembreAvecAjout<TResultat>(Expression<Func<T, TResultat>> expression) => ReflexionHelper.GetNomMembre(expression.Body);

        public static string GetNomMembreSansAjout<TResultat>(Expression<Func<T, TResultat>> expression) => ReflexionHelper.GetNomMembre(expression.Body);

        public static string GetNomMembre<TResultat>(Expression<Func<T, TResultat>> expression) => ReflexionHelper.GetNomMembre(expression.Body);

        /// <summary>
        ///     Nom du paramètre d'index <paramref name="index"/> de la méthode appelée dans l'expression.
        /// </summary>
        public static string GetNomParametreMethode(Expression<Action<T>> expression, int index)
        {
            if (expression.Body is MethodCallExpression appel)
                return appel.Method.GetParameters()[index].Name;
            throw new ArgumentException(expression.ToString(), nameof(expression));
        }
    }

    public static partial class ReflexionHelper
    {
        public static string GetNomMembreStatique<TResultat>(Expression<Func<TResultat>> expression) => GetNomMembre(expression.Body);

        /// <summary>
        ///     Nom du membre au bout de l'expression (conversions ignorées).
        /// </summary>
        public static string GetNomMembre(Expression expression)
        {
            while (expression is UnaryExpression unaire && (unaire.NodeType == ExpressionType.Convert || unaire.NodeType == ExpressionType.ConvertChecked))
                expression = unaire.Operand;
            return expression switch
            {
                MemberExpression membre => membre.Member.Name,
                MethodCallExpression appel => appel.Method.Name,
                _ => throw new ArgumentException(expression?.ToString(), nameof(expression))
            };
        }
    }
}
