//Packs bools into one number for the save file, bit i being bits[i]
public static class BitfieldUtility
{
    public static long ToBitfield(bool[] bits)
    {
        long bitfield = 0;
        for (int i = 0; i < bits.Length; i++)
        {
            if (bits[i])
            {
                bitfield |= 1L << i;
            }
        }
        return bitfield;
    }

    public static bool[] FromBitfield(long bitfield, int count)
    {
        bool[] bits = new bool[count];
        for (int i = 0; i < count; i++)
        {
            bits[i] = (bitfield & (1L << i)) != 0;
        }
        return bits;
    }
}
