/*
 * Window-like contract exposing a unique name, startup location, resize mode, state, position,
 * size and WindowChrome, so code can read or set a window's geometry without its concrete type.
 */
using System.Windows;

namespace GalroVik.RUI.Vue.Fenetres
{
  public interface IMyWindow
  {
    string NomUniquePourSizeForm { get; }
    WindowStartupLocation WindowStartupLocation { get; set; }
    ResizeMode ResizeMode { get; }
    WindowState WindowState { get; set; }

    double Left { get; set; }
    double Top { get; set; }
    double Height { get; set; }
    double Width { get; set; }
    System.Windows.Shell.WindowChrome MyWindowChrome { get; }
  }
}
