namespace fenroLix.TacheCron
{
    /// <summary>
    /// The export task's arguments: who sends to whom, for which supplier, and which sales lines
    /// are taken.
    /// </summary>
    class CronArgsExportEDI
    {
        public string IdentificationDeLEmetteur;
        public string IdentificationDuDestinataire;
        public long No_Fournisseur;
        public bool OneInsert;
        public int XJouDebut;
    }
}
