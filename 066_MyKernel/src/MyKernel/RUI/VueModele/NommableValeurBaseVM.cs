/*
 * Abstract base for selectable items that expose a display name. Subclasses supply Nom. The static
 * constructor caches NomName, the member name ReflexionHelper derives from x => x.Nom, which
 * subclasses pass to OnPropertyChanged when the name must be read again.
 */
using MyCore.FW.Helper;
using MyKernel.BI.BI.Interface;
using GalroVik.RUI.VueModele.Interface;
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace MyKernel.RUI.VueModele
{       
    public abstract class NommableValeurBaseVM : SelectedBaseVM, INom
    {
        static public readonly string NomName;

        /// <summary>
        /// Nom affichable
        /// </summary>
        public abstract string Nom
        {
            get;
        }

        protected NommableValeurBaseVM(ISelecteur selecteur) : base(selecteur)
        {
        }

        static NommableValeurBaseVM()
        {
            ParameterExpression param = System.Linq.Expressions.Expression.Parameter(typeof(NommableValeurBaseVM), "x");
            // The getter is looked up on this base type, so every subclass shares this single
            // NomName.
            NomName = ReflexionHelper<NommableValeurBaseVM>.GetNomMembreAvecAjout(System.Linq.Expressions.Expression.Lambda<Func<NommableValeurBaseVM, string>>(System.Linq.Expressions.Expression.Property(param, typeof(NommableValeurBaseVM).GetMethod("get_Nom")), param));
        }
    }
}
