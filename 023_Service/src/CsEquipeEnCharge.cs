#region Imports

using System.Collections.Generic;

using GalroVik.FW.Diagnostics;
using GalroVik.FW.Helper;

#endregion

/// <summary> 
///    Dossiers en cours des équipes
/// </summary>
internal sealed class JournalEntry
{
   #region Propriétés

   /// <summary> 
   ///    Identifiant de l'équipe
   /// </summary>
   private int teamId;

   /// <summary> 
   ///    Message
   /// </summary>
   private readonly string message;

   /// <summary> 
   ///    Message avec nombre de dossier
   /// </summary>
   private string messageWithCount;

   #endregion

   #region Constructeurs

   /// <summary>
   ///    Constructeur par défaut
   /// </summary>
   public JournalEntry() { }

   #endregion
}

[System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "CA1001:Les types possèdant des champs suppressibles doivent également être suppressibles", Justification = "Compteur performance")]
internal sealed partial class DiagnosticJournal
{
   #region Propriétés

   /// <summary>
   /// Readonly, so it is assigned only in the constructor and kept for the journal's whole
   /// lifetime.
   /// </summary>
   private readonly EspionGC gcSpy;

   /// <summary>       
   /// Message si aucun dossier en cours 
   /// </summary>
   private readonly string emptyMessage;

   /// <summary>
   ///    Nombre de dossiers
   /// </summary>
   private int count;

   /// <summary>
   ///    Liste des équipes dans le dossier en cours
   /// </summary>
   private readonly List<JournalEntry> teams;

   #endregion

   #region Constructeurs

   /// <summary>
   ///    Constructeur
   /// </summary>
   public DiagnosticJournal()
   {
      // The monitor gets this journal and the Traces flag as read once here, so turning tracing on
      // or off later does not change this instance.
      gcSpy = EspionGC.Creer(this, EnumLogHelper.IsActived(EnumJournalDiagnostic.Traces));
      // Every new journal passes a fresh, empty list here, so no entries are shared between
      // instances.
      teams = new List<JournalEntry>();
   }

   #endregion
}
