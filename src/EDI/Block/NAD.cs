namespace fenroLix.EDI.Block
{
    /// <summary>
    /// NAD, a party named by its role and its identification.
    /// </summary>
    class NAD : WriteEDI
    {
        public string QualifiantDeLIntervenant;
        public C082 C082 = new C082();

        public NAD(UNA UNA) : base(UNA, "NAD") { }

        protected override object[] Elements()
        {
            return new object[] { QualifiantDeLIntervenant, new[] { C082.IdentificationDeLintervenant, null, C082.OrganismeResponsableDeLaListeDeCodes } };
        }
    }

    /// <summary>C082, the party's identification, with the agency of its code list.</summary>
    class C082
    {
        public string IdentificationDeLintervenant;
        public string OrganismeResponsableDeLaListeDeCodes;
    }
}
