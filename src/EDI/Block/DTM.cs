namespace fenroLix.EDI.Block
{
    /// <summary>
    /// DTM, a date, time or period.
    /// </summary>
    class DTM : WriteEDI
    {
        public C507 C507 = new C507();

        public DTM(UNA UNA) : base(UNA, "DTM") { }

        protected override object[] Elements()
        {
            return new object[] { new[] { C507.QualifiantDeLaDateOuHeureOuPeriode, C507.DateOuHeureOuPeriode, C507.QualifiantDuFormatDeLaDateOuHeureOuPeriode } };
        }
    }

    /// <summary>C507, the date's qualifier, its value and its format.</summary>
    class C507
    {
        public string QualifiantDeLaDateOuHeureOuPeriode;
        public string DateOuHeureOuPeriode;
        public string QualifiantDuFormatDeLaDateOuHeureOuPeriode;
    }
}
