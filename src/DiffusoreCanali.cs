/*
 * Holds the records that describe each digital channel and counter, plus a counter driver for the
 * USB board that reads and resets counters through the native usbe functions. A DigitalCounter
 * names its hardware counter by a number stored as text in CanaleFisico. K8055Count selects its
 * board before every call, so the counter number refers to that board.
 */
using System;

namespace lanteto.IO.Digital
{
    #region dati locali e struct
    public class DigitalChannel
    {
        public System.Boolean Usato;
        public System.Boolean Stato;
        public System.Int32 Colore;
        public System.String Descrizione;
        public System.String CanaleFisico;
        public System.String Simbolo;
        public System.Boolean IsInput;
        public System.Boolean Manuale;
    }

    public class DigitalCounter
    {
        public System.Boolean Usato;
        public System.Int32 Conteggio;
        public System.Int32 Colore;
        public System.String Descrizione;
        public System.String CanaleFisico;
        public System.String Simbolo;
        public System.Boolean Manuale;
    }
   
    public class K8055Count : HardwareCount
    {

        #region variables
        int indirizzoScheda;
        #endregion

        public K8055Count()
        {
            costruttoreGenerale(0, 0);
        }

        public K8055Count(int IndirizzoScheda)
        {
            costruttoreGenerale(IndirizzoScheda, 0);
        }
        #region constructors
        /// <summary>
        /// Opens the board at the given address. The debounce time is set only when DebounceTime is
        /// positive, and both public constructors pass 0, so only a direct call to this method sets
        /// it.
        /// </summary>
        public void costruttoreGenerale(int IndirizzoScheda, int DebounceTime)
        {
            indirizzoScheda = IndirizzoScheda;
            usbe.OpenDevice(IndirizzoScheda);
            if (DebounceTime > 0)
            {
                usbe.SetCounterDebounceTime(IndirizzoScheda, DebounceTime);
            }
        }
        #endregion

        #region access functions

        public int IndirizzoScheda
        {
            get { return indirizzoScheda; }
        } 
        #endregion

        #region metodi del formato dll

        public override void Reset(DigitalCounter contatore)
        {
            usbe.SetCurrentDevice(indirizzoScheda);
            // CanaleFisico must hold a decimal integer, or Convert.ToInt32 throws FormatException
            // before the counter is reset.
            usbe.ResetCounter(System.Convert.ToInt32(contatore.CanaleFisico));
        }
        public override void Read(DigitalCounter contatore)
        {
            usbe.SetCurrentDevice(indirizzoScheda);
            // The result goes back into the counter object passed in, through its Conteggio field.
            contatore.Conteggio = usbe.ReadCounter(System.Convert.ToInt32(contatore.CanaleFisico));
        }
        #endregion
    }
    #endregion
}
