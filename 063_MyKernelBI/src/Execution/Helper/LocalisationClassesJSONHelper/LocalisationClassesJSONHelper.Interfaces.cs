/*
 * Read-only views of communes, departments, regions and countries. A commune links to its
 * department, and a department links to its region, while a country has no such link. Each view
 * exposes a display name and a system name.
 */
namespace MyKernel.BI.Execution.Helper.LocalisationClassesJSONHelper
{
    public interface IReadOnlyCommune
    {
        string Nom { get; }
        string NomSysteme { get; }
        string Code { get; }
        string CodePostal { get; }
        IReadOnlyDepartement Departement { get; }
    }

    public interface IReadOnlyDepartement
    {
        string Nom { get; }
        string NomSysteme { get; }
        string Code { get; }
        string ChefLieu { get; }
        IReadOnlyRegion Region { get; }
    }

    public interface IReadOnlyPays
    {
        string NomAnglais { get; }
        string NomFrancais { get; }
        string NomLongAnglais { get; }
        string NomSysteme { get; }
        string CapitaleAnglais { get; }
        string CapitaleFrancais { get; }
        /// <summary>
        /// The default body returns NomFrancais as Nom unless an implementer overrides it.
        /// </summary>
        string Nom => NomFrancais;
    }

    public interface IReadOnlyRegion
    {
        string Nom { get; }
        string NomSysteme { get; }
        string Code { get; }
    }
}
