using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;

namespace App.Views
{
    internal sealed partial class DriveRenameVM
    {
        /// <summary>
        /// The drive as edited: a copy of the bound drive, same identifier and tokens, with the entry's values.
        /// </summary>
        internal Drive ToDrive()
        {
            Drive drive = Cloneur.Cloner(ObjetBinded);
            drive.Nom = Nom;
            drive.Description = Description;
            drive.CleOneDriveProCrypted = CleOneDriveProCrypted;
            drive.ServiceResource = ServiceResource;
            return drive;
        }
    }
}
