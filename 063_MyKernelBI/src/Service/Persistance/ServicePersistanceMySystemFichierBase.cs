/*
 * Defines an abstract base for a persistence service that stores project data as files. Save
 * methods build a target path from the configuration and the item's folder and name, create the
 * folders through the abstract CreerDossier, pick an XML or binary extension from the storage
 * type, and convert binary groups to their dictionary form. They then hand the result to the
 * abstract EnregistrerFichier, which subclasses implement. Exceptions in these save paths are
 * written to Journal and returned as a failed RetourAvecErreur instead of being thrown. Locking
 * and collaborative members return success or a null payload without touching any file, while most
 * loading, deleting and renaming work is declared abstract for the concrete services.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Ionic.Zip;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Service.Persistance.Interface;
using MyPersistance.FW.Persistance.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.BI.MyEditeur;
using System.Threading.Tasks;
using MyKernel.BI.BI.MyEnum;
using MyException.FW.Classe;
using MyFile.Data.Helper;
using GalroVik.FW.Helper;
using Newtonsoft.Json;
using MyKernel.BI.Persistance.MyEnum;
using MyKernel.BI.Service.Streaming;
using MyKernel.BI.Persistance;
using MyTranslation.FW;

namespace MyKernel.BI.Service.Persistance
{
	public abstract partial class ServicePersistanceMySystemFichierBase : IPersistanceMySystemSimple
	{
		/// <summary>
		/// Readonly and assigned once in the constructor; EnregistrerProjectInf reads its root,
		/// data folder and project file paths, so a subclass must pass a non-null configuration.
		/// </summary>
		protected readonly ConfigurationMySystemLocal _Configuration;

		/// <summary>
		/// Static lock objects, so a single monitor is shared by every instance and every subclass
		/// in the process; a lock taken on one of them serialises access across all services, not
		/// only within one instance.
		/// </summary>
		public static readonly object LockOneDrive = new object();
		public static readonly object LockConfigOAuth = new object();
		#region constantes
		/// <summary>
		/// Fixed names of project-level files; the ones ending in ".infx" share the user XML
		/// extension declared below.
		/// </summary>
		protected const string _PROJET = "Projet";
		protected const string _SERVEURSMTP = "ServeurSMTP";
		protected const string _NOM_FICHIER_IDENTIFIANT_CONNEXION = "IdConnection.infx";
		protected const string _NOM_FICHIER_FTP = "FTP.infx";
		protected const string _NOM_FICHIER_ONE_DRIVE = "OneDrive.infx";
		protected const string _NOM_FICHIER_OAUTH = "OAuths.infx";
		protected const string _NOM_FICHIER_THEMES = "Themes.infx";
		protected const string _NOM_FICHIER_CENTER = "Center.infx";

		/// <summary>
		/// Table-of-correspondence extensions: EnregistrerTableCorrespondance picks ".corx" for XML
		/// and ".corb" for binary.
		/// </summary>
		protected const string _EXTENSION_CORRESPONDANCE_GRAY = ".cor";
		protected const string _EXTENSION_CORRESPONDANCE_XML = ".corx";
		protected const string _EXTENSION_CORRESPONDANCE_BIN = ".corb";


		/// <summary>
		/// EnregistrerConnexion uses ".inf" for XML and ".infb" for binary; ".inf" is also the
		/// fallback returned by BinaireToXmlExtension when no binary suffix matches.
		/// </summary>
		protected const string _EXTENSION_GENERIQUE_GRAY = ".inf";
		protected const string _EXTENSION_GENERIQUE_BIN = ".infb";

		protected const string _EXTENSION_DOSSIER_XML = ".dosx";
		protected const string _EXTENSION_DOSSIER_BIN = ".dosb";

		/// <summary>
		/// Unlike most constants here, this one and the bare "mdlx", "mdlb", "conf" and "etl" below
		/// have no leading dot, so code that appends them to a file name must add the separator
		/// itself.
		/// </summary>
		protected const string _EXTENSION_MDL = "mdl";
		protected const string _EXTENSION_MODELE_GRAY = ".mdl";

		protected const string _MODELE_XML = "mdlx";
		protected const string _MODELE_BIN = "mdlb";

		protected const string _EXTENSION_CONF = "conf";

		protected const string _EXTENSION_ETL = "etl";
		/// <summary>
		/// The "{0}" placeholder in this and every ".h{0}..." constant is meant for string.Format;
		/// for example string.Format(".h{0}mdlx", 2) yields ".h2mdlx".
		/// </summary>
		protected const string _EXTENSION_NUMEROHERITAGE_FORMAT = ".h{0}";
		protected const string _EXTENSION_ETL_XML = ".etlx";
		protected const string _EXTENSION_ETL_BIN = ".etlb";
		protected const string _EXTENSION_ETL_XML_SND = ".etlxsnd";
		protected const string _EXTENSION_ETL_BIN_SND = ".etlbsnd";
		protected const string _EXTENSION_ETL_HERITED_XML = ".h{0}etlx";
		protected const string _EXTENSION_ETL_HERITED_BIN = ".h{0}etlb";

		protected const string _EXTENSION_MODELE_XML = ".mdlx";
		protected const string _EXTENSION_MODELE_BIN = ".mdlb";

		protected const string _EXTENSION_MODELE_HERITED_XML = ".h{0}mdlx";
		protected const string _EXTENSION_MODELE_HERITED_BIN = ".h{0}mdlb";

		protected const string _EXTENSION_MODELECONF_XML = ".mdlxconf";
		protected const string _EXTENSION_MODELECONF_BIN = ".mdlbconf";

		protected const string _EXTENSION_MODELECONF_HERITED_XML = ".h{0}mdlxconf";
		protected const string _EXTENSION_MODELECONF_HERITED_BIN = ".h{0}mdlbconf";

		/// <summary>
		/// In the wildcard pattern, the trailing "mdl?" matches one character after "mdl", so names
		/// such as "X.mdlx", "X.mdlb" and "X.h1mdlx" all fit it.
		/// </summary>
		protected const string _SEARCH_PATTERN_TOUS_MODELES = "*.*mdl?";

		protected const string _EXTENSION_DASHBOARD_XML = ".dashx";
		protected const string _EXTENSION_DASHBOARD_BIN = ".dashb";

		protected const string _EXTENSION_DASHBOARD_HERITED_XML = ".h{0}dashx";
		protected const string _EXTENSION_DASHBOARD_HERITED_BIN = ".h{0}dashb";

		protected const string _EXTENSION_DASHBOARDCONF_XML = ".dashxconf";
		protected const string _EXTENSION_DASHBOARDCONF_BIN = ".dashbconf";

		protected const string _EXTENSION_DASHBOARDCONF_HERITED_XML = ".h{0}dashxconf";
		protected const string _EXTENSION_DASHBOARDCONF_HERITED_BIN = ".h{0}dashbconf";

		protected const string _EXTENSION_DISTRIBUTION_XML = ".dtbx";
		protected const string _EXTENSION_DISTRIBUTION_BIN = ".dtbb";

		protected const string _EXTENSION_DISTRIBUTION_HERITED_XML = ".h{0}dtbx";
		protected const string _EXTENSION_DISTRIBUTION_HERITED_BIN = ".h{0}dtbb";

		/// <summary>
		/// These values equal _NOM_FICHIER_* endings and _EXTENSION_GENERIQUE_BIN, so any path
		/// ending in ".infb" is mapped to ".infx" by BinaireToXmlExtension, whether it is a user
		/// file or a generic one.
		/// </summary>
		protected const string _EXTENSION_USER_XML = ".infx";
		protected const string _EXTENSION_USER_BIN = ".infb";

		protected const string _EXTENSION_USER_HERITED_XML = ".h{0}infx";
		protected const string _EXTENSION_USER_HERITED_BIN = ".h{0}infb";

		protected const string _EXTENSION_DICTIONNAIRE_GRAY = ".dic";
		protected const string _EXTENSION_DICTIONNAIRE_XML = ".dicx";
		protected const string _EXTENSION_DICTIONNAIRE_BIN = ".dicb";


		protected const string _EXTENSION_DIFFUSION_GRAY = ".dff";


		protected const string _EXTENSION_PROGRAMMATION_XML = ".scdx";
		protected const string _EXTENSION_PROGRAMMATION_BIN = ".scdb";

		protected const string _EXTENSION_PROGRAMMATION_HERITED_XML = ".h{0}scdx";
		protected const string _EXTENSION_PROGRAMMATION_HERITED_BIN = ".h{0}scdb";

		protected const string _EXTENSION_ATTRIBUT_XML = ".attrx";
		protected const string _EXTENSION_ATTRIBUT_BIN = ".attrb";

		protected const string _EXTENSION_ATRIBUT_HERITED_XML = ".h{0}attrx";
		protected const string _EXTENSION_ATTRIBUT_HERITED_BIN = ".h{0}attrb";

		#endregion

		#region fonctions abstraites de gestion du cycle de vie

		/// <summary>
		/// Every shown save method funnels its final write through this; addDirectoryByName is
		/// passed as false only by EnregistrerModelManagement and as true everywhere else.
		/// </summary>
		protected abstract RetourAvecErreur EnregistrerFichier(string fichier, EnumTypeStockageFichier typeStockageFichier,
			DonneePersistanteBase donnee, bool addDirectoryByName);

		/// <summary>
		/// Abstract file session hooks; the order in which callers must invoke them relative to
		/// EnregistrerFichier is left to the subclasses.
		/// </summary>
		public abstract RetourAvecErreur InitialiserFichier(string fichier, bool isLecture);

		public abstract RetourAvecErreur FinaliserFichier();
		#endregion

		/// <summary>
		/// Protected, so only subclasses can build the service; they must supply the configuration
		/// that the path-building methods read.
		/// </summary>
		protected ServicePersistanceMySystemFichierBase(ConfigurationMySystemLocal configuration)
		{
			_Configuration = configuration;
		}

		/// <summary>
		/// Needs no session setup in this file-based form: the token is ignored and success is
		/// returned at once.
		/// </summary>
		public RetourAvecErreur Initialiser(Jeton jeton)
		{
			return RetourAvecErreur.OperationReussie;
		}

		public string GetVersion()
		{
			return Editeur.VersionComplete;
		}

		#region methode utilitaires
		/// <summary>
		/// Maps a binary file name or extension to its XML counterpart by checking ordinal,
		/// case-sensitive suffixes in a fixed order and returning the first match. Only the
		/// extension is returned, not a rewritten path. For example "Rapport.dosb" gives ".dosx",
		/// "Ventes.mdlbconf" gives ".mdlxconf", and an unmatched ".xyz" falls through to ".inf". A
		/// null argument throws NullReferenceException on the first EndsWith call.
		/// </summary>
		public static string BinaireToXmlExtension(string extensionBinary)
		{
			if (extensionBinary.EndsWith(_EXTENSION_DOSSIER_BIN, StringComparison.Ordinal))
			{
				return _EXTENSION_DOSSIER_XML;
			}
			if (extensionBinary.EndsWith(_EXTENSION_USER_BIN, StringComparison.Ordinal))
			{
				return _EXTENSION_USER_XML;
			}

			if (extensionBinary.EndsWith(_EXTENSION_MODELE_BIN, StringComparison.Ordinal))
			{
				return _EXTENSION_MODELE_XML;
			}

			if (extensionBinary.EndsWith(_EXTENSION_MODELECONF_BIN, StringComparison.Ordinal))
			{
				return _EXTENSION_MODELECONF_XML;
			}
			if (extensionBinary.EndsWith(_EXTENSION_NUMEROHERITAGE_FORMAT, StringComparison.Ordinal))
			{
				return _EXTENSION_MODELE_XML;
			}

			if (extensionBinary.EndsWith(_EXTENSION_DASHBOARD_BIN, StringComparison.Ordinal))
			{
				return _EXTENSION_DASHBOARD_XML;
			}

			if (extensionBinary.EndsWith(_EXTENSION_DASHBOARDCONF_BIN, StringComparison.Ordinal))
			{
				return _EXTENSION_DASHBOARDCONF_XML;
			}

			if (extensionBinary.EndsWith(_EXTENSION_CORRESPONDANCE_BIN, StringComparison.Ordinal))
			{
				return _EXTENSION_CORRESPONDANCE_XML;
			}
			if (extensionBinary.EndsWith(_EXTENSION_DISTRIBUTION_BIN, StringComparison.Ordinal))
			{
				return _EXTENSION_DISTRIBUTION_XML;
			}
			if (extensionBinary.EndsWith(_EXTENSION_PROGRAMMATION_BIN, StringComparison.Ordinal))
			{
				return _EXTENSION_PROGRAMMATION_XML;
			}
			if (extensionBinary.EndsWith(_EXTENSION_ATTRIBUT_BIN, StringComparison.Ordinal))
			{
				return _EXTENSION_ATTRIBUT_XML;
			}
			return _EXTENSION_GENERIQUE_GRAY;
		}

		/// <summary>
		/// There is no connection to close for local files, so this only reports success.
		/// </summary>
		public RetourAvecErreur Deconnecter()
		{
			return RetourAvecErreur.OperationReussie;
		}
		#endregion

		#region methodes privees
		#region gestion des flux

		/// <summary>
		/// Thin wrapper over FileHelper; the caller owns the returned stream and must dispose it.
		/// </summary>
		protected static Stream GetStreamEnregistrer(string fichier)
		{
			return FileHelper.OuvrirFichierPourEnregistrer(fichier);
		}

		protected static Stream GetStreamCharger(string fichier)
		{
			return FileHelper.OuvrirFichier(fichier);
		}

		#endregion

		#region sauvegarde en binaire ou en XML

		/// <summary>
		/// The using disposes the BinaryWriter, which with this constructor also closes the
		/// underlying stream, so the caller cannot write to or reposition that stream afterwards.
		/// </summary>
		protected static void EnregistrerBinaire(Stream stream, DonneePersistanteBase groupe)
		{
			using (BinaryWriter binaryWriter = new BinaryWriter(stream))
			{
				ConvertisseurToBinaire.ToBinaire(groupe, binaryWriter);
			}
		}

		/// <summary>
		/// Converts the binary group to its dictionary form first, then serialises it with the
		/// overload below.
		/// </summary>
		protected static void EnregistrerXML(Stream stream, GroupePersistantBinaire groupe)
		{
			EnregistrerXML(stream, groupe.ToGroupePersistantDico());
		}

		/// <summary>
		/// The whole XML text is produced in memory before a single Write. Disposing the
		/// StreamWriter also closes the passed stream, and this constructor writes UTF-8 without a
		/// byte-order mark.
		/// </summary>
		protected static void EnregistrerXML(Stream stream, DonneePersistanteBase groupe)
		{
			using (StreamWriter xmlTextWriter = new StreamWriter(stream))
			{
				xmlTextWriter.Write(ConvertisseurToXML.ToXML(groupe));
			}
		}

		#endregion

		#region chargement depuis binaire XML

		/// <summary>
		/// The last key to load is passed to the converter unchanged; as with saving, the stream is
		/// closed when the BinaryReader is disposed.
		/// </summary>
		protected static DonneePersistanteBase ChargerBinaire(Stream stream, string dernierecleACharger = null)
		{
			using (BinaryReader binaryReader = new BinaryReader(stream))
			{
				return ConvertisseurFromBinaire.CreerFromBinaire(binaryReader, dernierecleACharger);
			}
		}

		/// <summary>
		/// Reads one entry of an open zip archive into memory and fills the group from it. The
		/// entry name must equal chemin exactly, because the comparison is ordinal and
		/// case-sensitive. Only XmlException is turned into a failed result; if no entry matches,
		/// First throws InvalidOperationException, which is not caught here and reaches the caller.
		/// </summary>
		protected static RetourAvecErreur ChargerXML(string chemin, ZipFile zipFile, IGroupePersistance groupe, string derniereCleACharger = null)
		{
			try
			{
				MemoryStream stream = new MemoryStream();
				zipFile.Entries.First(newEntry => newEntry.FileName == chemin).Extract(stream);
				// Extract leaves the position at the end of the data, so the stream is rewound or
				// the XML reader would see no content.
				stream.Seek(0, SeekOrigin.Begin);
				ConvertisseurFromXML.RemplirFromXML(groupe, stream, derniereCleACharger);
				return RetourAvecErreur.OperationReussie;
			}
			catch (System.Xml.XmlException exc)
			{
				// The same formatted message is both logged and returned, with the parser's own
				// message as the detail.
				Journal.EcrireException(exc, string.Format(Traduction.rs_ImpossibleOuvrirFichier, chemin));

				return new RetourAvecErreur(false, string.Format(Traduction.rs_ImpossibleOuvrirFichier, chemin), exc.Message);
			}
		}

		/// <summary>
		/// Reads a group from a file on disk. The using closes the file before the result reaches
		/// the caller, even though the return is inside the block. Only XmlException is converted
		/// into a failed result; I/O errors while opening still propagate.
		/// </summary>
		protected static RetourAvecErreur ChargerXML(string chemin, IGroupePersistance groupe, string derniereCleACharger = null)
		{
			try
			{
				using (Stream stream = FileHelper.OuvrirFichierLecture(chemin))
				{
					ConvertisseurFromXML.RemplirFromXML(groupe, stream, derniereCleACharger);

					return RetourAvecErreur.OperationReussie;
				}
			}
			catch (System.Xml.XmlException exc)
			{
				Journal.EcrireException(exc, string.Format(Traduction.rs_ImpossibleOuvrirFichier, chemin));

				return new RetourAvecErreur(false, string.Format(Traduction.rs_ImpossibleOuvrirFichier, chemin), exc.Message);
			}
		}

		/// <summary>
		/// Fills the group from a reader that the caller already holds; the reader is neither
		/// created nor disposed here, so its lifetime stays with the caller.
		/// </summary>
		protected static RetourAvecErreur ChargerXML(System.Xml.XmlReader reader, IGroupePersistance groupe, string derniereCleACharger = null)
		{
			try
			{
				ConvertisseurFromXML.RemplirFromXML(groupe, reader, derniereCleACharger);

				return RetourAvecErreur.OperationReussie;
			}
			catch (System.Xml.XmlException exc)
			{
				// BaseURI is the only location information available from a bare reader, so it
				// stands in for the file path in the message.
				Journal.EcrireException(exc, string.Format(Traduction.rs_ImpossibleOuvrirFichier, reader.BaseURI));

				return new RetourAvecErreur(false, string.Format(Traduction.rs_ImpossibleOuvrirFichier, reader.BaseURI), exc.Message);
			}
		}

		#endregion

		#endregion

		#region implementation de IPersistanceMySystem

		/// <summary>
		/// Echo check with no side effects: Hello("ping") returns "you say ping, me say Hello".
		/// </summary>
		public string Hello(string message)
		{
			return string.Format("you say {0}, me say Hello", message);
		}


		/// <summary>
		/// Wraps all the binary groups into one list group and writes a single file whose path
		/// comes from the subclass for the given storage type. A null list throws inside the try,
		/// so the exception is logged and returned as a failed result rather than thrown.
		/// </summary>
		public RetourAvecErreur EnregistrerModelManagement(List<GroupePersistantBinaire> groupe, EnumTypeStockageFichier typeStockageMySystem, Jeton jetonModificateur)
		{
			try
			{
				string fichier = GetPathModelManagement(typeStockageMySystem);

				// The capacity is set to groupe.Count because every input group is converted one
				// to one by the following AddRange.
				GroupePersistantList liste = new GroupePersistantList(GroupePersistantItemProjet._GROUPE_ITEMPROJET, groupe.Count);
				liste.AddRange(groupe.Select(gp => gp.ToGroupePersistantDico()));

				// This is the only shown caller that passes false for addDirectoryByName.
				return EnregistrerFichier(fichier, typeStockageMySystem, liste, false);
			}
			catch (Exception ex)
			{
				Journal.EcrireException(ex, null);
				return new RetourAvecErreur(ex, true, null);
			}
		}

		public RetourAvecErreur EnregistrerProjectInf(GroupePersistantBinaire groupe, EnumTypeStockageFichier typeStockageMySystem)
		{
			try
			{
				// The root folder is created before the data folder beneath it, so the project
				// file always has a complete folder tree to land in.
				CreerDossier(_Configuration.CheminMySystem);
				//complétude de l'architecture
				CreerDossier(_Configuration.CheminDossierDonnee());

				string filename = _Configuration.GetCheminFichierProject(typeStockageMySystem);

				return EnregistrerFichier(filename, typeStockageMySystem, groupe.ToGroupePersistantDico(), true);
			}
			catch (Exception exc)
			{
				Journal.EcrireException(exc, null);
				return new RetourAvecErreur(exc, true, null);
			}
		}

		/// <summary>
		/// Writes a connection as one or more files inside a folder named after the connection. The
		/// folder is &lt;model root&gt;/&lt;NomDossier with separators
		/// normalised&gt;/&lt;NomItem&gt;, and each part is saved to &lt;NomItem&gt;.inf for XML or
		/// &lt;NomItem&gt;.infb for binary. A part of type Droit gets Traduction.ex_Droit appended
		/// to that name.
		/// </summary>
		public RetourAvecErreur EnregistrerConnexion(ItemPersistantBinaire connexion, GroupePersistantBinaire nouveauxDroits,
			EnumTypeStockageFichier typeStockageMySystem, Jeton jetonModificateur)
		{
			try
			{
				// Splits the connection into its parts, each tagged with an extension type; the
				// loop below saves each part that has a group.
				ValueTuple<ItemPersistantDico, EnumTypeExtentionFichier>[] items = DecoupeGroupeItem(connexion, false);

				string pathDossier = MyFile.Data.Helper.PathHelper.Combiner(GetPathDossierModel(), MyFile.Data.Helper.PathHelper.ChangerSeparateurs(connexion.NomDossier), connexion.NomItem);
				CreerDossier(pathDossier);

				string pathBase = MyFile.Data.Helper.PathHelper.Combiner(pathDossier, connexion.NomItem)
					+ ((typeStockageMySystem == EnumTypeStockageFichier.XML) ? _EXTENSION_GENERIQUE_GRAY : _EXTENSION_GENERIQUE_BIN);

				// Parts are written one at a time. The first failure returns immediately, so files
				// already written for earlier parts stay on disk and later parts are not
				// attempted.
				foreach (var (item, typeExt) in items)
				{
					string pathItem = pathBase;
					if (typeExt == EnumTypeExtentionFichier.Droit)
						pathItem += Traduction.ex_Droit;

					// A part without a group is skipped silently instead of producing an empty
					// file.
					if (item.Group != null)
					{
						RetourAvecErreur resultat = EnregistrerFichier(pathItem, typeStockageMySystem, item.Group, true);
						if (!resultat.IsOperationReussie)
							return resultat;
					}
				}



				return RetourAvecErreur.OperationReussie;
			}
			catch (Exception exc)
			{
				Journal.EcrireException(exc, null);
				return new RetourAvecErreur(exc, true, null);
			}
		}

		/// <summary>
		/// Saves user management at one inheritance level, then optionally recurses upward one
		/// level at a time until the full inheritance depth is reached. enregistrerFunc receives
		/// the serialised group, the chosen storage type and a model level counted from the other
		/// end. Exceptions are not caught here, but the finally block resets the level to save to 0
		/// on every exit.
		/// </summary>
		internal static RetourAvecErreur EnregistrerAvecHeritage(GestionUtilisateurs gestionUtilisateurs, bool propageToAncetres, Func<GroupePersistantDico, EnumTypeStockageFichier, int, RetourAvecErreur> enregistrerFunc, int niveauHeritage)
		{
			try
			{
				gestionUtilisateurs.SetNiveauAEnregistrer(niveauHeritage);
				// The |= makes the lock sticky: once any level above 0 is saved it stays true on
				// the object, and the finally block does not reset it, so later saves also go out
				// as binary.
				gestionUtilisateurs.IsExportVerrouilled |= niveauHeritage != 0;
				// Inverts the level. With a total depth of 3, niveauHeritage 0 gives 3, 1 gives 2,
				// 2 gives 1 and 3 gives 0.
				int niveauHeritageModele = (niveauHeritage > 0)
					? gestionUtilisateurs.Heritage.GetNiveauHeritage() - niveauHeritage
					: gestionUtilisateurs.Heritage.GetNiveauHeritage();

				// Serialisation happens after SetNiveauAEnregistrer, because the level set above
				// must be in place when the object is written out and cleaned.
				GroupePersistantDico gp = (GroupePersistantDico)Enregistrable.Enregistrer(gestionUtilisateurs);
				GestionUtilisateursPersistanceMySystem.CleanUpForSave(gp, gestionUtilisateurs, niveauHeritage);

				// The storage type is binary when the export lock is set and XML otherwise.
				// Starting at level 0 with a depth of 2 and the lock clear, level 0 is saved as
				// XML with model level 2, then level 1 as binary with 1, then level 2 as binary
				// with 0.
				RetourAvecErreur result = enregistrerFunc(gp, gestionUtilisateurs.IsExportVerrouilled ? EnumTypeStockageFichier.Binaire : EnumTypeStockageFichier.XML, niveauHeritageModele);
				if (!result.IsOperationReussie)
					return result;

				if (!propageToAncetres)
					return RetourAvecErreur.OperationReussie;

				// Recursion stops once niveauHeritage reaches the depth returned by
				// GetNiveauHeritage, and a failed save at any level returns before going further
				// up.
				if (propageToAncetres && niveauHeritage < gestionUtilisateurs.Heritage.GetNiveauHeritage())
					return EnregistrerAvecHeritage(gestionUtilisateurs, true, enregistrerFunc, niveauHeritage + 1);

				return RetourAvecErreur.OperationReussie;
			}
			finally
			{
				// Each nested call runs its own finally, but nothing is done after the inner call
				// returns, so the value is 0 once the whole chain has ended.
				gestionUtilisateurs.SetNiveauAEnregistrer(0);
			}
		}

		/// <summary>
		/// Uses the same folder layout as a connection: &lt;model
		/// root&gt;/&lt;NomDossier&gt;/&lt;NomItem&gt;/&lt;NomItem&gt;.dosx for XML or .dosb for
		/// binary. Only the Group of the converted item is written.
		/// </summary>
		public RetourAvecErreur EnregistrerDossier(ItemPersistantBinaire dossier, GroupePersistantBinaire nouveauxDroits,
			EnumTypeStockageFichier typeStockageMySystem, Jeton jetonModificateur)
		{
			try
			{
				string pathDossier = MyFile.Data.Helper.PathHelper.Combiner(GetPathDossierModel(), MyFile.Data.Helper.PathHelper.ChangerSeparateurs(dossier.NomDossier), dossier.NomItem);
				CreerDossier(pathDossier);

				string nomFichier = MyFile.Data.Helper.PathHelper.Combiner(pathDossier, dossier.NomItem)
					+ ((typeStockageMySystem == EnumTypeStockageFichier.XML) ? _EXTENSION_DOSSIER_XML : _EXTENSION_DOSSIER_BIN);

				return EnregistrerFichier(nomFichier, typeStockageMySystem, dossier.ToItemPersistantDico().Group, true);
			}
			catch (Exception exc)
			{
				Journal.EcrireException(exc, null);
				return new RetourAvecErreur(exc, true, null);
			}
		}

		/// <summary>
		/// Correspondence tables share one flat folder given by the subclass. Each table becomes
		/// &lt;folder&gt;/&lt;nomTable&gt;.corx or .corb, so two tables with the same name
		/// overwrite each other.
		/// </summary>
		public RetourAvecErreur EnregistrerTableCorrespondance(bool isPrevenirAutreUsers, string nomTable,
			GroupePersistantBinaire groupe, EnumTypeStockageFichier typeStockageMySystem, Jeton jetonModificateur)
		{
			try
			{
				string pathDossier = GetPathTableCorrespondance();
				CreerDossier(pathDossier);

				string nomFichier = MyFile.Data.Helper.PathHelper.Combiner(pathDossier, nomTable)
					+ ((typeStockageMySystem == EnumTypeStockageFichier.XML) ? _EXTENSION_CORRESPONDANCE_XML : _EXTENSION_CORRESPONDANCE_BIN);

				return EnregistrerFichier(nomFichier, typeStockageMySystem, groupe.ToGroupePersistantDico(), true);
			}
			catch (Exception exc)
			{
				Journal.EcrireException(exc, null);
				return new RetourAvecErreur(exc, true, null);
			}
		}

		/// <summary>
		/// Adding a table is the same file write as saving it, with isPrevenirAutreUsers forced to
		/// true.
		/// </summary>
		public RetourAvecErreur AjouterTableCorrespondance(string nomTable, GroupePersistantBinaire groupe,
			EnumTypeStockageFichier typeStockageMySystem, Jeton jetonModificateur)
		{
			return EnregistrerTableCorrespondance(true, nomTable, groupe, typeStockageMySystem, jetonModificateur);
		}

		/// <summary>
		/// For local files, locks are not recorded: lock and unlock calls in this region return
		/// success without any state change, so nothing stops two callers from both obtaining the
		/// same lock.
		/// </summary>
		public RetourAvecErreur DeverrouillerTablesCorrespondances(Jeton jeton)
		{
			return RetourAvecErreur.OperationReussie;
		}

		public RetourAvecErreur VerrouillerTablesCorrespondances(Jeton jeton)
		{
			return RetourAvecErreur.OperationReussie;
		}

		/// <summary>
		/// The payload is null rather than a tuple, so callers must check for null before reading
		/// the lock flag or the token.
		/// </summary>
		public RetourAvecErreur<Tuple<bool, Jeton>> IsTablesCorrespondancesVerrouilled()
		{
			return RetourAvecErreurHelper.Create<Tuple<bool, Jeton>>(null);
		}


		public RetourAvecErreur DeverrouillerGestionETL(Jeton jeton)
		{
			return RetourAvecErreur.OperationReussie;
		}

		public RetourAvecErreur VerrouillerGestionETL(Jeton jeton)
		{
			return RetourAvecErreur.OperationReussie;
		}

		public RetourAvecErreur<Tuple<bool, Jeton>> IsGestionETLVerrouilled()
		{
			return RetourAvecErreurHelper.Create<Tuple<bool, Jeton>>(null);
		}

		/// <summary>
		/// Accepts the item and returns success without writing the groups it is given.
		/// </summary>
		public RetourAvecErreur AjouterItemProjet(EnumItemProjetType itemProjetType, string id, string idParent,
			Jeton jetonModificateur, GroupePersistantBinaire groupe, GroupePersistantBinaire droit)
		{
			return RetourAvecErreur.OperationReussie;
		}

		public RetourAvecErreur VerrouillerItem(string idItem, Jeton jetonModificateur)
		{
			return RetourAvecErreur.OperationReussie;
		}

		/// <summary>
		/// Has no await, so it completes synchronously and returns an already finished task.
		/// </summary>
		public async Task<RetourAvecErreur> VerrouillerItemAsync(string idItem, Jeton jetonModificateur)
		{
			return RetourAvecErreur.OperationReussie;
		}



		public RetourAvecErreur DeverrouillerItem(string idItem, Jeton jetonModificateur)
		{
			return RetourAvecErreur.OperationReussie;
		}

		public async Task<RetourAvecErreur> DeverrouillerItemAsync(string idItem, Jeton jetonModificateur)
		{
			return RetourAvecErreur.OperationReussie;
		}

		public RetourAvecErreur RenommerItem(string idItem, string nom, Jeton jetonModificateur)
		{
			return RetourAvecErreur.OperationReussie;
		}

		/// <summary>
		/// Returns a null dictionary rather than an empty one; callers iterating the result must
		/// check for null.
		/// </summary>
		public RetourAvecErreur<Dictionary<string, Jeton>> GetItemsProjetVerrouilledCollaboratif()
		{
			return RetourAvecErreurHelper.Create<Dictionary<string, Jeton>>(null);
		}

		public RetourAvecErreur<List<Jeton>> GetVerrouilleursCollaboratif(string nomProjet)
		{
			return RetourAvecErreurHelper.Create<List<Jeton>>(null);
		}

		public RetourAvecErreur VerrouillerModelesPublied(Jeton jeton)
		{
			return RetourAvecErreur.OperationReussie;
		}

		public RetourAvecErreur DeverrouillerModelesPublied(Jeton jeton)
		{
			return RetourAvecErreur.OperationReussie;
		}

		public RetourAvecErreur<Tuple<bool, Jeton>> IsModelesPubliedVerrouilled()
		{
			return RetourAvecErreurHelper.Create<Tuple<bool, Jeton>>(null);
		}
		/// <summary>
		/// Accepts the distribution and returns success without storing the group.
		/// </summary>
		public RetourAvecErreur AjouterDiffusion(EnumTypeDiffusion typeDiffusion, bool isDossier, string id, string idParent,
			Jeton jetonModificateur, GroupePersistantBinaire groupe)
		{

			return RetourAvecErreur.OperationReussie;
		}

		public RetourAvecErreur VerrouillerDiffusion(string idDiffusion, Jeton jetonModificateur)
		{
			return RetourAvecErreur.OperationReussie;
		}

		public async Task<RetourAvecErreur> VerrouillerDiffusionAsync(string idDiffusion, Jeton jetonModificateur)
		{
			return RetourAvecErreur.OperationReussie;
		}

		public RetourAvecErreur DeverrouillerDiffusion(string idDiffusion, Jeton jetonModificateur)
		{
			return RetourAvecErreur.OperationReussie;
		}

		public async Task<RetourAvecErreur> DeverrouillerDiffusionAsync(string idDiffusion, Jeton jetonModificateur)
		{
			return RetourAvecErreur.OperationReussie;
		}
		public RetourAvecErreur VerrouillerDashboard(string idDashboard, Jeton jetonModificateur)
		{
			return RetourAvecErreur.OperationReussie;
		}

		public async Task<RetourAvecErreur> VerrouillerDashboardAsync(string idDashboard, Jeton jetonModificateur)
		{
			return RetourAvecErreur.OperationReussie;
		}


		public RetourAvecErreur DeverrouillerDashboard(string idDashboard, Jeton jetonModificateur)
		{
			return RetourAvecErreur.OperationReussie;
		}

		public async Task<RetourAvecErreur> DeverrouillerDashboardAsync(string idDashboard, Jeton jetonModificateur)
		{
			return RetourAvecErreur.OperationReussie;
		}

		/// <summary>
		/// Unlike the lock queries above, which use Create, these use CreateAvecErreur, still with
		/// a null dictionary as the payload.
		/// </summary>
		public RetourAvecErreur<Dictionary<string, Jeton>> GetDiffusionsVerrouilled()
		{
			return RetourAvecErreurHelper.CreateAvecErreur<Dictionary<string, Jeton>>(null);
		}

		public RetourAvecErreur<Dictionary<string, Jeton>> GetDashboardsVerrouilled()
		{
			return RetourAvecErreurHelper.CreateAvecErreur<Dictionary<string, Jeton>>(null);
		}

		/// <summary>
		/// Builds an already completed task around an empty list; the dashboards passed in are not
		/// examined.
		/// </summary>
		public Task<RetourAvecErreur<IReadOnlyList<string>>> GetDashboardsModifiedAsync(IEnumerable<(string Identifiant, IdVersion Version)> dashboards)
		{
			return Task.FromResult(RetourAvecErreurHelper.CreateAvecErreur<IReadOnlyList<string>>(new List<string>()));
		}

		/// <summary>
		/// Returns success without sending or storing anything.
		/// </summary>
		public RetourAvecErreur NotifierServeurSMTP(GroupePersistantBinaire groupe)
		{
			return RetourAvecErreur.OperationReussie;
		}

		public RetourAvecErreur VerrouillerEmailSiErreurMessenger(Jeton jeton)
		{
			return RetourAvecErreur.OperationReussie;
		}

		public RetourAvecErreur DeverrouillerEmailSiErreurMessenger(Jeton jeton)
		{
			return RetourAvecErreur.OperationReussie;
		}

		public RetourAvecErreur<Tuple<bool, Jeton>> IsEmailSiErreurMessengerVerrouilled()
		{
			return RetourAvecErreurHelper.CreateAvecErreur<Tuple<bool, Jeton>>(null);
		}


		/// <summary>
		/// Chooses the folder or the item variant with isDossier. The protected overloads take the
		/// new name first and the folder last, the reverse of this signature, and identifiant and
		/// jeton are not passed on.
		/// </summary>
		public RetourAvecErreur RenommerDashboard(string nomDossier, string ancienNom, string nouveauNom, bool isDossier, string identifiant, Jeton jeton)
		{
			if (isDossier)
				return RenommerDashboardDossier(nouveauNom, ancienNom, nomDossier);

			return RenommerDashboard(nouveauNom, ancienNom, nomDossier);
		}



		/// <summary>
		/// Path and folder hooks used by the shown save methods. CreerDossier is called on a path
		/// before any file is written into it, so implementations should accept a folder that
		/// already exists.
		/// </summary>
		protected abstract string GetPathTableCorrespondance();

		protected abstract string GetPathDossierModel();
		protected abstract string GetPathModelManagement(EnumTypeStockageFichier typeStockageMySystem);
		protected abstract void CreerDossier(string dossier);
		/// <summary>
		/// Loading entry points, each left to the subclass; their results are binary groups, the
		/// form the save methods above convert back to dictionaries.
		/// </summary>
		public abstract RetourAvecErreur<GroupePersistantBinaire> ChargerProjet(EnumProduit produit, bool isChargerModele);
		public abstract RetourAvecErreur<GroupePersistantBinaire> ChargerDossiersPublied();

		public abstract RetourAvecErreur ChargerDossierModele(GroupePersistantDico racine);

		public abstract RetourAvecErreur ChargerTablesDeCorrespondance(GroupePersistantDico projet, string dernierecleACharger);

		public abstract RetourAvecErreur<GroupePersistantBinaire> ChargerConnexion(string pathDossier, string nom, bool isConnexionDatabase, bool isLoadTable);

		public abstract RetourAvecErreur<GroupePersistantBinaire> ChargerDossierGray(string pathDossier, string nom);
		public abstract RetourAvecErreur<List<GroupePersistantBinaire>> ChargerDictionnaire(string pathDossier, string nom);

		/// <summary>
		/// numeroHeritageFichier selects which inherited copy of a model to load, in the same
		/// numbering that EnregistrerAvecHeritage passes to its save callback.
		/// </summary>
		public abstract RetourAvecErreur<GroupePersistantBinaire> ChargerModele(string pathModele, string nom, int numeroHeritageFichier);

		public abstract RetourAvecErreur<GroupePersistantBinaire> ChargerTableCorrespondance(string nomTable, string dernierecleACharger);
		public abstract RetourAvecErreur<GroupePersistantBinaire> ChargerDiffusion(string nomDiffusion, string nomDossier, int niveauHeritage = 0);
		public abstract RetourAvecErreur<GroupePersistantBinaire> ChargerDiffusionGray(string cheminDiffusion);

		public abstract RetourAvecErreur<GroupePersistantBinaire> ChargerNomsDiffusions();
		public abstract RetourAvecErreur<GroupePersistantBinaire> ChargerUtilisateurOuGroupe(string loginOuId, bool isFusionnerFiltre, bool isGray, bool isRetrouverViaLogin, bool isChargerQueUtilisateur);
		public abstract RetourAvecErreur<List<GroupePersistantBinaire>> ChargerGroupes(List<string> idUtilisateurs, List<string> idgroupes, bool isXML);
		public abstract RetourAvecErreur<GroupePersistantBinaire> ChargerUtilisateurs(bool fichierXml);
		public abstract RetourAvecErreur<Dictionary<string, string>> ChargerLanguesInternationalisation();
		public abstract RetourAvecErreur<GroupePersistantBinaire> ChargerTraductionProjet(string identifiantLangue);
		public abstract RetourAvecErreur<GroupePersistantBinaire> ChargerTraductionsProjet();

		public abstract RetourAvecErreur EnregistrerInformationsExtension(GroupePersistantBinaire groupe);

		public abstract RetourAvecErreur EnregistrerProjectDictionnaire(GroupePersistantBinaire groupe, EnumTypeStockageFichier typeStockageMySystem);
		public abstract RetourAvecErreur EnregistrerProjectInternationalisation(GroupePersistantBinaire groupe);
		/// <summary>
		/// isEnregistrerAncetre and numeroHeritageFichier correspond to propageToAncetres and the
		/// level in EnregistrerAvecHeritage, which an implementation can use as its recursion
		/// driver.
		/// </summary>
		public abstract RetourAvecErreur EnregistrerModele(ItemPersistantBinaire modele, GroupePersistantBinaire droitsPourCallBackEnregistrerItem, int numeroHeritageFichier, EnumTypeStockageFichier typeStockageMySystem, Jeton jetonModificateur, bool isEnregistrerAncetre);
		public abstract RetourAvecErreur EnregistrerInfoETLModele(ItemPersistantBinaire groupe, EnumTypeStockageFichier typeStockageMySystem,
					Jeton jetonModificateur);

		public abstract RetourAvecErreur ExporterFichierSource(string fichierSource, string cheminRel);

		public abstract RetourAvecErreur ImporterFichierSource(string cheminDossierDonnee, string cheminRel, string nomFichier);

		/// <summary>
		/// Optional parameters default to level 0 and XML storage, so callers that omit them write
		/// the base-level file in XML.
		/// </summary>
		public abstract RetourAvecErreur EnregistrerDiffusion(string nomDiffusion, string nomDossier, string idDiffusion,
			GroupePersistantBinaire groupe, Jeton jetonModificateur, int niveauHeritage = 0, EnumTypeStockageFichier typeStockageMySystem = EnumTypeStockageFichier.XML);

		public abstract RetourAvecErreur EnregistrerInfoExpeditionDiffusion(string nomDiffusion, string nomDossier, GroupePersistantBinaire groupe);
		public abstract RetourAvecErreur EnregistrerDossierDiffusion(string nomDossier, string nomParent, GroupePersistantBinaire groupe, EnumTypeStockageFichier typeStockageMySystem = EnumTypeStockageFichier.XML);

		public abstract RetourAvecErreur RenommerDiffusion(string nouveauNomDiffusion, string ancienNomDiffusion,
			string nomDossier, bool isDossier, string identifiant, Jeton jeton);

		/// <summary>
		/// Deletion contracts take both identifiers and display names, so an implementation can
		/// locate the file by its folder and name while using the identifier elsewhere.
		/// </summary>
		public abstract RetourAvecErreur SupprimerModele(string identifiant, string idParnet, string nomDossier, string nomModele, int niveauHeritage,
			Jeton jetonModificateur, bool isSupprimerDonnees);
		public abstract RetourAvecErreur SupprimerDossier(string identifiant, string idParent, string nomDossierParent, string nomDossier,
			Jeton jetonModificateur);
		public abstract RetourAvecErreur SupprimerConnexion(string identifiant, string idParent, string nomDossierParent, string nomConnexion,
			Jeton jetonModificateur);
		public abstract RetourAvecErreur SupprimerDiffusion(string identifiant, string nomDiffusion, string nomDossier, bool isDossier,
			string nomDossierDonnees, bool isSupprimerDonnees, Jeton jetonModificateur, int numeroHeritageFichier);
		public abstract RetourAvecErreur SupprimerTableCorrespondance(string tableNom, Jeton jetonModificateur);

		public abstract RetourAvecErreur SupprimerFichierSource(string nomFichier);

		//fonctions implémentées dans les services concrets//
		public abstract RetourAvecErreur<GroupePersistantBinaire> ChargerServeursFTP();

		/// <summary>
		/// Project-wide settings stored as single files, matching the _NOM_FICHIER_* constants. The
		/// static LockOneDrive and LockConfigOAuth objects are available to implementations that
		/// need to serialise these reads and writes.
		/// </summary>
		public abstract RetourAvecErreur EnregistrerServeursFTP(GroupePersistantBinaire groupe);

		public abstract RetourAvecErreur<GroupePersistantBinaire> ChargerServeurSMTPGray();

		public abstract RetourAvecErreur<GroupePersistantBinaire> ChargerEmailErreurParDefaut(EnumProduit produit);

		public abstract RetourAvecErreur EnregistrerEmailErreurParDefaut(GroupePersistantBinaire groupe, EnumProduit produit);

		public abstract RetourAvecErreur<GroupePersistantBinaire> ChargerIdentifiantConnexion();

		public abstract RetourAvecErreur EnregistrerIdentifiantConnexion(GroupePersistantBinaire groupe);

		/// <summary>
		/// OneDrive properties and OAuth tokens are paired load/save calls; an implementation that
		/// shares a file between processes can guard each pair with the matching static lock.
		/// </summary>
		public abstract RetourAvecErreur<GroupePersistantBinaire> ChargerProprietesOneDrives();

		public abstract RetourAvecErreur EnregistrerProprietesOneDrives(GroupePersistantBinaire groupe);

		public abstract RetourAvecErreur<GroupePersistantBinaire> ChargerTokensOAuth();

		public abstract RetourAvecErreur EnregistrerTokensOAuth(GroupePersistantBinaire groupe);

		public abstract RetourAvecErreur<string> ChargerProprietesCenter();

		public abstract RetourAvecErreur EnregistrerProprietesCenter(string cheminCenter);

		public abstract RetourAvecErreur RenommerModele(string pathDossier, string ancienNom, string nouveauNom, int niveauHeritage);

		public abstract RetourAvecErreur RenommerConnexion(string pathDossier, string ancienNom, string nouveauNom);

		public abstract RetourAvecErreur RenommerDossier(string pathDossier, string ancienNom, string nouveauNom);

		public abstract RetourAvecErreur RenommerTableCorrespondance(string ancienNom, string nouveauNom, Jeton jeton);

		/// <summary>
		/// The log writers take isAvecBOM, so implementations decide per call whether a byte-order
		/// mark starts the CSV.
		/// </summary>
		public abstract RetourAvecErreur EcrireLogExpeditionCSV(LogExpeditionCSV log, bool isAvecBOM);
		public abstract RetourAvecErreur EcrireLogExpeditionErrorCSV(LogDetailErreur log, bool isAvecBOM, string pathSpecial);
		public abstract RetourAvecErreur EcrireLogETLCSV(LogETLCSV log, bool isAvecBOM);
		public abstract RetourAvecErreur EcrireLogETLErrorCSV(LogDetailErreur log, bool isAvecBOM, string pathSpecial);
		public abstract RetourAvecErreur ViderJournal(EnumTypeLog typeLog, bool isErreur, bool isAvecBOM);

		/// <summary>
		/// Both synchronous and Task-returning forms are declared for log history, and a subclass
		/// must implement each.
		/// </summary>
		public abstract Task<RetourAvecErreur<List<LogHistoriqueLancement>>> GetHistoriqueLancementsFromLogAsync(EnumTypeLog typeLog, string idFilter);

		public abstract RetourAvecErreur<List<LogHistoriqueLancement>> GethistoriqueLancementProgrammationFromLog(string idFilter);

		public abstract Task<RetourAvecErreur<List<LogHistoriqueLancement>>> GethistoriqueLancementProgrammationFromLogAsync(string idFilter);

		public abstract Task<RetourAvecErreur<List<LogDetail>>> GetDetailsFromLogAsync(EnumTypeLog typeLog, string date, string idFilter, bool isProgrammation);

		public abstract RetourAvecErreur<List<LogDetailErreur>> GetDetailErreursOfObjetFromLog(EnumTypeLog typeLog, string startDateTime,
						string idFilter, string nomObjet);

		/// <summary>
		/// Returns a string payload on success, unlike the other source-file operations, which
		/// return a bare result.
		/// </summary>
		public abstract RetourAvecErreur<string> DeplacerFichierSource(string nomFichier, string cheminFichierSource, string cheminDestinationMigration);

		/// <summary>
		/// Defaults match EnregistrerDiffusion: XML storage at level 0 unless the caller says
		/// otherwise.
		/// </summary>
		public abstract RetourAvecErreur EnregistrerETL(string nomETL, string identifiantETL, GroupePersistantBinaire groupe,
								EnumTypeStockageFichier typeStockageMySystem = EnumTypeStockageFichier.XML, int niveauHeritage = 0);
		public abstract RetourAvecErreur EnregistrerETLExecution(string nomETL, GroupePersistantBinaire groupe);
		public abstract RetourAvecErreur<GroupePersistantBinaire> ChargerETL(string cheminETL, string nomETL, int niveauHeritage);
		public abstract RetourAvecErreur<List<string>> RecupererNomsETLs();
		public abstract RetourAvecErreur SupprimerETL(string nomETL, string identifiant, int niveauHeritage = 0);
		public abstract RetourAvecErreur RenommerETL(string ancienNom, string nouveauNom, string identifiant);

		/// <summary>
		/// No defaults here, so callers must always state the storage type, whether the schedule is
		/// new and the inheritance level.
		/// </summary>
		public abstract RetourAvecErreur EnregistrerProgrammation(string nom, string identifiant, GroupePersistantBinaire groupe,
								EnumTypeStockageFichier typeStockageMySystem, bool isAjout, Jeton jeton, int niveauHeritage);
		public abstract RetourAvecErreur EnregistrerProgrammationExecution(string nom, GroupePersistantBinaire groupe);
		public abstract RetourAvecErreur RenommerProgrammation(string ancienNom, string nouveauNom, string identifiant);
		public abstract RetourAvecErreur<GroupePersistantBinaire> ChargerProgrammation(string nomProgrammation, int niveauHeritage);
		public abstract RetourAvecErreur<List<string>> RecupererNomsProgrammations();
		public abstract RetourAvecErreur SupprimerProgrammation(string nom, string identifiant, Jeton jeton, int niveauHeritage = 0);

		/// <summary>
		/// Checks of remote or local file locations receive a connection-credentials group, so
		/// implementations can reach server paths as well as local ones.
		/// </summary>
		public abstract RetourAvecErreur IsFichierExiste(string dossier, string cheminFichier, EnumEmplacementFichier emplacement, GroupePersistantBinaire gpIdentifiantConnexion);
		public abstract RetourAvecErreur IsCheminValide(string chemin, GroupePersistantBinaire gpIdentifiantConnexion);
		public abstract RetourAvecErreur IsConsoFichierExiste(string dossier, string masque, GroupePersistantBinaire gpIdentifiantConnexion);
		public abstract RetourAvecErreur<List<GroupePersistantBinaire>> ListerFichiersServeur(string dossierServeur, GroupePersistantBinaire gpIdentifiantConnexion, string cheminRelatif);
		public abstract RetourAvecErreur<List<GroupePersistantBinaire>> ListerDossiersDashboards(GroupePersistantBinaire gpIdentifiantConnexion, string cheminRelatif);

		/// <summary>
		/// Project-level queries returning a flag or a version enum in place of a group.
		/// </summary>
		public abstract RetourAvecErreur<bool> IsGestionUtilisateurPink();

		public abstract RetourAvecErreur<EnumVersionProjet> GetVersionProjet();

		public abstract RetourAvecErreur CopierFichiersDonneesPourModeleFichier(string nomDossierDataUniqueSource, string nomDossierDataUniqueDest);

		public abstract RetourAvecErreur<bool> AjouterProgrammeToProgrammation(string nomProgrammation, string idProgramme,
			string nomProgramme, EnumTypeProgramme type, Jeton jeton);

		public abstract RetourAvecErreur<bool> SupprimerProgrammeToProgrammation(string nomProgrammation, string idProgramme,
			string nomProgramme, Jeton jeton);

		#region Dashboards
		/// <summary>
		/// The dashboard contracts mirror the model ones, with an inheritance level and XML storage
		/// as the defaults on save and delete.
		/// </summary>
		public abstract RetourAvecErreur<GroupePersistantBinaire> ChargerDashboardIndex();
		public abstract RetourAvecErreur<GroupePersistantBinaire> ChargerDashboard(string nom, string cheminRelatifDossier, int niveauHeritage, string identifiant);
		public abstract RetourAvecErreur EnregistrerDashboardLocal(ItemPersistantBinaire groupe, int niveauHeritage = 0, EnumTypeStockageFichier typeStockageMySystem = EnumTypeStockageFichier.XML);

		public abstract RetourAvecErreur EnregistrerDashboardDossier(ItemPersistantBinaire dossier, EnumTypeStockageFichier typeStockageMySystem = EnumTypeStockageFichier.XML, int niveauHeritage = 0);
		public abstract RetourAvecErreur SupprimerDashboard(string nom, string parent, string identifiant, Jeton jeton, int niveauHeritage = 0);
		public abstract RetourAvecErreur SupprimerDashboardDossier(string nom, string parent, List<string> listIdentifiants, Jeton jeton, string identifiantDashboardDossier);

		public abstract RetourAvecErreur DeplacerDashboard(string nomDossier, string nouveauPath, string identifiant, string identifiantNouveauParent, Jeton jeton);

		public abstract RetourAvecErreur DeplacerDossierDashboard(string nomDossier, string nouveauPath, string identifiant, string identifiantNouveauParent, Jeton jeton);

		public abstract RetourAvecErreur MettreAJourIdDashboard(string ancienIdentifiant, string nouvelIdentifiant, string nomDashboard, Jeton jeton);

		/// <summary>
		/// Protected targets of the public RenommerDashboard dispatcher above; they receive the new
		/// name first, so implementations must follow this order, not the public one.
		/// </summary>
		protected abstract RetourAvecErreur RenommerDashboardDossier(string nouveauNomDashboard, string ancienNomDashboard, string nomDossier);
		protected abstract RetourAvecErreur RenommerDashboard(string nouveauNomDashboard, string ancienNomDashboard, string nomDossier);
		#endregion

		/// <summary>
		/// Declared separately from EnregistrerAvecHeritage, so backing up user management is left
		/// entirely to the subclass.
		/// </summary>
		public abstract RetourAvecErreur BackUpGestionUtilisateurs();

		#region gestion Audit
		/// <summary>
		/// Audit settings are paired get/set calls; the retention period is an int count of days.
		/// </summary>
		public abstract RetourAvecErreur<bool> GetIsAuditActived();
		public abstract RetourAvecErreur SetIsAuditActived(bool isActived);
		public abstract RetourAvecErreur<int> GetAuditDureeConservationEnJours();
		public abstract RetourAvecErreur SetAuditDureeConservationEnJours(int auditDureeConservationEnJours);
		public abstract RetourAvecErreur EnregistrerAuditChamp(List<DetailedFieldLogsDTO> detailedFieldLogsDtos);
		public abstract RetourAvecErreur EnregistrerAuditDiffusionProgrammation(List<DetailedDistributionLogsDTO> detailedDistributionLogsDtos);
		public abstract RetourAvecErreur EnregistrerAuditDashboard(List<DetailedDashboardLogsDTO> detailedDashboardLogsDtos);
		#endregion

		/// <summary>
		/// Impact queries are keyed by (table, field) tuples or model identifiers and return the
		/// impacted items per key, with the sets of keys chosen by the caller.
		/// </summary>
		public abstract RetourAvecErreur<Dictionary<(string, string), List<ImpactEtDependanceItemImpacted>>> GetImpactEtDependanceItemsImpacted(IEnumerable<(string, string)> idChamps);
		public abstract RetourAvecErreur<Dictionary<string, List<ImpactEtDependanceItemImpacted>>> GetImpactEtDependanceModeles(IEnumerable<string> identifiantModeles);
		public abstract RetourAvecErreur<ImpactEtDependanceAnalyseDetail> GetImpactEtDependanceDetail(ImpactEtDependanceAnalyseDetailParametres parametres);

		public abstract void ChargerImpactsEtDependancesLecteurs(Dictionary<(string, string), List<ImpactEtDependanceItemImpacted>> itemsImpacteds);

		public abstract RetourAvecErreur<Dictionary<(string, string), List<ImpactEtDependanceItemImpacted>>> GetImpactsEtDependancesClasseursImpacted(IEnumerable<(string idTable, string idChamp)> idChamps);

		public abstract RetourAvecErreur<IEnumerable<ImpactEtDependanceDetailDiffusion>> GetImpactEtDependanceDetailDiffusion(ImpactEtDependanceAnalyseDetailParametres parametres);

		public abstract RetourAvecErreur<IEnumerable<ImpactEtDependanceDetailTableauDeBord>> GetImpactEtDependanceDetailTableauDeBord(ImpactEtDependanceAnalyseDetailParametres parametres);

		public abstract RetourAvecErreur<IEnumerable<ImpactEtDependanceDetailClasseur>> GetImpactEtDependanceDetailClasseur(ImpactEtDependanceAnalyseDetailParametres parametres);

		/// <summary>
		/// Returns one result per refreshed connection token rather than a single combined result.
		/// </summary>
		public abstract Task<List<RetourAvecErreur>> ActualiserTokensConnexions(string nomProjet);

		public abstract RetourAvecErreur VerifierObsolescenceElements(string nomProjet);
		public abstract RetourAvecErreur<GroupePersistantBinaire> GetFichierConfigExport();

		/// <summary>
		/// Attributes follow the same storage-type and inheritance-level pattern as models and
		/// distributions, matching the .attrx/.attrb constants and their ".h{0}" variants.
		/// </summary>
		public abstract RetourAvecErreur EnregistrerAttribut(string nom, GroupePersistantBinaire groupe,
							EnumTypeStockageFichier typeStockageMySystem, int niveauHeritage);

		public abstract RetourAvecErreur ExporterFichierDiffused(string fichierSource, string cheminRel);


		public abstract RetourAvecErreur ImporterFichierDiffused(string cheminDossierMessenger, string cheminRel, string nomFichier);

		public abstract RetourAvecErreur<List<string>> RecupererNomsAttributs();

		public abstract RetourAvecErreur<GroupePersistantBinaire> ChargerAttribut(string nomAttribut, int i);

		public abstract RetourAvecErreur MiseAJourIdentifiantModele(string nomProjet);

		public abstract RetourAvecErreur<bool> GetModelsToUpdate(string nomProjet);

		public abstract RetourAvecErreur DeclarerFinImportExtension(string nomNomProjet, Jeton jetonModificateur);

		public abstract RetourAvecErreur DeclarerFinSuppressionExtension(string nomNomProjet, Jeton jetonModificateur);
		/// <summary>
		/// The Task-returning forms must be awaited by callers to observe failures, since their
		/// results come only when the task completes.
		/// </summary>
		public abstract Task<RetourAvecErreur> PurgeLog();

		public abstract Task<RetourAvecErreur> EnregistrerPalettesProjet(GroupePersistantBinaire palettesManager, GroupePersistantBinaire themeProjet, Jeton jetonModificateur);

		/// <summary>
		/// Either element of the returned pair is nullable, so callers must handle a missing
		/// palette manager or a missing theme on their own.
		/// </summary>
		public abstract Task<RetourAvecErreur<(GroupePersistantBinaire?, GroupePersistantBinaire?)>> ChargerPalettesProjet();


		/// <summary>
		/// Renames the source-configuration folder of a model when its identifier changes;
		/// subclasses choose how to handle a missing old folder.
		/// </summary>
		public abstract RetourAvecErreur RenomerDossierConfigurationSourceModel(string oldIdentifiant, string newIdentifiant);


		#endregion
	}
}
