/*
 * Serializable asset-bundle records. AssetBundleDL keeps a bundle name, a version and a CRC stored
 * as decimal text. AssetBundleBind pairs a resource with a bundle, and AssetBundleDLList holds an
 * AssetBundleDL array as an asset.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable]
public class AssetBundleDL
{
    public string abName;
    public int version;
    public string crc;
    public AssetBundleDL(string _name, int _version, UInt32 _ctc)
    {
        abName = _name;
        version = _version;
        crc = _ctc.ToString();
    }
}

[System.Serializable]
public class AssetBundleBind
{
    public string resource;
    public string bundle;

    public AssetBundleBind(string a, string b)
    {
        this.resource = a;
        this.bundle = b;
    }
}


public class AssetBundleDLList : ScriptableObject {
    public AssetBundleDL[] crcList;
}
