using System.Windows;

namespace GalroVik.RUI.Vue.Fenetres
{

    /// <summary>
    /// constructeur pour des fenetres secondaires plus légères avec une bordure fine et la barre de titre fine
    /// </summary>
    public class MyLightWindow : MyWindow
    {
        public MyLightWindow()
        {
            // Sets a thinner border (1) and title bar (15) than the base window. Height follows
            // the content and the user cannot resize the window.
            _EpaisseurBordure = 1;
            _HauteurTitre = 15;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
        }
    }
}
