using System;
using System.Collections.Generic;
using System.Linq;

using MyFile.Data.Helper;

using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Service.Streaming;

using MyData.BI.Classe;
using MyData.BI.Helper;

using MyException.FW.Classe;
using MyException.FW.Interface;
using MyException.FW.Resource;

using MyCore.FW.Helper;

using MyTranslation.FW.Interface;

using MyTranslation.FW.MyEnum;

namespace MyData.BI.Persistance.Classe
{
	public partial class PersistanceMySystemClientLectureEcriture : PersistanceMySystemClientProgramation
	{
		#region Methodes Sauvegarder Projet et Modele

		#region Méthodes privées sauvegarder projet

#if NOYAU_AUTRE_VERSION
		private RetourAvecErreur MergeTableCorrespondances(ProjetData projet, IReadOnlyList<ItemProjetBase> listeAllItemProjet, IEnumerable<TableCorrespondance> listeTableCorrespondanceAEnregistrer)
		{
			foreach (TableCorrespondance tableCorrespondance in listeTableCorrespondanceAEnregistrer)
			{
				TableCorrespondance tableCorrespondanceExistant = projet.ReadOnlyTablesCorrespondance.GetByNomOrDefault(tableCorrespondance.Nom);

				if (tableCorrespondanceExistant != null)
				{
					// When a table with the same name already exists under another identifier,
					// formulas in every model still use the incoming identifier; they are
					// rewritten to the existing one so the merged table keeps the identifier
					// already referenced in the project.
					if (tableCorrespondanceExistant.Identifiant != tableCorrespondance.Identifiant)
					{
						string nomChampSource = tableCorrespondance.Identifiant;
						string nomChampDestination = tableCorrespondanceExistant.Identifiant;

						foreach (Modele modele in listeAllItemProjet.EnumererArbreModele())
						{
							foreach (Champ champ in modele.ChampDestinations.EnumererArbreChamp().OfType<Champ>())
							{
								// The replacement is a case-insensitive text substitution over the
								// original formula, so any other text that contains the old
								// identifier is rewritten as well.
								string texteFormule = champ.TexteFormule.TexteOrigine.Remplacer(nomChampSource, nomChampDestination, StringComparison.OrdinalIgnoreCase);
								champ.TexteFormule.SetTexte(texteFormule, champ.TexteFormule.Langue, modele);
							}

							// Where and having filters hold formula text of their own and need the
							// same rewrite as fields.
							foreach (Filtre filtre in modele.FiltreWhere.Enumerer().OfType<Filtre>())
							{
								string texteFormuleTelbeZa = filtre.TexteFormuleTelbeZa.TexteOrigine.Remplacer(nomChampSource, nomChampDestination, StringComparison.OrdinalIgnoreCase);
								filtre.TexteFormuleTelbeZa.SetTexte(texteFormuleTelbeZa, filtre.TexteFormuleTelbeZa.Langue, modele);
							}

							foreach (Filtre filtre in modele.FiltreHaving.Enumerer().OfType<Filtre>())
							{
								string texteFormuleTelbeZa = filtre.TexteFormuleTelbeZa.TexteOrigine.Remplacer(nomChampSource, nomChampDestination, StringComparison.OrdinalIgnoreCase);
								filtre.TexteFormuleTelbeZa.SetTexte(texteFormuleTelbeZa, filtre.TexteFormuleTelbeZa.Langue, modele);
							}
						}

						// The incoming table takes the existing identifier only after all formulas
						// are rewritten, because the rewrite loop reads the old identifier from
						// it.
						tableCorrespondance.SetIdentifiant(tableCorrespondanceExistant.Identifiant);
					}

					// The old entry is dropped from the project and from storage before the
					// incoming one is added, so a name maps to exactly one table; a failed delete
					// stops the merge with earlier tables already saved.
					projet.TablesCorrespondance.Remove(tableCorrespondanceExistant);
					RetourAvecErreur retourSupprimer = SupprimerTableCorrespondance(tableCorrespondance);

					if (!retourSupprimer.IsOperationReussie)
					{
						return retourSupprimer;
					}
				}

				projet.TablesCorrespondance.Add(tableCorrespondance);

				RetourAvecErreur retour = EnregistrerTableCorrespondance(true, tableCorrespondance);

				if (!retour.IsOperationReussie)
				{
					return retour;
				}
			}

			return RetourAvecErreur.OperationReussie;
		}
#endif

