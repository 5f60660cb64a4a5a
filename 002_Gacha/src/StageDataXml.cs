/*
 * Unity component holding a single TextAsset reference in its Xml field.
 */
using System.Xml;
using UnityEngine;

public class StageDataXml : MonoBehaviour
{
    public TextAsset Xml;
}
