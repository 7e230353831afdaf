/*
 * Adds a category string, fixed at construction, to a named value whose display name comes from a
 * supplied function. The static constructor runs once per closed type T. It caches, as the public
 * CategorieName, the member name ReflexionHelper derives from the lambda x => x.Categorie built
 * from the getter.
 */
using MyCore.FW.Helper;
using MyKernel.RUI.VueModele.Interface;
using GalroVik.FW.Interface;
using GalroVik.RUI.VueModele.Interface;
using System;
using System.Diagnostics;
using System.Linq.Expressions;

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// ViewModel générique dont on fournit la clé et une méthode GetName permettant de convertir une clé en nom affichable
    /// </summary>   
    [DebuggerDisplay("Nom = {Nom}, Categorie = {Categorie}")]
    public abstract class NommableCategorieValeurBaseVM<T> : NommableValeurVM<T>
    {
        static public readonly string CategorieName;
        private readonly string m_Categorie;

        /// <summary>
        /// The class is abstract, so instances come only through subclasses such as the zone,
        /// colour and source view models.
        /// </summary>
        protected NommableCategorieValeurBaseVM(T valeur, string categorie, Func<T, string> getNom, ISelecteur selecteur) 
            : base(valeur, getNom, selecteur)
        {
            m_Categorie = categorie;
        }

        static NommableCategorieValeurBaseVM()
        {
            ParameterExpression param = System.Linq.Expressions.Expression.Parameter(typeof(NommableCategorieValeurBaseVM<T>), "x");
            CategorieName = ReflexionHelper<NommableCategorieValeurBaseVM<T>>.GetNomMembreAvecAjout(System.Linq.Expressions.Expression.Lambda<Func<NommableCategorieValeurBaseVM<T>, string>>(System.Linq.Expressions.Expression.Property(param, typeof(NommableCategorieValeurBaseVM<T>).GetMethod("get_Categorie")), param));
        }

        /// <summary>
        /// Read-only and never notified, since the category cannot change after construction.
        /// </summary>
        public string Categorie
        {
            get
            {
                return m_Categorie;
            }
        }
    }
}
