/*
 * Asks a Java plugin class for available and total memory through static JNI calls; each call
 * creates a new AndroidJavaClass and returns the plugin's long unchanged.
 */
using UnityEngine;

/// <summary>空きメモリのユーティリティ</summary>
public class MemUtil
{
    /// <summary>空きメモリの取得</summary>
    public static long GetAvailMemory()
    {
        long avail = -1;
        AndroidJavaClass clazz =  new AndroidJavaClass("com.soltazo.plugin.MemInfo"); 
        avail = clazz.CallStatic<long>("readAvailMemory"); 
        return avail;
    }
    
    /// <summary>全体のメモリの取得</summary>
    public static long GetTotalMemory()
    {
        long total = -1; 
        AndroidJavaClass clazz =  new AndroidJavaClass("com.soltazo.plugin.MemInfo"); 
        total = clazz.CallStatic<long>("readTotalMemory"); 
        return total;
    }
}
