/*
 * Drives a USB I/O board through the native k8055D.dll functions declared in usbe. Each board owns
 * 16 entries of the channel array, starting at address × 16: offsets 0 to 7 are its outputs and
 * offsets 11 to 15 its inputs. Every access first calls SetCurrentDevice with the stored address,
 * so the calls reach this board when several are open. StatoUscite caches the last output byte, so
 * single-bit changes can be applied to it.
 */
using System;

namespace lanteto.IO.Digital
{
    public class K8055DIO : HardwareDIO
    {
        #region variables
        int StatoUscite;
        int StatoIngressi;
        int indirizzoScheda;
        #endregion

        #region Constructors
        public K8055DIO(DigitalChannel[] StatoCanali)
        {
            costruttoreGenerale(StatoCanali, 0);
        }

        public K8055DIO(DigitalChannel[] StatoCanali, int IndirizzoScheda)
        {
            costruttoreGenerale(StatoCanali, IndirizzoScheda);            
        }

        /// <summary>
        /// Opens the board and zeroes both cached bytes. The zeroed output byte is not written to
        /// the board here.
        /// </summary>
        public void costruttoreGenerale(DigitalChannel[] StatoCanali, int IndirizzoScheda)
        {
            statoCanaliSimulatore = StatoCanali;
            indirizzoScheda = IndirizzoScheda;
            usbe.OpenDevice(IndirizzoScheda);
            usbe.Version();
            StatoUscite = 0;
            StatoIngressi = 0;
        }
        #endregion

        #region access functions

        public int IndirizzoScheda
        {
            get { return indirizzoScheda; }
        } 
        #endregion

        public override void ReadAllInputs()
        {
            usbe.SetCurrentDevice(indirizzoScheda);
            StatoIngressi = usbe.ReadAllDigital();

            // Example: board address 1 uses entries 16 to 31, with its inputs at 27 to 31. The
            // array must have at least address × 16 + 16 entries.
            int indiceInizioScheda = indirizzoScheda * 16;
            int indiceInizioCollegamentiInput = indiceInizioScheda + 11;
            for (int indPhys = indiceInizioCollegamentiInput; indPhys <= indiceInizioScheda + 15; indPhys += 1)
            {
                if (statoCanaliSimulatore[indPhys].IsInput && !statoCanaliSimulatore[indPhys].Manuale)
                {
                        // Offset 11 + i reads bit i of the board byte, and a clear bit gives Stato
                        // true. For a byte of 0x05 on board 1, entry 27 becomes false and entry 28
                        // true. Output entries and manual entries are skipped.
                        statoCanaliSimulatore[indPhys].Stato = ((StatoIngressi & ZeroesMask[indPhys - indiceInizioCollegamentiInput]) == 0);
                }
            }
        }

        public override void WriteAllOutputs()
        {
            usbe.SetCurrentDevice(indirizzoScheda);
            int indiceInizioScheda = indirizzoScheda * 16;
            // The byte is rebuilt from zero on every call, so bits changed earlier by
            // ForceBitStatus, SetBit or ToggleBit are replaced by the channel array.
            StatoUscite = 0;
            for (int x = indiceInizioScheda; x < indiceInizioScheda + 8; x += 1)
            {
                // A bit is set when the channel's Stato is true, or when the channel is a used
                // input. Example: with every other entry false and none a used input, only entry 2
                // of board 0 being true gives 0x04.
                if (statoCanaliSimulatore[x].Stato || (statoCanaliSimulatore[x].IsInput && statoCanaliSimulatore[x].Usato))
                    StatoUscite |= ZeroesMask[x - indiceInizioScheda];
                else
                    StatoUscite &= OnesMask[x - indiceInizioScheda];
            }
            usbe.WriteAllDigital(StatoUscite);
        }
        
        /// <summary>
        /// Canale is a bit index from 0 to 7 on this board, not an index into the channel array;
        /// larger values throw IndexOutOfRangeException from the mask tables. The whole cached byte
        /// is written, so the other outputs take their cached values as well.
        /// </summary>
        public override void ForceBitStatus(int Canale, bool StatoDaMettere)
        {
            usbe.SetCurrentDevice(indirizzoScheda);
            if (StatoDaMettere)
                StatoUscite |= ZeroesMask[Canale];
            else
                StatoUscite &= OnesMask[Canale];
            usbe.WriteAllDigital(StatoUscite);
        }

        /// <summary>
        /// Updates the cached byte and switches a single channel on the board. The number used for
        /// the mask is also passed to the native call.
        /// </summary>
        public void SetBit(int numeroBit)
        {
            usbe.SetCurrentDevice(indirizzoScheda);
            StatoUscite |= ZeroesMask[numeroBit];
            usbe.SetDigitalChannel(numeroBit);
        }
        
        public void ResetBit(int numeroBit)
        {
            usbe.SetCurrentDevice(indirizzoScheda);
            StatoUscite &= OnesMask[numeroBit];
            usbe.ClearDigitalChannel(numeroBit);
        }
        
