using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace fenroLix.EDI.Block
{
    /// <summary>
    /// UNA, the service characters of an interchange, and the writing of segments and amounts with
    /// them.
    /// </summary>
    class UNA
    {
        public char SeparateurDeComposant = ':';
        public char SeparateurDElement = '+';
        public char MarqueDecimale = '.';
        public char CaractereDeLiberation = '?';
        public char Reserve = ' ';
        public char TerminateurDeSegment = '\'';

        public override string ToString()
        {
            return string.Concat("UNA", SeparateurDeComposant, SeparateurDElement, MarqueDecimale, CaractereDeLiberation, Reserve, TerminateurDeSegment);
        }

        /// <summary>An amount rounded to two decimals, with this UNA's decimal mark.</summary>
        public string StringDecimal(decimal Montant)
        {
            return Math.Round(Montant, 2, MidpointRounding.AwayFromZero).ToString("0.00", CultureInfo.InvariantCulture).Replace('.', MarqueDecimale);
        }

        /// <summary>
        /// The tag and its elements (see WriteEDI.Elements), each value released, empty places kept
        /// when something follows them and dropped at the end, then the terminator.
        /// </summary>
        public string Segment(string Etiquette, params object[] Elements)
        {
            IEnumerable<string> elements = Elements.Select(e => Joindre((e as string[] ?? new[] { (string)e }).Select(Liberer), SeparateurDeComposant));
            return Joindre(elements.Prepend(Etiquette), SeparateurDElement) + TerminateurDeSegment;
        }

        private string Liberer(string Valeur)
        {
            char[] reserves = { SeparateurDeComposant, SeparateurDElement, CaractereDeLiberation, TerminateurDeSegment };
            return string.Concat((Valeur ?? "").Select(c => reserves.Contains(c) ? string.Concat(CaractereDeLiberation, c) : c.ToString()));
        }

        private static string Joindre(IEnumerable<string> Valeurs, char Separateur)
        {
            List<string> valeurs = Valeurs.ToList();
            while (valeurs.Count > 0 && valeurs[valeurs.Count - 1] == "")
            {
                valeurs.RemoveAt(valeurs.Count - 1);
            }
            return string.Join(Separateur, valeurs);
        }
    }
}
