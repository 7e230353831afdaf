namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Une table de correspondance se retrouve par son Identifiant (le moteur, 064, la cherche par GetByIdentifiant).
    /// </summary>
    public sealed partial class TableCorrespondance : GalroVik.FW.Interface.IIdentifiable
    {
    }
}
