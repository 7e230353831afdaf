using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MyCore.FW.Helper;
using MyException.FW.Interface;
using MyTranslation.FW;
using MyEnum = MyKernel.BI.BI.MyEnum;

namespace MyKernel.BI.Execution
{
    public static partial class Interpreteur
    {
        /// <summary>
        /// Formules évaluées par <see cref="Formule.FormuleXParametre"/> (nombre de paramètres libre).
        /// </summary>
        private static readonly MyEnum.EnumFormule[] formulesXParametre =
        {
            MyEnum.EnumFormule.Addition, MyEnum.EnumFormule.And, MyEnum.EnumFormule.CaseWhen, MyEnum.EnumFormule.Concat,
            MyEnum.EnumFormule.EncodeDateHeure, MyEnum.EnumFormule.Equals, MyEnum.EnumFormule.Max, MyEnum.EnumFormule.Min,
            MyEnum.EnumFormule.Multiplication, MyEnum.EnumFormule.NotEquals, MyEnum.EnumFormule.Or, MyEnum.EnumFormule.ReEncodeDate,
        };

        /// <summary>
        /// Opérateurs de comparaison, les plus longs d'abord.
        /// </summary>
        private static readonly (string, MyEnum.EnumOperateur)[] operateursComparaison =
        {
            ("<=", MyEnum.EnumOperateur.InferieurEgalA), (">=", MyEnum.EnumOperateur.SuperieurEgalA), ("<>", MyEnum.EnumOperateur.DifferentDe),
            ("=", MyEnum.EnumOperateur.EgalA), ("<", MyEnum.EnumOperateur.InferieurStrictA), (">", MyEnum.EnumOperateur.SuperieurStrictA),
        };

        /// <summary>
        /// Interprète le texte d'une formule et construit son arbre de formules.
        /// </summary>
        public static IRetourAvecErreur<Formule.FormuleBase> Interpreter(string formule, MyTranslation.FW.MyEnum.EnumLangue langue, bool aIsAutoriserPreviousRecord, BI.Classe.ContainerGenerateurIdentifiantChamp fournisseurChamp, BI.Interface.IChampOwner gestionnaireChamp, BI.Interface.IReadOnlyTableCorrespondanceOwner tableCorrespondanceOwner = null, NumberFormatInfo numberFormatInfo = null, DateTimeFormatInfo dateTimeFormatInfo = null, MyEnum.EnumAgregation? agregationFiltre = null)
        {
            if (string.IsNullOrWhiteSpace(formule))
            {
                return CreerFormule<Formule.FormuleBase>(Traduction.rs_FormuleInvalide);
            }

            return InterpreterPartie(CleanupFormule(formule), langue, aIsAutoriserPreviousRecord, fournisseurChamp, numberFormatInfo, dateTimeFormatInfo);
        }

        /// <summary>
        /// Interprète une partie de formule : comparaison, texte, nombre, fonction ou champ.
        /// </summary>
        private static IRetourAvecErreur<Formule.FormuleBase> InterpreterPartie(string texte, MyTranslation.FW.MyEnum.EnumLangue langue, bool aIsAutoriserPreviousRecord, BI.Classe.ContainerGenerateurIdentifiantChamp fournisseurChamp, NumberFormatInfo numberFormatInfo, DateTimeFormatInfo dateTimeFormatInfo)
        {
            texte = RetourneFormuleValide(texte);

            if (texte.Length == 0)
            {
                return CreerFormule<Formule.FormuleBase>(Traduction.rs_FormuleInvalide);
            }

            if (ContientParametreComparaison(texte))
            {
                int position = new[] { '<', '>', '=' }.Select(c => StringHelper.PositionCaractere(texte, c, 1, 0, 0, false)).Where(p => p >= 0).DefaultIfEmpty(-1).Min();
                if (position > 0)
                {
                    var (signe, operateur) = operateursComparaison.First(x => string.CompareOrdinal(texte, position, x.Item1, 0, x.Item1.Length) == 0);

                    var gauche = InterpreterPartie(texte.Substring(0, position), langue, aIsAutoriserPreviousRecord, fournisseurChamp, numberFormatInfo, dateTimeFormatInfo);
                    if (!gauche.IsOperationReussie)
                    {
                        return gauche;
                    }

                    var droite = InterpreterPartie(texte.Substring(position + signe.Length), langue, aIsAutoriserPreviousRecord, fournisseurChamp, numberFormatInfo, dateTimeFormatInfo);
                    if (!droite.IsOperationReussie)
                    {
                        return droite;
                    }

                    return new ResultatInterpretation<Formule.FormuleBase>(new Formule.FormuleTest(gauche.Retour, droite.Retour, operateur));
                }
            }

            if (texte.Length >= 2 && (texte[0] == '"' || texte[0] == '\'') && texte[texte.Length - 1] == texte[0])
            {
                return new ResultatInterpretation<Formule.FormuleBase>(new Formule.FormuleString(texte.Substring(1, texte.Length - 2)));
            }

            if (CompareIsIntegerString(texte))
            {
                return new ResultatInterpretation<Formule.FormuleBase>(new Formule.FormuleEntier(int.Parse(texte, NumberStyles.Integer, NumberFormatInfo.CurrentInfo)));
            }

            if (CompareIsNumeric(texte))
            {
                return new ResultatInterpretation<Formule.FormuleBase>(new Formule.FormuleDecimal(decimal.Parse(RemplacerSeparateurDecimal(texte), NumberStyles.Number, NumberFormatInfo.CurrentInfo)));
            }

            int indiceParenthese = texte.IndexOf('(');
            if (indiceParenthese > 0 && texte[texte.Length - 1] == ')')
            {
                return InterpreterFonction(texte.Substring(0, indiceParenthese).Trim(), texte.Substring(indiceParenthese + 1, texte.Length - indiceParenthese - 2), langue, aIsAutoriserPreviousRecord, fournisseurChamp, numberFormatInfo, dateTimeFormatInfo);
            }

            var constante = TrouverFormule(texte, 0, langue);
            if (constante != null)
            {
                return InterpreterFonction(texte, string.Empty, langue, aIsAutoriserPreviousRecord, fournisseurChamp, numberFormatInfo, dateTimeFormatInfo);
            }

            if (fournisseurChamp == null)
            {
                return CreerFormule<Formule.FormuleBase>(string.Format(Traduction.rs_ChpIntrouvable, texte));
            }

            var champ = FindChamp(texte.Trim('[', ']'), fournisseurChamp);
            if (!champ.IsOperationReussie)
            {
                return CreerFormule<Formule.FormuleBase>(champ.MessageErreur);
            }

            return new ResultatInterpretation<Formule.FormuleBase>(new Formule.FormuleChamp(champ.Retour));
        }

