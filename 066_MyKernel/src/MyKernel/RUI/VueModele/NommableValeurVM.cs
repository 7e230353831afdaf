using GalroVik.FW.Helper;
using MyCore.FW.Helper;
using MyKernel.RUI.VueModele.Interface;
using GalroVik.FW.Interface;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using System;
using System.Linq.Expressions;

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// ViewModel générique dont on fournit la clé et une méthode GetName permettant de convertir une clé en nom affichable
    /// </summary>   
    public class NommableValeurVM<T> : NommableValeurBaseVM
    {
        T m_Valeur;
        readonly Func<T, string> m_GetNom;

        static public readonly string ValeurName;

        /// <summary>
        /// Init
        /// </summary>
        /// <param name="valeur"></param>
        /// <param name="getNom"></param>
        /// <param name="selecteur"></param>
        public NommableValeurVM(T valeur, Func<T, string> getNom, ISelecteur selecteur = null) : base(selecteur)
        {
            // Valeur is assigned through the setter before m_GetNom is stored, so a
            // PropertyChanged fires during construction while reading Nom would fail.
            Valeur = valeur;
            m_GetNom = getNom;
        }

        static NommableValeurVM()
        {
            ParameterExpression param = System.Linq.Expressions.Expression.Parameter(typeof(NommableValeurVM<T>), "x");
            ValeurName = ReflexionHelper<NommableValeurVM<T>>.GetNomMembreAvecAjout(System.Linq.Expressions.Expression.Lambda<Func<NommableValeurVM<T>, T>>(System.Linq.Expressions.Expression.Property(param, typeof(NommableValeurVM<T>).GetMethod("get_Valeur")), param));
        }

        public T Valeur
        {
            get { return m_Valeur; }
            // Always notifies, even when the same value is assigned again.
            set
            {
                m_Valeur = value;
                OnPropertyChanged(ValeurName);
                OnPropertyChanged(NomName);
            }
        }

        /// <summary>
        /// Computed on each read from the current value; a change is notified when Valeur is set
        /// or when UpdateLibelle is called.
        /// </summary>
        public override string Nom
        {
            get
            {
                return m_GetNom(Valeur);
            }
        }

        /// <summary>
        /// Call this after whatever getNom depends on has changed, such as the language.
        /// </summary>
        public void UpdateLibelle()
        {
            OnPropertyChanged(NomName);
        }
    }
}
