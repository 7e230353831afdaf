using MyException.FW.Classe;
using MyException.FW.Interface;
using MyFile.Data.Helper;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Persistance.Helper;
using MyKernel.BI.Persistance.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace MyKernel.BI.Service.Persistance;

internal sealed partial class FilePersistenceService
	: MyKernel.BI.Service.Persistance.ServicePersistanceMySystemFichierBase
{
	internal FilePersistenceService(MyKernel.BI.BI.Classe.ConfigurationMySystemLocal configuration)
		: base(configuration) { }

	protected override MyException.FW.Classe.RetourAvecErreur EnregistrerFichier(string fichier, MyKernel.BI.Persistance.MyEnum.EnumTypeStockageFichier typeStockageFichier, MyPersistance.FW.Persistance.Classe.DonneePersistanteBase donnee, bool addDirectoryByName)
	{
		// The lock is held for both the delete and the rewrite, so a reader using the same locker
		// does not see the file missing between the two steps.
		using (MyKernel.BI.Persistance.Helper.LockerFichier lockerFichier = new MyKernel.BI.Persistance.Helper.LockerFichier(fichier, false))
		{
			// The new content is written to a temporary file first, so the previous file stays
			// in place when writing fails.
			string fichierTemporaire = fichier + ".tmp";
			try
			{
				// A storage type other than XML or binary writes nothing and still reports success.
				if (typeStockageFichier == MyKernel.BI.Persistance.MyEnum.EnumTypeStockageFichier.XML)
				{
					using (System.IO.StreamWriter streamWriter = new System.IO.StreamWriter(fichierTemporaire))
						streamWriter.Write(MyPersistance.FW.Persistance.Classe.ConvertisseurToXML.ToXML(donnee));
				}
				else if (typeStockageFichier == MyKernel.BI.Persistance.MyEnum.EnumTypeStockageFichier.Binaire)
				{
					using (System.IO.Stream stream = MyKernel.BI.Service.Persistance.ServicePersistanceMySystemFichierBase.GetStreamEnregistrer(fichierTemporaire))
						MyKernel.BI.Service.Persistance.ServicePersistanceMySystemFichierBase.EnregistrerBinaire(stream, donnee);
				}
			}
			catch (System.Exception ex)
			{
				GalroVik.FW.Helper.Journal.EcrireException(ex, null);
				return new MyException.FW.Classe.RetourAvecErreur(ex, true, null);
			}
			// The old file is deleted before the new content is copied in; a failed delete is
			// only logged, and the copy below then overwrites the file anyway.
			if (MyFile.Data.Helper.FileHelper.IsFichierExiste(fichier))
			{
				try
				{
					MyFile.Data.Helper.FileHelper.SupprimerFichier(fichier);
				}
				catch (System.Exception ex)
				{
					GalroVik.FW.Helper.Journal.EcrireException(ex, null);
				}
			}
			if (MyFile.Data.Helper.FileHelper.IsFichierExiste(fichierTemporaire))
			{
				System.IO.File.Copy(fichierTemporaire, fichier, true);
				System.IO.File.Delete(fichierTemporaire);
			}
			return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
		}
	}

	protected override void CreerDossier(string dossier)
	{
		if (!MyFile.Data.Helper.DirectoryHelper.IsDossierExiste(dossier))
			MyFile.Data.Helper.DirectoryHelper.CreerDossier(dossier);
	}

	public override MyException.FW.Classe.RetourAvecErreur<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire> ChargerProjet(MyIdentity.BI.MyEditeur.MyEnum.EnumProduit produit, bool isChargerModele)
	{
		System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
		stopwatch.Start();
		// Returns early before any file is touched when the system path is empty or its folder is
		// missing.
		if (string.IsNullOrEmpty(base._Configuration.CheminMySystem) || !MyFile.Data.Helper.DirectoryHelper.IsDossierExiste(base._Configuration.CheminMySystem))
			return new MyException.FW.Classe.RetourAvecErreur<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire>(string.Format(MyTranslation.FW.Traduction.rs_CheminMySystemInvalide0, base._Configuration.CheminMySystem), null);
		MyPersistance.FW.Persistance.Classe.GroupePersistantDico groupePersistantDico = new MyPersistance.FW.Persistance.Classe.GroupePersistantDico("GroupeGlobal");
		MyException.FW.Classe.RetourAvecErreur retour;
		// XML takes precedence over binary when both project files exist; with neither, the
		// project is built from the cyritia ini file.
		if (MyFile.Data.Helper.FileHelper.IsFichierExiste(base._Configuration.GetCheminFichierProject(MyKernel.BI.Persistance.MyEnum.EnumTypeStockageFichier.XML)))
			retour = this.LireFichierProjet(groupePersistantDico, base._Configuration.GetCheminFichierProject(MyKernel.BI.Persistance.MyEnum.EnumTypeStockageFichier.XML));
		else if (MyFile.Data.Helper.FileHelper.IsFichierExiste(base._Configuration.GetCheminFichierProject(MyKernel.BI.Persistance.MyEnum.EnumTypeStockageFichier.Binaire)))
			retour = this.LireFichierProjet(groupePersistantDico, base._Configuration.GetCheminFichierProject(MyKernel.BI.Persistance.MyEnum.EnumTypeStockageFichier.Binaire));
		else
			retour = ChargerProjetIni(groupePersistantDico, base._Configuration.GetCheminFichierCyritiaIni());
		if (!retour.IsOperationReussie)
			return new MyException.FW.Classe.RetourAvecErreur<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire>(retour);
		GalroVik.FW.Helper.EnumLogHelper.Ecrire(GalroVik.FW.Helper.EnumJournalDiagnostic.Administrateur, () => GalroVik.FW.Helper.ChoixMessageLogHelper.TempsChargement(new GalroVik.FW.Classe.OperationChrono(OperationChronoHelper.ChargementsDesFichiersProjetDuMyCloud, stopwatch.Elapsed)));
		stopwatch.Restart();
		MyException.FW.Classe.RetourAvecErreur<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire> retour1;
		HashSet<string> hashSet = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
		retour1 = this.ChargerDossiersPublied();
		if (!retour1.IsOperationReussie)
			return new MyException.FW.Classe.RetourAvecErreur<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire>(retour1);
		bool flag2 = MyIdentity.BI.MyEditeur.MyEnum.EnumProduitHelper.GetIsDataAndCo(produit)
#if PRODUITS_OBSOLETES
			|| produit == MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.MyFactFormData
#endif
			;
		// An empty result means no published folders were found, which is not an error; nothing is
		// added and no timing is logged for this step.
		if (!retour1.Retour.IsEmpty())
		{
			MyPersistance.FW.Persistance.Classe.GroupePersistantList groupePersistantList = retour1.Retour.ToGroupePersistantList();
			// For products other than DataAndCo and MyFactFormData, the default-value names of
			// every published column are collected without regard to case and passed to the later
			// loading step.
			if (!flag2)
			{
				foreach (MyPersistance.FW.Persistance.Classe.DonneePersistanteBase donneePersistanteBase1 in groupePersistantList)
				{
					// Each published entry is assumed to be a GroupePersistantDico; a "Liste"
					// entry that is missing or of another type is skipped.
					MyPersistance.FW.Persistance.Interface.IGroupePersistance groupePersistance1 = ((MyPersistance.FW.Persistance.Classe.GroupePersistantDico)donneePersistanteBase1).GetDonnee("MyColonneData", "Liste") as MyPersistance.FW.Persistance.Interface.IGroupePersistance;
					if (groupePersistance1 != null)
					{
						foreach (MyPersistance.FW.Persistance.Classe.DonneePersistanteBase donneePersistanteBase2 in groupePersistance1)
						{
							// A "Nom" value that is present but not a ProprieteString makes this
							// cast throw, since ChargerProjet has no try/catch around it.
							MyPersistance.FW.Persistance.Classe.ProprieteString proprieteString = (MyPersistance.FW.Persistance.Classe.ProprieteString)((MyPersistance.FW.Persistance.Classe.GroupePersistantDico)donneePersistanteBase2).GetDonnee("MyValeurDefautData", "Nom");
							if (proprieteString != null)
								hashSet.Add(proprieteString.Valeur);
						}
					}
				}
			}
			groupePersistantDico.Add(groupePersistantList);
			GalroVik.FW.Helper.EnumLogHelper.Ecrire(GalroVik.FW.Helper.EnumJournalDiagnostic.Administrateur, () => GalroVik.FW.Helper.ChoixMessageLogHelper.TempsChargement(new GalroVik.FW.Classe.OperationChrono(OperationChronoHelper.ChargementDesDossiersPublies, stopwatch.Elapsed)));
			stopwatch.Restart();
		}
		// When isChargerModele is false, column defaults, correspondence tables and type definitions are not
		// loaded at all, and only the partial load time is logged.
		if (isChargerModele)
		{
			retour = this.ChargerArbreElements(groupePersistantDico, hashSet, !MyIdentity.BI.MyEditeur.MyEnum.EnumProduitHelper.GetIsBuilderAndCo(produit));
			if (!retour.IsOperationReussie)
				return new MyException.FW.Classe.RetourAvecErreur<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire>(retour);
			retour = this.ChargerTablesDeCorrespondance(groupePersistantDico, "MyTableroles");
			if (!retour.IsOperationReussie)
				return new MyException.FW.Classe.RetourAvecErreur<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire>(retour);
			if (MyIdentity.BI.MyEditeur.MyEnum.EnumProduitHelper.GetIsBuilderAndCo(produit))
			{
				retour = this.ChargerIndexTableauxDeBord(groupePersistantDico);
				if (!retour.IsOperationReussie)
					return new MyException.FW.Classe.RetourAvecErreur<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire>(retour);
			}
			if (MyIdentity.BI.MyEditeur.MyEnum.EnumProduitHelper.GetIsDataAndCo(produit))
			{
				retour = this.ChargerDictionnaireProjet(groupePersistantDico);
				if (!retour.IsOperationReussie)
					return new MyException.FW.Classe.RetourAvecErreur<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire>(retour);
				// The type file is optional: when neither an XML nor a binary one exists, loading
				// continues without error, and XML wins when both exist.
				if (MyFile.Data.Helper.FileHelper.IsFichierExiste(base._Configuration.GetCheminFichierType(MyKernel.BI.Persistance.MyEnum.EnumTypeStockageFichier.XML)))
				{
					retour = ChargerFichierDansProjet(groupePersistantDico, base._Configuration.GetCheminFichierType(MyKernel.BI.Persistance.MyEnum.EnumTypeStockageFichier.XML), MyKernel.BI.Persistance.MyEnum.EnumTypeStockageFichier.XML);
					if (!retour.IsOperationReussie)
						return new MyException.FW.Classe.RetourAvecErreur<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire>(retour);
				}
				else if (MyFile.Data.Helper.FileHelper.IsFichierExiste(base._Configuration.GetCheminFichierType(MyKernel.BI.Persistance.MyEnum.EnumTypeStockageFichier.Binaire)))
				{
					retour = ChargerFichierDansProjet(groupePersistantDico, base._Configuration.GetCheminFichierType(MyKernel.BI.Persistance.MyEnum.EnumTypeStockageFichier.Binaire), MyKernel.BI.Persistance.MyEnum.EnumTypeStockageFichier.Binaire);
					if (!retour.IsOperationReussie)
						return new MyException.FW.Classe.RetourAvecErreur<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire>(retour);
				}
			}
			stopwatch.Stop();
			GalroVik.FW.Helper.EnumLogHelper.Ecrire(GalroVik.FW.Helper.EnumJournalDiagnostic.Administrateur, () => GalroVik.FW.Helper.ChoixMessageLogHelper.TempsChargement(new GalroVik.FW.Classe.OperationChrono(OperationChronoHelper.ChargementDesDataEtLexiques, stopwatch.Elapsed)));
		}
		else
		{
			stopwatch.Stop();
			GalroVik.FW.Helper.EnumLogHelper.Ecrire(GalroVik.FW.Helper.EnumJournalDiagnostic.Administrateur, () => GalroVik.FW.Helper.ChoixMessageLogHelper.TempsChargement(new GalroVik.FW.Classe.OperationChrono(OperationChronoHelper.ChargementPartielSansDataEtLexiques, stopwatch.Elapsed)));
		}
		return MyException.FW.Classe.RetourAvecErreurHelper.Create<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire>(groupePersistantDico.ToGroupePersistantBinaire());
	}

	public override MyException.FW.Classe.RetourAvecErreur ChargerDossierModele(MyPersistance.FW.Persistance.Classe.GroupePersistantDico racine)
	{
		// A model folder is loaded with no default-value names and with the flag set to true.
		return this.ChargerArbreElements(racine, null, true);
	}

	public override MyException.FW.Classe.RetourAvecErreur ChargerTablesDeCorrespondance(MyPersistance.FW.Persistance.Classe.GroupePersistantDico projet, string dernierecleACharger)
	{
		System.Collections.Generic.List<string> list;
		string fullName = base._Configuration.GetCheminDossierLogs();
		// Falls back to the reports folder when the logs folder is missing; if neither exists, no
		// group is added and the call still succeeds.
		if (!MyFile.Data.Helper.DirectoryHelper.IsDossierExiste(fullName))
			fullName = base._Configuration.GetCheminDossierRapports();
		try
		{
			if (MyFile.Data.Helper.DirectoryHelper.IsDossierExiste(fullName))
			{
				// The first pattern that matches wins: .myfrm files, then .myal, then .xml, and
				// only one pattern's files are loaded.
				list = System.Linq.Enumerable.ToList<string>(MyFile.Data.Helper.DirectoryHelper.EnumererFichiers(fullName, true, "*.myfrm"));
				if (!System.Linq.Enumerable.Any<string>(list))
					list = System.Linq.Enumerable.ToList<string>(MyFile.Data.Helper.DirectoryHelper.EnumererFichiers(fullName, true, "*.myal"));
				if (!System.Linq.Enumerable.Any<string>(list))
					list = System.Linq.Enumerable.ToList<string>(MyFile.Data.Helper.DirectoryHelper.EnumererFichiers(fullName, true, "*.xml"));
				// The collection group is added even when no file matches, which leaves it empty.
				MyPersistance.FW.Persistance.Classe.GroupePersistantList groupePersistantList = projet.AjouterGroupeList("MyTableCorrespondanceCollectionData", list.Count);
				if (System.Linq.Enumerable.Any<string>(list))
				{
					foreach (string str in list)
					{
						// Each table is loaded by file name without its extension; the first
						// failure stops the loop and is returned, leaving the tables already added
						// in the group.
						MyException.FW.Classe.RetourAvecErreur<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire> retour = this.ChargerTableCorrespondance(MyFile.Data.Helper.PathHelper.GetNomFichier(str, false), dernierecleACharger);
						if (!retour.IsOperationReussie)
							return MyException.FW.Classe.RetourAvecErreurHelper.ToRetourAvecErreur(retour);
						groupePersistantList.Add(retour.Retour.ToGroupePersistantDico());
					}
				}
			}
			return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
		}
		catch (System.Exception ex)
		{
			GalroVik.FW.Helper.Journal.EcrireException(ex, null);
			return new MyException.FW.Classe.RetourAvecErreur(ex, true, null);
		}
	}

	public override MyException.FW.Classe.RetourAvecErreur<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire> ChargerDossiersPublied()
	{
		string text;
		MyException.FW.Classe.RetourAvecErreur<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire> result;
		try
		{
			MyKernel.BI.Persistance.MyEnum.EnumTypeStockageFichier enumTypeStockageFichier2;
			MyPersistance.FW.Persistance.Classe.GroupePersistantList groupePersistantList1;
			bool flag;
			if (MyFile.Data.Helper.FileHelper.IsFichierExiste(base._Configuration.GetCheminFichierStockage(MyKernel.BI.Persistance.MyEnum.EnumTypeStockageFichier.XML)))
			{
				text = base._Configuration.GetCheminFichierStockage(MyKernel.BI.Persistance.MyEnum.EnumTypeStockageFichier.XML);
				flag = true;
				enumTypeStockageFichier2 = MyKernel.BI.Persistance.MyEnum.EnumTypeStockageFichier.XML;
			}
			else if (MyFile.Data.Helper.FileHelper.IsFichierExiste(base._Configuration.GetCheminFichierStockage(MyKernel.BI.Persistance.MyEnum.EnumTypeStockageFichier.Binaire)))
			{
				text = base._Configuration.GetCheminFichierStockage(MyKernel.BI.Persistance.MyEnum.EnumTypeStockageFichier.Binaire);
				flag = true;
				enumTypeStockageFichier2 = MyKernel.BI.Persistance.MyEnum.EnumTypeStockageFichier.Binaire;
			}
			else
			{
				// With no storage file, the system file is read as XML and restructured
				// afterwards, whatever its extension.
				text = base._Configuration.GetCheminFichierMySystem();
				flag = false;
				enumTypeStockageFichier2 = MyKernel.BI.Persistance.MyEnum.EnumTypeStockageFichier.XML;
			}
			groupePersistantList1 = new MyPersistance.FW.Persistance.Classe.GroupePersistantList("GroupeGlobalData");
			using (MyKernel.BI.Persistance.Helper.LockerFichier lockerFichier = new MyKernel.BI.Persistance.Helper.LockerFichier(text, true))
			{
				// Checked again under the lock because the fallback path is picked without testing
				// that the file exists; a missing file yields an empty group rather than an error.
				if (!MyFile.Data.Helper.FileHelper.IsFichierExiste(text))
					return MyException.FW.Classe.RetourAvecErreurHelper.Create<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire>(MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire.Empty);
				switch (enumTypeStockageFichier2)
				{
					case (MyKernel.BI.Persistance.MyEnum.EnumTypeStockageFichier.XML):
						MyException.FW.Classe.RetourAvecErreur retour3 = MyKernel.BI.Service.Persistance.ServicePersistanceMySystemFichierBase.ChargerXML(text, groupePersistantList1, null);
						if (!retour3.IsOperationReussie)
							return new MyException.FW.Classe.RetourAvecErreur<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire>(retour3);
						break;
					case (MyKernel.BI.Persistance.MyEnum.EnumTypeStockageFichier.Binaire):
						// A binary payload replaces the empty list created above, so its root must
						// be a GroupePersistantList or the cast throws and the catch below turns
						// it into an error result.
						using (System.IO.Stream stream = MyKernel.BI.Service.Persistance.ServicePersistanceMySystemFichierBase.GetStreamCharger(text))
							groupePersistantList1 = (MyPersistance.FW.Persistance.Classe.GroupePersistantList)MyKernel.BI.Service.Persistance.ServicePersistanceMySystemFichierBase.ChargerBinaire(stream, null);
						break;
				}
			}
			// The XML and binary storage files are already in the final shape, so only the
			// fallback system file goes through the conversion below.
			if (flag)
				return MyException.FW.Classe.RetourAvecErreurHelper.Create<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire>(groupePersistantList1.ToGroupePersistantBinaire());
			MyPersistance.FW.Persistance.Classe.GroupePersistantList groupePersistantList2 = new MyPersistance.FW.Persistance.Classe.GroupePersistantList("GroupeDossiersPublieData");
			// Each entry of the fallback-format list becomes one published folder, which keeps
			// only its "Nom" property; everything else in the entry is moved into that folder's
			// "MyDossierPublieData" list.
			foreach (MyPersistance.FW.Persistance.Classe.GroupePersistantDico groupePersistantDico in groupePersistantList1)
			{
				MyPersistance.FW.Persistance.Classe.GroupePersistantDico groupePersistantDico1 = groupePersistantList2.AjouterGroupe("MyDossierPublieData");
				groupePersistantDico1.AjouterValeur(groupePersistantDico.GetProprieteAndRemove("Nom", null), "Nom");
				MyPersistance.FW.Persistance.Classe.GroupePersistantList groupePersistantList = groupePersistantDico.GetGroupeListAndRemove("MyDossierPublieData") ?? new MyPersistance.FW.Persistance.Classe.GroupePersistantList("MyDossierPublieData");
				// Every remaining child of the entry is appended after any entries it already
				// held, so the folder's own properties and its nested items end up in one list
				// before being split below.
				foreach (MyPersistance.FW.Persistance.Classe.DonneePersistanteBase donneePersistanteBase in groupePersistantDico)
					groupePersistantList.Add(donneePersistanteBase);
				{
					MyPersistance.FW.Persistance.Classe.GroupePersistantList groupePersistantList3 = groupePersistantDico1.AjouterGroupeList("Liste");
					foreach (MyPersistance.FW.Persistance.Classe.DonneePersistanteBase donneePersistanteBase in groupePersistantList)
					{
						// URL entries are turned into "MyUrlDossierPublieListeData" items under
						// "Liste" and keep only their name, while any other entry is attached
						// directly to the published folder.
						if (donneePersistanteBase.Cle == "MyUrlDossierPublieData")
						{
							MyPersistance.FW.Persistance.Classe.GroupePersistantDico groupePersistantDico2 = (MyPersistance.FW.Persistance.Classe.GroupePersistantDico)donneePersistanteBase;
							groupePersistantList3.AjouterGroupe("MyUrlDossierPublieListeData").AjouterValeur(groupePersistantDico2.GetProprieteAndRemove("Nom", null), "Nom");
						}
						else
							groupePersistantDico1.Add(donneePersistanteBase);
					}
				}
			}
			result = MyException.FW.Classe.RetourAvecErreurHelper.Create<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire>(groupePersistantList2.ToGroupePersistantBinaire());
		}
		catch (System.Exception ex)
		{
			GalroVik.FW.Helper.Journal.EcrireException(ex, null);
			result = new MyException.FW.Classe.RetourAvecErreur<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire>(ex, true, null);
		}
		return result;
	}
}
