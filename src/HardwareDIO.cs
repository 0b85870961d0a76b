/*
 * Base for the digital I/O drivers. It holds the channel array that drivers read into and write
 * from, and two bit tables filled in the constructor.
 */
namespace lanteto.IO.Digital
{
    public abstract class HardwareDIO
    {
        protected DigitalChannel[] statoCanaliSimulatore;
        /// <summary>
        /// ZeroesMask[i] has only bit i set, and OnesMask[i] has every bit except i set; they are
        /// used to set and clear single bits. Derived constructors that chain to nothing run the
        /// parameterless constructor, which fills both tables too.
        /// </summary>
        protected byte[] ZeroesMask = new byte[8];
        protected byte[] OnesMask = new byte[8];

        public HardwareDIO() : this(null) { }

        public HardwareDIO(DigitalChannel[] StatoCanali)
        {
            statoCanaliSimulatore = StatoCanali;
            ZeroesMask[0] = 0x1;
            ZeroesMask[1] = 0x2;
            ZeroesMask[2] = 0x4;
            ZeroesMask[3] = 0x8;
            ZeroesMask[4] = 0x10;
            ZeroesMask[5] = 0x20;
            ZeroesMask[6] = 0x40;
            ZeroesMask[7] = 0x80;
            OnesMask[0] = 0xFE;
            OnesMask[1] = 0xFD;
            OnesMask[2] = 0xFB;
            OnesMask[3] = 0xF7;
            OnesMask[4] = 0xEF;
            OnesMask[5] = 0xDF;
            OnesMask[6] = 0xBF;
            OnesMask[7] = 0x7f;
        }

        public abstract void ForceBitStatus(int Canale, bool StatoDaMettere);
        public abstract void WriteAllOutputs();
        public abstract void ReadAllInputs();
    }
}
