using MyPersistance.FW.Persistance.Classe;

namespace MyBuilder.BI.BI.Classe;

public sealed partial class ComplementModele
{
    /// <summary>
    /// Le complément d'une liste persistée (SourceProjetBuilder.AdditionalModels) : créé sans modèle source, la
    /// liste le charge ensuite depuis son groupe.
    /// </summary>
    internal static ComplementModele Charger(GroupePersistantDico groupe) => new ComplementModele(null);

    /// <summary>
    /// Whether this complement is the one of the given model (SourceReportProjetBuilder keeps one per model).
    /// </summary>
    internal bool IsEqualWith(MyKernel.BI.BI.Interface.IModeleSource modele) => ReferenceEquals(_modele, modele);
}
