/*
 * Wraps a sheet DTO for display, exposing its name and one CelluleVM per DTO cell in an observable
 * collection. The property names used for change notifications are computed once from expression
 * trees in the static constructor. The runtime runs that constructor before the first instance is
 * built, so the names are ready for the instance constructor.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;
using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;

namespace MyMessenger.RUI.VueModele
{
  public sealed class FeuilleVM : VueModeleBase<FeuilleDTO>
  {
    #region Fields
    public static readonly string NomName;
    private static readonly string cellulesProperty;
    private ObservableCollection<CelluleVM> cellules;
    #endregion Fields

    #region Constructors
    internal FeuilleVM(FeuilleDTO objetBinded) : base(objetBinded)
    {
      // Assigning through the setter raises the Cellules notification. The DTO cells are then
      // wrapped in their order, and a null Cellules on the DTO would throw in the foreach.
      Cellules = new ObservableCollection<CelluleVM>();
      foreach (var feuille in objetBinded.Cellules)
      {
        Cellules.Add(new CelluleVM(feuille));
      }
    }
    #endregion Constructors

    #region Properties
    public string Nom
    {
      get { return ObjetBinded.Nom; }
    }

    public ObservableCollection<CelluleVM> Cellules
    {
      get
      {
        return cellules;
      }

      private set
      {
        cellules = value;
        OnPropertyChanged(cellulesProperty);
      }
    }

    #endregion Properties

    #region Constructors
    static FeuilleVM()
    {
      ParameterExpression vParameter;
      vParameter = Expression.Parameter(typeof(FeuilleVM), "v");
      // NomName is public so other code can refer to this property by name. Nom has no setter and
      // raises no notification in this class.
      NomName = MyCore.FW.Helper.ReflexionHelper<FeuilleVM>.GetNomMembreAvecAjout(Expression.Lambda<Func<FeuilleVM, string>>(Expression.Property(vParameter, typeof(FeuilleVM).GetMethod("get_Nom")), vParameter));
      vParameter = Expression.Parameter(typeof(FeuilleVM), "v");
      cellulesProperty = MyCore.FW.Helper.ReflexionHelper<FeuilleVM>.GetNomMembreAvecAjout(Expression.Lambda<Func<FeuilleVM, ObservableCollection<CelluleVM>>>(Expression.Property(vParameter, typeof(FeuilleVM).GetMethod("get_Cellules")), vParameter));
    }

    #endregion Constructors
  }
}
