/*
 * Window that, on its first render, centres itself over the spreadsheet, runs a save sequence on a
 * worker thread and then closes. The sequence freezes the workbook and saves a copy to a final
 * path. If an initial copy exists, it reopens that copy. It then saves over the workbook path in
 * Open XML format, unfreezes, deletes the initial copy and refreshes a toolbar icon. Message
 * reports each step to the bound view.
 */
using System.Windows;
using GalroVik.RUI.Vue.Fenetres;
using MyTableur.FW.FW.Classe;
using MyTranslation.FW.Extension;

namespace App.Views
{
	#region

	using System;
	using System.Windows.Automation.Peers;
	using System.Windows.Controls;
	using System.Windows.Media;
	using MyCore.FW.Helper;
	using MyTranslation.FW;
	using MyFile.Data.Helper;
	using static MyFile.Data.Helper.FileHelper;
	using GalroVik.FW.Annexe;
	using GalroVik.FW.Diagnostics;
	using GalroVik.RUI.Vue.Fenetres;
	using MyTableur.FW.FW.MyEnum;
	using MyTableur.FW.FW.Struct;
	using System.Threading.Tasks;

	#endregion

	internal sealed partial class SaveCopyForm : FormVM
	{
		#region Champs

		/// <summary>
		/// Computed once from the Message expression and used when raising change notifications.
		/// </summary>
		private static readonly string MessagePropertyName = ReflexionHelper<SaveCopyForm>.GetNomMembreAvecAjout(form => form.Message);

		private readonly bool isClasseurLaisseOuvert;
		private readonly TableurBase tableurCourant;
		private string message = string.Empty;
		/// <summary>
		/// Keeps the save from restarting, because OnRender runs again on each re-render.
		/// </summary>
		private bool isEnregistrementLance;

		#endregion

		#region Constructeurs

		public SaveCopyForm(bool isLaisserClasseurOuvert, TableurBase tableur)
		{
			isClasseurLaisseOuvert = isLaisserClasseurOuvert;
			tableurCourant = tableur;
			InitializeComponent();
		}

		#endregion

		#region Propriétés surchargées

		public override string NomUniquePourSizeForm => StringLookup.diy(-1113802219);

		#endregion

		#region Propriétés

		public string Message
		{
			get => message;
			set
			{
				message = value; 
				OnPropertyChanged(MessagePropertyName); 
			}
		}

		#endregion

		#region Méthodes privées

		protected override void OnRender(DrawingContext drawingContext)
		{
			base.OnRender(drawingContext);

			System.Drawing.Point pt = tableurCourant.GetPointCentralDuTableur();

			// For example, a central point at X 800 with an ActualWidth of 400 puts Left at 600.
			Left = pt.X - (ActualWidth / 2);
			Top = pt.Y - (ActualHeight / 2);

			string pathClasseur = tableurCourant.CheminClasseur;
			string initialFilePath = UndoRedoFilePath.GetCopyInitial(pathClasseur);
			string finalFilePath = UndoRedoFilePath.GetCopyFinal(pathClasseur);

			// The save sequence is started from OnRender, only on the first time the window is
			// rendered.
			if (isEnregistrementLance)
			{
				return;
			}

			isEnregistrementLance = true;
			EnregistrerPuisFermer(pathClasseur, initialFilePath, finalFilePath);
		}

		private async void EnregistrerPuisFermer(string pathClasseur, string initialFilePath, string finalFilePath)
		{
			// The await resumes on the UI thread, so Close is called there once the save finishes.
			await Task.Run(() => EnregistrerDocumentFinal(pathClasseur, initialFilePath, finalFilePath));
			Close();
		}
		
		private void EnregistrerDocumentFinal(string pathClasseur, string initialFilePath, string finalFilePath)
		{
			tableurCourant.Figer();

			Message = Traduction.rs_EnregistrementFichierCours;

			#region Enregistrer le fichier finale

			tableurCourant.EnregistrerCopieSous(finalFilePath);

			#endregion

			#region Charger le fichier original

			if (FileHelper.IsFichierExiste(initialFilePath))
			{
				Message = Traduction.rs_OuvertureAncienneVersion;

				// Loading the initial copy means the next save writes its content over the
				// workbook path. Without one, the current content is saved there.
				tableurCourant.ChangerFichier(initialFilePath);
			}

			#endregion

			#region Enregistrer le fichier original

			Message = Traduction.rs_EnregistrementFichier;

			tableurCourant.EnregistrerSous(pathClasseur, EnumFormat.XlOpenXmlWorkbook, new OptionsCSV());

			tableurCourant.Defiger();

			#endregion

			#region Supprimer les fichiers temporaires

			FileHelper.SupprimerFichier(initialFilePath);

			#endregion

			tableurCourant.MettreAJourIconeBarreOutil();
		}

		#endregion
	}
}
