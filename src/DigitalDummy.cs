/*
 * Simulates a digital board with no hardware. On each call, ReadAllInputs gives every input
 * channel that is not under manual control a random state with even odds. Outputs and single-bit
 * operations are accepted and ignored, and TestBit reports true.
 */
using System;

namespace lanteto.IO.Digital
{
    public class DigitalDummy : HardwareDIO
    {
        #region variables
        System.Random rnd = new System.Random();
        #endregion

        #region constructors
        /// <summary>
        /// The base constructor runs first and leaves the array null. It is assigned here, and
        /// ReadAllInputs throws if null is passed.
        /// </summary>
        public DigitalDummy(DigitalChannel[] StatoCanali)
        {
            statoCanaliSimulatore = StatoCanali;
        }
        #endregion

        #region reading and writing
        public override void WriteAllOutputs()
        {
        }

        public override void ReadAllInputs()
        {
            for (int indPhys = 0; indPhys < statoCanaliSimulatore.Length; indPhys += 1)
            {
                if  (statoCanaliSimulatore[indPhys].IsInput && !statoCanaliSimulatore[indPhys].Manuale)
                {
                    // NextDouble returns a value in [0, 1): a value above 0.5 gives false, and 0.5
                    // or less gives true.
                    if (rnd.NextDouble() > 0.5)
                        statoCanaliSimulatore[indPhys].Stato = false;
                    else
                        statoCanaliSimulatore[indPhys].Stato = true;
                }
            }
        }
        #endregion

        public void AttuazioneForzata(int Index)
        {

        }
        #region metodi del formato dll
        public override void ForceBitStatus(int Canale, bool StatoDaMettere)
        {
        }
        public void SetBit(int numeroBit)
        {
        }
        public void ResetBit(int numeroBit)
        {
        }
        public void ToggleBit(int numeroBit)
        {
        }
        public bool TestBit(int numeroBit)
        {
            return true;
        }
        #endregion
    }
}
