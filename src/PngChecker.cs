/*
 * Validates a PNG byte array by matching the eight-byte signature and then walking chunks from
 * offset 8. Each chunk's stored CRC must equal CRC32 over its type and data. A CRC mismatch, a
 * chunk that does not advance the cursor, or an exception such as reading past the array end makes
 * IsValidPng return false; an exception is also logged.
 */
using System;
using System.Text;
using UnityEngine;

/// <summary>
/// PNGファイルのチェックを行うクラス
/// </summary>
public class PngChecker
{
    private static readonly byte[] pngHeader = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
    
    // PNGファイルとして正当であるかを判定
    public static Boolean IsValidPng(byte[] bytes)
    {
        try
        {
            // 引数のチェック
            if(bytes == null || bytes.Length < pngHeader.Length)
            {
                return false;
            }

            // シグネチャのチェック
            if(!IsValidHeader(bytes))
            {
                return false;
            }

            // 順にチャンクをチェック
            int cursor = pngHeader.Length;
            while(cursor < bytes.Length)
            {
                int prev=cursor;
                // IsValidChunk reports the offset just past the chunk's CRC, and the loop ends
                // once that offset reaches the array length.
                if(!IsValidChunk(bytes, cursor, out cursor))
                {
                    return false;
                }
                if(prev == cursor)
                {
                    return false;
                }
              
            }
        }
        catch(Exception ex)
        {
            Debug.LogError(ex.ToString());
            return false;
        }

        // すべてOKならTRUEを返す
        return true;
    }

    // ヘッダのチェック
    private static Boolean IsValidHeader(byte[] bytes)
    {
        for(int i = 0; i < pngHeader.Length; i++)
        {
            if(bytes[i] != pngHeader[i])
            {
                return false;
            }
        }
        return true;
    }

    // チャンクのチェック
    // CRC = Data + Type
    // チャンクの最後のCRCを含んだIndexを返す
    private static Boolean IsValidChunk(byte[] bytes, int startIndex, out int nextChunkIndex)
    {
        int cursor = startIndex;

        // データ長を取得（Crc以外の長さ）
        UInt32 dataLength = ToUInt32FromBigEndian(bytes, cursor);
        cursor += 4;

        // タイプを取得
        String type = Encoding.ASCII.GetString(bytes, cursor, 4);
        // The CRC covers the four type bytes plus the data, so a chunk with dataLength 13 is
        // checked over 17 bytes starting at the type field.
        UInt32 calcCrc = CRC32.Calculate(bytes, cursor, (int)(dataLength) + 4);
        // Skips the type and data together, so a whole chunk spans 12 plus dataLength bytes, such
        // as 25 bytes for a 13-byte payload.
        cursor += (int)dataLength + 4;

        // CRCの値を取得
        UInt32 fileCrc = ToUInt32FromBigEndian(bytes, cursor);
        cursor += 4;

        // CRCの値を比較
        if(fileCrc == calcCrc)
        {
            nextChunkIndex = cursor;
            return true;
        }
        else
        {
            nextChunkIndex = -1;
            return false;
        }
    }

    // バイトの取得（Big -> Little）
    private static UInt32 ToUInt32FromBigEndian(byte[] bytes, int startIndex)
    {
        // Assembles four bytes most significant first: 00 00 00 0D gives 13.
        UInt32 v = 0;
        v += ((UInt32)bytes[startIndex]) << 24;
        v += ((UInt32)bytes[startIndex+1]) << 16;
        v += ((UInt32)bytes[startIndex+2]) << 8;
        v += bytes[startIndex+3];
        return v;
    }
}
