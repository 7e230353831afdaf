/*
 * A numbered step of an assistant, built as a named value view model, with two status flags,
 * IsEnErreur and IsOK, that callers set.
 */
using System;
using System.Linq.Expressions;
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele.Interface;

namespace MyKernel.RUI.VueModele
{
    public sealed class EtapeAssistantVM<T> : NommableValeurVM<T>
    {
        private readonly int _NumeroEtape;
        private bool _IsEnErreur;
        private static readonly string _IsEnErreurName = ReflexionHelper<EtapeAssistantVM<T>>.GetNomMembreAvecAjout(pVm => pVm.IsEnErreur);
        private bool _IsOK;
        private static readonly string _IsOKName = ReflexionHelper<EtapeAssistantVM<T>>.GetNomMembreAvecAjout(pVm => pVm.IsOK);

        public EtapeAssistantVM(int numeroEtape, T valeur, Func<T, string> getNom, ISelecteur selecteur) : base(valeur, getNom, selecteur)
        {
            _NumeroEtape = numeroEtape;
        }

        public int NumeroEtape => _NumeroEtape;

        /// <summary>
        /// Each flag setter stores the value and raises its change notification every time, even
        /// when the value is unchanged. The two flags are independent, so nothing here stops both
        /// from being true at once.
        /// </summary>
        public bool IsEnErreur
        {
            get => _IsEnErreur;

            set
            {
                _IsEnErreur = value;
                OnPropertyChanged(_IsEnErreurName);
            }
        }

        public bool IsOK
        {
            get => _IsOK;

            set
            {

                _IsOK = value;
                OnPropertyChanged(_IsOKName);
            }
        }
    }
}
