/*
 * Packs two unsigned halves into one wider integer, low half in the low bits, and splits integers
 * back into signed halves.
 */
using System;

namespace M4NetLib
{
    public struct MAKETYPE
    {
        public static long MAKELONG(uint low, uint high)
        {
            // MAKELONG(1, 2) gives 0x0000000200000001; HIINT of that returns 2 and LOWINT returns
            // 1.
            return low | ((long)high) << 32;
        }

        public static int LOWINT(long value)
        {
            return (int)value;
        }

        public static int HIINT(long value)
        {
            return (int)(value >> 32);
        }

        public static int MAKEINT(UInt16 low, UInt16 high)
        {
            // A high half of 0x8000 or more sets the sign bit, so MAKEINT(0, 0xFFFF) is negative.
            return low | (high << 16);
        }

        public static Int16 LOWSHORT(int value)
        {
            return (Int16)value;
        }

        public static Int16 HISHORT(int value)
        {
            return (Int16)(value >> 16);
        }

    }
}
