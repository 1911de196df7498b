namespace fenroLix.EDI.Block
{
    /// <summary>
    /// CUX, the currency of the amounts.
    /// </summary>
    class CUX : WriteEDI
    {
        public C504 C504_0 = new C504();

        public CUX(UNA UNA) : base(UNA, "CUX") { }

        protected override object[] Elements()
        {
            return new object[] { new[] { C504_0.QualifiantDeLUtilisationDeLaMonnaie, C504_0.Monnaie, C504_0.QualifiantDeLaMonnaie } };
        }
    }

    /// <summary>C504, a currency, its use and its qualifier.</summary>
    class C504
    {
        public string QualifiantDeLUtilisationDeLaMonnaie;
        public string Monnaie;
        public string QualifiantDeLaMonnaie;
    }
}
