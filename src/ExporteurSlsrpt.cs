/*
 * Turns sales rows into an EDIFACT SLSRPT interchange for one supplier's brands and stores. Query
 * builds the SQL whose column positions Enregistrement reads by index. On each EvUNB event the
 * handler builds one functional group in _UNG. Enregistrement then appends messages to that group,
 * one per run of rows sharing a supplier identification. Store and date segments are written when
 * those values change, and every kept row gets a line with its prices and quantity. The group and
 * the current message are kept in fields, so Enregistrement adds to whichever group the handler
 * built last.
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
    /// Fills the ExportateurEDI steps for SLSRPT: the file name, the SQL, and the conversion of the
    /// query rows into segments.
    /// </summary>
    class ExporteurSlsrpt : ExportateurEDI
    {
        /// <summary>
        /// Used both as the functional group identification and as the message type in each UNH, so
        /// the two always agree.
        /// </summary>
        private const string Groupe = "SLSRPT";
        /// <summary>
        /// The message being filled. It is replaced when the supplier identification changes, and
        /// every later row writes into it until then.
        /// </summary>
        UNH _UNH;
        /// <summary>
        /// Built by the EvUNB handler; Enregistrement adds its messages to whichever group was
        /// built last.
        /// </summary>
        UNG _UNG;

        public ExporteurSlsrpt(ParamExportEdi ParamExportEdi, DateTime? DateTache)
        :
            base(ParamExportEdi, DateTache)
        {
            // Subscribing in the constructor ties the group setup to every EvUNB raised for this
            // instance.
            EvUNB += ExporteurSlsrpt_EvUNB;
        }

        /// <summary>
        /// Creates the functional group for the interchange passed in, using the sender and
        /// recipient identifications from the job arguments, and keeps it in _UNG for
        /// Enregistrement.
        /// </summary>
        private void ExporteurSlsrpt_EvUNB(object sender, ExportateurEDI.UNBEventArgs e)
        {
            _UNG = new UNG(e.UNB.UNA)
            {
                IdentificationDeGroupeFonctionnel = Groupe,
            };
            _UNG.S006.IdentificationDeLEmetteur = _ParamExportEdi.CronArgsExportEDI.IdentificationDeLEmetteur;
            _UNG.S006.QualifiantDuCodeDIdentificationEmetteur = "14";

            _UNG.S007.IdentificationDuDestinataireDeLApplication = _ParamExportEdi.CronArgsExportEDI.IdentificationDuDestinataire;
            _UNG.S007.QualifiantDuCodeDIdentificationApplication = "14";

            // Preparation date and time come from _Date, not the clock; a _Date at 14:05 gives
            // HHmm 1405.
            _UNG.S004.DateDePreparation = string.Format("{0:yyMMdd}", _Date);
            _UNG.S004.HeureDePreparation = string.Format("{0:HHmm}", _Date);

            // Draws its reference from CalculNoEdi, the same call that numbers each message in
            // Enregistrement.
            _UNG.NumDeReferenceDuGroupeFonctionnel = CalculNoEdi(_ParamExportEdi.ContexteMetier);
            _UNG.AgenceDeControle = "UN";

            _UNG.S008.NumeroDeLaVersionDuMessage = "D";
            _UNG.S008.NumeroDEdition = "96A";
            _UNG.S008.CodeAttribueParLAssociation = "EAN004";

            e.UNB.UNGs.Add(_UNG);
            // Resetting Cpt makes line numbers start again at 1 in each interchange.
            e.UNB.Cpt = 0;
        }

        /// <summary>
        /// Ignores infos. The name depends only on the current UTC time to the millisecond, in the
        /// form SLSRPT_yyyyMMdd_HHmmssfff.edi.
        /// </summary>
        public override string NameFile(params object[] infos)
        {
            return string.Format("SLSRPT_{0:yyyyMMdd}_{0:HHmmssfff}.edi", DateTime.UtcNow);
        }

        /// <summary>
        /// Walks the rows in query order and appends segments to _UNH. A change of supplier
        /// identification opens a message with its header, party and currency segments. A change of
        /// store or day writes LOC and DTM 356. Every kept row then writes LIN, an optional RFF,
        /// four PRI, QTY and an optional NAD X47.
        /// </summary>
        protected override void Enregistrement(ContexteMetier ContexteMetier, UNB UNB, List<UNB> UNBs, List<object[]> ListDonnee)
        {
            long No_Marque = 0;
            string Precedent = "";
            string Identifiant_Magasin = "";
            // Compared with each row's supplier identification; any differing value opens a new
            // message, which is how the first kept row gets one.
            string IdentificationEnCours = "-%ù^^plmklsdghrezheahaegdfsfdsdfzr  q   dqsdqftt";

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

                // Cpt counts across the whole interchange, not per message. With three rows for
                // one supplier and two for the next, the second message's lines are numbered 4 and
                // 5.
                UNB.Cpt++;
                long No_Magasin = Convert.ToInt64(data[7]);
                // Messages are keyed by the brand's supplier identification, so consecutive brands
                // that share it stay in one message.
                string key = _DMarque[Convert.ToInt64(data[8])].IdentificationDuFournisseur;
                if (IdentificationEnCours != key)
                {
                    IdentificationEnCours = key;
                    // The brand that opened the message. Its supplier identification fills the SU
                    // and SE parties below, and this matches any brand merged in later, since they
                    // share the key.
                    No_Marque = Convert.ToInt64(data[8]);
                    // A new message names its store and day again.
                    Identifiant_Magasin = "";
                    _UNH = new UNH(UNB.UNA);
                    _UNH.NumeroDeReferenceDuMessage = CalculNoEdi(ContexteMetier);
                    _UNH.S009.IdentificationTypeDeMessage = Groupe;
                    _UNH.S009.NumeroDeLaVersionDuMessage = "D";
                    _UNH.S009.NumeroDEdition = "96A";
                    _UNH.S009.AgenceDeControle = "UN";
                    _UNH.S009.CodeAttribueParLAssociation = "EAN004";

                    // Added to the group first; its segments follow through _UNH.WriteEDIs.
                    _UNG.UNHs.Add(_UNH);

                    BGM BGM = new BGM(UNB.UNA);
                    BGM.C002.NomDuDocumentOuMessageEnCode = "73E";
                    BGM.C002.OrganismeResponsableDeLaListeDeCodes = "9";
                    BGM.NumeroDuDocumentOuMessage = _UNH.NumeroDeReferenceDuMessage;
                    _UNH.WriteEDIs.Add(BGM);

                    DTM DTM = new DTM(UNB.UNA);
                    DTM.C507.QualifiantDeLaDateOuHeureOuPeriode = "137";//Date d'envoi du SLSRPT
                    // The send date uses the local clock, while the group header uses _Date and
                    // the file name uses UTC.
                    DTM.C507.DateOuHeureOuPeriode = string.Format("{0:yyyyMMdd}", DateTime.Now);
                    DTM.C507.QualifiantDuFormatDeLaDateOuHeureOuPeriode = "102";
                    _UNH.WriteEDIs.Add(DTM);

                    DTM = new DTM(UNB.UNA);
                    // These period values come from window functions over the whole result, so
                    // every message in a run repeats the same period.
                    DTM.C507.QualifiantDeLaDateOuHeureOuPeriode = "90";
                    // Columns 9 and 10 here are the overall first and last sale dates; the sale
                    // detail id comes last in this query.
                    DTM.C507.DateOuHeureOuPeriode = data[9].ToString();
                    DTM.C507.QualifiantDuFormatDeLaDateOuHeureOuPeriode = "102";
                    _UNH.WriteEDIs.Add(DTM);

                    DTM = new DTM(UNB.UNA);
                    DTM.C507.QualifiantDeLaDateOuHeureOuPeriode = "91";
                    DTM.C507.DateOuHeureOuPeriode = data[10].ToString();
                    DTM.C507.QualifiantDuFormatDeLaDateOuHeureOuPeriode = "102";
                    _UNH.WriteEDIs.Add(DTM);

                    NAD NAD = new NAD(UNB.UNA);
                    NAD.QualifiantDeLIntervenant = "SU";
                    NAD.C082.IdentificationDeLintervenant = _DMarque[No_Marque].IdentificationDuFournisseur;
                    NAD.C082.OrganismeResponsableDeLaListeDeCodes = "9";
                    _UNH.WriteEDIs.Add(NAD);

                    NAD = new NAD(UNB.UNA);
                    // SE repeats the supplier identification used for SU.
                    NAD.QualifiantDeLIntervenant = "SE";
                    NAD.C082.IdentificationDeLintervenant = _DMarque[No_Marque].IdentificationDuFournisseur;
                    NAD.C082.OrganismeResponsableDeLaListeDeCodes = "9";
                    _UNH.WriteEDIs.Add(NAD);

                    NAD = new NAD(UNB.UNA);
                    NAD.QualifiantDeLIntervenant = "BY";
                    // The buyer party is the sender identification from the job arguments, the
                    // same value as the group's S006.
                    NAD.C082.IdentificationDeLintervenant = _ParamExportEdi.CronArgsExportEDI.IdentificationDeLEmetteur;
                    NAD.C082.OrganismeResponsableDeLaListeDeCodes = "9";
                    _UNH.WriteEDIs.Add(NAD);

                    CUX CUX = new CUX(UNB.UNA);
                    CUX.C504_0.QualifiantDeLUtilisationDeLaMonnaie = "2";
                    CUX.C504_0.Monnaie = "EUR";
                    CUX.C504_0.QualifiantDeLaMonnaie = "10";
                    _UNH.WriteEDIs.Add(CUX);
                }

                // Store and date segments are only written when the store or the day changes from
                // the last row, or when a new message opens.
                if (Identifiant_Magasin != _DMagasin[No_Magasin].IdentificationDuMagasin || Precedent != string.Format("{0:yyyyMMdd}", Convert.ToDateTime(data[0])))
                {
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
                }
                // Updated on every row, so the next row compares against this one whichever branch
                // ran above.
                Identifiant_Magasin = _DMagasin[No_Magasin].IdentificationDuMagasin;
                Precedent = string.Format("{0:yyyyMMdd}", Convert.ToDateTime(data[0]));

                LIN LIN = new LIN(UNB.UNA);
                // Line number from the interchange-wide counter.
                LIN.NumeroDeLigne = UNB.Cpt.ToString();
                // The barcode column is the largest code over the sale detail's barcodes, so one
                // code is sent per row even when the item has several.
                LIN.C212.CodeDeLObjet = Convert.ToString(data[1]).Trim();//EAN
                LIN.C212.TypeDeCodeDeLObjet = "EN";
                _UNH.WriteEDIs.Add(LIN);

                // RFF PQ is written only when the store has a CodeVte_FG value.
                if (_DMagasin[No_Magasin].CodeVte_FG != "")
                {
                    RFF RFF = new RFF(UNB.UNA);
                    RFF.C506.QualifiantDeLaReference = "PQ";
                    RFF.C506.NumeroDeLaReference = _DMagasin[No_Magasin].CodeVte_FG;
                    _UNH.WriteEDIs.Add(RFF);
                }



                decimal PV = Convert.ToDecimal(data[2]);
                decimal TVA = Convert.ToDecimal(data[3]);
                // A zero tax divisor is replaced by 1, so the AAA and GRP prices equal their
                // undivided amounts instead of throwing DivideByZeroException.
                if (TVA == 0)
                {
                    TVA = 1;
                }
                decimal Remise = Convert.ToDecimal(data[4]);
                decimal Cpta = Convert.ToDecimal(data[5]);
                Int32 Qt = Convert.ToInt32(data[6]);

                PRI PRI = new PRI(UNB.UNA);
                PRI.C509.QualifiantDuPrix = "AAA";
                // Per-unit AAA price. With pvt 120, remise 20, taxe1 1.25 and qt_vte -2, the
                // calculation is |120-20| / 1.25 / 2, which gives 40. Qt is never zero here
                // because the query drops qt_vte = 0.
                PRI.C509.Prix = UNB.UNA.StringDecimal(Math.Abs(PV - Remise) / TVA / Math.Abs(Qt));
                PRI.C509.QualifiantDuTypeDePrix = "RTP";
                _UNH.WriteEDIs.Add(PRI);

                PRI PRI0 = new PRI(UNB.UNA);
                PRI0.C509.QualifiantDuPrix = "NTP";
                // The same per-unit amount without the tax divisor; the example above gives 100 /
                // 2 = 50.
                PRI0.C509.Prix = UNB.UNA.StringDecimal(Math.Abs(PV - Remise) / Math.Abs(Qt));
                PRI0.C509.QualifiantDuTypeDePrix = "RTP";
                _UNH.WriteEDIs.Add(PRI0);

                PRI PRI1 = new PRI(UNB.UNA);
                PRI1.C509.QualifiantDuPrix = "AAB";
                // AAB is the absolute pv column as read, with no division by quantity.
                PRI1.C509.Prix = UNB.UNA.StringDecimal(Math.Abs(Cpta));
                PRI1.C509.QualifiantDuTypeDePrix = "RTP";
                _UNH.WriteEDIs.Add(PRI1);

                
                PRI PRI2 = new PRI(UNB.UNA);
                PRI2.C509.QualifiantDuPrix = "GRP";
                // GRP divides that absolute pv by the tax divisor; for example, 100 / 1.25 gives
                // 80.
                PRI2.C509.Prix = UNB.UNA.StringDecimal(Math.Abs(Cpta) / TVA);
                PRI2.C509.QualifiantDuTypeDePrix = "RTP";
                _UNH.WriteEDIs.Add(PRI2);

                QTY QTY = new QTY(UNB.UNA);
                QTY.C186.QualifiantDeQuantite = "153"; //Vente de marchandises
                // The real signed quantity is sent, for example -2 for a return of two pieces.
                QTY.C186.Quantite = Qt.ToString();
                QTY.C186.QualifiantDeLUniteDeMesure = "PCE";
                _UNH.WriteEDIs.Add(QTY);

                // NAD X47 is written only for stores with a Code_X47 value.
                if (_DMagasin[No_Magasin].Code_X47 != "")
                {
                    NAD NAD = new NAD(UNB.UNA);
                    NAD.QualifiantDeLIntervenant = "X47";
                    NAD.C082.IdentificationDeLintervenant = _DMagasin[No_Magasin].Code_X47;
                    NAD.C082.OrganismeResponsableDeLaListeDeCodes = "ZZZ";
                    _UNH.WriteEDIs.Add(NAD);
                }

            }
        }

        /// <summary>
        /// Column positions read by Enregistrement: 0 date, 1 barcode, 2 pvt, 3 taxe1, 4 remise, 5
        /// pv, 6 qt_vte, 7 store, 8 brand, 9 and 10 period dates, 11 sale detail id.
        /// </summary>
        protected override string Query()
        {
            StringBuilder sqlview = new StringBuilder();

            // Same columns as the other query with the sale detail id last, so the period dates move
            // to columns 9 and 10. DISTINCT keeps one row per sale detail when its item has several
            // barcodes.
            sqlview.Append("SELECT DISTINCT d.date_vte, MAX(co.code) OVER (PARTITION BY d.no_detvte), d.pvt, d.taxe1, d.remise, d.pv, d.qt_vte, a.no_magasin, m.no_marque, to_char(min(d.date_vte) OVER (), 'YYYYMMDD'),  to_char(max(d.date_vte) OVER (), 'YYYYMMDD'), d.no_detvte ");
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
            // Values are written into the SQL text. The supplier number has its quotes doubled,
            // and the store and brand lists come from StringSQL.GenerationIN over _Magasin and
            // _Marque.
            sqlview.AppendFormat("WHERE e.caisse >= 0 and m.quarantaine = 0 AND c.quarantaine = 0 AND d.no_critmod IS NOT NULL  and co.type = {3}  AND a.no_magasin IN({0}) AND lfm.no_fournisseur = '{1}' AND m.no_marque  IN({2})",
                StringSQL.GenerationIN(_Magasin), Convert.ToString(_ParamExportEdi.CronArgsExportEDI.No_Fournisseur).Replace("'", "''"), StringSQL.GenerationIN(_Marque), (int)CodeType.CodeBarre);

            // OneInsert selects lines inserted after _Date; otherwise the query takes sales dated
            // from _Date minus XJouDebut days up to _Date. Both branches exclude zero quantities,
            // which keeps the per-unit divisions in Enregistrement off zero.
            if (_ParamExportEdi.CronArgsExportEDI.OneInsert)
            {
                sqlview.AppendFormat("  AND l.t_dateinsert > '{0}' AND d.qt_vte <> 0", StringSQL.FormatSQLDateTime(_Date));
            }
            else
            {
                sqlview.AppendFormat("  AND d.date_vte >= '{1}' AND d.date_vte <= '{0}' AND d.qt_vte <> 0", StringSQL.FormatSQLDate(_Date), StringSQL.FormatSQLDate(_Date.AddDays(-_ParamExportEdi.CronArgsExportEDI.XJouDebut)));
            }

            // Sorted by brand first, so a brand's rows, and those of brands next to it with the
            // same supplier identification, come together in one message.
            sqlview.Append(" ORDER BY m.no_marque, d.date_vte, a.no_magasin ");
            return sqlview.ToString();
        }
    }
}
