/*
 * Wraps a key of type T and a display string as a bindable item. Both are stored by the
 * constructor without any notification. Later sets raise property-change notifications, using
 * member names that the static constructor computes once per closed type. Setting the key also
 * raises ClefChanged with the previous and new key, after the property notification.
 */
using MyCore.FW.Extension;
using GalroVik.FW.Events;
using System;
using System.Linq.Expressions;
using System.Windows.Controls;

namespace MyKernel.RUI.VueModele
{
    public class MyTypedItemVM<T> : GalroVik.RUI.VueModele.VueModeleBase
    {
        static readonly string NomPropertyValeur;
        String m_Valeur;

        static readonly string NomPropertyClef;
        T m_Clef;

        public MyTypedItemVM(T clef, string valeur)
        {
            m_Clef = clef;
            m_Valeur = valeur;
        }


        /// <summary>
        /// Runs once for each closed type T. It builds the lambdas x =&gt; x.Valeur and x =&gt;
        /// x.Clef from their getter methods and caches the names ReflexionHelper derives from them,
        /// so the setters pass no literal strings.
        /// </summary>
        static MyTypedItemVM()
        {
            ParameterExpression param = System.Linq.Expressions.Expression.Parameter(typeof(MyTypedItemVM<T>), "x");
            NomPropertyValeur = MyCore.FW.Helper.ReflexionHelper<MyTypedItemVM<T>>.GetNomMembreAvecAjout(System.Linq.Expressions.Expression.Lambda<Func<MyTypedItemVM<T>, string>>(System.Linq.Expressions.Expression.Property(param, typeof(MyTypedItemVM<T>).GetMethod("get_Valeur")), param));

            param = System.Linq.Expressions.Expression.Parameter(typeof(MyTypedItemVM<T>), "x");
            NomPropertyClef = MyCore.FW.Helper.ReflexionHelper<MyTypedItemVM<T>>.GetNomMembreAvecAjout(System.Linq.Expressions.Expression.Lambda<Func<MyTypedItemVM<T>, T>>(System.Linq.Expressions.Expression.Property(param, typeof(MyTypedItemVM<T>).GetMethod("get_Clef")), param));
        }

        public string Valeur
        {
            get
            {
                return m_Valeur;
            }
            set
            {
                // Strings compare by value, so assigning equal text raises nothing.
                if (value != m_Valeur)
                {
                    m_Valeur = value;
                    OnPropertyChanged(NomPropertyValeur);
                }
            }
        }

        public T Clef
        {
            get
            {
                return m_Clef;
            }
            set
            {
                // There is no equality check here, so every set raises both notifications, even
                // when the key is unchanged. oldValue is kept for the ClefChanged arguments.
                var oldValue = m_Clef;
                m_Clef = value;
                OnPropertyChanged(NomPropertyClef);
                RaiseClefChanged(oldValue, m_Clef);
            }
        }     

        /// <summary>
        /// Evenement sur le changement de la clef
        /// </summary>
        public event EventHandler<EventArgsValue<T>> ClefChanged;
        /// <summary>
        /// Lève l'évènement
        /// </summary>
        /// <param name="original"></param>
        /// <param name="value"></param>
        private void RaiseClefChanged(T original, T value)
        {
            // Copying the delegate to a local means a handler removed after the null check cannot
            // make the invocation throw.
            EventHandler<EventArgsValue<T>> lastestClientChanged = ClefChanged;
            if (lastestClientChanged != null)
            {
                lastestClientChanged(this, FabriqueEventArgs.Fabriquer(original, value));
            }
        }
    }
}
