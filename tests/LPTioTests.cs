/*
 * Drives LPTio against the bench's port registers. The tests cover how the base address is parsed,
 * the inverted bits seen on reads, per-channel and per-bit writes, and the handling of a bad
 * register index.
 */
using System;
using System.IO;
using lanteto.IO.Digital;
using Xunit;

namespace lanteto.IO.Digital.Tests
{
    public class LPTioTests
    {
        /// <summary>
        /// These are the data, status and control registers at base, base+1 and base+2 for base
        /// 0x378.
        /// </summary>
        const short Dati = 0x378, Stato = 0x379, Controllo = 0x37A;

        /// <summary>
        /// "LPT1" gives base 0x378, which is the same as the parameterless constructor at the end
        /// of the address test.
        /// </summary>
        static LPTio Porta(DigitalChannel[] tavola)
        {
            return new LPTio(tavola, "LPT1");
        }

        /// <summary>
        /// "&amp;H" and "0x" both read as hex, and "632" reads as decimal 0x278. The names LPT2 and
        /// LPT3 map to 0x278 and 0x3BC.
        /// </summary>
        [Theory]
        [InlineData("&H278", 0x278)]
        [InlineData("0x3BC", 0x3BC)]
        [InlineData("632", 0x278)]
        [InlineData("LPT2", 0x278)]
        [InlineData("LPT3", 0x3BC)]
        public void Constructors_PlaceTheThreeRegistersFromTheBase(string indirizzo, short atteso)
        {
            LPTio porta = new LPTio(Banco.Tavola(20), indirizzo);
            Assert.Equal(atteso, porta.BaseAddress);
            // Construction leaves 0x04 in the control register.
            Assert.Equal(0x04, Banco.Inp32((short)(atteso + 2)));

            porta.OutLPT(0, 0x5A);
            Assert.Equal(0x5A, Banco.Inp32(atteso));
            // 0x08 written to status reads back as 0x88, with bit 7 flipped.
            Banco.Out32((short)(atteso + 1), 0x08);
            Assert.Equal(0x88, porta.InLPT(1));

            Assert.Equal(0x378, new LPTio(Banco.Tavola(20)).BaseAddress);
            Assert.Equal(0x3BC, new LPTio(Banco.Tavola(20), (short)0x3BC).BaseAddress);
        }

        /// <summary>
        /// LPT4 is out of range rather than malformed, so it throws a different exception from the
        /// other inputs.
        /// </summary>
        [Theory]
        [InlineData("0xZZ", typeof(FormatException))]
        [InlineData("LPTx", typeof(FormatException))]
        [InlineData("porta", typeof(FormatException))]
        [InlineData("LPT4", typeof(ArgumentOutOfRangeException))]
        public void Constructor_RejectsTextThatNamesNoPort(string indirizzo, Type eccezione)
        {
            Assert.Throws(eccezione, () => new LPTio(Banco.Tavola(20), indirizzo));
        }

        [Fact]
        public void ReadAllInputs_UndoesTheInversionsIntoNonManualInputs()
        {
            // Channels 8 to 19 are inputs, and channel 12 is manual and expected to stay false.
            DigitalChannel[] tavola = Banco.Tavola(20, Banco.Da(8, 19));
            tavola[12].Manuale = true;
            LPTio porta = Porta(tavola);
            Banco.Out32(Stato, 0x58);
            Banco.Out32(Controllo, 0x01);

            porta.ReadAllInputs();
            Assert.Equal(new[] { true, false, false, true, true, false, true, false, true },
                Array.ConvertAll(tavola[11..20], canale => canale.Stato));
            // Each single-channel read agrees with the table that ReadAllInputs filled.
            Assert.True(porta.InputBitStatusLPT(14));
            Assert.False(porta.InputBitStatusLPT(13));
            Assert.True(porta.InputBitStatusLPT(17));
            Assert.False(porta.InputBitStatusLPT(16));
        }

        [Fact]
        public void InByteLPT_CarriesTheStatusByteInItsUpperBits()
        {
            LPTio porta = Porta(Banco.Tavola(20));
            // The status byte lands in the upper four bits with its top bit inverted. For example,
            // 0xF0 becomes 0x70 and 0x00 becomes 0x80.
            Banco.Out32(Stato, 0xF8);
            Assert.Equal(0x70, porta.InByteLPT() & 0xF0);
            Banco.Out32(Stato, 0x00);
            Assert.Equal(0x80, porta.InByteLPT() & 0xF0);
        }

