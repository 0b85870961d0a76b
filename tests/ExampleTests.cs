/*
 * Runs the example program in-process and checks its printed table, its exit code and its usage
 * text.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace lanteto.IO.Digital.Tests
{
    public class ExampleTests
    {
        /// <summary>
        /// Console output is redirected into the given writer. The finally block puts back the
        /// previous writer even if Main throws.
        /// </summary>
        static int Esegui(StringWriter uscita, params string[] args)
        {
            TextWriter prima = Console.Out;
            Console.SetOut(uscita);
            try
            {
                // The argument array is wrapped as the single element of the invoke array, because
                // Main takes one string[] parameter.
                return (int)Assembly.Load("example").EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(prima);
            }
        }

        [Fact]
        public void Example_PrintsTheTableOrTheUsage()
        {
            StringWriter uscita = new StringWriter();
            // Mask 5 sets channels 0 and 2 and leaves channel 1 off.
            Assert.Equal(0, Esegui(uscita, "simul", "5"));
            Assert.Contains(" 2 output True", uscita.ToString());
            Assert.Contains(" 1 output False", uscita.ToString());
            Assert.Contains("In(0) = 5", uscita.ToString());

            uscita = new StringWriter();
            // "x" fails to parse as an integer, so Main returns 1.
            Assert.Equal(1, Esegui(uscita, "lpt", "x"));
            Assert.StartsWith("usage:", uscita.ToString());
        }
    }
}
