using System.IO;

namespace fenroLix.EDI.Block
{
    /// <summary>
    /// A block of an interchange that writes itself as EDIFACT text, one segment a line, with the
    /// service characters of the UNA that it was made with.
    /// </summary>
    abstract class WriteEDI
    {
        public readonly UNA UNA;
        private readonly string _Etiquette;

        protected WriteEDI(UNA UNA, string Etiquette)
        {
            this.UNA = UNA;
            _Etiquette = Etiquette;
        }

        /// <summary>The elements in order: a string, or a string[] of a composite's components.</summary>
        protected abstract object[] Elements();

        public virtual void Write(TextWriter Writer)
        {
            Writer.WriteLine(UNA.Segment(_Etiquette, Elements()));
        }
    }
}