        [Fact]
        public void InLPT_ReportsAWrongPort()
        {
            LPTio porta = Porta(Banco.Tavola(20));
            StringWriter uscita = new StringWriter();
            TextWriter prima = Console.Out;
            Console.SetOut(uscita);
            try
            {
                // Register 5 does not exist. The call prints an error message and returns 0xFF
                // instead of throwing.
                Assert.Equal(0xFF, porta.InLPT(5));
            }
            finally
            {
                Console.SetOut(prima);
            }
            Assert.Contains("errore in InLPT", uscita.ToString());
        }

        [Fact]
        public void WriteAllOutputs_WritesDataAndControlRegisters()
        {
            // Data outputs 0 and 2 give 0x05. Channel 18 is switched to input after the table is
            // built.
            DigitalChannel[] tavola = Banco.Tavola(20, Banco.Da(8, 15));
            tavola[0].Stato = true;
            tavola[2].Stato = true;
            tavola[16].Stato = true;
            tavola[18].IsInput = true;
            LPTio porta = Porta(tavola);

            porta.WriteAllOutputs();
            Assert.Equal(0x05, Banco.Inp32(Dati));
            Assert.Equal(0x05, porta.InLPT(2));

            // The test expects a write to the status register not to read back.
            porta.OutLPT(1, 0x55);
            Assert.NotEqual(0x55, Banco.Inp32(Stato));
        }

        [Fact]
        public void WriteAllOutputs_WritesTheSameControlByteEachTime()
        {
            LPTio porta = Porta(Banco.Tavola(20, Banco.Da(8, 19)));
            // Repeated writes must not drift, so the control byte is checked on each of three
            // passes.
            for (int volta = 0; volta < 3; volta += 1)
            {
                porta.WriteAllOutputs();
                Assert.Equal(0x0C, Banco.Inp32(Controllo));
            }
        }

        [Fact]
        public void SingleBits_ChangeOnlyTheBitNamed()
        {
            LPTio porta = Porta(Banco.Tavola(20));
            // Bits 0 and 1 give 0x03. Clearing bit 0 and toggling bit 3 then gives 0x0A.
            porta.SetBit(LPTio.LPTports.ControlRegister, 0);
            porta.SetBit(LPTio.LPTports.ControlRegister, 1);
            Assert.Equal(0x03, porta.InLPT(2));
            porta.ResetBit(LPTio.LPTports.ControlRegister, 0);
            porta.ToggleBit(LPTio.LPTports.ControlRegister, 3);
            Assert.Equal(0x0A, porta.InLPT(2));
            Assert.True(porta.TestBit(LPTio.LPTports.ControlRegister, 3));
            Assert.False(porta.TestBit(LPTio.LPTports.ControlRegister, 0));

            // Bit 4 goes on and off again, and the toggle leaves only bit 1, so 0x02.
            porta.SetBit(LPTio.LPTports.DataRegister, 4);
            porta.ToggleBit(LPTio.LPTports.DataRegister, 1);
            porta.ResetBit(LPTio.LPTports.DataRegister, 4);
            Assert.Equal(0x02, Banco.Inp32(Dati));

            // Status bit 3 reads as written, and bit 7 reads set because of its inversion.
            Banco.Out32(Stato, 0x08);
            Assert.True(porta.TestBit(LPTio.LPTports.StatusRegister, 3));
            Assert.True(porta.TestBit(LPTio.LPTports.StatusRegister, 7));
        }

        [Fact]
        public void ForceBitStatus_DrivesOneChannel()
        {
            DigitalChannel[] tavola = Banco.Tavola(20, Banco.Da(8, 15));
            LPTio porta = Porta(tavola);
            // Channels 16 and 17 read back as control bits 0 and 1.
            porta.ForceBitStatus(17, true);
            porta.ForceBitStatus(16, false);
            Assert.Equal(0x02, porta.InLPT(2));
            porta.ForceBitStatus(16, true);
            Assert.Equal(0x03, porta.InLPT(2));

            // Forcing output 3 sets data bit 3. Channel 9 is an input, so forcing it changes
            // neither register.
            porta.ForceBitStatus(3, true);
            porta.ForceBitStatus(9, true);
            Assert.Equal(0x08, Banco.Inp32(Dati));
            Assert.Equal(0x03, porta.InLPT(2));
        }
    }
}
