/*
 * Checks K8055DIO's mapping of board pins to channels, its single-bit output operations, and
 * K8055Count's read and reset of a pin counter. All three go through the bench pin functions.
 */
using System;
using lanteto.IO.Digital;
using Xunit;

namespace lanteto.IO.Digital.Tests
{
    public class K8055Tests
    {
        [Fact]
        public void Board1_UsesChannels16To31()
        {
            // There are 32 channels, and the inputs are 19 and 27 to 31. Channels 16 and 18 are
            // outputs set on, and 30 is a manual input.
            DigitalChannel[] tavola = Banco.Tavola(32, 19, 27, 28, 29, 30, 31);
            tavola[16].Stato = true;
            tavola[18].Stato = true;
            tavola[30].Manuale = true;
            K8055DIO scheda = new K8055DIO(tavola, 1);

            // With pins 0x05, the test expects 28 and 31 to read true. It expects 27, 29 and the
            // manual channel 30 to read false.
            Banco.SetInputPins(0x05);
            scheda.ReadAllInputs();
            Assert.Equal(new[] { false, true, false, false, true },
                Array.ConvertAll(tavola[27..32], canale => canale.Stato));

            scheda.WriteAllOutputs();
            Assert.Equal(0x0D, Banco.ReadOutputPins());
        }

        [Fact]
        public void SingleBits_ChangeOnlyTheBoardBitNamed()
        {
            K8055DIO scheda = new K8055DIO(Banco.Tavola(16));
            // Bits 7 and 1 together give 0x82.
            scheda.ForceBitStatus(7, true);
            scheda.SetBit(1);
            Assert.Equal(0x82, Banco.ReadOutputPins());
            // Bit 1 goes off, bit 2 goes on, bit 7 is reset and bit 3 is forced off, which leaves
            // only bit 2, so 0x04.
            scheda.ToggleBit(1);
            scheda.ToggleBit(2);
            scheda.ResetBit(7);
            scheda.ForceBitStatus(3, false);
            Assert.Equal(0x04, Banco.ReadOutputPins());

            // TestBit reads the input pins, and bit 2 of 0x04 is set.
            Banco.SetInputPins(0x04);
            Assert.True(scheda.TestBit(2));
            Assert.False(scheda.TestBit(0));
        }

        [Fact]
        public void K8055Count_ReadsAndResetsTheNamedCounter()
        {
            K8055Count contatori = new K8055Count(0);
            DigitalCounter contatore = new DigitalCounter { CanaleFisico = "1" };
            // Resetting first keeps counts from earlier tests out of this one.
            contatori.Reset(contatore);
            // The lowest pin bit steps from 0 to 1 three times, and the test expects a count of 3.
            foreach (int pins in new[] { 0, 1, 0, 1, 0, 1 })
                Banco.SetInputPins(pins);

            contatori.Read(contatore);
            Assert.Equal(3, contatore.Conteggio);
            contatori.Reset(contatore);
            contatori.Read(contatore);
            Assert.Equal(0, contatore.Conteggio);

            // The counter name must parse as a number, so the word "uno" makes Read throw
            // FormatException.
            contatore.CanaleFisico = "uno";
            Assert.Throws<FormatException>(() => contatori.Read(contatore));
        }
    }
}
