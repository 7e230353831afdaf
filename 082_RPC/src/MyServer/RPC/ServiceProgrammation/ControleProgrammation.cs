/*
 * Tracks one scheduled run: the Programmation and Jeton it was started with, its start time, the
 * program currently executing with its id, and its progress state, which begins as EnCours.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Moteur.MyEnum;
using System;
using static MyCore.FW.CoreFW;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Classe;

namespace MyServer.RPC.ServiceProgrammation
{
    public sealed class ControleProgrammation
    {
        private readonly Programmation _programmation;
        private readonly Jeton _jeton;
        private readonly DateTime _start;

        private EnumEtatProgression _etat;

        private IProgrammable _programmeEnCours;
        private int _idProgrammeEnCours;

        public Programmation Programmation { get => _programmation; }
        public Jeton Jeton { get => _jeton; }
        public DateTime Start => _start;
        public EnumEtatProgression Etat => _etat;

        private void _setEtat(EnumEtatProgression etat)
        {
            _etat = etat;
        }

        public IProgrammable ProgrammeEnCours { get => _programmeEnCours; set => _programmeEnCours = value; }

        public int IdProgrammeEnCours { get => _idProgrammeEnCours; set => _idProgrammeEnCours = value; }

        /// <summary>
        /// Once the state is EnAttente, later calls are ignored; from any other state, including
        /// the initial EnCours, the new state is stored as given.
        /// </summary>
        public void SetEtat(EnumEtatProgression etat)
        {
            if (Etat != EnumEtatProgression.EnAttente)
            {

            _setEtat(etat);
            }

        }

        public ControleProgrammation(Programmation programmation, Jeton jeton, DateTime start)
        {
            _jeton = jeton;
            _start = start;
            _programmation = programmation;
            // The constructor sets the state through _setEtat, so it does not pass through the
            // EnAttente check in SetEtat.
            _setEtat(EnumEtatProgression.EnCours);
        }



    }
}
