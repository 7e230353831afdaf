using System.Linq.Expressions;
using System.Reflection;

namespace MyKernel.BI.Attribut
{
    /// <summary>
    /// Reads the persistence key (ProprieteAutomatized Cle) of a member of a [ClasseAutomatized] class, as the DTOs of 035
    /// call it: ClasseAutomatized&lt;ResultValueDTO&gt;.GetCle(x =&gt; x.Valeur).
    /// </summary>
    public static class ClasseAutomatized<T>
    {
        public static string GetCle<TPropriete>(Expression<Func<T, TPropriete>> propriete)
        {
            Expression corps = propriete.Body is UnaryExpression conversion ? conversion.Operand : propriete.Body;
            MemberInfo membre = ((MemberExpression)corps).Member;
            return membre.GetCustomAttributes<ProprieteAutomatizedAttribute>().Select(a => a.Cle).FirstOrDefault(c => c != null);
        }
    }
}
