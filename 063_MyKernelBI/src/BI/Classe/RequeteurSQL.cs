/*
 * Streams rows from the open reader as a lazy sequence, one result per row holding either the
 * row's values or the errors met while reading it. Each pass checks the shared execution state:
 * cancel triggers _cancellationTokenSource and stops, while pause sleeps 100 ms without reading.
 * Masked slot indexes get null while the reader's columns fill the other slots in order. Two
 * nested finally blocks finish the read and then switch processing to synchronous close mode,
 * whether the sequence ends or is disposed early.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MyException.FW.Classe;
using MyException.FW.Extension;
using MyException.FW.Helper;
using GalroVik.FW.MyEnum;
using GalroVik.FW.Diagnostics;
using GalroVik.FW.Helper;
using GalroVik.FW.Interface;
using MyTranslation.FW;
using MyDatabase.Interface;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Execution.Classe;

namespace MyKernel.BI.BI.Classe
{
	public sealed partial class RequeteurSQL
	{
		#region Methodes Fonctions

		public IEnumerable<RetourAvecListErreur<Enregistrement>> LireAvecRetourLigne(BddReadOnly pBdd, ICollection<EnumColonneBddTypeAttribut>? pListetAttribut, bool pIsAvecEnumeration, CancellationTokenSource pCancellationTokenSource, IEvantsCanal pEvenement)
		{
			try
			{
				var isArretAdOrigine = false;

				ChronometreManager.Lancer(this, nameof(LireAvecRetourLigne));

				try
				{
					var isEnCoursLire = true;

					// maLigne is used only to build the 1-based row number in column error
					// messages.
					for (int maLigne = 0; isEnCoursLire; maLigne++)
					{
						if (_executionEtat == EnumEtatExecution.Annuler)
						{
							_cancellationTokenSource.Cancel();
							break;
						}

						isEnCoursLire = true;

						if (_executionEtat == EnumEtatExecution.Pause)
						{
							Thread.Sleep(100);
							continue;
						}

						RetourAvecListErreur<Enregistrement>? maLecture = null;

						try
						{
							isEnCoursLire = _reader.Read();
						}
						catch (Exception ex)
						{
							Journal.EcrireException(ex);
							maLecture = new RetourAvecListErreur<Enregistrement>(ex);
							// A failed Read yields one error result, and the provider decides here
							// whether this exception must stop reading.
							isArretAdOrigine = _fournisseur.VerifierException(ex);
						}

						if (maLecture != null)
						{
							yield return maLecture;

							// After an error, reading continues only if no stop was requested, the
							// provider did not flag the error and the reader is still open.
							if (_isArretDemande || isArretAdOrigine || _reader.IsClosed)
								isEnCoursLire = false;

							continue;
						}

						if (!isEnCoursLire)
							continue;

						// Width is reader columns plus masked slots: 3 reader columns with mask
						// {1} gives 4 slots, slot 1 stays null and reader columns 0, 1, 2 land in
						// slots 0, 2, 3.
						var mesValeurs = new object?[_reader.FieldCount + _listeColonneMasque.Count];
						var monRetourLigne = new RetourAvecListErreur<Enregistrement>(new Enregistrement());
						// Reader column index, advanced only on unmasked slots.
						var maColonneEnCours = 0;

						for (int maColonne = 0; maColonne < mesValeurs.Length; maColonne++)
						{
							if (_listeColonneMasque.Contains(maColonne))
							{
								mesValeurs[maColonne] = null;
								continue;
							}

							try
							{
								mesValeurs[maColonne] = _fournisseur.GetValeur(_reader, maColonneEnCours);
							}
							catch (Exception ex)
							{
								EnumLogHelper.Ecrire(EnumJournalDiagnostic.ActionBase, () => $"Avertissement : lecture requeteru en erreur raison : {ex}");
								// A failing column leaves its slot null and adds a non-fatal error
								// naming the 1-based row and column, and the row is still yielded.
								monRetourLigne.Add(new RetourAvecErreur(false, string.Concat(string.Format(Traduction.rs_LigneXColonneY, maLigne + 1, maColonneEnCours + 1), ExceptionHelper.GetMessage(ex, false))));
							}

							maColonneEnCours++;
						}

						monRetourLigne.Retour.SetTableau(mesValeurs);

						yield return monRetourLigne;
					}
				}
				finally
				{
					_parametresTraitement.FinaliserLecture();
				}
			}
			finally
			{
				_parametresTraitement.PasserEnModeFermeSynchrone();
			}
		}

		#endregion
	}
}
