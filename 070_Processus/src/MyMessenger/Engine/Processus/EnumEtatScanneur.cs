/*
 * Selects the mode of a workbook scan: server, messenger or export.
 */
namespace MyMessenger.Engine.Processus
{
    public enum EnumEtatScanneur
    {
        ScanneurServeur = 0,
        ScanneurMessenger = 1,
        ScanneurExport = 2
    }
}
