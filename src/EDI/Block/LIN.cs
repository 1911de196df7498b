namespace fenroLix.EDI.Block
{
    /// <summary>
    /// LIN, a line item: its number and the item's code.
    /// </summary>
    class LIN : WriteEDI
    {
        public string NumeroDeLigne;
        public C212 C212 = new C212();

        public LIN(UNA UNA) : base(UNA, "LIN") { }

        protected override object[] Elements()
        {
            return new object[] { NumeroDeLigne, null, new[] { C212.CodeDeLObjet, C212.TypeDeCodeDeLObjet } };
        }
    }

    /// <summary>C212, the item's code, such as an EAN, and its type.</summary>
    class C212
    {
        public string CodeDeLObjet;
        public string TypeDeCodeDeLObjet;
    }
}