		private static void SynchronizeTableFields(Modele modele, TableDW tableDw, IEnumerable<ChampBase> champsRenommer)
		{
			ModeleHelper.SychroniserChampsTable(modele, tableDw, tableDw.Champs.ToList(), champsRenommer.ToList());
		}

#if NOYAU_AUTRE_VERSION
		private static void ApplyModeleSource(Modele modele, TableDW table, Modele modeleSource)
		{
			table.SetLienModeleSource(modeleSource);

			SynchronizeTableFields(modele, table, modeleSource.ChampDestinations.ToList());

			// Only joins and virtual links whose two ends are both base fields are considered; the
			// list is materialised so joins can be removed from the model while iterating.
			foreach (Jointure jointure in modele.Jointures.Where(j => j.Champ1 != null && j.Champ1.ChampOwnerContainer.Alias == AliasConstante.ChampDeBase).Concat(modele.LiensVirtuels.Where(j => j.Champ1 != null && j.Champ1.ChampOwnerContainer.Alias == AliasConstante.ChampDeBase)).Where(j => j.Champ2 != null && j.Champ2.ChampOwnerContainer.Alias == AliasConstante.ChampDeBase).ToList())
			{
				// A join touching this table is removed only when none of the table's fields are
				// SDD calculations; the same join is removed from both the joins and the virtual
				// links.
				if (jointure.Champ1 != null && ((TableDW)jointure.Champ1.Owner).Alias == table.Alias && table.Champs.EnumererArbreChamp().OfType<Champ>().All(c => c.IsCalculSDD == false))
				{
					modele.RetirerJointure(jointure);
					modele.RetirerLienVirtuel(jointure);
				}

				if (jointure.Champ2 != null && ((TableDW)jointure.Champ2.Owner).Alias == table.Alias && table.Champs.EnumererArbreChamp().OfType<Champ>().All(c => c.IsCalculSDD == false))
				{
					modele.RetirerJointure(jointure);
					modele.RetirerLienVirtuel(jointure);
				}
			}
		}
#endif

#if NOYAU_AUTRE_VERSION
		public RetourAvecErreur ImporterFichierSource(ConfigurationMySystemBase configuration, ModeleFichier modele, string nomProjet, string identifiantImport)
		{
			AccesLocal accesLocal = modele.Configuration.AccesFichier as AccesLocal;

			if (accesLocal != null)
			{
				// Files on a drive or with an absolute path are not copied into storage; only
				// relative paths are imported.
				if (accesLocal.IsDrive || !accesLocal.IsCheminFichierRelatif())
				{
					// nothing to do
					return RetourAvecErreur.OperationReussie;
				}

				string identifiant = modele.Identifiant;
				// The import identifier is set before building the unique data folder name, so the
				// import lands in that folder. On the local branch the original identifier is not
				// put back.
				modele.SetIdentifiant(identifiantImport);

				ConfigurationMySystemLocal configurationMySystemLocal = configuration as ConfigurationMySystemLocal;

				if (configurationMySystemLocal != null)
				{
					RetourAvecErreur retourImport = _ServicePersistanceMySystem.ImporterFichierSource(configurationMySystemLocal.CheminDossierDonnee(), modele.GetNomDossierDataUnique(), accesLocal.CheminFichier.GetPath(false).GetNomFichier(true));

					if (!retourImport.IsOperationReussie)
					{
						return retourImport;
					}
				}
				else
				{
					ConfigurationServeur configurationServeur = configuration as ConfigurationServeur;

					if (configurationServeur != null)
					{
						string nomFichier = accesLocal.CheminFichier.GetPath(false).GetNomFichier(true);
						string cheminDossierTemporaire = MyFile.Data.Helper.PathHelper.GetDossierTemporaire();

						// A file of the same name left in the temporary folder is deleted first so
						// the import writes a fresh copy.
						if (MyFile.Data.Helper.FileHelper.IsFichierExiste(MyFile.Data.Helper.PathHelper.Combiner(cheminDossierTemporaire, nomFichier)))
						{
							MyFile.Data.Helper.FileHelper.SupprimerFichier(MyFile.Data.Helper.PathHelper.Combiner(cheminDossierTemporaire, nomFichier));
						}

						RetourAvecErreur retourImport = _ServicePersistanceMySystem.ImporterFichierSource(cheminDossierTemporaire, modele.GetNomDossierDataUnique(), nomFichier);

						if (!retourImport.IsOperationReussie)
						{
							return retourImport;
						}

						// The original identifier is restored before sending, so the server
						// receives the file under the model's own data folder.
						modele.SetIdentifiant(identifiant);

						using (StreamingClient streamingClient = new StreamingClient(configurationServeur, nomProjet))
						{
							streamingClient.EnvoyerFichier(modele.GetNomDossierDataUnique(), MyFile.Data.Helper.PathHelper.Combiner(cheminDossierTemporaire, nomFichier), EnumEmplacementFichier.DossierDonnee, true);
						}
					}
				}
			}

			return RetourAvecErreur.OperationReussie;
		}
#endif
		#endregion Méthodes privées sauvegarder projet

