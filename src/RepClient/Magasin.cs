namespace RepClient
{
    /// <summary>
    /// A store: its EDI identification, and the codes that a sales report writes for it when set
    /// ("" when not).
    /// </summary>
    class Magasin
    {
        public string IdentificationDuMagasin;
        public string CodeVte_FG;
        public string Code_X47;
    }
}
