using System.Windows;
using System.Windows.Threading;

namespace MyData.RUI.VueModele
{
    /// <summary>
    /// The model's diagram: the tables' boxes and the joins drawn between their fields. After a table is added or
    /// removed the diagram is let redraw before the next step; the joins' links are drawn again after their tables
    /// change.
    /// </summary>
    public partial class ConstructionModeleVM
    {
        private DessinConstructionModele _Dessin;

        public DessinConstructionModele Dessin => _Dessin ??= new DessinConstructionModele(this);
    }

    public sealed class DessinConstructionModele
    {
        private readonly ConstructionModeleVM _ConstructionModele;

        internal DessinConstructionModele(ConstructionModeleVM constructionModele)
        {
            _ConstructionModele = constructionModele;
        }

        /// <summary>Lets the diagram render the tables' change before returning.</summary>
        public void AttendreRafraichir()
            => Application.Current?.Dispatcher.Invoke(() => { }, DispatcherPriority.Render);

        /// <summary>The joins' links are drawn again; with isTout the whole diagram, its joins included.</summary>
        public void EffectuerOperationMiseAJourDesConnections(bool isTout)
        {
            if (isTout)
            {
                _ConstructionModele.Actualiser(true);
            }
            else
            {
                _ConstructionModele.ActualiserJointures();
            }
        }
    }
}
