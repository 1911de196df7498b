using fenroLix.TacheCron;
using Npgsql;
using System;
using System.IO;
using System.Linq;
using Xunit;

// The tests share the database edi_test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace fenroLix.ExportationEDI.Tests
{
    /// <summary>
    /// The test database (EDI_CONNEXION, by default the one that tests/run sets up), emptied before
    /// each test, with two stores and the brands of suppliers 7 and 8.
    /// </summary>
    public abstract class Base
    {
        protected static readonly string Connexion = Environment.GetEnvironmentVariable("EDI_CONNEXION")
            ?? "Host=localhost;Username=postgres;Password=postgres;Database=edi_test";

        protected Base()
        {
            Executer(@"TRUNCATE magasin, lienfourmarque, modele, critmod, article, code, critcode, entvte, ligvte, detvte;
                ALTER SEQUENCE no_edi RESTART;
                INSERT INTO magasin VALUES (1, '3012345000027', 'FG+1', ''), (2, '3012345000034', '', 'X47-2');
                INSERT INTO lienfourmarque VALUES (7, 1, '5412345000013'), (7, 2, '5412345000013'), (7, 3, '5412345000020'), (8, 4, '5412345000099')");
        }

        protected static void Executer(string Sql, object Valeurs = null)
        {
            using NpgsqlConnection connexion = new NpgsqlConnection(Connexion);
            connexion.Open();
            using NpgsqlCommand commande = new NpgsqlCommand(Sql, connexion);
            foreach (var propriete in Valeurs?.GetType().GetProperties() ?? [])
            {
                commande.Parameters.AddWithValue(propriete.Name, propriete.GetValue(Valeurs));
            }
            commande.ExecuteNonQuery();
        }

        /// <summary>One sale line No, with its own model, item, barcode 32500000000No, header and line; tax 1.2.</summary>
        protected static void Vente(int No, string Date, int Magasin, int Marque, decimal Pvt, decimal Remise, decimal Pv, int Qt, string Insertion = "2026-12-13 08:00")
        {
            Executer(@"INSERT INTO modele VALUES (@no, @marque); INSERT INTO critmod VALUES (@no, @no);
                INSERT INTO article VALUES (@no, @no, 1, @magasin); INSERT INTO code VALUES (@no, @code, 1);
                INSERT INTO critcode VALUES (@no, 1, @no); INSERT INTO entvte VALUES (@no, 0);
                INSERT INTO ligvte VALUES (@no, @no, @insertion);
                INSERT INTO detvte VALUES (@no, @no, @no, @no, @date, @pvt, 1.2, @remise, @pv, @qt)",
                new { no = (long)No, marque = (long)Marque, magasin = (long)Magasin, code = $"32500000000{No:00}", insertion = DateTime.Parse(Insertion), date = DateTime.Parse(Date), pvt = Pvt, remise = Remise, pv = Pv, qt = Qt });
        }

        /// <summary>Runs the start for supplier 7 on 2026-12-13 09:30; the lines of the file written, or null when none.</summary>
        protected static string[] Lancer(string Exportateur, params string[] Options)
        {
            string dossier = Directory.CreateTempSubdirectory().FullName;
            string[] args = { Exportateur, "--connexion", Connexion, "--fournisseur", "7", "--emetteur", "3012345000010", "--destinataire", "5412345000013", "--date", "2026-12-13 09:30", "--dossier", dossier };
            Assert.Equal(0, TacheExportEDI.Main(args.Concat(Options).ToArray()));
            return Directory.GetFiles(dossier).Select(File.ReadAllLines).SingleOrDefault();
        }
    }
}
