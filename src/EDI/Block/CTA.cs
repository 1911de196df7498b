namespace fenroLix.EDI.Block
{
    /// <summary>
    /// CTA, a contact by its function.
    /// </summary>
    class CTA : WriteEDI
    {
        public string FonctionDuCorrespondant;
        public C056 C056 = new C056();

        public CTA(UNA UNA) : base(UNA, "CTA") { }

        protected override object[] Elements()
        {
            return new object[] { FonctionDuCorrespondant, new[] { C056.IdentificationDuServiceOuDuCollaborateur } };
        }
    }

    /// <summary>C056, the department or employee of the contact.</summary>
    class C056
    {
        public string IdentificationDuServiceOuDuCollaborateur;
    }
}
