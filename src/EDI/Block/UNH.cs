using System.Collections.Generic;
using System.IO;

namespace fenroLix.EDI.Block
{
    /// <summary>
    /// UNH, a message: its header, its segments in order, then UNT with the count of segments from
    /// UNH to UNT, both counted.
    /// </summary>
    class UNH : WriteEDI
    {
        public List<WriteEDI> WriteEDIs = new List<WriteEDI>();
        public string NumeroDeReferenceDuMessage;
        public S009 S009 = new S009();

        public UNH(UNA UNA) : base(UNA, "UNH") { }

        protected override object[] Elements()
        {
            return new object[]
            {
                NumeroDeReferenceDuMessage,
                new[] { S009.IdentificationTypeDeMessage, S009.NumeroDeLaVersionDuMessage, S009.NumeroDEdition, S009.AgenceDeControle, S009.CodeAttribueParLAssociation },
            };
        }

        public override void Write(TextWriter Writer)
        {
            base.Write(Writer);
            WriteEDIs.ForEach(WriteEDI => WriteEDI.Write(Writer));
            Writer.WriteLine(UNA.Segment("UNT", (WriteEDIs.Count + 2).ToString(), NumeroDeReferenceDuMessage));
        }
    }

    /// <summary>S009, the type and version of the message.</summary>
    class S009
    {
        public string IdentificationTypeDeMessage;
        public string NumeroDeLaVersionDuMessage;
        public string NumeroDEdition;
        public string AgenceDeControle;
        public string CodeAttribueParLAssociation;
    }
}
