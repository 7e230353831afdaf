using System.Collections.Generic;
using System.Linq;
using MyKernel.BI.Execution.Classe;
using MyKernel.Engine.Moteur.Classe;

namespace MyBuilder.Engine.Processus
{
	/// <summary>
	/// Les enregistrements d'un report calculé (CreationTableau.CreerSousTableauAsync, le sous-tableau qu'un report
	/// parent lit) : les enregistrements de chacun de ses tableaux ; l'erreur du calcul est
	/// laissée au récupérateur de valeurs, que l'appelant lit après.
	/// </summary>
	public partial class ProcessusTableau
	{
		internal List<Enregistrement> CreerEnregistrements(RecuperateurValeurs recuperateur, bool isViderReport, bool isZoneVideDonneAll)
		{
			var retour = CreerSousTableau(isViderReport, recuperateur, false, false, isZoneVideDonneAll);
			recuperateur.RetourErreur = retour.IsOperationReussie ? null : retour.MessageErreur ?? string.Empty;
			recuperateur.RetourWarning = retour.IsOperationReussie ? null : retour.DetailErreur;
			return retour.Retour?.SelectMany(tableau => tableau.GetTousLesEnregistrements()).ToList() ?? new List<Enregistrement>();
		}
	}
}
