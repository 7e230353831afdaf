/*
 * Wraps one attribute value for display and supplies a command that removes this wrapper from its
 * owning item's Valeurs list. The command is created on first access and reused after that.
 */
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Classe.LdT.Condition;
using MyKernel.FW.Classe.Structure.Collection;
using MyKernel.RUI.Contexte;
using MyKernel.RUI.Controle.Controle.SelecteurAttributValeur;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;
using MyCore.FW.Helper;

namespace Dialogs;

internal sealed class DeletableValueItem : VueModeleBase
{
	internal DeletableValueItem(AttributeItemVM owner, ValeurAttribut valeurAttribut)
	{
		this.owner = owner;
		valeur = valeurAttribut;
	}

	public ValeurAttribut Valeur => valeur;

	public System.Windows.Input.ICommand SupprimerValeurCommand
	{
		get
		{
			return supprimerValeurCommand ?? (supprimerValeurCommand = new DelegateCommand(SupprimerValeur));
		}
	}

	private readonly AttributeItemVM owner;
	private readonly ValeurAttribut valeur;
	private System.Windows.Input.ICommand supprimerValeurCommand;

	private void SupprimerValeur()
	{
		// The wrapper itself is removed, not the underlying ValeurAttribut.
		owner.Valeurs.Remove(this);
		owner.bpe();
	}
}
