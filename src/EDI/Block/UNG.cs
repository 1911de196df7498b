using System.Collections.Generic;
using System.IO;

namespace fenroLix.EDI.Block
{
    /// <summary>
    /// UNG, a functional group: its header, its messages, then UNE with their count.
    /// </summary>
    class UNG : WriteEDI
    {
        public List<UNH> UNHs = new List<UNH>();
        public string IdentificationDeGroupeFonctionnel;
        public S006 S006 = new S006();
        public S007 S007 = new S007();
        public S004 S004 = new S004();
        public string NumDeReferenceDuGroupeFonctionnel;
        public string AgenceDeControle;
        public S008 S008 = new S008();

        public UNG(UNA UNA) : base(UNA, "UNG") { }

        protected override object[] Elements()
        {
            return new object[]
            {
                IdentificationDeGroupeFonctionnel,
                new[] { S006.IdentificationDeLEmetteur, S006.QualifiantDuCodeDIdentificationEmetteur },
                new[] { S007.IdentificationDuDestinataireDeLApplication, S007.QualifiantDuCodeDIdentificationApplication },
                new[] { S004.DateDePreparation, S004.HeureDePreparation },
                NumDeReferenceDuGroupeFonctionnel,
                AgenceDeControle,
                new[] { S008.NumeroDeLaVersionDuMessage, S008.NumeroDEdition, S008.CodeAttribueParLAssociation },
            };
        }

        public override void Write(TextWriter Writer)
        {
            base.Write(Writer);
            UNHs.ForEach(UNH => UNH.Write(Writer));
            Writer.WriteLine(UNA.Segment("UNE", UNHs.Count.ToString(), NumDeReferenceDuGroupeFonctionnel));
        }
    }

    /// <summary>S004, the date (yyMMdd) and time (HHmm) of preparation.</summary>
    class S004
    {
        public string DateDePreparation;
        public string HeureDePreparation;
    }

    /// <summary>S006, the sender's identification and its code qualifier.</summary>
    class S006
    {
        public string IdentificationDeLEmetteur;
        public string QualifiantDuCodeDIdentificationEmetteur;
    }

    /// <summary>S007, the recipient's identification and its code qualifier.</summary>
    class S007
    {
        public string IdentificationDuDestinataireDeLApplication;
        public string QualifiantDuCodeDIdentificationApplication;
    }

    /// <summary>S008, the version of the messages of the group.</summary>
    class S008
    {
        public string NumeroDeLaVersionDuMessage;
        public string NumeroDEdition;
        public string CodeAttribueParLAssociation;
    }
}
