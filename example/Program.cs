/*
 * Runs one digital I/O driver from the command line. It builds a 32-channel table, lets the driver
 * named by the first argument work on that same table, writes the outputs, then reads the inputs
 * back into it. It then prints every used channel. Bad arguments print the usage text and give
 * exit code 1.
 */
using System;
using lanteto.IO.Digital;

/// <summary>
/// The library's start: fills a channel table, runs one driver over it and prints the used channels.
/// </summary>
static class Program
{
    static int Main(string[] args)
    {
        int uscite = 0;
        // A missing first argument gives the usage text, and so does a second argument that is not
        // an integer. With no second argument, the outputs mask stays 0, and any further arguments
        // are ignored.
        if (args.Length < 1 || (args.Length > 1 && !int.TryParse(args[1], out uscite)))
            return Uso();

        DigitalChannel[] canali = new DigitalChannel[32];
        for (int ind = 0; ind < canali.Length; ind += 1)
        {
            canali[ind] = new DigitalChannel();
            // Channels 11 to 19, nine in all, are inputs.
            canali[ind].IsInput = ind >= 11 && ind <= 19;
            // Channels 8 to 10 and 20 to 31 stay unused, so they are never printed.
            canali[ind].Usato = ind < 8 || canali[ind].IsInput;
            // Bit n of the mask drives output n. For example, "5" turns on channels 0 and 2, and
            // every input starts false.
            canali[ind].Stato = ind < 8 && (uscite & (1 << ind)) != 0;
        }

        HardwareDIO scheda;
        switch (args[0])
        {
            case "simul": scheda = new SimulIO(canali); break;
            case "dummy": scheda = new DigitalDummy(canali); break;
            case "lpt": scheda = new LPTio(canali, "LPT1"); break;
            case "k8055": scheda = new K8055DIO(canali, 0); break;
            default: return Uso();
        }

        // Outputs are written before inputs are read, so the printed input states come from this
        // read.
        scheda.WriteAllOutputs();
        scheda.ReadAllInputs();
        for (int ind = 0; ind < canali.Length; ind += 1)
        {
            if (canali[ind].Usato)
                Console.WriteLine("{0,2} {1,-6} {2}", ind, canali[ind].IsInput ? "input" : "output", canali[ind].Stato);
        }

        if (scheda is SimulIO simulatore)
            Console.WriteLine("In(0) = {0}", simulatore.In(0));
        // The counter is read through a separate K8055Count object. CanaleFisico names the counter
        // as numeric text.
        if (scheda is K8055DIO)
        {
            K8055Count contatori = new K8055Count(0);
            DigitalCounter contatore = new DigitalCounter();
            contatore.CanaleFisico = "1";
            contatori.Read(contatore);
            Console.WriteLine("counter 1 = {0}", contatore.Conteggio);
        }
        return 0;
    }

    /// <summary>
    /// Main returns this value, so it becomes the process exit code.
    /// </summary>
    static int Uso()
    {
        Console.WriteLine("usage: dotnet run --project example -- simul|dummy|lpt|k8055 [OUTPUTS]");
        return 1;
    }
}
