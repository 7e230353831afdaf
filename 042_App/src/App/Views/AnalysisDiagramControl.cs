using System.Collections.Generic;

namespace App.Views {
    /// <summary>
    /// Control de diagramme
    /// </summary>
    internal sealed partial class AnalysisDiagramControl : DevExpress.Xpf.Diagram.DiagramControl {
        #region Constructeur

        /// <summary>
        /// Constructeur
        /// </summary>
        public AnalysisDiagramControl() : base() {
        }

        #endregion

        #region Redefinition

        /// <summary>
        /// Créer le context tool bar
        /// </summary>
        /// <returns></returns>
        protected override IEnumerable<DevExpress.Xpf.Bars.IBarManagerControllerAction> CreateContextToolBar() {
            // Returns an empty list so the diagram shows no context toolbar; the base builds its
            // own actions otherwise.
            return new List<DevExpress.Xpf.Bars.IBarManagerControllerAction>();
        }

        #endregion
    }
}
