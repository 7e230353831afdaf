using System.IO;
using MyBuilder.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

namespace MyBuilder.RUI.VueModele.Regles;

/// <summary>
/// Rule of a shape pasted in a presentation or a document: the workbook it comes from must still be found at
/// its recorded path, or the workbook cannot be opened from the shape.
/// </summary>
public sealed class RegleClasseurSourceExiste : RegleBase
{
    private readonly IShapeVM _shape;

    internal RegleClasseurSourceExiste(IShapeVM shape)
    {
        _shape = shape;
    }

    protected override void InternalVerifier()
    {
        IsRespected = !string.IsNullOrEmpty(_shape.PathClasseurComplet) && File.Exists(_shape.PathClasseurComplet);
        Description = IsRespected ? string.Empty : Traduction.rs_CheminClasseurPasTrouveSiOneDriveOuServeurDistantRecupererLocal;
        Detail = IsRespected ? string.Empty : _shape.PathClasseurComplet;
    }
}
