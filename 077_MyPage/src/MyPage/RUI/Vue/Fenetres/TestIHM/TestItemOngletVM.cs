/*
 * View model for a named, checkable tab under a TestItemVM parent. IsChecked starts true and
 * raises a change notification using a property name that is computed once for the type.
 */
using GalroVik.RUI.Vue.Resources;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele;
using MyBuilder.RUI.VueModele.Interface;
using MyBuilder.RUI.VueModele.Helper;
using MyBuilder.RUI.VueModele.MyEnum;
using VelmeRex.BI.MyEnum;
using GalroVik.RUI.VueModele.Converters;

namespace MyPage.RUI.Vue.Fenetres.TestIHM;

public sealed class TestItemOngletVM : VueModeleBase<string>, INom
{
   private readonly TestItemVM _parent;
   private bool _isChecked =true;
   private static readonly  string NomPropIsChecked;

   internal TestItemOngletVM(string nom, TestItemVM parent) : base(nom)
   {
      _parent = parent;
   }

   /// <summary>
   /// Builds the expression this =&gt; this.IsChecked by reflecting on the getter, then lets the
   /// helper derive the member name. This runs once, before the first instance is created.
   /// </summary>
   static TestItemOngletVM()
   {
      System.Linq.Expressions.ParameterExpression parameterThis = System.Linq.Expressions.Expression.Parameter(typeof(TestItemOngletVM), "this");
      NomPropIsChecked = MyCore.FW.Helper.ReflexionHelper<TestItemOngletVM>.GetNomMembreAvecAjout(
          System.Linq.Expressions.Expression.Lambda<System.Func<TestItemOngletVM, bool>>(
              System.Linq.Expressions.Expression.Property(parameterThis, typeof(TestItemOngletVM).GetMethod("get_IsChecked", new System.Type[] { })),
                  parameterThis));
   }
   
   public bool IsChecked
   {
      get => _isChecked;
      set
      {
         // Setting the same value again returns without raising a notification.
         if (_isChecked == value)
         {
            return;
         }
               
         _isChecked = value;
         OnPropertyChanged(NomPropIsChecked);
      }
   }

   /// <summary>
   /// The constructor passes nom to the base, and Nom reads it back through ObjetBinded.
   /// </summary>
   public string Nom => ObjetBinded;
}
