/*
 * Drives a PC parallel port as digital I/O by reading and writing its three registers through the
 * native inpout32 functions. The base address comes from an LPT number or from a hex or decimal
 * string, and the status and control addresses are derived from it. Channel entries 0 to 7 map to
 * the data register, 11 to 15 to status bits 3 to 7, and 16 to 19 to control bits 0 to 3.
 * DataRegister and ControlRegister cache the last bytes written, and the bit methods change these
 * caches and write them back.
 */
using System;
using System.Runtime.InteropServices;

namespace lanteto.IO.Digital
{
    public class LPTio : HardwareDIO
    {
        public enum LPTports
        {
            DataRegister,
            StatusRegister,
            ControlRegister
        }

        /// <summary>
        /// Raw byte read and write at an absolute I/O port address.
        /// </summary>
        [DllImport("inpout32.dll", EntryPoint = "Inp32")]
        static extern byte In(short PortAddress);

        [DllImport("inpout32.dll", EntryPoint = "Out32")]
        static extern void Out(short PortAddress, byte Value);

        #region variables
        private int LptNO;
        private short addrDataReg;
        private short addrStatusReg;
        private short addrControlReg;
        private byte DataRegister;
        private byte StatusRegister;
        private byte ControlRegister;
        private short baseAddress;
        /// <summary>
        /// WriteAllOutputs sets this when every control channel it examines is an input or unused.
        /// Together with GiaPassatoWriteAllOutputs, it stops the control byte from being rebuilt.
        /// </summary>
        private bool TuttiInput = false;
        private bool GiaPassatoWriteAllOutputs = false;
        #endregion

        #region Constructors
        public LPTio(DigitalChannel[] StatoCanali)
        {
            statoCanaliSimulatore = StatoCanali;
            // Picks the first port's base address, which also sets the register addresses that
            // inizializzazioni writes to.
            LPTnumber = 1;
            inizializzazioni();
        }

        public LPTio(DigitalChannel[] StatoCanali, short BaseAddress)
        {
            statoCanaliSimulatore = StatoCanali;
            this.BaseAddress = BaseAddress;
            inizializzazioni();
        }

        /// <summary>
        /// The channel array stays null, so ReadAllInputs and WriteAllOutputs throw
        /// NullReferenceException on this instance.
        /// </summary>
        public LPTio(string BaseAddress)
        {
            costruttoreGenerale(null, BaseAddress);
        }

        public LPTio(DigitalChannel[] StatoCanali, string BaseAddress)
        {
            costruttoreGenerale(StatoCanali, BaseAddress);
        }

        private void costruttoreGenerale(DigitalChannel[] StatoCanali, string BaseAddress)
        {
            statoCanaliSimulatore = StatoCanali;
            // Example: "&H378" becomes "0x378", which Convert.ToInt16 with base 16 reads as 888. A
            // null string throws here.
            if (BaseAddress.Contains("&H"))
            {
                BaseAddress = BaseAddress.Replace("&H", "0x");
            }

            if (BaseAddress.Contains("0x"))
            {
                this.BaseAddress = Convert.ToInt16(BaseAddress, 16);
            }
            else if (BaseAddress.Contains("LPT"))
            {
                // A number other than 1, 2 or 3 throws ArgumentOutOfRangeException.
                LPTnumber = Convert.ToInt16(BaseAddress.Replace("LPT", ""));
            }
            else
            {
                // Plain digits are read as decimal, so "888" gives the same address. Text in none
                // of these forms throws FormatException.
                this.BaseAddress = Convert.ToInt16(BaseAddress, 10);
            }

            inizializzazioni();
        }
        #endregion

        #region access functions
        public short BaseAddress
        {
            get { return baseAddress; }
            // The status and control addresses follow at base + 1 and base + 2; for 0x378, they
            // are 0x379 and 0x37A.
            set
            {
                baseAddress = value;
                addrDataReg = baseAddress;
                addrStatusReg = (short)(baseAddress + 0x1);
                addrControlReg = (short)(baseAddress + 0x2);
            }
        }

        /// <summary>
        /// Must run after the base address is set. It writes straight to the control address,
        /// without the inversion that OutLPT applies. The cached bytes are zeroed but not written.
        /// </summary>
        private void inizializzazioni()
        {
            Out(addrControlReg, 0x4);
            DataRegister = 0;
            ControlRegister = 0;
        }

        /// <summary>
        /// A value of 1, 2 or 3 picks a fixed base address through BaseAddress. The getter returns
        /// 0 when the address was given directly.
        /// </summary>
        public int LPTnumber
        {
            set
            {
                LptNO = value;
                switch (LptNO)
                {
                    case 1:
                        BaseAddress = 0x378;
                        break;
                    case 2:
                        BaseAddress = 0x278;
                        break;
                    case 3:
                        BaseAddress = 0x3BC;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("value");
                }
            }
            get { return LptNO; }
        }
        #endregion

