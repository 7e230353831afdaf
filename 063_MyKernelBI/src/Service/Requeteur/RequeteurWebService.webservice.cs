using MyKernel.BI.BI.Classe;

namespace MyKernel.BI.Service.Requeteur;

/// <summary>
/// Le modèle que les initialisations du requêteur web service chargent et que ses lectures reprennent.
/// </summary>
public sealed partial class RequeteurWebService
{
    private ModeleFichier _modeleFichier;
}
