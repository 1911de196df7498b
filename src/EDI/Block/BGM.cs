namespace fenroLix.EDI.Block
{
    /// <summary>
    /// BGM, the beginning of a message: the document's name, number and function.
    /// </summary>
    class BGM : WriteEDI
    {
        public C002 C002 = new C002();
        public string NumeroDuDocumentOuMessage;
        public string FonctionDuMessage;

        public BGM(UNA UNA) : base(UNA, "BGM") { }

        protected override object[] Elements()
        {
            return new object[] { new[] { C002.NomDuDocumentOuMessageEnCode, null, C002.OrganismeResponsableDeLaListeDeCodes }, NumeroDuDocumentOuMessage, FonctionDuMessage };
        }
    }

    /// <summary>C002, the document's name as a code, with the agency of its code list.</summary>
    class C002
    {
        public string NomDuDocumentOuMessageEnCode;
        public string OrganismeResponsableDeLaListeDeCodes;
    }
}
