/*
 * Reads and writes whole text files under Application.persistentDataPath, which the static
 * constructor caches in PATH before any static member is used; subclasses get protected static
 * helpers and a protected constructor.
 */
using UnityEngine;
using System.IO;

public class BaseSaveFileManager
{
    public static readonly string PATH;
    
    protected BaseSaveFileManager()
    {
        Debug.Log("public BaseSaveFileManager()");
    }

    static BaseSaveFileManager()
    {
        PATH = Application.persistentDataPath;
        Debug.Log("static BaseSaveFileManager()");
    }

    /// <summary>
    /// Overwrites the file with text, creating it if absent; any exception yields false instead of
    /// propagating.
    /// </summary>
    protected static bool _Write(string file, string text)
    {
        bool result = true;

        try
        {
            // ファイル作成
            StreamWriter sw = new StreamWriter( PATH + "/" + file, false ); //true=追記 false=上書き
            sw.Write(text); // 指定したテキストを書き込む
            sw.Flush();
            sw.Close();            
        }
        catch (System.Exception)
        {
            result = false;
        }
        finally
        {            
        }

        return result;
    }

    protected static string _Read( string file )
    {
        // A missing file reads as an empty string rather than null.
        string meta = string.Empty;
        if (File.Exists(PATH + "/" + file))
        {
            StreamReader sr = new StreamReader(PATH + "/" + file);
        
            meta += sr.ReadToEnd();
        
            sr.Close();
        }
        return meta;
    }
    
    protected static bool isExist( string tableName )
    {
        return File.Exists(PATH + "/" + tableName);
    }    
}
