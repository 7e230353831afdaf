using System;

namespace GalroVik.FW.Helper
{
    /// <summary>
    /// State of a diagnostic journal that an administrator can switch on: active until DateDeFin,
    /// and written while its file stays under TailleJournal bytes.
    /// </summary>
    public sealed class LogActivable
    {
        public LogActivable(EnumJournalDiagnostic typeJournal, bool isActived, int tailleJournal, DateTime dateDeFin)
        {
            TypeJournal = typeJournal;
            IsActived = isActived;
            TailleJournal = tailleJournal;
            DateDeFin = dateDeFin;
        }

        public EnumJournalDiagnostic TypeJournal { get; }

        public bool IsActived { get; set; }

        public int TailleJournal { get; set; }

        public DateTime DateDeFin { get; set; }
    }
}