        /// <summary>
        /// Interprète l'appel d'une fonction, ses paramètres étant séparés par des points-virgules.
        /// </summary>
        private static IRetourAvecErreur<Formule.FormuleBase> InterpreterFonction(string nom, string texteParametres, MyTranslation.FW.MyEnum.EnumLangue langue, bool aIsAutoriserPreviousRecord, BI.Classe.ContainerGenerateurIdentifiantChamp fournisseurChamp, NumberFormatInfo numberFormatInfo, DateTimeFormatInfo dateTimeFormatInfo)
        {
            var parametres = new List<Formule.FormuleBase>();
            if (texteParametres.Trim().Length > 0)
            {
                int nombreSeparateur = NombreCaractereSepare(texteParametres, new[] { ';' });
                int debut = 0;
                for (int i = 1; i <= nombreSeparateur + 1; i++)
                {
                    int fin = i <= nombreSeparateur ? StringHelper.PositionCaractere(texteParametres, ';', i, 0, 0, false) : texteParametres.Length;
                    var parametre = InterpreterPartie(texteParametres.Substring(debut, fin - debut), langue, aIsAutoriserPreviousRecord, fournisseurChamp, numberFormatInfo, dateTimeFormatInfo);
                    if (!parametre.IsOperationReussie)
                    {
                        return parametre;
                    }

                    parametres.Add(parametre.Retour);
                    debut = fin + 1;
                }
            }

            var typeFormule = TrouverFormule(nom, parametres.Count, langue);
            if (typeFormule == null)
            {
                return CreerFormule<Formule.FormuleBase>(Traduction.rs_FormuleInvalide + " " + nom);
            }

            switch (typeFormule.Value)
            {
                case MyEnum.EnumFormule.True:
                case MyEnum.EnumFormule.False:
                    return new ResultatInterpretation<Formule.FormuleBase>(new FormuleAncestry(typeFormule.Value == MyEnum.EnumFormule.True));
                case MyEnum.EnumFormule.Random:
                    return InterpreterParNodeConstanteRandom();
                case MyEnum.EnumFormule.PreviousRecord when aIsAutoriserPreviousRecord:
                    return InterpreterParNodePreviousRecord();
            }

            if (formulesXParametre.Contains(typeFormule.Value))
            {
                return new ResultatInterpretation<Formule.FormuleBase>(new Formule.FormuleXParametre(typeFormule.Value, parametres.ToArray()));
            }

            switch (parametres.Count)
            {
                case 1:
                    return new ResultatInterpretation<Formule.FormuleBase>(new Formule.Formule1Parametre(typeFormule.Value, parametres[0], numberFormatInfo, dateTimeFormatInfo));
                case 2:
                    return new ResultatInterpretation<Formule.FormuleBase>(new Formule.Formule2Parametre(typeFormule.Value, parametres[0], parametres[1]));
                case 3:
                    return new ResultatInterpretation<Formule.FormuleBase>(new Formule.Formule3Parametre(typeFormule.Value, parametres[0], parametres[1], parametres[2]));
                default:
                    return CreerFormule<Formule.FormuleBase>(Traduction.rs_FormuleNbParamIncorrect);
            }
        }

        /// <summary>
        /// Cherche la formule de ce nom dans la langue donnée ; à nom égal, celle qui attend ce nombre de paramètres.
        /// </summary>
        private static MyEnum.EnumFormule? TrouverFormule(string nom, int nombreParametres, MyTranslation.FW.MyEnum.EnumLangue langue)
        {
            // une formule rechargée est en langue de l'interface (Fr à l'enregistrement) : ses noms sont ceux du SQL
            if (langue is not (MyTranslation.FW.MyEnum.EnumLangue.Sql or MyTranslation.FW.MyEnum.EnumLangue.Delphi or MyTranslation.FW.MyEnum.EnumLangue.Excel))
                langue = MyTranslation.FW.MyEnum.EnumLangue.Sql;
            var candidates = Enum.GetValues<MyEnum.EnumFormule>().Distinct().Where(x => string.Equals(Formule.Helper.FormuleBIHelper.GetNomFormule(x, langue), nom, StringComparison.OrdinalIgnoreCase)).ToList();

            if (candidates.Count == 0)
            {
                return null;
            }

            foreach (var candidate in candidates)
            {
                if (Formule.Helper.FormuleBIHelper.GetTexteFormule(candidate, langue).Length - 1 == nombreParametres)
                {
                    return candidate;
                }
            }

            return candidates[0];
        }
    }
}
