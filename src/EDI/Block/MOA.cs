namespace fenroLix.EDI.Block
{
    /// <summary>
    /// MOA, a monetary amount.
    /// </summary>
    class MOA : WriteEDI
    {
        public C516 C516 = new C516();

        public MOA(UNA UNA) : base(UNA, "MOA") { }

        protected override object[] Elements()
        {
            return new object[] { new[] { C516.QualifiantDuTypeDeMontantMonetaire, C516.MontantMonetaire } };
        }
    }

    /// <summary>C516, the amount's type and value.</summary>
    class C516
    {
        public string QualifiantDuTypeDeMontantMonetaire;
        public string MontantMonetaire;
    }
}
