/*
 * Checks that SimulIO moves output bytes out and outside bytes in, but never into manual channels.
 * It also checks DigitalDummy's random inputs and OrientedIoBit's rules on which side may change
 * or read a bit.
 */
using System.Collections.Generic;
using lanteto.IO.Digital;
using Xunit;

namespace lanteto.IO.Digital.Tests
{
    public class SimulIOTests
    {
        [Fact]
        public void SimulIO_CarriesOutputsOutAndInputsIn()
        {
            // Outputs 0 and 2 are on, so In(0) is 0x05. Channel 10 is a manual input.
            DigitalChannel[] tavola = Banco.Tavola(16, Banco.Da(8, 15));
            tavola[0].Stato = true;
            tavola[2].Stato = true;
            tavola[10].Manuale = true;
            SimulIO scheda = new SimulIO(tavola);

            scheda.WriteAllOutputs();
            Assert.Equal(0x05, scheda.In(0));

            // Out(1, 0x05) drives inputs 8 and 10 from outside. Channel 10 is manual, so only 8
            // turns true. Out(0, 0xFF) on the output byte leaves In(0) at 0x05.
            scheda.Out(1, 0x05);
            scheda.Out(0, 0xFF);
            scheda.ReadAllInputs();
            Assert.True(tavola[8].Stato);
            Assert.False(tavola[9].Stato);
            Assert.False(tavola[10].Stato);
            Assert.Equal(0x05, scheda.In(0));
            Assert.Equal(0x05, scheda.In(1));
        }

        [Fact]
        public void ForceBitStatus_DrivesOnlyUsedOutputsWithTheGivenState()
        {
            DigitalChannel[] tavola = Banco.Tavola(16, Banco.Da(8, 15));
            SimulIO scheda = new SimulIO(tavola);

            scheda.ForceBitStatus(2, true);
            Assert.Equal(0x04, scheda.In(0));
            // Channel 9 is an input, so forcing it leaves In(1) at zero.
            scheda.ForceBitStatus(9, true);
            Assert.Equal(0x00, scheda.In(1));
        }

        [Fact]
        public void DigitalDummy_SetsOnlyNonManualInputsAtRandom()
        {
            // Channel 0 is an output, and channels 1 and 2 are inputs, with 2 manual.
            DigitalChannel[] tavola = Banco.Tavola(3, 1, 2);
            tavola[2].Manuale = true;
            DigitalDummy scheda = new DigitalDummy(tavola);
            HashSet<bool> visti = new HashSet<bool>();

            // A hundred rounds make it all but certain that the random input shows both values.
            for (int volta = 0; volta < 100; volta += 1)
            {
                scheda.WriteAllOutputs();
                scheda.ReadAllInputs();
                visti.Add(tavola[1].Stato);
                Assert.False(tavola[0].Stato);
                Assert.False(tavola[2].Stato);
            }
            Assert.Equal(2, visti.Count);
        }

        [Fact]
        public void OrientedIoBit_OutputsChangeFromInsideInputsFromOutside()
        {
            // An output changes only from inside, so the outside set and reset are ignored.
            OrientedIoBit uscita = new OrientedIoBit(IODirection.OutputReadable, false);
            uscita.SetState(IOSide.Outside);
            Assert.False(uscita.ReadState(IOSide.Inside));
            uscita.SetState(IOSide.Inside);
            uscita.ResetState(IOSide.Outside);
            Assert.True(uscita.ReadState(IOSide.Outside));
            uscita.ToggleState(IOSide.Inside);
            Assert.False(uscita.ReadState(IOSide.Outside));

            // The default bit acts as an input: only outside changes stick, and inside toggles are
            // ignored.
            OrientedIoBit ingresso = new OrientedIoBit();
            ingresso.CopyState(IOSide.Inside, true);
            Assert.False(ingresso.ReadState(IOSide.Inside));
            ingresso.CopyState(IOSide.Outside, true);
            ingresso.ToggleState(IOSide.Inside);
            Assert.True(ingresso.ReadState(IOSide.Inside));
            ingresso.ResetState(IOSide.Outside);
            Assert.False(ingresso.ReadState(IOSide.Inside));

            // Retain ignores every change from either side, so the bit keeps true.
            OrientedIoBit fisso = new OrientedIoBit(IODirection.Retain, true);
            fisso.ResetState(IOSide.Inside);
            fisso.ToggleState(IOSide.Outside);
            fisso.CopyState(IOSide.Outside, false);
            Assert.True(fisso.ReadState(IOSide.Inside));
        }

        [Fact]
        public void OrientedIoBit_FloatingOutputReadsRandomOnlyFromInside()
        {
            // A floating output reads random values from inside, but from outside it always reads
            // its stored true.
            OrientedIoBit flottante = new OrientedIoBit(IODirection.OutputFloating, true);
            HashSet<bool> visti = new HashSet<bool>();
            for (int volta = 0; volta < 100; volta += 1)
            {
                visti.Add(flottante.ReadState(IOSide.Inside));
                Assert.True(flottante.ReadState(IOSide.Outside));
            }
            Assert.Equal(2, visti.Count);
        }
    }
}
