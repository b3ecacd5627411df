using System.Numerics;

namespace LzfseSharp.Fse;

/// <summary>Decoder table entry for a symbol stream (the literals).</summary>
internal struct FseDecoderEntry
{
    public sbyte K;       // bits to pull for the next state
    public byte Symbol;
    public short Delta;   // next state base
}

/// <summary>Decoder table entry for a value stream (L, M, D): a symbol plus its extra value bits.</summary>
internal struct FseValueDecoderEntry
{
    public byte TotalBits;  // state bits + value bits
    public byte ValueBits;
    public short Delta;
    public int VBase;
}

internal static class FseDecoder
{
    /// <summary>Decodes one symbol and moves <paramref name="state"/> to the next state.</summary>
    public static byte Decode(ref ushort state, FseDecoderEntry[] table, ref FseInStream ist)
    {
        var e = table[state];
        state = (ushort)(e.Delta + (int)ist.Pull(e.K));
        return e.Symbol;
    }

    /// <summary>Decodes one value (symbol base plus extra bits) and moves <paramref name="state"/> on.</summary>
    public static int DecodeValue(ref ushort state, FseValueDecoderEntry[] table, ref FseInStream ist)
    {
        var e = table[state];
        var stateAndValueBits = (uint)ist.Pull(e.TotalBits);
        state = (ushort)(e.Delta + (int)(stateAndValueBits >> e.ValueBits));
        return e.VBase + (int)(stateAndValueBits & ((1u << e.ValueBits) - 1));
    }

    /// <summary>
    /// Builds the decoding table for <paramref name="nStates"/> states (a power of two) from the
    /// symbol frequencies; each symbol gets as many consecutive states as its frequency. The
    /// frequencies must sum to at most <paramref name="nStates"/> (the block header check).
    /// </summary>
    public static void InitDecoderTable(int nStates, ushort[] freq, FseDecoderEntry[] table)
    {
        var nClz = BitOperations.LeadingZeroCount((uint)nStates);
        var t = 0;

        for (var i = 0; i < freq.Length; i++)
        {
            int f = freq[i];

            if (f == 0)
            {
                continue;
            }

            // k is the shift that puts f << k in [nStates, 2 * nStates).
            var k = (int)BitOperations.LeadingZeroCount((uint)f) - (int)nClz;
            var j0 = ((2 * nStates) >> k) - f;

            for (var j = 0; j < f; j++, t++)
            {
                table[t].Symbol = (byte)i;

                if (j < j0)
                {
                    table[t].K = (sbyte)k;
                    table[t].Delta = (short)(((f + j) << k) - nStates);
                }
                else
                {
                    table[t].K = (sbyte)(k - 1);
                    table[t].Delta = (short)((j - j0) << (k - 1));
                }
            }
        }
    }

    /// <summary>As <see cref="InitDecoderTable"/>, with each symbol's extra value bits and base value.</summary>
    public static void InitValueDecoderTable(int nStates, ushort[] freq, byte[] symbolVBits, int[] symbolVBase, FseValueDecoderEntry[] table)
    {
        var nClz = BitOperations.LeadingZeroCount((uint)nStates);
        var t = 0;

        for (var i = 0; i < freq.Length; i++)
        {
            int f = freq[i];

            if (f == 0)
            {
                continue;
            }

            var k = (int)BitOperations.LeadingZeroCount((uint)f) - (int)nClz;
            var j0 = ((2 * nStates) >> k) - f;

            for (var j = 0; j < f; j++, t++)
            {
                table[t].ValueBits = symbolVBits[i];
                table[t].VBase = symbolVBase[i];

                if (j < j0)
                {
                    table[t].TotalBits = (byte)(k + symbolVBits[i]);
                    table[t].Delta = (short)(((f + j) << k) - nStates);
                }
                else
                {
                    table[t].TotalBits = (byte)(k - 1 + symbolVBits[i]);
                    table[t].Delta = (short)((j - j0) << (k - 1));
                }
            }
        }
    }
}