		#region méthodes copier Projet
		/// <summary>
		/// Marque tous les items du dossier comme modifiés (récursivement)
		/// </summary>
		private static void MarkModifiedRecursive(ItemProjetBase item)
		{
			item.IsModified = true;

			Dossier dossier = item as Dossier;
			// Only folders have children; other items are just flagged.
			if (item is Dossier)
			{
				dossier.Liste.ForEach(MarkModifiedRecursive);
			}
		}

#if NOYAU_AUTRE_VERSION
		private IRetourAvecErreur ImporterItemProjet(ProjetData projetSource, ItemProjetBase itemACopier, EnumLangue langue)
		{
			Dossier dossierParent = null;
			// Items directly under the project map to the project itself; otherwise the parent is
			// looked up by identifier, then by name.
			if (itemACopier.Parent is Projet)
			{
				dossierParent = projetSource;
			}
			else if (itemACopier.Parent != null)
			{
				dossierParent = projetSource.Liste.EnumererArbreDossierEtConnexion()
					.GetByIdentifiant(itemACopier.Parent.Identifiant)
					?? projetSource.Liste.EnumererArbreDossierEtConnexion().GetByNomOrDefault(itemACopier.Parent.Nom);

				if (dossierParent == null)
				{
					return new RetourAvecErreur("Le dossier parent de '" + itemACopier.Parent.Nom + "'(itemACopier.Parent.Nom) n'a pas été retrouvé.");
				}
			}
			else
			{
				return new RetourAvecErreur("L'item '" + itemACopier.Nom + "' n'a pas de dossier parent.");
			}

			// on cherche l'item du paquet d'installation correspondant à l'item à copier
			ItemProjetBase itemDestinationSys = null;

			// The matching item is looked up by identifier in the parent, then by full name in the
			// parent, then by identifier across the product's extension tree; a match of another
			// item type is discarded.
			if (!StringHelper.IsStringNullOrEmpty(itemACopier.Identifiant))
			{
				itemDestinationSys = dossierParent.Liste.GetByIdentifiant(itemACopier.Identifiant);
			}

			if (itemDestinationSys == null)
			{
				itemDestinationSys = dossierParent.Liste.GetByNomCompletOrDefault(itemACopier.NomComplet);
			}

			if (itemDestinationSys == null && !StringHelper.IsStringNullOrEmpty(itemACopier.Identifiant))
			{
				itemDestinationSys = projetSource.EnumererArbreItemProjetExtension(itemACopier.InfoExtension.CleProduit).GetByIdentifiant(itemACopier.Identifiant);
			}

			if (itemDestinationSys != null && itemDestinationSys.ItemProjetType != itemACopier.ItemProjetType)
			{
				itemDestinationSys = null;
			}

			// cas où on charge un nouveau modele
			if (itemDestinationSys != null && itemDestinationSys.ItemProjetType == EnumItemProjetType.Modele)
			{
				Modele modeleACopier = itemACopier as Modele;

				if (modeleACopier != null)
				{
					Modele modeleDestinationSys = itemDestinationSys as Modele;

					if (modeleDestinationSys != null)
					{
						modeleACopier.ChangerDernierETL(modeleDestinationSys.DetailsDernierETL, modeleDestinationSys.IsReinitialiserETL);
					}
				}
			}

			// L'objet à copier n'a pas été retrouvé dans le projet cible, on doit le rajouter
			if (itemDestinationSys == null)
			{
				// No match means the item is new and is added under the parent instead of being
				// applied onto an existing one.
				return AddItemToDossier(projetSource, itemACopier, dossierParent, langue);
			}

			return ApplyItemProjet(projetSource, itemACopier, itemDestinationSys, dossierParent, langue);
		}
#endif

#if NOYAU_AUTRE_VERSION
		private IRetourAvecErreur ApplyItemProjet(ProjetData projetSource, ItemProjetBase itemSource, ItemProjetBase itemDestination, Dossier dossierParent, EnumLangue langue)
		{
			IRetourAvecErreur retour = RetourAvecErreur.OperationReussie;

			if (itemDestination.ItemProjetType == EnumItemProjetType.Modele)
			{
				retour = ApplyModele(projetSource, (Modele)itemSource, (Modele)itemDestination, dossierParent, langue);
			}
			else if (itemDestination.ItemProjetType == itemSource.ItemProjetType)
			{
				// Si c'est un dossier on copie les propriétés du dossier source vers le dossier de destination 
				retour = ApplyDossier(projetSource, (Dossier)itemSource, (Dossier)itemDestination, dossierParent, langue);
			}

			//heritage
			if (itemSource.InfoExtension.Heritage.IsItemVerrouilled)
			{
				// The source heritage level is raised before being copied onto the destination, so
				// the destination records one more level of inheritance.
				itemSource.InfoExtension.Heritage.AugmenterHeritage();

				// On marque l'item à copier comme élément hérité
				itemDestination.InfoExtension.Heritage.Copy(itemSource.InfoExtension.Heritage, CopyArgs.Defaut);
			}

			// Extension info is copied only within the same product key, and never onto a
			// datawarehouse connection; the destination heritage is cloned first and put back so
			// lock information is not overwritten.
			if (itemDestination.InfoExtension.CleProduit == itemSource.InfoExtension.CleProduit)
			{
				ConnexionBase connexion = itemDestination as ConnexionBase;
				if (connexion == null || !connexion.IsDatawarehouse)
				{
					//pour ne pas copier l'information sur le lock
					Heritage heritage = Cloneur.Cloner(itemDestination.InfoExtension.Heritage);

					itemDestination.InfoExtension.Copy(itemSource.InfoExtension, CopyArgs.Defaut);
					itemDestination.InfoExtension.Heritage.Copy(heritage, CopyArgs.Defaut);
				}
			}

			return retour;
		}
#endif

#if NOYAU_AUTRE_VERSION
		private IRetourAvecErreur ApplyDossier(ProjetData projetSource, Dossier dossierSource, Dossier dossierDestination, Dossier dossierParent, EnumLangue langue)
		{
			if (dossierDestination.Nom != dossierSource.Nom)
			{
				RetourAvecErreur retourRenommage;
				// Non-datawarehouse connections are renamed through the connection call, other
				// folders through the folder call; the in-memory name changes only after the
				// storage rename succeeds.
				if (dossierDestination is ConnexionBase && !((ConnexionBase)dossierDestination).IsDatawarehouse) // True si dossierDestination = Connexion
				{
					retourRenommage = _ServicePersistanceMySystem.RenommerConnexion(dossierDestination.GetPathDossier(false), dossierDestination.Nom, dossierSource.Nom);
				}
				else
				{
					retourRenommage = _ServicePersistanceMySystem.RenommerDossier(dossierDestination.GetPathDossier(false), dossierDestination.Nom, dossierSource.Nom);
				}

				if (!retourRenommage.IsOperationReussie)
				{
					return retourRenommage;
				}

				dossierDestination.Nom = dossierSource.Nom;
			}

			if (dossierDestination.Identifiant != dossierSource.Identifiant)
			{
				dossierDestination.SetIdentifiant(dossierSource.Identifiant);
			}

			projetSource.GenererEtModifierId(dossierDestination, false);

			IRetourAvecErreur retour = RetourAvecErreur.OperationReussie;

			if (dossierDestination.Parent != dossierParent)
			{
				// A folder without a parent sits in the project list, so it is removed from there
				// instead.
				if (dossierDestination.Parent != null)
				{
					dossierDestination.Parent.Liste.Remove(dossierDestination);
				}
				else
				{
					projetSource.Liste.Remove(dossierDestination);
				}

				//en effet si on déplace un dossier connexion il faut également déplacer les sous-dossiers du serveur
				retour = SupprimerItemProjet(dossierDestination, dossierDestination.Nom, false);

				// The parent is reassigned even when the delete failed, so the in-memory tree
				// reflects the move whatever the storage result.
				dossierDestination.Parent = dossierParent;

				if (!retour.IsOperationReussie)
				{
					return retour;
				}

				retour = AjouterItemProjet(dossierDestination);

				if (dossierParent == null)
				{
					projetSource.Liste.AddIfNotContains(dossierDestination);
				}
				else
				{
					dossierParent.Liste.AddIfNotContains(dossierDestination);
				}
			}

			dossierDestination.IsModified = true;

			return retour;
		}
#endif

#if NOYAU_AUTRE_VERSION
		/// <summary>
		/// Modifie les paramètres du modèle (en cône en relation avec l'item modèle du paquet d'installation)
		/// </summary>
		private IRetourAvecErreur ApplyModele(ProjetData projet, Modele modeleSource, Modele modeleDestination, Dossier dossierParent, EnumLangue langue)
		{
			// * on met à jour les des modèles en amont du modèle à copier si cela n'a pas déjà été fait
			IRetourAvecErreur retour = ChargerModeleEtConnexion(modeleDestination, false, true);
			// Upstream models and connections must be loaded before copying, or the copy would
			// work on incomplete data.
			if (!retour.IsOperationReussie)
			{
				return retour;
			}

			// Name, identifier and path are saved before the copy overwrites them, because the old
			// stored model is deleted afterward using these values.
			string nomModeleDestinationSauvegarde = modeleDestination.Nom;
			string identifiantModeleDestinationSauvegarde = modeleDestination.Identifiant;
			string cheminDossierParentSauvegarde = modeleDestination.GetPathDossier(false);

			// on copie les paramètres du paquetage
			if (modeleSource.IsVerrouilled)
			{
				CopyModeleConfiguration(projet, modeleSource, modeleDestination);
			}
			else
			{
				CopyModeleKeepEtlFlag(modeleSource, modeleDestination);
			}

			Dossier dossierParentSauvegarde = modeleDestination.Parent;
			if (modeleDestination.Parent != null)
			{
				modeleDestination.Parent.Liste.Remove(modeleDestination);
			}

			// on met à jour les paramètre du modèle (parent, IsModify)
			modeleDestination.Parent = dossierParent;
			modeleDestination.IsModified = true;

			if (dossierParent != null)
			{
				dossierParent.Liste.AddIfNotContains(modeleDestination);
			}

			// * on vérifie que l'insertion du modèle est possible
			retour = EnsureIdentityChamp(projet, modeleDestination, langue);

			if (!retour.IsOperationReussie)
			{
				return retour;
			}

			// The stored model at its previous location is deleted last, once the new placement is
			// validated.
			return _ServicePersistanceMySystem.SupprimerModele(identifiantModeleDestinationSauvegarde, dossierParentSauvegarde?.Identifiant, cheminDossierParentSauvegarde, nomModeleDestinationSauvegarde, modeleDestination.InfoExtension.Heritage.GetNiveauHeritage(), this.Jeton, true);
		}
#endif

		private static void CopyModeleKeepEtlFlag(Modele modeleSource, Modele modeleDestination)
		{
			bool isReinitialiserETL = modeleDestination.IsReinitialiserETL;
			modeleDestination.Copy(modeleSource, CopyArgs.Defaut);
			modeleDestination.IsReinitialiserETL = isReinitialiserETL;
		}

		#endregion
		#endregion Methodes Sauvegarder Projet et Modele
	}
}
