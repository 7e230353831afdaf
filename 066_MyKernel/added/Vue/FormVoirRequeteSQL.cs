using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GalroVik.RUI.Vue.Fenetres;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

namespace MyKernel.RUI.Vue.Fenetres
{
    /// <summary>
    /// Shows the SQL of one or more queries, each under its title, in read-only text boxes that can be copied from.
    /// </summary>
    public sealed class FormVoirRequeteSQL : MyWindow, IVueModeleBaseDC
    {
        public FormVoirRequeteSQL(IEnumerable<VoirRequeteVM> requetes)
        {
            Requetes = requetes.ToList();
            Title = Traduction.rs_RequeteSQL;
            Width = 800;
            Height = 600;

            var onglets = new TabControl();
            foreach (VoirRequeteVM requete in Requetes)
            {
                onglets.Items.Add(new TabItem
                {
                    Header = requete.Titre,
                    Content = new TextBox
                    {
                        Text = requete.Requete,
                        IsReadOnly = true,
                        TextWrapping = TextWrapping.Wrap,
                        VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                        FontFamily = new System.Windows.Media.FontFamily("Consolas")
                    }
                });
            }
            Content = onglets;
        }

        /// <summary>
        /// One query; requeteSQLExterne tells that it runs on an outside source, verifySQLRequest that it may be checked against the database.
        /// </summary>
        public FormVoirRequeteSQL(string requete, bool requeteSQLExterne, bool verifySQLRequest = true)
            : this(new[] { new VoirRequeteVM(Traduction.rs_RequeteSQL, requete) })
        {
            IsRequeteSQLExterne = requeteSQLExterne;
            IsVerifierRequete = verifySQLRequest;
        }

        public IReadOnlyList<VoirRequeteVM> Requetes { get; }

        public bool IsRequeteSQLExterne { get; }

        public bool IsVerifierRequete { get; }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnFermer()
        {
        }
    }
}
