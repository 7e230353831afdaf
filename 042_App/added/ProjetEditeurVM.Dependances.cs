using App.Views;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;

/// <summary>
/// The dependencies' tree: the selected node's connection editor, as nodeMap keeps one for each node.
/// </summary>
internal sealed partial class ProjetEditeurVM
{
	public ConnexionEditorVM ConnexionEditorSelectionne =>
		_SelecteurDependance.SelectedItem is NommableValeurArbreVM<ItemProjetBase> noeud && nodeMap.TryGetValue(noeud, out ConnexionEditorVM editeur) ? editeur : null;

	private void OnSelectedDependanceChanged(object sender, SelectionEventArgs e) => OnPropertyChanged(nameof(ConnexionEditorSelectionne));
}