        /// <summary>
        /// The board channel is set or cleared to match the flipped cached bit, so the result
        /// follows StatoUscite rather than what the board currently shows.
        /// </summary>
        public void ToggleBit(int numeroBit)
        {
            usbe.SetCurrentDevice(indirizzoScheda);
            StatoUscite ^= ZeroesMask[numeroBit];
            if ((StatoUscite & ZeroesMask[numeroBit]) == 0)
            {
                usbe.ClearDigitalChannel(numeroBit);
            }
            else
            {
                usbe.SetDigitalChannel(numeroBit);
            }
        }
        /// <summary>
        /// Reads the channel back from the board; StatoUscite is neither used nor updated.
        /// </summary>
        public bool TestBit(int numeroBit)
        {
            usbe.SetCurrentDevice(indirizzoScheda);
            return usbe.ReadDigitalChannel(numeroBit);
        }
    }

    /// <summary>
    /// Static declarations of the native board functions. Each one forwards to the exported
    /// function of the same name.
    /// </summary>
    public sealed class usbe
    {
        const string dllName = @"k8055D.dll";
        #region FUNZIONI DLL
        [System.Runtime.InteropServices.DllImport(dllName, EntryPoint = "Version")]
        public static extern void Version();
        /// <summary>
        /// estrae indirizzo della scheda se attiva
        /// </summary>
        /// <param name="CardAddress">I/O della scheda (0..3)</param>
        /// <returns></returns>
        [System.Runtime.InteropServices.DllImport(dllName, EntryPoint = "OpenDevice")]
        public static extern int OpenDevice(int CardAddress);
        [System.Runtime.InteropServices.DllImport(dllName, EntryPoint = "SearchDevices")]
        public static extern int SearchDevices();
        [System.Runtime.InteropServices.DllImport(dllName, EntryPoint = "SetCurrentDevice")]
        public static extern int SetCurrentDevice(int lngCardAddress);
        [System.Runtime.InteropServices.DllImport(dllName, EntryPoint = "CloseDevice")]
        public static extern void CloseDevice();

        [System.Runtime.InteropServices.DllImport(dllName, EntryPoint = "ReadAnalogChannel")]
        public static extern int ReadAnalogChannel(int Channel);
        /// <summary>
        /// The two analog values come back through the ref parameters.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(dllName, EntryPoint = "ReadAllAnalog")]
        public static extern void ReadAllAnalog(ref int Data1, ref int Data2);
        [System.Runtime.InteropServices.DllImport(dllName, EntryPoint = "OutputAnalogChannel")]
        public static extern void OutputAnalogChannel(int Channel, int Data);
        [System.Runtime.InteropServices.DllImport(dllName, EntryPoint = "OutputAllAnalog")]
        public static extern void OutputAllAnalog(int Data1, int Data2);
        [System.Runtime.InteropServices.DllImport(dllName, EntryPoint = "ClearAnalogChannel")]
        public static extern void ClearAnalogChannel(int Channel);
        [System.Runtime.InteropServices.DllImport(dllName, EntryPoint = "SetAllAnalog")]
        public static extern void SetAllAnalog();
        [System.Runtime.InteropServices.DllImport(dllName, EntryPoint = "ClearAllAnalog")]
        public static extern void ClearAllAnalog();
        [System.Runtime.InteropServices.DllImport(dllName, EntryPoint = "SetAnalogChannel")]
        public static extern void SetAnalogChannel(int Channel);

        [System.Runtime.InteropServices.DllImport(dllName, EntryPoint = "WriteAllDigital")]
        public static extern void WriteAllDigital(int Data);
        [System.Runtime.InteropServices.DllImport(dllName, EntryPoint = "ClearDigitalChannel")]
        public static extern void ClearDigitalChannel(int Channel);
        [System.Runtime.InteropServices.DllImport(dllName, EntryPoint = "ClearAllDigital")]
        public static extern void ClearAllDigital();
        [System.Runtime.InteropServices.DllImport(dllName, EntryPoint = "SetDigitalChannel")]
        public static extern void SetDigitalChannel(int Channel);
        [System.Runtime.InteropServices.DllImport(dllName, EntryPoint = "SetAllDigital")]
        public static extern void SetAllDigital();
        [System.Runtime.InteropServices.DllImport(dllName, EntryPoint = "ReadDigitalChannel")]
        public static extern bool ReadDigitalChannel(int Channel);
        [System.Runtime.InteropServices.DllImport(dllName, EntryPoint = "ReadAllDigital")]
        public static extern int ReadAllDigital();

        [System.Runtime.InteropServices.DllImport(dllName, EntryPoint = "ReadCounter")]
        public static extern int ReadCounter(int CounterNr);
        [System.Runtime.InteropServices.DllImport(dllName, EntryPoint = "ResetCounter")]
        public static extern void ResetCounter(int CounterNr);
        [System.Runtime.InteropServices.DllImport(dllName, EntryPoint = "SetCounterDebounceTime")]
        public static extern void SetCounterDebounceTime(int CounterNr, int DebounceTime);
        #endregion
    }
}
