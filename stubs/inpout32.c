/* Stand-in for inpout32.dll, the parallel-port driver: these machines have no port, so the
   65,536 port bytes live in memory. Out32 stores a byte, Inp32 returns what is stored; a test or
   the example puts a value on the status pins by calling Out32 on base+1 itself. */

static unsigned char ports[65536];

unsigned char Inp32(short address)
{
    return ports[(unsigned short)address];
}

void Out32(short address, unsigned char value)
{
    ports[(unsigned short)address] = value;
}
