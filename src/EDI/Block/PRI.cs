namespace fenroLix.EDI.Block
{
    /// <summary>
    /// PRI, a price.
    /// </summary>
    class PRI : WriteEDI
    {
        public C509 C509 = new C509();

        public PRI(UNA UNA) : base(UNA, "PRI") { }

        protected override object[] Elements()
        {
            return new object[] { new[] { C509.QualifiantDuPrix, C509.Prix, C509.QualifiantDuTypeDePrix } };
        }
    }

    /// <summary>C509, the price's qualifier, value and type.</summary>
    class C509
    {
        public string QualifiantDuPrix;
        public string Prix;
        public string QualifiantDuTypeDePrix;
    }
}
