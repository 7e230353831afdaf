/*
 * Wraps a CelluleDTO for the view layer and reads its Libelle and Nom straight from the bound
 * object on each access, with nothing cached. A static constructor fills LibelleName once per type
 * from an expression tree over the Libelle getter.
 */
using MyCore.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace MyMessenger.RUI.VueModele
{
    public sealed class CelluleVM : VueModeleBase<CelluleDTO>
    {
        static CelluleVM() 
        {
            // Builds the lambda x => x.Libelle by hand from the getter found by reflection, then
            // passes it to ReflexionHelper.GetNomMembreAvecAjout, whose string result becomes
            // LibelleName.
            ParameterExpression parameterExpression = Expression.Parameter(typeof(CelluleVM), StringLookup.jl(-1611806107));
            LibelleName = ReflexionHelper<CelluleVM>.GetNomMembreAvecAjout<string>(
                Expression.Lambda<Func<CelluleVM, string>>(
                    Expression.Property(
                        parameterExpression,
                        typeof(CelluleVM).GetMethod(
                            name: "get_Libelle",
                            types: new Type[] { })),
                    parameterExpression));
        }
        internal CelluleVM(CelluleDTO e) : base(e) 
        {
        }
        public static readonly string LibelleName;
        internal string GetNom()
        {
            return this.ObjetBinded.Nom;
        }
        public string Libelle
        {
            get { return this.ObjetBinded.Libelle; }
        }
    }
}
