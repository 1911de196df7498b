namespace fenroLix.EDI.Block
{
    /// <summary>
    /// QTY, a quantity.
    /// </summary>
    class QTY : WriteEDI
    {
        public C186 C186 = new C186();

        public QTY(UNA UNA) : base(UNA, "QTY") { }

        protected override object[] Elements()
        {
            return new object[] { new[] { C186.QualifiantDeQuantite, C186.Quantite, C186.QualifiantDeLUniteDeMesure } };
        }
    }

    /// <summary>C186, the quantity's qualifier, value and unit.</summary>
    class C186
    {
        public string QualifiantDeQuantite;
        public string Quantite;
        public string QualifiantDeLUniteDeMesure;
    }
}
