using System;
using GalroVik.RUI.VueModele;
using MyAdministrator.BI.Classe;
using MyAdministrator.RUI.VueModele.MyEnum;
using MyIdentity.BI.Classe;
using MyKernel.RUI.VueModele;

namespace MyAdministrator.RUI.VueModele
{
    /// <summary>
    /// The licences and accounts screen of a server: it holds the server's serialisation client, which
    /// closes with it, the tab shown (users or directory groups) and the licence type chosen on each.
    /// </summary>
    public sealed class SerialisationDC : VueModeleBase, IDisposable
    {
        private readonly ServiceSerialisationClient _client;

        internal SerialisationDC(ServiceSerialisationClient client)
        {
            _client = client;
        }

        /// <summary>The server's serialisation client.</summary>
        public ServiceSerialisationClient ClientSerialisation => _client;

        private NommableValeurVM<CategorieSysteme> _selectedTypeLicenceItemUtilisateurs;
        private NommableValeurVM<CategorieSysteme> _selectedTypeLicenceItemGroupesAD;
        private EnumAdministratorCompteItem _selectedCompteItem;

        public NommableValeurVM<CategorieSysteme> SelectedTypeLicenceItemUtilisateurs
        {
            get => _selectedTypeLicenceItemUtilisateurs;
            set { _selectedTypeLicenceItemUtilisateurs = value; OnPropertyChanged(nameof(SelectedTypeLicenceItemUtilisateurs)); }
        }

        public NommableValeurVM<CategorieSysteme> SelectedTypeLicenceItemGroupesAD
        {
            get => _selectedTypeLicenceItemGroupesAD;
            set { _selectedTypeLicenceItemGroupesAD = value; OnPropertyChanged(nameof(SelectedTypeLicenceItemGroupesAD)); }
        }

        public EnumAdministratorCompteItem SelectedCompteItem
        {
            get => _selectedCompteItem;
            set { _selectedCompteItem = value; OnPropertyChanged(nameof(SelectedCompteItem)); }
        }

        /// <summary>Raised when a user's licences change on the server.</summary>
        public event EventHandler DataChanged;

        internal void OnDataChanged() => DataChanged?.Invoke(this, EventArgs.Empty);

        public void Dispose() => _client.Dispose();
    }
}