        public byte InByteLPT()
        {
            // Keeps the status bits selected by 0xB8 and shifts them up one place. Bit 7 is put
            // back because the byte shift drops it. The control low nibble is then merged in and
            // fixed bits are inverted. Example: a status read of 0x88 stays 0x88, shifts to 0x10
            // and becomes 0x90.
            byte aByte, InByte = In(addrStatusReg);
            InByte &= 0xB8;
            if ((InByte & 0x80) != 0)
            {
                InByte <<= 1;
                InByte |= 0x80;
            }
            else
                InByte <<= 1;
            aByte = In(addrControlReg);
            aByte &= 0xF;
            byte InNibble = (byte)(InByte | aByte);
            InNibble ^= 0x8C;
            return InNibble;
        }

        public byte InLPT(int RelativePortNumber)
        {
            // An unknown register number prints a message and returns 0xFF.
            byte aByte = 0xFF;
            switch (RelativePortNumber)
            {
                case 0:
                    aByte = In(addrDataReg);
                    break;
                case 1:
                    // Status bits 0 to 2 are cleared and bit 7 is inverted. For control, the low
                    // nibble is kept and bits 0, 1 and 3 are inverted, the same bits that OutLPT
                    // inverts on write.
                    aByte = (byte)((In(addrStatusReg)) & 0xF8);
                    aByte ^= 0x80;
                    break;
                case 2:
                    aByte = In(addrControlReg);
                    aByte &= 0xF;
                    aByte ^= 0xB;
                    break;
                default:
                    Console.WriteLine("errore in InLPT");
                    break;
            }
            return aByte;
        }

        public void OutLPT(short RelativePortNumber, byte NO)
        {
            switch (RelativePortNumber)
            {
                case 0:
                    Out(addrDataReg, NO);
                    break;
                case 1:
                    //attenzione status è input
                    break;
                case 2:
                    // NO is a copy, so the inversion does not reach the cached byte.
                    NO ^= 0xB;
                    Out(addrControlReg, NO);
                    break;
                default:
                    Console.WriteLine("errore in OutLPT");
                    break;
            }
        }
        public bool InputBitStatusLPT(short BitLPT)
        {
            byte aByte;
            var retVal = false;
            // Bits 0 to 7 return false. Bits 8 to 10 are also false, because InLPT(1) clears
            // status bits 0 to 2. Bits 16 to 19 test control bits 0 to 3, and numbers outside 0 to
            // 19 return false.
            if (BitLPT >= 0 & BitLPT <= 7)
            {
                // port D0-D7 non ho ancora definito altre funzioni
            }
            else if ((BitLPT >= 8) & (BitLPT <= 15))
            {
                aByte = InLPT(1);
                retVal = ((aByte & ZeroesMask[BitLPT - 8]) != 0);
            }
            else if ((BitLPT >= 16) & (BitLPT <= 19))
            {
                aByte = InLPT(2);
                retVal = ((aByte & ZeroesMask[BitLPT - 16]) != 0);
            }
            return retVal;
        }

