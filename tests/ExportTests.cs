/*
 * Checks the SLSRPT exports end to end: each test inserts sales through the base class, runs an
 * exporter through Lancer and compares the returned lines with EDIFACT text built from Interchange
 * and Entete. The comparison is exact, so any change in segment order, numbering or escaping
 * breaks it. Other tests cover the date window and excluded rows, empty output, usage errors from
 * Main, and cancellation.
 */
using fenroLix.TacheCron;
using Npgsql;
using RepGestionBase;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace fenroLix.ExportationEDI.Tests
{
    /// <summary>
    /// The exports as the start runs them, on the sales that each test inserts.
    /// </summary>
    public class ExportTests : Base
    {
        /// <summary>
        /// Read once from the local clock when the class loads; it fills DTM+137 in every expected
        /// header.
        /// </summary>
        private static readonly string Envoi = DateTime.Now.ToString("yyyyMMdd");

        /// <summary>
        /// Builds the eight header segments of one expected message: Message is the UNH reference
        /// and starts the BGM number, Bgm is appended to it, and Fournisseur fills both NAD+SU and
        /// NAD+SE.
        /// </summary>
        private static string Entete(string Message, string Bgm, string Fournisseur, string Debut, string Fin)
        {
            return $@"UNH+{Message}+SLSRPT:D:96A:UN:EAN004'
BGM+73E::9+{Message}{Bgm}'
DTM+137:{Envoi}:102'
DTM+90:{Debut}:102'
DTM+91:{Fin}:102'
NAD+SU+{Fournisseur}::9'
NAD+SE+{Fournisseur}::9'
NAD+BY+3012345000010::9'
";
        }

        /// <summary>
        /// In UNA the ? is the release character, which is why the expected lines write FG?+1 for
        /// the value FG+1.
        /// </summary>
        private const string Interchange = @"UNA:+.? '
UNB+UNOC:3+3012345000010:14+5412345000013:14+261213:0930+1'
UNG+SLSRPT+3012345000010:14+5412345000013:14+261213:0930+2+UN+D:96A:EAN004'
";

        [Fact]
        public void ExporteurSlsrpt_un_message_par_identification()
        {
            Vente(1, "2026-12-12", 1, 1, 30, 6, 36, 2);
            Vente(2, "2026-12-12", 1, 2, -30, -6, 36, -2);
            Vente(3, "2026-12-12", 1, 3, 30, 6, 36, 2);
            Vente(4, "2026-12-13", 2, 3, 12, 0, 12, 1);
            Vente(5, "2026-12-13", 2, 1, 12, 0, 12, 1);

            // The same prices serve LIN 1 and LIN 3 even though sale 2 negates sale 1's amounts,
            // so only QTY carries the sign.
            string prix = "PRI+AAA:10.00:RTP'\nPRI+NTP:12.00:RTP'\nPRI+AAB:36.00:RTP'\nPRI+GRP:30.00:RTP'\n";
            string magasin1 = "LOC+162+3012345000027::9'\nDTM+356:20261212:102'\n";
            string ligneMagasin2 = "LOC+162+3012345000034::9'\nDTM+356:20261213:102'\nLIN+{0}++325000000000{1}:EN'\nPRI+AAA:10.00:RTP'\nPRI+NTP:12.00:RTP'\nPRI+AAB:12.00:RTP'\nPRI+GRP:10.00:RTP'\nQTY+153:1:PCE'\nNAD+X47+X47-2::ZZZ'\n";
            // UNT counts from UNH to UNT inclusive: 8+1+2+7+9+2+7+1 = 37 for message 3 and
            // 8+1+2+7+9+1 = 28 for message 4. LIN numbers keep running across messages, and
            // LOC/DTM repeats when the store changes between lines.
            Assert.Equal(Interchange
                + Entete("3", "", "5412345000013", "20261212", "20261213") + "CUX+2:EUR:10'\n" + magasin1
                + "LIN+1++3250000000001:EN'\nRFF+PQ:FG?+1'\n" + prix + "QTY+153:2:PCE'\n"
                + string.Format(ligneMagasin2, 2, 5) + magasin1
                + "LIN+3++3250000000002:EN'\nRFF+PQ:FG?+1'\n" + prix + "QTY+153:-2:PCE'\n"
                + "UNT+37+3'\n"
                + Entete("4", "", "5412345000020", "20261212", "20261213") + "CUX+2:EUR:10'\n" + magasin1
                + "LIN+4++3250000000003:EN'\nRFF+PQ:FG?+1'\n" + prix + "QTY+153:2:PCE'\n"
                + string.Format(ligneMagasin2, 5, 4)
                + "UNT+28+4'\nUNE+2+2'\nUNZ+1+1'",
                string.Join("\n", Lancer("ExporteurSlsrpt", "--jours", "1")));
        }

        [Fact]
        public void ExporteurSlsrptVFEurope_un_message_par_marque()
        {
            Vente(1, "2026-12-13", 1, 1, -30, -6, 36, -2);
            Vente(2, "2026-12-13", 1, 2, 12, 0, 12, 3);
            Vente(3, "2026-12-12", 2, 2, 12, 0, 12, 1);

            // Unlike the first exporter, headers add +9 to the BGM number and a CTA before CUX,
            // and lines carry MOA+203 but no GRP price.
            string tete = "CTA+PD+00606'\nCUX+2:EUR:10'\n";
            string magasin1 = "LOC+162+3012345000027::9'\nDTM+356:20261213:102'\n";
            Assert.Equal(Interchange
                + Entete("3", "+9", "5412345000013", "20261212", "20261213") + tete + magasin1
                + "LIN+1++3250000000001:EN'\nRFF+PQ:1'\nMOA+203:-12.00'\nPRI+AAA:10.00:RTP'\nPRI+NTP:12.00:RTP'\nPRI+AAB:36.00:RTP'\nQTY+153:-2:PCE'\nNAD+X47+1236::ZZZ'\n"
                + "UNT+21+3'\n"
                + Entete("4", "+9", "5412345000013", "20261212", "20261213") + tete
                + "LOC+162+3012345000034::9'\nDTM+356:20261212:102'\n"
                + "LIN+2++3250000000003:EN'\nRFF+PQ:3'\nMOA+203:12.00'\nPRI+AAA:10.00:RTP'\nPRI+NTP:12.00:RTP'\nPRI+AAB:12.00:RTP'\nQTY+153:1:PCE'\nNAD+X47+1236::ZZZ'\n"
                + magasin1 + "LIN+3++3250000000002:EN'\nRFF+PQ:2'\nMOA+203:4.00'\nPRI+AAA:3.33:RTP'\nPRI+NTP:4.00:RTP'\nPRI+AAB:12.00:RTP'\nQTY+153:3:PCE'\nNAD+X47+1236::ZZZ'\n"
                + "UNT+31+4'\nUNE+2+2'\nUNZ+1+1'",
                string.Join("\n", Lancer("ExporteurSlsrptVFEurope", "--jours", "1")));
        }

        [Theory]
        [InlineData("ExporteurSlsrpt")]
        [InlineData("ExporteurSlsrptVFEurope")]
        public void Requete_fenetre_ou_lignes_inserees_apres_la_tache(string Exportateur)
        {
            Vente(1, "2026-12-11", 1, 1, 12, 0, 12, 1);
            Vente(2, "2026-12-13", 1, 1, 12, 0, 12, 1);
            Vente(3, "2026-12-10", 1, 1, 12, 0, 12, 1);
            Vente(4, "2026-12-14", 1, 1, 12, 0, 12, 1);
            Vente(5, "2026-12-12", 1, 4, 12, 0, 12, 1);
            for (int no = 6; no <= 9; no++)
            {
                Vente(no, "2026-12-12", 1, 1, 12, 0, 12, 1);
            }
            // These statements touch rows numbered 6 to 9 in four tables and add a second code
            // row; the assertion below shows that none of them adds a line.
            Executer(@"UPDATE modele SET quarantaine = 1 WHERE no_modele = 6; UPDATE critmod SET quarantaine = 1 WHERE no_critmod = 7;
                UPDATE entvte SET caisse = -1 WHERE no_entvte = 8; UPDATE code SET type = 2 WHERE no_code = 9;
                INSERT INTO code VALUES (11, '3250000000000', 1); INSERT INTO critcode VALUES (1, 1, 11)");
            Vente(10, "2026-11-01", 1, 1, 12, 0, 12, 1, "2026-12-13 10:00");

            // Of the sales inserted above, only those with codes ending in 1 and 2 fall in the
            // two-day window. With --oneinsert, the only line is sale 10, which has a November
            // sale date and the extra timestamp.
            Assert.Equal(new[] { "3250000000001", "3250000000002" }, Codes(Lancer(Exportateur, "--jours", "2")));
            Assert.Equal(new[] { "3250000000010" }, Codes(Lancer(Exportateur, "--oneinsert")));
        }

        private static string[] Codes(string[] Lignes)
        {
            // LIN+1++3250000000001:EN splits into LIN, 1, empty, 3250000000001, EN, so index 3 is
            // the code.
            return Lignes.Where(l => l.StartsWith("LIN")).Select(l => l.Split('+', ':')[3]).ToArray();
        }

        [Fact]
        public void Pas_de_fichier_sans_ligne_et_nouvelles_references()
        {
            // With no sale, Lancer returns null instead of lines.
            Assert.Null(Lancer("ExporteurSlsrpt"));
            Vente(1, "2026-12-13", 1, 1, 12, 0, 12, 1);
            // Index 1 is the UNB line, so two runs over the same sale must differ in their
            // interchange header.
            Assert.NotEqual(Lancer("ExporteurSlsrpt")[1], Lancer("ExporteurSlsrpt")[1]);
        }

        [Fact]
        public void Exportateur_inconnu_ou_option_manquante_usage()
        {
            Assert.Equal(2, TacheExportEDI.Main(new[] { "ExporteurInvrpt", "--connexion", Connexion, "--fournisseur", "7", "--emetteur", "1", "--destinataire", "2" }));
            // This call omits --emetteur.
            Assert.Equal(2, TacheExportEDI.Main(new[] { "ExporteurSlsrpt", "--connexion", Connexion, "--fournisseur", "7", "--destinataire", "2" }));
        }

        [Fact]
        public void Annulation_sans_fichier()
        {
            Vente(1, "2026-12-13", 1, 1, 12, 0, 12, 1);
            string dossier = Directory.CreateTempSubdirectory().FullName;
            using NpgsqlConnection connexion = new NpgsqlConnection(Connexion);
            connexion.Open();
            ProgressTraitment ProgressTraitment = new ProgressTraitment();
            // Cancelling before the export makes Exporter throw, and the folder must stay empty.
            ProgressTraitment.Annuler();
            ParamExportEdi ParamExportEdi = new ParamExportEdi
            {
                CronArgsExportEDI = new CronArgsExportEDI { No_Fournisseur = 7 },
                ContexteMetier = new ContexteMetier { Connexion = connexion, ProgressTraitment = ProgressTraitment },
            };
            Assert.Throws<OperationCanceledException>(() => new ExporteurSlsrpt(ParamExportEdi, new DateTime(2026, 12, 13)).Exporter(dossier));
            Assert.Empty(Directory.GetFiles(dossier));
        }
    }
}
