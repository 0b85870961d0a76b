/*
 * Declares an empty class with no members or behavior.
 */
namespace lanteto.IO.Digital
{
    class VirtualWire
    {
    }
}
