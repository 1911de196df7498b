/*
 * Turns sales rows into an EDIFACT SLSRPT interchange with one message per brand. On each EvUNB
 * event the handler builds a functional group in _UNG. Enregistrement then walks the rows of Query
 * in brand, date, store order. When the brand number changes it opens a message with header,
 * party, contact and currency segments. Every kept row gets a store and sale-date pair; for a
 * non-zero quantity this is followed by a line with its reference, amount, three prices, quantity
 * and a fixed X47 party. The current message and group live in fields shared by the handler and
 * Enregistrement.
 */
using GestionBase;
using logger;
using fenroLix.EDI.Block;
using fenroLix.TacheCron;
using RepClient;
using RepCommon;
using RepGestionBase;
using Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace fenroLix.ExportationEDI
{
    /// <summary>
    /// Fills the ExportateurEDI steps like the other SLSRPT exporter, but splits messages by brand
    /// number and writes store and date before every line.
    /// </summary>
    class ExporteurSlsrptVFEurope : ExportateurEDI
    {
        private const string Groupe = "SLSRPT";
        /// <summary>
        /// Message being filled; replaced at each brand change.
        /// </summary>
        UNH _UNH;
        /// <summary>
        /// Set by the EvUNB handler; receives every message Enregistrement opens.
        /// </summary>
        UNG _UNG;

        public ExporteurSlsrptVFEurope(ParamExportEdi ParamExportEdi, DateTime? DateTache)
        :
            base(ParamExportEdi, DateTache)
        {
            EvUNB += ExporteurSlsrptVFEurope_EvUNB;
        }

        /// <summary>
        /// Same group setup as the other SLSRPT exporter. Sender and recipient come from the job
        /// arguments, the preparation time from _Date and the reference from CalculNoEdi, and Cpt
        /// is reset so line numbers restart per interchange.
        /// </summary>
        private void ExporteurSlsrptVFEurope_EvUNB(object sender, ExportateurEDI.UNBEventArgs e)
        {
            _UNG = new UNG(e.UNB.UNA)
            {
                IdentificationDeGroupeFonctionnel = Groupe,
            };
            _UNG.S006.IdentificationDeLEmetteur = _ParamExportEdi.CronArgsExportEDI.IdentificationDeLEmetteur;
            _UNG.S006.QualifiantDuCodeDIdentificationEmetteur = "14";

            _UNG.S007.IdentificationDuDestinataireDeLApplication = _ParamExportEdi.CronArgsExportEDI.IdentificationDuDestinataire;
            _UNG.S007.QualifiantDuCodeDIdentificationApplication = "14";

            _UNG.S004.DateDePreparation = string.Format("{0:yyMMdd}", _Date);
            _UNG.S004.HeureDePreparation = string.Format("{0:HHmm}", _Date);

            _UNG.NumDeReferenceDuGroupeFonctionnel = CalculNoEdi(_ParamExportEdi.ContexteMetier);
            _UNG.AgenceDeControle = "UN";

            _UNG.S008.NumeroDeLaVersionDuMessage = "D";
            _UNG.S008.NumeroDEdition = "96A";
            _UNG.S008.CodeAttribueParLAssociation = "EAN004";

            e.UNB.UNGs.Add(_UNG);
            e.UNB.Cpt = 0;
        }

        public override string NameFile(params object[] infos)
        {
            // Only the current UTC time to the millisecond names the file; infos is not read.
            return string.Format("SLSRPT_{0:yyyyMMdd}_{0:HHmmssfff}.edi", DateTime.UtcNow);
        }

        /// <summary>
        /// Writes rows in query order into _UNH, opening a new message whenever the brand number
        /// differs from the previous kept row.
        /// </summary>
        protected override void Enregistrement(ContexteMetier ContexteMetier, UNB UNB, List<UNB> UNBs, List<object[]> ListDonnee)
        {


            // Starts at 0, so the first kept row opens a message unless its brand number is 0.
            long No_MarquePrecedent = 0;

            foreach (object[] data in ListDonnee)
            {
                // Checked once per row, so a cancel takes effect between rows.
                ContexteMetier.ProgressTraitment.CancelCheck();
                // Rows without a sale date are skipped before Cpt grows, so they take no line
                // number.
                if (data[0] == null || data[0] == DBNull.Value)
                {
                    continue;
                }

                // Incremented before the Qt test below, so a zero-quantity row would still use a
                // number; the query's qt_vte <> 0 filter keeps such rows out.
                UNB.Cpt++;
                long No_Magasin = Convert.ToInt64(data[7]);

                // A new message starts only when the brand changes from the previous row. The
                // query sorts by brand first, so each brand opens one message.
                if (No_MarquePrecedent != Convert.ToInt64(data[8]))
                {
                    No_MarquePrecedent = Convert.ToInt64(data[8]);

                    _UNH = new UNH(UNB.UNA);
                    _UNH.NumeroDeReferenceDuMessage = CalculNoEdi(ContexteMetier);
                    _UNH.S009.IdentificationTypeDeMessage = Groupe;
                    _UNH.S009.NumeroDeLaVersionDuMessage = "D";
                    _UNH.S009.NumeroDEdition = "96A";
                    _UNH.S009.AgenceDeControle = "UN";
                    _UNH.S009.CodeAttribueParLAssociation = "EAN004";

                    _UNG.UNHs.Add(_UNH);

                    BGM BGM = new BGM(UNB.UNA);
                    BGM.C002.NomDuDocumentOuMessageEnCode = "73E";
                    BGM.C002.OrganismeResponsableDeLaListeDeCodes = "9";
                    BGM.NumeroDuDocumentOuMessage = _UNH.NumeroDeReferenceDuMessage;
                    // Unlike the other SLSRPT exporter, this one sets the message function to 9.
                    BGM.FonctionDuMessage = "9";
                    _UNH.WriteEDIs.Add(BGM);

                    DTM DTM = new DTM(UNB.UNA);
                    DTM.C507.QualifiantDeLaDateOuHeureOuPeriode = "137";//Date d'envoi du SLSRPT
                    DTM.C507.DateOuHeureOuPeriode = string.Format("{0:yyyyMMdd}", DateTime.Now);
                    DTM.C507.QualifiantDuFormatDeLaDateOuHeureOuPeriode = "102";
                    _UNH.WriteEDIs.Add(DTM);

                    DTM = new DTM(UNB.UNA);
                    DTM.C507.QualifiantDeLaDateOuHeureOuPeriode = "90";
                    // Period dates are read from columns 10 and 11 here, since the sale detail id
                    // sits at 9 in this query. Every message repeats the same window-wide values.
                    DTM.C507.DateOuHeureOuPeriode = data[10].ToString();
                    DTM.C507.QualifiantDuFormatDeLaDateOuHeureOuPeriode = "102";
                    _UNH.WriteEDIs.Add(DTM);

                    DTM = new DTM(UNB.UNA);
                    DTM.C507.QualifiantDeLaDateOuHeureOuPeriode = "91";
                    DTM.C507.DateOuHeureOuPeriode = data[11].ToString();
                    DTM.C507.QualifiantDuFormatDeLaDateOuHeureOuPeriode = "102";
                    _UNH.WriteEDIs.Add(DTM);

                    NAD NAD = new NAD(UNB.UNA);
                    NAD.QualifiantDeLIntervenant = "SU";
                    // Both SU and SE use the supplier identification of the brand that opened the
                    // message.
                    NAD.C082.IdentificationDeLintervenant = _DMarque[No_MarquePrecedent].IdentificationDuFournisseur;
                    NAD.C082.OrganismeResponsableDeLaListeDeCodes = "9";
                    _UNH.WriteEDIs.Add(NAD);

                    NAD = new NAD(UNB.UNA);
                    NAD.QualifiantDeLIntervenant = "SE";
                    NAD.C082.IdentificationDeLintervenant = _DMarque[No_MarquePrecedent].IdentificationDuFournisseur;
                    NAD.C082.OrganismeResponsableDeLaListeDeCodes = "9";
                    _UNH.WriteEDIs.Add(NAD);

                    NAD = new NAD(UNB.UNA);
                    NAD.QualifiantDeLIntervenant = "BY";
                    NAD.C082.IdentificationDeLintervenant = _ParamExportEdi.CronArgsExportEDI.IdentificationDeLEmetteur;
                    NAD.C082.OrganismeResponsableDeLaListeDeCodes = "9";
                    _UNH.WriteEDIs.Add(NAD);

                    // Contact segment with a fixed function PD and a fixed service identification.
                    CTA CTA = new CTA(UNB.UNA);
                    CTA.FonctionDuCorrespondant = "PD";
                    CTA.C056.IdentificationDuServiceOuDuCollaborateur = "00606";
                    _UNH.WriteEDIs.Add(CTA);

                    CUX CUX = new CUX(UNB.UNA);
                    CUX.C504_0.QualifiantDeLUtilisationDeLaMonnaie = "2";
                    CUX.C504_0.Monnaie = "EUR";
                    CUX.C504_0.QualifiantDeLaMonnaie = "10";
                    _UNH.WriteEDIs.Add(CUX);
                }

                // LOC and DTM 356 are written for every kept row, even when store and day repeat,
                // so each line follows its own store and date.
                LOC LOC = new LOC(UNB.UNA);
                LOC.QualifiantDuLieuOuEmplacement = "162";//Magasin
                LOC.C517.IdentificationDuLieuOuEmplacement = _DMagasin[No_Magasin].IdentificationDuMagasin;
                LOC.C517.OrganismeResponsableDeLaListeDeCodes = "9";
                _UNH.WriteEDIs.Add(LOC);

                DTM DTM0 = new DTM(UNB.UNA);
                DTM0.C507.QualifiantDeLaDateOuHeureOuPeriode = "356";
                DTM0.C507.DateOuHeureOuPeriode = string.Format("{0:yyyyMMdd}", Convert.ToDateTime(data[0]));
                DTM0.C507.QualifiantDuFormatDeLaDateOuHeureOuPeriode = "102";
                _UNH.WriteEDIs.Add(DTM0);


                decimal PV = Convert.ToDecimal(data[2]);
                decimal TVA = Convert.ToDecimal(data[3]);
                if (TVA == 0)
                {
                    TVA = 1;
                }
                decimal Remise = Convert.ToDecimal(data[4]);
                decimal Cpta = Convert.ToDecimal(data[5]);
                Int32 Qt = Convert.ToInt32(data[6]);


                // Only the line segments depend on a non-zero quantity; the LOC and DTM above are
                // already written by this point.
                if (Qt != 0)
                {
                    LIN LIN = new LIN(UNB.UNA);
                    // Number from the interchange-wide counter, so line numbers keep counting
                    // across messages.
                    LIN.NumeroDeLigne = UNB.Cpt.ToString();
                    LIN.C212.CodeDeLObjet = Convert.ToString(data[1]).Trim();//EAN
                    LIN.C212.TypeDeCodeDeLObjet = "EN";
                    _UNH.WriteEDIs.Add(LIN);

                    RFF RFF = new RFF(UNB.UNA);
                    RFF.C506.QualifiantDeLaReference = "PQ";
                    // The PQ reference is the sale detail id from column 9, not a store code.
                    RFF.C506.NumeroDeLaReference = Convert.ToString(data[9]);
                    _UNH.WriteEDIs.Add(RFF);

                    MOA MOA = new MOA(UNB.UNA);
                    MOA.C516.QualifiantDuTypeDeMontantMonetaire = "203";
                    // MOA 203 keeps the sign of pvt minus remise and divides by the absolute
                    // quantity; pvt -120, remise 0 and qt_vte -2 give -60.
                    MOA.C516.MontantMonetaire = UNB.UNA.StringDecimal((PV - Remise) / Math.Abs(Qt));
                    _UNH.WriteEDIs.Add(MOA);

                    PRI PRI = new PRI(UNB.UNA);
                    PRI.C509.QualifiantDuPrix = "AAA";
                    // AAA uses the absolute amount: the same row with taxe1 1.2 gives 120 / 1.2 /
                    // 2 = 50.
                    PRI.C509.Prix = UNB.UNA.StringDecimal(Math.Abs(PV - Remise) / TVA / Math.Abs(Qt));
                    PRI.C509.QualifiantDuTypeDePrix = "RTP";
                    _UNH.WriteEDIs.Add(PRI);

                    PRI PRI0 = new PRI(UNB.UNA);
                    PRI0.C509.QualifiantDuPrix = "NTP";
                    // The zero guard never triggers inside this block; the example row gives 120 /
                    // 2 = 60.
                    PRI0.C509.Prix = UNB.UNA.StringDecimal(Qt != 0 ? Math.Abs(PV - Remise) / Math.Abs(Qt) : 0);
                    PRI0.C509.QualifiantDuTypeDePrix = "RTP";
                    _UNH.WriteEDIs.Add(PRI0);

                    PRI PRI1 = new PRI(UNB.UNA);
                    PRI1.C509.QualifiantDuPrix = "AAB";
                    // AAB sends the absolute pv column without dividing by quantity; no GRP price
                    // is written in this exporter.
                    PRI1.C509.Prix = UNB.UNA.StringDecimal(Math.Abs(Cpta));
                    PRI1.C509.QualifiantDuTypeDePrix = "RTP";
                    _UNH.WriteEDIs.Add(PRI1);

                    QTY QTY = new QTY(UNB.UNA);
                    QTY.C186.QualifiantDeQuantite = "153"; //Vente de marchandises
                    // The real signed quantity, as the prices above are per unit.
                    QTY.C186.Quantite = Qt.ToString();
                    QTY.C186.QualifiantDeLUniteDeMesure = "PCE";
                    _UNH.WriteEDIs.Add(QTY);

                    NAD NAD = new NAD(UNB.UNA);
                    NAD.QualifiantDeLIntervenant = "X47";
                    // X47 party with a fixed identification on every line, not a per-store code.
                    NAD.C082.IdentificationDeLintervenant = "1236";
                    NAD.C082.OrganismeResponsableDeLaListeDeCodes = "ZZZ";
                    _UNH.WriteEDIs.Add(NAD);

                }
            }
        }

        /// <summary>
        /// Same selection as the other SLSRPT exporter, with the sale detail id moved to column 9.
        /// </summary>
        protected override string Query()
        {
            StringBuilder sqlview = new StringBuilder();

            // Columns by index: 0 date, 1 barcode, 2 total, 3 tax, 4 discount, 5 pv, 6 quantity, 7
            // store, 8 brand, 9 sale detail id, 10 and 11 first and last dates. Enregistrement
            // reads them by these positions. DISTINCT keeps one row per sale detail when its item
            // has several barcodes.
            sqlview.Append("SELECT DISTINCT d.date_vte, MAX(co.code) OVER (PARTITION BY d.no_detvte), d.pvt, d.taxe1, d.remise, d.pv, d.qt_vte, a.no_magasin, m.no_marque, no_detvte, to_char(min(d.date_vte) OVER (), 'YYYYMMDD'),  to_char(max(d.date_vte) OVER (), 'YYYYMMDD') ");
            sqlview.Append("FROM detvte AS d ");
            sqlview.Append("LEFT JOIN ligvte AS l USING(no_ligvte) ");
            sqlview.Append("LEFT JOIN entvte AS e USING(no_entvte) ");
            sqlview.Append("LEFT JOIN article AS a ON(d.no_article = a.no_article) ");
            sqlview.Append("LEFT JOIN critmod AS c ON(c.no_critmod = a.no_critmod) ");
            sqlview.Append("LEFT JOIN modele AS m ON(c.no_modele = m.no_modele) ");
            sqlview.Append("LEFT JOIN lienfourmarque AS lfm ON(m.no_marque = lfm.no_marque) ");
            sqlview.Append("LEFT JOIN critcode AS cc ON(cc.no_critmod = a.no_critmod AND cc.no_libtaille = a.no_libtaille) ");
            // The barcode join and the WHERE test on co.type together drop rows whose item has no
            // barcode, since a null co.type fails that test.
            sqlview.AppendFormat("LEFT JOIN code AS co ON(cc.no_code = co.no_code AND co.type = '{0}') ", (int)CodeType.CodeBarre);
            // The supplier number is written into the SQL with its quotes doubled; the store and
            // brand lists come from StringSQL.GenerationIN.
            sqlview.AppendFormat("WHERE e.caisse >= 0 and m.quarantaine = 0 AND c.quarantaine = 0 AND d.no_critmod IS NOT NULL  and co.type = {3}  AND a.no_magasin IN({0}) AND lfm.no_fournisseur = '{1}' AND m.no_marque  IN({2})",
                StringSQL.GenerationIN(_Magasin), Convert.ToString(_ParamExportEdi.CronArgsExportEDI.No_Fournisseur).Replace("'", "''"), StringSQL.GenerationIN(_Marque), (int)CodeType.CodeBarre);

            // OneInsert selects lines inserted after _Date; otherwise the query takes sales dated
            // from _Date minus XJouDebut days up to _Date. Both branches drop zero quantities.
            if (_ParamExportEdi.CronArgsExportEDI.OneInsert)
            {
                sqlview.AppendFormat("  AND l.t_dateinsert > '{0}' AND d.qt_vte <> 0", StringSQL.FormatSQLDateTime(_Date));
            }
            else
            {
                sqlview.AppendFormat("  AND d.date_vte >= '{1}' AND d.date_vte <= '{0}' AND d.qt_vte <> 0", StringSQL.FormatSQLDate(_Date), StringSQL.FormatSQLDate(_Date.AddDays(-_ParamExportEdi.CronArgsExportEDI.XJouDebut)));
            }

            // The brand, date, store order decides how messages split in Enregistrement.
            sqlview.Append(" ORDER BY m.no_marque, d.date_vte, a.no_magasin ");
            return sqlview.ToString();
        }
    }
}
