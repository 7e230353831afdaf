using MyException.FW.Classe;
using GalroVik.FW.Helper;
using MyTableur.FW.FW.Interface;
using MyTranslation.FW;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace MyTableur.FW.FW.Classe;

/// <summary>
///     Classe de base d'un tableur
/// </summary>
public abstract partial class TableurBase : IDisposable
{
	/// <summary>
	///     Enumêre les plages intersectée par une feuille
	/// </summary>
	/// <param name="avecContenu">Si faux n'énumere que les commentaires sans contenus</param>
	/// <param name="intersectePlageStricte">Si vrai uniquement si la plage d'un commentaire s'il n'est pas inclus complêtement dans la plage</param>
	/// <returns>La liste des plages</returns>
	public IEnumerable<IMyRange?> EnumererIntersectionPlages(IMyRange? plage, bool avecContenu, bool intersectePlageStricte)
	{
		// A null range yields nothing rather than throwing, so callers can pass an unresolved
		// range directly.
		if (plage == null)
		{
			yield break;
		}

		// Test si la plage est une cellule unique
		var avecContenuPourFeuille = avecContenu && !(plage.IsMultiRange || plage.GetNbColonne() != 1 || plage.GetNbLigne() != 1);

		// Only a single-cell, single-area range gets its own comment checked first; any other
		// range is matched only through the sheet's comments below.
		if (avecContenuPourFeuille)
		{
			if (!string.IsNullOrEmpty(plage.Commentaire) && this.IsCommentaireTelbeZa(plage))
			{
				yield return plage;
			}
		}

		// lance l'énumération pour tous les commentaires de cellules
		foreach (var tuple in this.InterneEnumererCommentaires(plage.NomFeuille))
		{
			if (!this.IsCommentaireTelbeZa(tuple.Item1))
			{
				continue;
			}

			// Cancellation is checked per comment, after the cheap report-comment filter, so a
			// stop request ends the enumeration without error.
			if (_cancellationToken.IsCancellationRequested)
			{
				yield break;
			}

			if (!RetourAvecErreurHelper.TryGetRetour<IReportDeTableur>(this.GetCommentaire(tuple.Item1), out var config))
			{
				continue;
			}

			// A simple config covers only its own cell, so its area is the comment cell itself and
			// no range needs computing.
			var isConfigSimple = config.DecalageColonne == 0 && config.DecalageLigne == 0 && config.NombreColonne == 1 && config.NombreLigne == 1 && config.DecalageTitre == 0;

			var plageComment = tuple.Item1;
			if (!isConfigSimple)
			{
				// Widens the area to the report's full block: for 3 columns, 2 rows, title offset
				// 1, column offset 2 and row offset 4, the area is 3 wide and 3 tall, starting 2
				// columns left and 5 rows above the comment cell.
				plageComment = this.GetRange(plageComment, config.NombreColonne, config.NombreLigne + config.DecalageTitre, -config.DecalageColonne, -config.DecalageLigne - config.DecalageTitre);
			}

			if (avecContenuPourFeuille)
			{
				// Simple configs are skipped here because the cell itself was already returned
				// above, which avoids a duplicate.
				if (isConfigSimple || !this.IsIntersecte(plage, plageComment, false, false))
				{
					continue;
				}

				yield return tuple.Item1;
			}
			else
			{
				// Outside the single-cell case the intersection test is called with its first flag
				// set to the strict-intersection parameter.
				if (!this.IsIntersecte(plage, plageComment, intersectePlageStricte, false))
				{
					continue;
				}

				yield return tuple.Item1;
			}
		}
	}
}
