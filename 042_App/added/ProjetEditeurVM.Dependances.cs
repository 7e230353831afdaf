using System.Linq;
using App.Views;
using GalroVik.FW.Interface;
using MyData.RUI.VueModele;
using MyData.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;

/// <summary>
/// The dependencies' tree: each database connection of the project has a node and its editor (nodeMap), so that the
/// options' history holds the connections' edits; the selected node's editor is shown.
/// </summary>
internal sealed partial class ProjetEditeurVM
{
	public ConnexionEditorVM ConnexionEditorSelectionne =>
		_SelecteurDependance.SelectedItem is NommableValeurArbreVM<ItemProjetBase> noeud && nodeMap.TryGetValue(noeud, out ConnexionEditorVM editeur) ? editeur : null;

	private void OnSelectedDependanceChanged(object sender, SelectionEventArgs e) => OnPropertyChanged(nameof(ConnexionEditorSelectionne));

	/// <summary>
	/// A node and an editor on the project's history for each connection that holds a database.
	/// </summary>
	private void ChargerProprietesClasseur()
	{
		foreach (ConnexionItemVM connexion in ItemProjetHelper2.EnumererItems(_ProjetDataDC.Liste).OfType<ConnexionItemVM>()
			         .Where(c => c.ObjetBinded is ConnexionBaseDeDonnee { BaseDeDonnees.Count: > 0 }))
		{
			IDossierVM<Dossier> dossier = ((IMyComposite<IItemProjetVM, IDossierVM<Dossier>, MyObservableItemProjetCollection>)connexion).Parent;
			nodeMap.Add(new NommableValeurArbreVM<ItemProjetBase>(connexion.ObjetBinded, item => item.Nom, _SelecteurDependance),
				new ConnexionEditorVM(false, connexion, dossier, connexion, _UndoRedoManager, _ProjetDataDC));
		}
	}
}
