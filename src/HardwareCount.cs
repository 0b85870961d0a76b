/*
 * Declares the reset and read operations that a counter driver performs on a DigitalCounter.
 */
namespace lanteto.IO.Digital
{
    public abstract class HardwareCount
    {
        #region metodi format_dll
        public abstract void Reset(DigitalCounter contatore);
        public abstract void Read(DigitalCounter contatore);
        
        #endregion
    }
}
