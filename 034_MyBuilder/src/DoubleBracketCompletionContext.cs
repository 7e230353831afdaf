using System.Collections.Generic;
using System.Linq;
using ICSharpCode.AvalonEdit.CodeCompletion;
using MyKernel.RUI.VueModele;

// Classe de complétion instanciée avec les données de gestion de l'autocompletion 
internal sealed class DoubleBracketCompletionContext : CompletionContextuelBase
{
	private readonly List<ICompletionData> _ListAutoCompletionData;

	public DoubleBracketCompletionContext(List<ICompletionData> list)
	{
		_ListAutoCompletionData = list;
	}

	/// <summary>
	/// Returns true when the word being typed right before indexChar is directly preceded by "[[".
	/// Example: for "[[ab" with indexChar 4, the scan stops at 1, text[0] is '[', so DebutChaine is
	/// 0 and FinChaine is 4.
	/// </summary>
	public override bool IsCasDeCompletion(string text, int indexChar)
	{
		int indexChaine = -1;

		// Walks back over letters and digits. If all of them are letters or digits, indexChaine
		// stays -1 and no completion is offered.
		for (int i = indexChar - 1; i >= 0; i--)
		{
			if (!char.IsLetterOrDigit(text[i]))
			{
				indexChaine = i;
				break;
			}
		}

		// si le caractère précédent est égal à '[' on est dans le cas de l'autocompletion pour la balise champ
		if (indexChaine > 0 && text[indexChaine] == '[' && text[indexChaine - 1] == '[')
		{
			DebutChaine = indexChaine - 1;
			FinChaine = indexChar;
			return true;
		}

		return false;
	}

	/// <summary>
	/// An empty filter returns the shared list itself, not a copy. Otherwise string.Contains
	/// matches ordinally, so case counts.
	/// </summary>
	public override List<ICompletionData> GetCompletionDatas(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return _ListAutoCompletionData;
		}

		return _ListAutoCompletionData.Where(p => p.Text.Contains(text)).ToList();
	}
}
