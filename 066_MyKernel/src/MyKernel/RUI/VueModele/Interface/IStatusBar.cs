/*
 * Contract exposing a read-write status message string for display.
 */
namespace MyKernel.RUI.VueModele.Interface;

public interface IStatusBar
{
    string StatusMessage { get; set; }
}
