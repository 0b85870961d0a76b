using System.Linq;
using System.Runtime.InteropServices;
using lanteto.IO.Digital;
using Xunit;

// The stand-ins keep one process-wide state, so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace lanteto.IO.Digital.Tests
{
    /// <summary>
    /// The test bench: a channel table and the stand-ins' pins, as the outside world sees them.
    /// </summary>
    static class Banco
    {
        [DllImport("inpout32.dll")]
        public static extern byte Inp32(short address);
        [DllImport("inpout32.dll")]
        public static extern void Out32(short address, byte value);
        [DllImport("k8055D.dll")]
        public static extern void SetInputPins(int pins);
        [DllImport("k8055D.dll")]
        public static extern int ReadOutputPins();

        /// <summary>
        /// Every channel is used; the ones listed are inputs, the rest outputs.
        /// </summary>
        public static DigitalChannel[] Tavola(int canali, params int[] ingressi)
        {
            return Enumerable.Range(0, canali)
                .Select(ind => new DigitalChannel { Usato = true, IsInput = ingressi.Contains(ind) })
                .ToArray();
        }

        public static int[] Da(int primo, int ultimo)
        {
            return Enumerable.Range(primo, ultimo - primo + 1).ToArray();
        }
    }
}
