/*
 * Simulates a board in memory with one OrientedIoBit per channel, seen from two sides.
 * WriteAllOutputs, ForceBitStatus and ReadAllInputs act on the inside of each bit. In and Out act
 * as the outside device, reading outputs and driving inputs eight channels at a time, so a value
 * put on an input with Out is what the next ReadAllInputs copies into Stato.
 */
namespace lanteto.IO.Digital
{
    public class SimulIO : HardwareDIO
    {
        #region local variables
        OrientedIoBit[] bitIO;
        #endregion

        #region Constructors
        public SimulIO(DigitalChannel[] StatoCanali)
        {
            statoCanaliSimulatore = StatoCanali;
            // Directions are fixed here from IsInput. If IsInput changes later, the bit keeps its
            // old direction and ignores writes from the side that no longer matches it.
            bitIO = new OrientedIoBit[statoCanaliSimulatore.Length];
            for (int ind = 0; ind < statoCanaliSimulatore.Length; ind += 1)
            {
                if (StatoCanali[ind].IsInput)
                    bitIO[ind] = new OrientedIoBit(IODirection.Input, false);
                else
                    bitIO[ind] = new OrientedIoBit(IODirection.OutputReadable, false);
            }
        }
        #endregion

        public override void ForceBitStatus(int Canale, bool StatoDaMettere)
        {
            if (!statoCanaliSimulatore[Canale].IsInput && statoCanaliSimulatore[Canale].Usato)
                bitIO[Canale].CopyState(IOSide.Inside, StatoDaMettere);
        }

        public override void WriteAllOutputs()
        {
            for (int ind = 0; ind < statoCanaliSimulatore.Length; ind += 1)
            {
                if (!statoCanaliSimulatore[ind].IsInput && statoCanaliSimulatore[ind].Usato)
                    bitIO[ind].CopyState(IOSide.Inside, statoCanaliSimulatore[ind].Stato);
            }
        }

        #region reading and writing IO
        public override void ReadAllInputs()
        {
            for (int ind = 0; ind < statoCanaliSimulatore.Length; ind += 1)
            {
                if (statoCanaliSimulatore[ind].IsInput & !statoCanaliSimulatore[ind].Manuale && statoCanaliSimulatore[ind].Usato)
                {
                    statoCanaliSimulatore[ind].Stato = bitIO[ind].ReadState(IOSide.Inside);
                }
            }
        }

        /// <summary>
        /// Packs channels indirizzo × 8 through indirizzo × 8 + 7 into a byte, with the first
        /// channel as bit 0; indirizzo 1 reads channels 8 to 15.
        /// </summary>
        public byte In(short indirizzo)
        {
            int ValoreBit = 1;
            int Start = indirizzo * 8;
            int valoreLetto = 0;
            for (int ind = Start; ind < Start + 8; ind += 1)
            {
                if (bitIO[ind].ReadState(IOSide.Outside))
                {
                    valoreLetto |= ValoreBit;
                }
                ValoreBit <<= 1;
            }
            return (byte)valoreLetto;
        }

        public void Out(short indirizzo, byte valore)
        {
            byte ValoreBit = 1;
            int Start = indirizzo * 8;
            for (int ind = Start; ind < Start + 8; ind += 1)
            {
                if (statoCanaliSimulatore[ind].IsInput)
                {
                    // Only input channels are driven; bit i of valore goes to channel indirizzo ×
                    // 8 + i.
                    bitIO[ind].CopyState(IOSide.Outside, ((valore & ValoreBit) != 0));
                }
                ValoreBit <<= 1;
            }
        }
        #endregion
    }
}
