/*
 * Wraps a ClasseurDTO for the view layer. It shows the DTO's Nom through PathHelper and wraps each
 * of the DTO's sheets in a FeuilleVM, once, in the constructor. A static constructor fills NomName
 * and FeuillesName from expression trees over the property getters. FeuillesName is the name
 * raised through OnPropertyChanged when the sheet collection is assigned.
 */
using MyCore.FW.Helper;
using MyFile.Data.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;
using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Reflection;

namespace MyMessenger.RUI.VueModele
{
    public sealed class ClasseurVM : VueModeleBase<ClasseurDTO>
    {
        static ClasseurVM() 
        {

            ParameterExpression parameterExpression = Expression.Parameter(typeof(ClasseurVM), StringLookup.jl(-1611806107));
            NomName = ReflexionHelper<ClasseurVM>.GetNomMembreAvecAjout<string>(
                Expression.Lambda<Func<ClasseurVM, string>>(
                    Expression.Property(
                        parameterExpression,
                        typeof(ClasseurVM).GetMethod("get_Nom", new Type[] { })),
                    parameterExpression));
            // The second lambda gets its own parameter expression instead of reusing the first
            // one.
            parameterExpression = Expression.Parameter(typeof(ClasseurVM), StringLookup.jl(-1611806107));
            FeuillesName = ReflexionHelper<ClasseurVM>.GetNomMembreAvecAjout<ObservableCollection<FeuilleVM>>(
                Expression.Lambda<Func<ClasseurVM, ObservableCollection<FeuilleVM>>>(
                    Expression.Property(
                        parameterExpression,
                        typeof(ClasseurVM).GetMethod("get_Feuilles", new Type[] { })),
                    parameterExpression));
        }
        internal ClasseurVM(ClasseurDTO e) : base(e) 
        {
            // Assigning through the private setter raises the change notification with
            // FeuillesName, which is already set because the static constructor runs before any
            // instance is built.
            this.Feuilles = new ObservableCollection<FeuilleVM>();
            // Each DTO sheet becomes one FeuilleVM in the same order; the collection is filled
            // only here, so later changes to the DTO's list do not show up in it.
            foreach (FeuilleDTO s in ObjetBinded.Feuilles)
            {
                this.Feuilles.Add(new FeuilleVM(s));
            }
        }
        public static readonly string NomName;
        public string Nom
        {
            get 
            {
                // Recomputed on every read by passing the DTO's Nom and true to
                // PathHelper.GetNomFichier.
                return PathHelper.GetNomFichier(ObjetBinded.Nom, true);
            }
        }
        private ObservableCollection<FeuilleVM> feuilles;
        private static readonly string FeuillesName;
        public ObservableCollection<FeuilleVM> Feuilles
        {
            get { return this.feuilles; }
            private set 
            {
                this.feuilles = value;
                base.OnPropertyChanged(FeuillesName);
            }
        }
    }
}