        public override void ReadAllInputs()
        {
            /*
             * leggo gli stati in input dei vari bit della porta
             * i flags per essere utilizzati devono essere input
             */
            byte StatusByte = InLPT(1);
            //primo valore inputbit
            for (short y = 11; y <= 15; y += 1)
            {
                // The array needs at least 20 entries. Output entries and manual entries keep
                // their Stato.
                if (statoCanaliSimulatore[y].IsInput && !statoCanaliSimulatore[y].Manuale)
                {
                    // Entry y reads status bit y − 8, so entries 11 to 15 take bits 3 to 7, with
                    // bit 7 already inverted by InLPT.
                    if ((StatusByte & ZeroesMask[y - 8]) == 0)
                        statoCanaliSimulatore[y].Stato = false;
                    else
                        statoCanaliSimulatore[y].Stato = true;
                }
            }

            StatusByte = InLPT(2);
            for (short y = 16; y <= 19; y += 1)
            {
                if (statoCanaliSimulatore[y].IsInput && !statoCanaliSimulatore[y].Manuale)
                {
                    if ((StatusByte & ZeroesMask[y - 16]) == 0)
                        statoCanaliSimulatore[y].Stato = false;
                    else
                        statoCanaliSimulatore[y].Stato = true;
                }
            }
        }
        public override void WriteAllOutputs()
        {
            // The data byte is rebuilt from entries 0 to 7 on every call, so bits set through
            // ForceBitStatus or SetBit are replaced.
            DataRegister = 0;
            for (short x = 0; x < 8; x += 1)
            {
                if (statoCanaliSimulatore[x].Stato)
                    DataRegister |= ZeroesMask[x];
            }
            Out(this.addrDataReg, DataRegister);
            // After a pass in which every control channel was an input, the control byte is no
            // longer rebuilt, and the cached byte is written out again below.
            if (!GiaPassatoWriteAllOutputs || !TuttiInput)
            {
                TuttiInput = true;
                GiaPassatoWriteAllOutputs = true;
                ControlRegister = 0;
                // Rebuilds bits 0 to 2 from entries 16 to 18. A used output contributes its Stato,
                // and an unused or input entry gets its bit set. Example: entry 16 a used output
                // that is false, with 17 and 18 as inputs, gives 0x06.
                for (short x = 16; x < 19; x += 1)
                {
                    if (statoCanaliSimulatore[x].Usato && !statoCanaliSimulatore[x].IsInput)
                    {
                        TuttiInput = false;
                        if(statoCanaliSimulatore[x].Stato)
                            ControlRegister |= ZeroesMask[x - 16];
                    }
                    else
                        ControlRegister |= ZeroesMask[x - 16];
                }
            }
            // OutLPT inverts bits 0, 1 and 3, turning logic levels into the raw register values.
            OutLPT(2, this.ControlRegister);
        }
        public override void ForceBitStatus(int Canale, bool StatoDaMettere)
        {
            // Canale is an absolute channel number here. Channels 0 to 7 change the data register,
            // 8 to 15 are status inputs and do nothing, and 16 to 19 change control bits 0 to 3.
            // Other numbers are ignored.
            if (Canale >= 0 & Canale <= 7)
            {
                // port D0-D7 non ho ancora definito altre funzioni
                if (StatoDaMettere)
                    this.DataRegister |= ZeroesMask[Canale];
                else
                    this.DataRegister &= OnesMask[Canale];
                Out(this.addrDataReg, this.DataRegister);
            }
            else if ((Canale >= 8) & (Canale <= 15))
            {
                return;
            }
            else if ((Canale >= 16) & (Canale <= 19))
            {
                if (StatoDaMettere)
                    this.ControlRegister |= ZeroesMask[Canale - 16];
                else
                    this.ControlRegister &= OnesMask[Canale - 16];
                OutLPT(2, this.ControlRegister);
            }
        }

        /// <summary>
        /// Only the data and control registers are written; other register names do nothing.
        /// numeroBit above 7 throws IndexOutOfRangeException.
        /// </summary>
        public void SetBit(LPTports porta, int numeroBit)
        {
            switch (porta)
            {
                case LPTports.DataRegister:
                    this.DataRegister |= ZeroesMask[numeroBit];
                    Out(this.addrDataReg, this.DataRegister);
                    break;
                case LPTports.ControlRegister:
                    this.ControlRegister |= ZeroesMask[numeroBit];
                    OutLPT(2, ControlRegister);
                    break;
            }
        }
        public void ResetBit(LPTports porta, int numeroBit)
        {
            switch (porta)
            {
                case LPTports.DataRegister:                    
                    DataRegister &= OnesMask[numeroBit];
                    Out(this.addrDataReg, this.DataRegister);
                    break;
                case LPTports.ControlRegister:
                    ControlRegister &= OnesMask[numeroBit];
                    OutLPT(2, ControlRegister);
                    break;
            }
        }
        public void ToggleBit(LPTports porta, int numeroBit)
        {
            switch (porta)
            {
                case LPTports.DataRegister:
                    DataRegister ^= ZeroesMask[numeroBit];
                    Out(this.addrDataReg, this.DataRegister);
                    break;
                case LPTports.ControlRegister:
                    ControlRegister ^= ZeroesMask[numeroBit];
                    OutLPT(2, ControlRegister);
                    break;
            }
        }
        /// <summary>
        /// Reads the register back from the port. For the control register, the read byte after
        /// inversion replaces the cached ControlRegister, so later bit changes start from it. The
        /// data register returns false.
        /// </summary>
        public bool TestBit(LPTports porta, int numeroBit)
        {
            switch (porta)
            {
                case LPTports.StatusRegister:
                    StatusRegister = In(addrStatusReg);
                    StatusRegister ^= 0x80;
                    return ((StatusRegister & ZeroesMask[numeroBit]) != 0);
                case LPTports.ControlRegister:
                    ControlRegister = In(addrControlReg);
                    ControlRegister ^= 0xB;
                    return ((ControlRegister & ZeroesMask[numeroBit]) != 0);
                default:
                    return false;
            }
        }
    }
}
