using System;
using System.Threading.Tasks;

namespace GalroVik.FW.Helper
{
    public static partial class AsyncHelper
    {
        /// <summary>
        /// Méthode appelant la méthode asynchrone en attendant de façon synchrone et rendant son résultat (écrite d'après
        /// ses appelants, sur le RunSync&lt;T&gt; de la classe, comme CallAndWait l'est sur RunSync)
        /// </summary>
        public static T CallAndWait<T>(Func<Task<T>> fonction)
        {
            return RunSync(fonction, _rafraichir);
        }
    }
}
