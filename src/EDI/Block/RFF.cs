namespace fenroLix.EDI.Block
{
    /// <summary>
    /// RFF, a reference.
    /// </summary>
    class RFF : WriteEDI
    {
        public C506 C506 = new C506();

        public RFF(UNA UNA) : base(UNA, "RFF") { }

        protected override object[] Elements()
        {
            return new object[] { new[] { C506.QualifiantDeLaReference, C506.NumeroDeLaReference } };
        }
    }

    /// <summary>C506, the reference's qualifier and number.</summary>
    class C506
    {
        public string QualifiantDeLaReference;
        public string NumeroDeLaReference;
    }
}
