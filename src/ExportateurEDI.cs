/*
 * Exports database rows as EDIFACT interchanges written to files. Exporter first loads the stores
 * and the configured supplier's brands into the protected dictionaries and key lists, then runs
 * the derived class's Query, and stops if there are no rows. Otherwise it opens one interchange
 * numbered from the no_edi sequence, raises EvUNB for it, and passes it, the list of interchanges
 * and the rows to Enregistrement, which may add more interchanges to that list. Each interchange
 * in the list is then written to its own file, named by NameFile.
 */
using fenroLix.EDI.Block;
using Npgsql;
using RepClient;
using RepGestionBase;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace fenroLix.ExportationEDI
{
    /// <summary>
    /// Base of the EDI exporters: loads the stores and the supplier's brands, runs the exporter's
    /// query, has the exporter fill an interchange from its rows, and writes each interchange to a
    /// file.
    /// </summary>
    abstract class ExportateurEDI
    {
        protected ParamExportEdi _ParamExportEdi;
        protected DateTime _Date;
        protected Dictionary<long, Magasin> _DMagasin;
        protected List<long> _Magasin;
        protected Dictionary<long, Marque> _DMarque;
        protected List<long> _Marque;

        public event EventHandler<UNBEventArgs> EvUNB;

        /// <summary>
        /// The interchange that has just been opened, before any record is written to it.
        /// </summary>
        public class UNBEventArgs : EventArgs
        {
            public UNB UNB;
        }

        protected ExportateurEDI(ParamExportEdi ParamExportEdi, DateTime? DateTache)
        {
            _ParamExportEdi = ParamExportEdi;
            // Without a task date, the run uses the current time, which then stamps the
            // interchange header.
            _Date = DateTache ?? DateTime.Now;
        }

        protected abstract string Query();

        protected abstract void Enregistrement(ContexteMetier ContexteMetier, UNB UNB, List<UNB> UNBs, List<object[]> ListDonnee);

        public abstract string NameFile(params object[] infos);

        /// <summary>The next EDI reference number, a new one at each call, and across runs.</summary>
        protected string CalculNoEdi(ContexteMetier ContexteMetier)
        {
            return Lire(ContexteMetier, "SELECT nextval('no_edi')")[0][0].ToString();
        }

        /// <summary>Runs the export into Dossier and gives back the paths written, none when there is no row.</summary>
        public List<string> Exporter(string Dossier)
        {
            ContexteMetier ContexteMetier = _ParamExportEdi.ContexteMetier;
            // ToDictionary throws on a repeated key, so each store number, and below each brand
            // number of the supplier, must appear only once.
            _DMagasin = Lire(ContexteMetier, "SELECT no_magasin, identification_magasin, codevte_fg, code_x47 FROM magasin")
                .ToDictionary(d => Convert.ToInt64(d[0]), d => new Magasin { IdentificationDuMagasin = (string)d[1], CodeVte_FG = (string)d[2], Code_X47 = (string)d[3] });
            _Magasin = _DMagasin.Keys.ToList();
            _DMarque = Lire(ContexteMetier, "SELECT no_marque, identification_fournisseur FROM lienfourmarque WHERE no_fournisseur = @no_fournisseur",
                    new NpgsqlParameter("no_fournisseur", _ParamExportEdi.CronArgsExportEDI.No_Fournisseur))
                .ToDictionary(d => Convert.ToInt64(d[0]), d => new Marque { IdentificationDuFournisseur = (string)d[1] });
            _Marque = _DMarque.Keys.ToList();

            List<object[]> ListDonnee = Lire(ContexteMetier, Query());
            List<string> fichiers = new List<string>();
            // Returning here, before CalculNoEdi, leaves the sequence untouched when there is
            // nothing to export.
            if (ListDonnee.Count == 0)
            {
                return fichiers;
            }

            // A new UNA keeps the default service characters, and UNB.UNA hands this same UNA to
            // the blocks built on it.
            UNB UNB = new UNB(new UNA());
            UNB.S001.IdentificationDeLaSyntaxe = "UNOC";
            UNB.S001.NumeroDeVersionDeLaSyntaxe = "3";
            UNB.S002.IdentificationDeLEmetteur = _ParamExportEdi.CronArgsExportEDI.IdentificationDeLEmetteur;
            UNB.S002.QualifiantDuCodeDIdentificationEmetteur = "14";
            UNB.S003.IdentificationDuDestinataireDeLApplication = _ParamExportEdi.CronArgsExportEDI.IdentificationDuDestinataire;
            UNB.S003.QualifiantDuCodeDIdentificationApplication = "14";
            // For 2026-12-13 09:30 the header gets 261213 and 0930.
            UNB.S004.DateDePreparation = string.Format("{0:yyMMdd}", _Date);
            UNB.S004.HeureDePreparation = string.Format("{0:HHmm}", _Date);
            UNB.ReferenceDeControleDeLInterchange = CalculNoEdi(ContexteMetier);
            List<UNB> UNBs = new List<UNB> { UNB };
            // Handlers see the filled header but no group yet, since Enregistrement has not run.
            EvUNB?.Invoke(this, new UNBEventArgs { UNB = UNB });
            Enregistrement(ContexteMetier, UNB, UNBs, ListDonnee);

            // No file is written until Enregistrement has returned, so an exception thrown while
            // the interchanges are being filled leaves no file behind.
            foreach (UNB Interchange in UNBs)
            {
                // An existing file with the same name is replaced, since the writer opens it
                // without appending.
                string fichier = Path.Combine(Dossier, NameFile(Interchange));
                // UNOC is the Latin-1 character set.
                using (StreamWriter Writer = new StreamWriter(fichier, false, Encoding.Latin1))
                {
                    Interchange.Write(Writer);
                }
                fichiers.Add(fichier);
            }
            return fichiers;
        }

        /// <summary>
        /// Reads every row of the command into memory as an array of its column values in column
        /// order, and SQL NULL comes back as DBNull, not null.
        /// </summary>
        private static List<object[]> Lire(ContexteMetier ContexteMetier, string Sql, params NpgsqlParameter[] Parametres)
        {
            List<object[]> lignes = new List<object[]>();
            using (NpgsqlCommand commande = new NpgsqlCommand(Sql, ContexteMetier.Connexion))
            {
                commande.Parameters.AddRange(Parametres);
                using (NpgsqlDataReader reader = commande.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        object[] ligne = new object[reader.FieldCount];
                        reader.GetValues(ligne);
                        lignes.Add(ligne);
                    }
                }
            }
            return lignes;
        }
    }
}
