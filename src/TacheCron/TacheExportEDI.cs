/*
 * Parses the command line, builds the export's arguments and a context on one open connection,
 * runs the chosen exporter and prints the paths it wrote. It exits with 2 on a usage error, 1 when
 * the run is cancelled and 0 otherwise, even when nothing was exported.
 */
using fenroLix.ExportationEDI;
using Npgsql;
using RepGestionBase;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace fenroLix.TacheCron
{
    /// <summary>
    /// The program's start: runs one EDI export from the command line, as the scheduled task does.
    /// </summary>
    static class TacheExportEDI
    {
        private const string Usage = "usage: <ExporteurSlsrpt|ExporteurSlsrptVFEurope> --connexion \"<Npgsql connection string>\" --fournisseur N --emetteur EAN --destinataire EAN [--jours N] [--oneinsert] [--date \"yyyy-MM-dd HH:mm\"] [--dossier DIR]";

        public static int Main(string[] args)
        {
            Dictionary<string, string> options = new Dictionary<string, string>();
            // The first argument names the exporter, so options start at index 1. Every option
            // except --oneinsert takes the next argument as its value, whatever it is, and an
            // option at the very end gets "". For "--jours 3 --oneinsert --dossier out", jours is
            // 3, oneinsert is "" and dossier is out, and a repeated option keeps its last value.
            for (int i = 1; i < args.Length; i++)
            {
                options[args[i]] = args[i] == "--oneinsert" || i + 1 == args.Length ? "" : args[++i];
            }
            string[] exportateurs = { nameof(ExporteurSlsrpt), nameof(ExporteurSlsrptVFEurope) };
            string[] requises = { "--connexion", "--fournisseur", "--emetteur", "--destinataire" };
            if (args.Length == 0 || !exportateurs.Contains(args[0]) || requises.Any(o => !options.ContainsKey(o)))
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }

            // Malformed numbers throw here, before any connection is opened.
            CronArgsExportEDI CronArgsExportEDI = new CronArgsExportEDI
            {
                IdentificationDeLEmetteur = options["--emetteur"],
                IdentificationDuDestinataire = options["--destinataire"],
                No_Fournisseur = long.Parse(options["--fournisseur"]),
                OneInsert = options.ContainsKey("--oneinsert"),
                XJouDebut = options.TryGetValue("--jours", out string jours) ? int.Parse(jours) : 0,
            };
            // A malformed date also throws, and without --date the value stays null so the
            // exporter uses the current time.
            DateTime? DateTache = options.TryGetValue("--date", out string date) ? DateTime.ParseExact(date, "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture) : null;
            ProgressTraitment ProgressTraitment = new ProgressTraitment();
            Console.CancelKeyPress += (sender, e) =>
            {
                // Ctrl+C only sets the flag and the process goes on; a later CancelCheck on this
                // progress throws the exception caught below, and the using block still closes the
                // connection.
                e.Cancel = true;
                ProgressTraitment.Annuler();
            };

            using (NpgsqlConnection connexion = new NpgsqlConnection(options["--connexion"]))
            {
                connexion.Open();
                ParamExportEdi ParamExportEdi = new ParamExportEdi
                {
                    CronArgsExportEDI = CronArgsExportEDI,
                    ContexteMetier = new ContexteMetier { Connexion = connexion, ProgressTraitment = ProgressTraitment },
                };
                // args[0] was checked above to be one of the two names, so anything other than the
                // first is the second.
                ExportateurEDI exportateur = args[0] == nameof(ExporteurSlsrpt)
                    ? new ExporteurSlsrpt(ParamExportEdi, DateTache)
                    : new ExporteurSlsrptVFEurope(ParamExportEdi, DateTache);
                try
                {
                    List<string> fichiers = exportateur.Exporter(options.TryGetValue("--dossier", out string dossier) ? dossier : ".");
                    fichiers.ForEach(Console.WriteLine);
                    if (fichiers.Count == 0)
                    {
                        Console.WriteLine("Nothing to export.");
                    }
                    return 0;
                }
                catch (OperationCanceledException)
                {
                    Console.Error.WriteLine("Export cancelled: no file written.");
                    return 1;
                }
            }
        }
    }
}
