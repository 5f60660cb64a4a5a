/*
 * Keeps a list of monospace font settings keyed by their Font object. GetSetting returns the first
 * entry whose customFontObj matches, or null. SetSetting uses it to replace that entry in place or
 * to append a new one.
 */
using UnityEngine;
using System.Collections.Generic;

//モノスペースフォントを管理する
public class MonoSpacedFontDatabase : MonoBehaviour {

  //モノスペースフォントの設定リスト
  public List<MonospaceFontSetting> list = new List<MonospaceFontSetting>();

  //モノスペースの設定情報が一致するfont.textureのUnity.Fontインスタンスを応答する
  public MonospaceFontSetting GetSetting(Font customFont){
    foreach (MonospaceFontSetting setting in list) {
      if (setting.customFontObj == customFont) {
          return setting;
      }
    }
    return null;
  }

  //モノスペースフォントを設定する
  //すでに設定済みの場合は上書きする
  public void SetSetting(MonospaceFontSetting _setting){
    MonospaceFontSetting oldsetting = GetSetting(_setting.customFontObj);
    if (oldsetting == null) {
      list.Add(_setting);
    } else {
      // Replacing at the found index keeps the list order and leaves no second entry for the same
      // font.
      list[list.IndexOf(oldsetting)] = _setting;
    }
  }
}

/**
 * フォントの置き換えに使用する設定情報
 **/
[System.SerializableAttribute]
public class MonospaceFontSetting{
  public Font customFontObj;
  public Material fontMaterial;
  public TextAsset ssceData;
  public string cellName;
  public int widthOffset;
  /// <summary>
  /// Every per-character array starts with ten entries.
  /// </summary>
  public int[] charOffsetW = new int[10];
  public int[] charOffsetX = new int[10];

  public int addSettingNum;
  public string[] addcellName= new string[10];
  public int[] addasciiCode= new int[10];
  public int[] addCharOffsetW= new int[10];
  public int[] addCharOffsetX = new int[10];
}
