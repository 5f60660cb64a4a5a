/*
 * Reads 16-bit values in sequence from a binary asset loaded through Resources, with a read
 * position that advances on each read.
 */
using UnityEngine;
using System;

// byte配列読み込み用スクリプト
public class CLoadBinary
{
    // byte配列
    private byte[] m_Buffer;

    // 読み込み位置
    private Int32 m_Seek;

    // コンストラクタ
    public CLoadBinary()
    {
        m_Seek = 0;
    }

    //----------------------------------------------
    // 読み込み
    public bool Load(string path)
    {
        // バイナリとして読み込む
        TextAsset text = Resources.Load(path) as TextAsset;
        // On failure the previous buffer and read position are kept.
        if (text == null)
        {
            return false;
        }

        m_Buffer = text.bytes;

        // 初期化
        m_Seek = 0;

        return true;
    }
      
    //----------------------------------------------
    // 指定位置から2byte分を取得(short)として取得
    public short GetShort()
    {
        // BitConverter uses the platform's byte order, so on little-endian hardware the bytes 0x34
        // 0x12 give 0x1234 (4660). Reading before a successful Load, or with fewer than two bytes
        // left, throws.
        Int16 retVal = BitConverter.ToInt16(m_Buffer, m_Seek);
        m_Seek += 2;
        return retVal;
    }
}
