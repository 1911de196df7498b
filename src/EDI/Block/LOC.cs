namespace fenroLix.EDI.Block
{
    /// <summary>
    /// LOC, a place, such as a store, by its qualifier and identification.
    /// </summary>
    class LOC : WriteEDI
    {
        public string QualifiantDuLieuOuEmplacement;
        public C517 C517 = new C517();

        public LOC(UNA UNA) : base(UNA, "LOC") { }

        protected override object[] Elements()
        {
            return new object[] { QualifiantDuLieuOuEmplacement, new[] { C517.IdentificationDuLieuOuEmplacement, null, C517.OrganismeResponsableDeLaListeDeCodes } };
        }
    }

    /// <summary>C517, the place's identification, with the agency of its code list.</summary>
    class C517
    {
        public string IdentificationDuLieuOuEmplacement;
        public string OrganismeResponsableDeLaListeDeCodes;
    }
}
