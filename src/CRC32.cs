/*
 * Computes the standard reflected CRC-32 over a byte range, using a 256-entry lookup table that
 * the first call to Calculate builds and later calls reuse.
 */
using System;

/// <summary>
/// CRC32を計算するクラス
/// </summary>
public class CRC32
{
    private static UInt32[] crcTable = new UInt32[256];
    private static Boolean isCrcTableInitialized = false;

    // テーブルを初期化
    private static void MakeCRCTable()
    {
        for(UInt32 i = 0; i < 256; i++)
        {
            UInt32 v = i;
            for(int j = 0; j < 8; j++)
            {
                v = ((v & 1) == 1) ? (0xEDB88320 ^ (v >> 1)) : (v >> 1);
            }
            crcTable[i] = v;
        }
        isCrcTableInitialized = true;
    }

    // CRC計算
    public static UInt32 Calculate(byte[] bytes, int startIndex, int length)
    {
        // テーブルが作成済みかチェック
        if(!isCrcTableInitialized)
        {
            MakeCRCTable();
        }

        // CRCを計算
        UInt32 r = 0xFFFFFFFF;
        for(int i = 0; i < length; i++)
        {
            // Each byte picks a table entry by the low 8 bits of the running value XOR the byte.
            // The register starts as all ones and is inverted on return.
            r = crcTable[(r ^ bytes[startIndex + i]) & 0xFF] ^ (r >> 8);
        }

        return r ^ 0xFFFFFFFF;
    }
}
