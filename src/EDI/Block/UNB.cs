using System.Collections.Generic;
using System.IO;

namespace fenroLix.EDI.Block
{
    /// <summary>
    /// UNB, the interchange: its header, its functional groups, then UNZ with their count.
    /// </summary>
    class UNB : WriteEDI
    {
        public List<UNG> UNGs = new List<UNG>();
        // The exporters' line counter, running across the messages of the interchange.
        public int Cpt;
        public S001 S001 = new S001();
        // The sender and the recipient of the interchange have the components of the group's.
        public S006 S002 = new S006();
        public S007 S003 = new S007();
        public S004 S004 = new S004();
        public string ReferenceDeControleDeLInterchange;

        public UNB(UNA UNA) : base(UNA, "UNB") { }

        protected override object[] Elements()
        {
            return new object[]
            {
                new[] { S001.IdentificationDeLaSyntaxe, S001.NumeroDeVersionDeLaSyntaxe },
                new[] { S002.IdentificationDeLEmetteur, S002.QualifiantDuCodeDIdentificationEmetteur },
                new[] { S003.IdentificationDuDestinataireDeLApplication, S003.QualifiantDuCodeDIdentificationApplication },
                new[] { S004.DateDePreparation, S004.HeureDePreparation },
                ReferenceDeControleDeLInterchange,
            };
        }

        public override void Write(TextWriter Writer)
        {
            Writer.WriteLine(UNA);
            base.Write(Writer);
            UNGs.ForEach(UNG => UNG.Write(Writer));
            Writer.WriteLine(UNA.Segment("UNZ", UNGs.Count.ToString(), ReferenceDeControleDeLInterchange));
        }
    }

    /// <summary>S001, the syntax of the interchange, such as UNOC:3.</summary>
    class S001
    {
        public string IdentificationDeLaSyntaxe;
        public string NumeroDeVersionDeLaSyntaxe;
    }
}
