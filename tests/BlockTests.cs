/*
 * Builds a small interchange by hand, with mostly empty fields, and compares its whole text with
 * the expected segments.
 */
using fenroLix.EDI.Block;
using System.Globalization;
using System.IO;
using Xunit;

namespace fenroLix.ExportationEDI.Tests
{
    /// <summary>
    /// The EDIFACT writing rules: release character, empty places, the three counts, amounts.
    /// </summary>
    public class BlockTests
    {
        [Fact]
        public void Ecriture_liberation_places_vides_et_comptes()
        {
            UNB UNB = new UNB(new UNA()) { ReferenceDeControleDeLInterchange = "R'1" };
            UNG UNG = new UNG(UNB.UNA) { NumDeReferenceDuGroupeFonctionnel = "G" };
            UNH UNH = new UNH(UNB.UNA) { NumeroDeReferenceDuMessage = "M" };
            UNB.UNGs.Add(UNG);
            UNG.UNHs.Add(UNH);
            UNG.UNHs.Add(new UNH(UNB.UNA) { NumeroDeReferenceDuMessage = "N" });
            NAD NAD = new NAD(UNB.UNA) { QualifiantDeLIntervenant = "SU" };
            NAD.C082.OrganismeResponsableDeLaListeDeCodes = "9";
            LIN LIN = new LIN(UNB.UNA);
            LIN.C212.CodeDeLObjet = "a:b+c?d'e";
            MOA MOA = new MOA(UNB.UNA);
            CultureInfo culture = CultureInfo.CurrentCulture;
            // Under fr-FR the amount still takes the UNA's '.' mark, and -12.505 rounds away from
            // zero to -12.51.
            CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
            MOA.C516.MontantMonetaire = UNB.UNA.StringDecimal(-12.505m);
            CultureInfo.CurrentCulture = culture;
            UNH.WriteEDIs.AddRange(new WriteEDI[] { NAD, LIN, MOA, new DTM(UNB.UNA) });
            StringWriter Writer = new StringWriter { NewLine = "\n" };
            UNB.Write(Writer);

            // Traced: UNB keeps four empty places before its reference, whose apostrophe is
            // released; UNT+6 counts UNH, four segments and UNT, the empty message gives UNT+2,
            // and DTM with no value drops all its places.
            Assert.Equal(@"UNA:+.? '
UNB+++++R?'1'
UNG+++++G'
UNH+M'
NAD+SU+::9'
LIN+++a?:b?+c??d?'e'
MOA+:-12.51'
DTM'
UNT+6+M'
UNH+N'
UNT+2+N'
UNE+2+G'
UNZ+1+R?'1'
", Writer.ToString().Replace("\r", ""));
        }
    }
}
