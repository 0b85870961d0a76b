/* Stand-in for k8055D.dll, the USB I/O board's driver: these machines have no board, so one
   board lives in memory, opened and selected by any address from 0 to 3, with 8 output bits,
   5 input bits and counters 1 and 2, which count the 0-to-1 changes of input bits 0 and 1.
   Channel numbers are 0-based. SetInputPins and ReadOutputPins stand for the board's pins, for
   tests and the example only. */

static int outputs;
static int inputs;
static int counters[3];

int OpenDevice(int address)
{
    return (address >= 0 && address <= 3) ? address : -1;
}

int SetCurrentDevice(int address)
{
    return OpenDevice(address);
}

void Version(void)
{
}

int ReadAllDigital(void)
{
    return inputs;
}

void WriteAllDigital(int data)
{
    outputs = data & 0xFF;
}

void SetDigitalChannel(int channel)
{
    outputs |= 1 << channel;
}

void ClearDigitalChannel(int channel)
{
    outputs &= ~(1 << channel);
}

int ReadDigitalChannel(int channel)
{
    return (inputs >> channel) & 1;
}

int ReadCounter(int counter)
{
    return (counter == 1 || counter == 2) ? counters[counter] : 0;
}

void ResetCounter(int counter)
{
    if (counter == 1 || counter == 2)
        counters[counter] = 0;
}

void SetCounterDebounceTime(int counter, int time)
{
}

void SetInputPins(int pins)
{
    int rising = pins & ~inputs;
    counters[1] += rising & 1;
    counters[2] += (rising >> 1) & 1;
    inputs = pins & 0x1F;
}

int ReadOutputPins(void)
{
    return outputs;
}
