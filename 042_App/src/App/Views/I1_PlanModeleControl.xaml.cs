/*
 * Lays out a DevExpress diagram of analysis containers as a grid of columns and rows, taking over
 * the control's own layout. When the control asks for a custom layout, each container whose data
 * context is an AnalyseItemsVM first has its child items placed inside it and is resized to fit
 * them. Then the top-level containers are placed from per-column widths and per-row heights. The
 * resulting list is kept in listeConteneurs, and correctionEmplacementDesLiens fills
 * ecartsParNiveau from it. The expander handlers read both fields to shift containers lower in the
 * same column, so they do nothing until a layout pass has run.
 */
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.InteractiveLayout;
using DevExpress.Diagram.Core.Native;
using DevExpress.Xpf.Diagram;
using MyData.RUI.VueModele;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.Vue.Composants;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace App.Views
{
    /// <summary>
    /// Modèle du plan
    /// </summary>
    internal sealed partial class DiagramLayoutWindow : MyRibbonWindow
    {
        /// <summary>
        /// Liste des conteneurs positionnés dans le modèle
        /// </summary>
        private List<DiagramContainer>? listeConteneurs;

        /// <summary>
        /// Écart vertical entre les étapes par niveau
        /// </summary>
        private List<double>? ecartsParNiveau;

        /// <summary>
        /// Élément actuellement modifié
        /// </summary>
        private readonly MyKernel.BI.BI.Interface.IElementObsolete elementModifie;

        /// <summary>
        /// le changement n'en est pas un
        /// </summary>
        private readonly bool pasChangement;

        /// <summary>
        /// Constructeur
        /// </summary>
        public DiagramLayoutWindow(DiagramViewModel oModele, MyKernel.BI.BI.Interface.IElementObsolete élément, bool pasChangement)
        {
            // DataContext is assigned before InitializeComponent, and GetModele casts it back, so
            // it must stay a DiagramViewModel.
            DataContext = oModele;
            this.elementModifie = élément;
            this.pasChangement = pasChangement;
            InitializeComponent();
        }

        /// <summary>
        /// Pour conservé la taille dans le fichier Json
        /// </summary>
        public override string NomUniquePourSizeForm
        {
            get
            {
                // Key under which the window size is stored; it must stay unique among windows.
                return "PlanPersonnalisée";
            }
        }

        /// <summary>
        /// Modèle
        /// </summary>
        private DiagramViewModel GetModele()
        {
            // Throws InvalidCastException if DataContext has been replaced by another type.
            return (DiagramViewModel)this.DataContext;
        }

        /// <summary>
        /// Pour initier le plan
        /// </summary>
        /// <param name="e"></param>
        protected override void OnContentRendered(EventArgs e)
        {
            // Runs after the first render, so the element to edit is selected and focused once the
            // diagram exists.
            GetModele().SelectionnerEtOuvrirArboEtMettreFocus(elementModifie, pasChangement, true);
        }

        /// <summary>
        /// Pour que les Etapes d'un même niveau aient la même taille
        /// et évitent qu'un Container chevauche un autre
        /// </summary>
        private void DiagramControl_CustomLayoutItems(object sender, DiagramCustomLayoutItemsEventArgs e)
        {
            // ToList takes a snapshot of the group containers before any child is moved.
            foreach (DiagramContainer dc in e.Items.OfType<DiagramContainer>().Where(item => item.DataContext is AnalyseItemsVM).ToList())
            {
                AnalyseItemsVM le = (AnalyseItemsVM)dc.DataContext;
                if (le.GetItems().Count > 0)
                {
                    // Finds the diagram container of each child by Equals on its DataContext;
                    // First throws if a child has no container.
                    List<DiagramContainer> listTilDiag = le.GetItems().Select(analyseItem => e.Items.OfType<DiagramContainer>().First(item => analyseItem.Equals(item.DataContext))).ToList();
                    Dictionary<int, double> width_NiveauPosition = LargeursParNiveau(listTilDiag);
                    // maxLargeur is the highest column index, not a width.
                    int maxLargeur = width_NiveauPosition.Max(kvp => kvp.Key);
                    double largeurPADX = PositionDebutBaseContainerPosX(maxLargeur, width_NiveauPosition);
                    // The width is a 16 margin on each side, plus a 32 gap per column index, plus
                    // the widest width of every column. Example: widths {0:100, 1:80} give
                    // 16+32+16+180 = 244.
                    dc.Width = 16 + 32 * maxLargeur + 16 + largeurPADX;
                    // A margin of 16 per child is used inside group containers.
                    Dictionary<int, double> height_ConteneurPosition = HauteursParNiveau(maxLargeur, listTilDiag, 16);
                    foreach (AnalyseItem ilc in le.GetItems())
                    {
                        DiagramItem diagramItem = e.Items.First(item => item.DataContext == ilc);
                        // Only items already measured and arranged are moved; the others keep
                        // their current place.
                        if (diagramItem.IsArrangeValid && diagramItem.IsMeasureValid)
                        {
                            // x is 16, plus the widths of the earlier columns, plus 32 per column
                            // index. Example: column 1 with column 0 at 100 gives 16+100+32 = 148.
                            // Column 0 gives 16, because the sum over index -1 is 0.
                            double posXConteneur = 16 + PositionDebutBaseContainerPosX(ilc.GetColonne() - 1, width_NiveauPosition) + 32 * ilc.GetColonne();
                            // The cast throws if the child item is not a DiagramContainer.
                            double posYConteneur = PositionDebutBaseContainerPosY(height_ConteneurPosition, (DiagramContainer)diagramItem);
                            Point pointMoveItems = new(posXConteneur, posYConteneur);
                            Size sizeItems = diagramItem.Bounds().Size;
                            Rect_Angle rect_Angle = new(new Rect(pointMoveItems, sizeItems), 0);
                            // Moves the child into dc as its parent, at the computed rectangle
                            // with no rotation.
                            SelectionActions.ExecuteDoMoveItems(DiagramControl, new ItemMoveInfo[] {
                                ItemMoveInfo.Move(diagramItem, dc, rect_Angle, null)
                            }, false, null, true, null, null, false, null);

                            // Forces a layout pass after each single move instead of once at the
                            // end.
                            DiagramControl.UpdateLayout();
                        }
                    }
                }
            }

            // Pour les items non conteneurs lorsque la vue est en mode compacte
            IEnumerable<DiagramContainer> conteneursGroupes = e.Items.OfType<DiagramContainer>().Where(item =>
               item.DataContext is AnalyseItemsVM && this.GetModele().IsAfficherChamps);

            // Containers that are not groups are always included, while group containers join only
            // when IsAfficherChamps is true.
            IEnumerable<DiagramContainer> autresConteneurs = e.Items.OfType<DiagramContainer>().Where(item =>
           !(item.DataContext is AnalyseItemsVM));

            List<DiagramContainer> conteneurs = conteneursGroupes.Concat(autresConteneurs).ToList();

            if (conteneurs.Count > 0)
            {
                Dictionary<int, double> width_NiveauPosition = LargeursParNiveau(conteneurs); // key = niveau, value = largeur maximale des containers de ce niveau
                // The margin per container is 40 when fields are shown and 16 otherwise.
                Dictionary<int, double> height_ConteneurPosition = HauteursParNiveau(width_NiveauPosition.Max(kvp => kvp.Key), conteneurs, GetModele().IsAfficherChamps ? 40 : 16);
                foreach (DiagramContainer item in conteneurs)
                {
                    ItemAnalyseBaseVM ip = (ItemAnalyseBaseVM)item.DataContext;
                    // x is the widths of the earlier columns plus 40 per column index. Example:
                    // widths {0:120, 1:90}, column 1 gives 120+40 = 160, and column 0 gives 0.
                    double posXConteneur = PositionDebutBaseContainerPosX(ip.GetColonne() - 1, width_NiveauPosition) + 40 * ip.GetColonne();
                    double posYConteneur = PositionDebutBaseContainerPosY(height_ConteneurPosition, item);

                    Point point = new(posXConteneur, posYConteneur);
                    item.Position = point;
                    // Plain containers take the widest width of their column so each column lines
                    // up; group containers keep the width set above.
                    if (!(ip is AnalyseItemsVM))
                    {
                        item.Width = width_NiveauPosition[ip.GetColonne()];
                    }
                }
                // The list is kept only when containers exist; otherwise the previous list
                // remains.
                listeConteneurs = conteneurs;
            }

            // Must run after listeConteneurs is assigned, because it reads that list.
            correctionEmplacementDesLiens();
            // Connectors are brought forward so they draw above the containers.
            ArrangeActions.BringItemsForward(DiagramControl, e.Connectors);
            // Marks the layout as done so the control does not apply its own.
            e.Handled = true;
        }

        /// <summary>
        /// Renvoie les hauteurs par tranche de niveau
        /// en fonction de la valeur la plus grande
        /// </summary>
        private static Dictionary<int, double> HauteursParNiveau(int auPlusGrandNiveau, IReadOnlyCollection<DiagramContainer> icLTilDiagram, double perMarge)
        {
            // Holds the largest total height over all columns, margins included.
            double recuperationMaxValue = 0;

            for (int i = 0; i <= auPlusGrandNiveau; i++)
            {
                List<DiagramContainer> containerByNivaeau = icLTilDiagram.Where(item => item.DataContext is ItemAnalyseBaseVM ip && ip.GetColonne() == i).ToList();
                // The total is the sum of ActualHeight plus perMarge per container, minus 1.
                // Example: heights 50 and 70 with margin 16 give 120+32-1 = 151.
                double cumuleHauteurContainerParNiveau = containerByNivaeau.Sum(item => item.ActualHeight) + perMarge * containerByNivaeau.Count - 1;
                if (cumuleHauteurContainerParNiveau > recuperationMaxValue)
                    recuperationMaxValue = cumuleHauteurContainerParNiveau;
            }

            Dictionary<int, double> retour = [];
            for (int i = 0; i <= auPlusGrandNiveau; i++)
            {
                int icLTilDiagramCount = icLTilDiagram.Where(item => item.DataContext is ItemAnalyseBaseVM ip && ip.GetColonne() == i).ToList().Count;
                // Each column's row slot is the largest total divided by that column's count, so
                // sparser columns get taller slots and all columns span the same height. A column
                // with no containers yields infinity, or NaN when the maximum is 0.
                double division = recuperationMaxValue / icLTilDiagramCount;
                retour.Add(i, division);
            }

            return retour;
        }

        /// <summary>
        /// Récupère la hauteur du niveau suivant(s) - le plus important
        /// </summary>
        private double PositionDebutBaseContainerPosY(Dictionary<int, double> hautNiveauPosition, DiagramContainer conteneur)
        {
            // The cast throws if the container's DataContext is not an ItemAnalyseBaseVM.
            ItemAnalyseBaseVM? item = (ItemAnalyseBaseVM)conteneur.DataContext;
            // Throws KeyNotFoundException if the container's column is missing from the
            // dictionary.
            double hauteur = hautNiveauPosition[item.GetColonne()];
            // y is the slot times the row, plus half the unused slot height to centre the
            // container, plus 4. Example: slot 151, row 1, height 70 gives 151+40.5+4 = 195.5.
            return hauteur * item.GetLigne() + (hauteur - conteneur.ActualHeight) / 2 + 4;
        }

        /// <summary>
        /// Récupère les largeurs par tranche de niveau
        /// </summary>
        private Dictionary<int, double> LargeursParNiveau(List<DiagramContainer> icLTilDiagram)
        {
            // Maps each column index to the largest ActualWidth found in it; containers without an
            // ItemAnalyseBaseVM context are skipped.
            Dictionary<int, double> retour = [];
            foreach (DiagramContainer dc in icLTilDiagram)
            {
                if (dc.DataContext is ItemAnalyseBaseVM item)
                {
                    if (retour.ContainsKey(item.GetColonne()))
                    {
                        if (dc.ActualWidth > retour[item.GetColonne()])
                            retour[item.GetColonne()] = dc.ActualWidth;
                    }
                    else
                        retour.Add(item.GetColonne(), dc.ActualWidth);
                }
            }

            return retour;
        }

        /// <summary>
        /// Récupère la position du niveau suivant(s)
        /// </summary>
        private double PositionDebutBaseContainerPosX(int aNiveau, Dictionary<int, double> largeurNiveauPosition)
        {
            // Sums the widths of columns 0 to aNiveau inclusive, and missing columns add nothing.
            // Callers pass column - 1, so the result is the width of the earlier columns, and -1
            // gives 0.
            double positionPrecedente = 0;
            for (int i = 0; i <= aNiveau; i++)
            {
                double num;
                if (largeurNiveauPosition.TryGetValue(i, out num))
                {
                    positionPrecedente += num;
                }
            }

            return positionPrecedente;
        }

        /// <summary>
        /// Classe les Étapes par niveau et calcule l'écart vertical entre elles
        /// </summary>
        private void correctionEmplacementDesLiens()
        {
            List<List<DiagramContainer>> lListaListDt = new();
            if (listeConteneurs != null)
            {
                // Only ModeleAnalyseVM containers set the highest column, so other containers are
                // never bucketed.
                int iNiveauMax = -1;

                foreach (ModeleAnalyseVM item in listeConteneurs.Select(item => item.DataContext).OfType<ModeleAnalyseVM>())
                {
                    if (item.GetColonne() > iNiveauMax)
                        iNiveauMax = item.GetColonne();
                }

                for (int i = 0; i <= iNiveauMax; i++)
                {
                    lListaListDt.Add([]);
                }

                // Each bucket keeps containers in the order of listeConteneurs, not sorted by row.
                for (int i = 0; i < lListaListDt.Count; i++)
                {
                    foreach (DiagramContainer item in listeConteneurs)
                    {
                        if (item.DataContext is ModeleAnalyseVM l1 && l1.GetColonne() == i)
                        {
                            lListaListDt[i].Add(item);
                        }
                    }
                }
            }

            List<double> hauteurs = new();
            foreach (List<DiagramContainer> lLaListDt in lListaListDt)
            {
                // The gap is the Y difference between the first two containers of the column, and
                // 0 when the column has fewer than two.
                if (lLaListDt.Count > 1)
                {
                    hauteurs.Add(lLaListDt[1].Position.Y - lLaListDt[0].Position.Y);
                }
                else
                    hauteurs.Add(0);
            }

            // Indexed by column, as DeplacerConteneurs reads it.
            ecartsParNiveau = hauteurs;
        }

        /// <summary>
        /// On sélectionne la ou les étapes sélectionnées
        /// </summary>
        private void DiagramControl_SelectionChanged(object sender, DiagramSelectionChangedEventArgs e)
        {
            AnalysisDiagramControl p = (AnalysisDiagramControl)sender;
            // Every selected item must have an ItemAnalyseBaseVM data context or the cast throws.
            this.GetModele().Selectionner(p.SelectedItems.Select(item => (ItemAnalyseBaseVM)item.DataContext));
        }

        /// <summary>
        /// Change Active ToolPan en mode Pan sur DclDiagramme si cliquer sur l'arrière plan
        /// </summary>
        private void DiagramControl_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only a press on the diagram background switches to panning with the left button;
            // presses on items keep normal selection.
            if (e.Source is AnalysisDiagramControl)
            {
                this.DiagramControl.ActiveTool = new PanTool()
                {
                    PanButton = MouseButtonKind.Left
                };
            }
        }

        /// <summary>
        /// Change Active ToolPan en mode None sur DclDiagramme
        /// </summary>
        private void DiagramControl_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Any active tool is cleared on every mouse release.
            this.DiagramControl.ActiveTool = null;
        }

        /// <summary>
        /// Zoom par défaut, envoie la taille à FitToItems
        /// </summary>
        private void DiagramControl_ItemsGenerated(object sender, DiagramItemsGeneratedEventArgs e)
        {
            // Fits the view to the new items first, then the zoom is set to 1.
            this.DiagramControl.FitToItems(e.GeneratedItems);
            ZoomActions.SetZoom(this.DiagramControl, 1);
        }

        /// <summary>
        /// Agrandit les Étapes pour montrer le champ reliée
        /// </summary>
        private void Expander_Expanded(object sender, RoutedEventArgs e)
        {
            Expander expander = (Expander)sender;
            // true pushes the containers below down; the collapse handler passes false to pull
            // them back up.
            DeplacerConteneurs((FrameworkElement)expander, true);
        }

        /// <summary>
        /// Rétrécie les Étapes pour cacher le champ reliée
        /// </summary>
        private void Expander_Collapsed(object sender, RoutedEventArgs e)
        {
            Expander expander = (Expander)sender;
            DeplacerConteneurs((FrameworkElement)expander, false);
        }

        /// <summary>
        /// Bouge les containers situés en dessous de l'étape modifiée dans le même niveau
        /// </summary>
        private void DeplacerConteneurs(FrameworkElement expander, bool isAfficher)
        {
            // Moves happen only when a layout has recorded a gap for this column and that gap is
            // under 250. A single-container column has gap 0 and so qualifies.
            if (expander.DataContext is ModeleAnalyseVM eExpand && ecartsParNiveau != null && ecartsParNiveau.Count > eExpand.GetColonne() && ecartsParNiveau[eExpand.GetColonne()] < 250)
            {
                double hauteurContainer = 0;
                // The shift height depends on the insertion mode; any mode not listed leaves 0, so
                // nothing moves.
                switch (eExpand.Modele.ConfigurationETL.ModeInsertion.Valeur.ModeInsertion)
                {
                    case EnumModeInsertion.Append:
                        hauteurContainer = 41;
                        break;
                    case EnumModeInsertion.Supprimer:
                    case EnumModeInsertion.Update:
                        hauteurContainer = 58;
                        break;
                    case EnumModeInsertion.UpSert:
                        hauteurContainer = 75;
                        break;
                }
                foreach (DiagramContainer item in this.listeConteneurs)
                {
                    // Shifts only later rows of the same column. Example: expanding an UpSert step
                    // moves a row-2 container at Y 300 to 375.
                    if (item.DataContext is ModeleAnalyseVM l1 && l1.GetLigne() > eExpand.GetLigne()
                        && l1.GetColonne() == eExpand.GetColonne())
                        item.Position = new Point(item.Position.X, item.Position.Y + ((isAfficher ? 1 : -1) * hauteurContainer));
                }
            }
        }
    }
}
