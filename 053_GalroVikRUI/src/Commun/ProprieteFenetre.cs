/*
 * Saves and restores a window's maximized state, size and position. The constructor copies these
 * values from a window, and Save writes them as an XML file in a per-user app data folder. Load
 * reads that file back and returns null if the file is missing, unreadable or places the window
 * off every screen. ApplyTo or ApplySizeTo then puts the values back on a window. KeepOnScreen is
 * independent of the stored values and fits a window to the screen under the mouse.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Forms;
using System.Xml.Linq;
using MyFile.Data.Helper;
using GalroVik.FW.Helper;
using GalroVik.RUI.Vue.Fenetres;

namespace GalroVik.RUI.Commun;

///<summary>
/// Gère le chargement et la sauvegarde des propriétés d'une fenêtre
///</summary>
[DataContract(Name = "WindowProperties")]
public sealed class ProprieteFenetre
{

  ///<summary>
  /// Indique si la fenêtre est maximisée
  ///</summary>
  [DataMember(Name = "IsMaximized")]
  private bool m_isMaxized;

  ///<summary>
  /// Hauteur de la fenêtre
  ///</summary>
  [DataMember(Name = "Height")]
  private double m_height;

  ///<summary>
  /// Largeur de la fenêtre
  ///</summary>
  [DataMember(Name = "Width")]
  private double m_width;

  ///<summary>
  /// Position horizontale de la fenêtre
  ///</summary>
  [DataMember(Name = "X")]
  private double m_x;

  ///<summary>
  /// Position verticale de la fenêtre
  ///</summary>
  [DataMember(Name = "Y")]
  private double m_y;

  ///<summary>
  /// Constructeur pour la classe ProprieteFenetre
  ///</summary>
  public ProprieteFenetre()
  {
  }

  ///<summary>
  /// Constructeur pour la classe ProprieteFenetre
  ///</summary>
  public ProprieteFenetre(IMyWindow window)
  {
    // Position and size are recorded even when the window is maximized, so they hold whatever the
    // window reports at that moment.
    m_isMaxized = window.WindowState == WindowState.Maximized;
    m_x = window.Left;
    m_y = window.Top;
    m_height = window.Height;
    m_width = window.Width;
  }

  internal void ApplyTo(IMyWindow window)
  {
    // Manual placement makes the window use the Left and Top set below instead of positioning
    // itself.
    window.WindowStartupLocation = WindowStartupLocation.Manual;
    // A maximized window gets no stored size or position.
    if (m_isMaxized)
    {
      window.WindowState = WindowState.Maximized;
    }
    else
    {
      window.WindowState = WindowState.Normal;
      window.Height = m_height;
      window.Width = m_width;
      window.Left = m_x;
      window.Top = m_y;
    }
  }

  /// <summary>
  /// Same as ApplyTo, but the startup location and position are left untouched, so only state and
  /// size are restored.
  /// </summary>
  internal void ApplySizeTo(IMyWindow window)
  {
    if (m_isMaxized)
    {
      window.WindowState = WindowState.Maximized;
    }
    else
    {
      window.WindowState = WindowState.Normal;
      window.Height = m_height;
      window.Width = m_width;
    }
  }

  internal static void KeepOnScreen(Window window)
  {
    // The working area comes from the screen under the mouse cursor, not from the screen holding
    // the window.
    Screen currentScreen = Screen.FromPoint(System.Windows.Forms.Control.MousePosition);

    bool siCentrer = false;
    // With a 1040-high working area, a 1200-high window drops to MinHeight and is then centered.
    if (window.Height > currentScreen.WorkingArea.Height)
    {
      window.Height = window.MinHeight;
      siCentrer = true;
    }

    if (window.Width > currentScreen.WorkingArea.Width)
    {
      window.Width = window.MinWidth;
      siCentrer = true;
    }

    // A NaN Top or Left means no position has been set, so the window is centered as well.
    if (siCentrer || double.IsNaN(window.Top) || double.IsNaN(window.Left))
    {
      // Adding the working area's Left keeps the result on non-primary screens. For a 1920-wide
      // area starting at 0 and an 800-wide window, Left = (1920 - 800) / 2 + 0 = 560.
      window.Left = ((currentScreen.WorkingArea.Width - window.Width) / 2) + currentScreen.WorkingArea.Left;
      window.Top = ((currentScreen.WorkingArea.Height - window.Height) / 2) + currentScreen.WorkingArea.Top;
    }
  }

  internal static ProprieteFenetre Load(string nomFenetre)
  {
    try
    {
      // This is the same folder and file name pattern that Save writes, keyed by the window name
      // passed in.
      string dataFilePath = PathHelper.Combiner(AppDataHelper.GetCheminAppDataUserRacine(), "PropriètesFenetre", nomFenetre) + ".xml";
      if (!FileHelper.IsFichierExiste(dataFilePath))
      {
        return null;
      }

      var proprieteFenetre = new ProprieteFenetre();
      XDocument xDocument = XDocument.Load(dataFilePath);
      if (xDocument.Root is null)
      {
        return null;
      }

      // Each element is optional, and a missing one keeps its default of false or 0. Malformed
      // text makes Parse throw, which the catch below turns into null.
      XElement element = xDocument.Root.Element("MaximizedWindow");
      if (element is not null)
      {
        proprieteFenetre.m_isMaxized = bool.Parse(element.Value);
      }

      element = xDocument.Root.Element("Height");
      if (element is not null)
      {
        proprieteFenetre.m_height = double.Parse(element.Value, CultureInfo.InvariantCulture);
      }

      element = xDocument.Root.Element("Width");
      if (element is not null)
      {
        proprieteFenetre.m_width = double.Parse(element.Value, CultureInfo.InvariantCulture);
      }

      element = xDocument.Root.Element("X");
      if (element is not null)
      {
        proprieteFenetre.m_x = double.Parse(element.Value, CultureInfo.InvariantCulture);
      }

      element = xDocument.Root.Element("Y");
      if (element is not null)
      {
        proprieteFenetre.m_y = double.Parse(element.Value, CultureInfo.InvariantCulture);
      }

      // Values that would show the window off every screen are discarded and treated like a
      // missing file.
      return proprieteFenetre.VerifierProprieteFenetre() ? proprieteFenetre : null;
    }
    catch (Exception ex)
    {
      // Every failure is logged and reported as null, so callers only have to handle a single
      // case.
      Journal.EcrireException(ex, null);
      return null;
    }
  }

  private bool VerifierProprieteFenetre()
  {
    // A strip 30 pixels high, as wide as the window, at the stored top-left corner must fit
    // entirely within one screen's working area. Casting to int truncates the fractions.
    Rectangle rectangle = new Rectangle((int)m_x, (int)m_y, (int)m_width, 30);
    return Screen.AllScreens.Any(screen => screen.WorkingArea.Contains(rectangle));
  }

  internal void Save(IMyWindow window)
  {
    try
    {
      string directoryPath = PathHelper.Combiner(AppDataHelper.GetCheminAppDataUserRacine(), "PropriètesFenetre");
      // The folder is created on first save.
      if (!DirectoryHelper.IsDossierExiste(directoryPath))
      {
        DirectoryHelper.CreerDossier(directoryPath);
      }
      // The file is named after NomUniquePourSizeForm, so Load must receive that same name to find
      // it.
      string dataFilePath = PathHelper.Combiner(directoryPath, window.NomUniquePourSizeForm) + ".xml";
      if (FileHelper.IsFichierExiste(dataFilePath))
      {
        // An existing file is deleted and rewritten in full.
        FileHelper.SupprimerFichier(dataFilePath);
      }

      using (StreamWriter writer = new StreamWriter(dataFilePath))
      {
        // Load reads only the root's child elements, so the root's name does not affect reading.
        // The invariant culture keeps the decimal separator the same as the one Load parses.
        XElement eltDocumentSettings = new XElement("PropriètesFenetre");
        eltDocumentSettings.Add(new XElement("MaximizedWindow") { Value = m_isMaxized.ToString() });
        eltDocumentSettings.Add(new XElement("Height") { Value = m_height.ToString(CultureInfo.InvariantCulture) });
        eltDocumentSettings.Add(new XElement("Width") { Value = m_width.ToString(CultureInfo.InvariantCulture) });
        eltDocumentSettings.Add(new XElement("X") { Value = m_x.ToString(CultureInfo.InvariantCulture) });
        eltDocumentSettings.Add(new XElement("Y") { Value = m_y.ToString(CultureInfo.InvariantCulture) });
        writer.WriteLine(eltDocumentSettings);
      }
    }
    catch (Exception exception)
    {
      // Errors are logged and then swallowed, so a failed save never interrupts the caller.
      Journal.EcrireException(exception, null);
    }
  }
}
