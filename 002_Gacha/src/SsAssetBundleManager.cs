/*
 * Loads a fixed list of asset bundles one after another through AssetBundleManager, keeping
 * progress and errors in static fields, then searches the loaded bundles for animations and text
 * assets by name. StartDownload unloads the bundles and resets the counters before starting the
 * sequential load coroutine, and it does nothing while a download is already running.
 */
using System.Collections;
using System.IO;
using UnityEngine;

public class SsAssetBundleManager
{
	public readonly static string[] SsNameList = {
		"ListPilot",
		"ListTrail",
		"MenuListIconItem",
		"MenuListCC",
		"Story",
		"BATTLEPARAM_XML",
	};
	private static int downloadNum = 0;

	public static bool isDownloadError = false;
	public static bool isDownloading = false;
	
	/// <summary>
	/// Counts finished bundles, failed ones included, so 3 of 6 done gives 0.5 and the value
	/// reaches 1 even when isDownloadError is set.
	/// </summary>
	public static float DownloadProgress {
		get {
			return (float)downloadNum / SsNameList.Length;
		}
	}

	public static void ResetDownloadAsset() {
		downloadNum = 0;
		isDownloadError = false;
		foreach (string name in SsNameList) {
			// UNLOADしとく
			AssetBundleManager.Instance.UnloadAssetBundle(name, true);
		}
	}

	public static void StartDownload(MonoBehaviour monoBeh) {
		if (isDownloading) { return; }
		isDownloading = true;
		ResetDownloadAsset();
		monoBeh.StartCoroutine(Load(monoBeh));
	}

	private static IEnumerator Load(MonoBehaviour monoBeh) {
		foreach (string name in SsNameList) {
			// Each yield waits for one bundle before the next one starts; the callback counts the
			// bundle and sets the error flag when it comes back null.
			yield return monoBeh.StartCoroutine(AssetBundleManager.Instance.LoadCoroutine(name, delegate(AssetBundle bundle) {
				if (bundle == null) {
					isDownloadError = true;
				}
				++downloadNum;
				return;
			}, 0, AssetBundleManager.TYPE.RESIDENT));
		}
		isDownloading = false;
	}
	
	/// <summary>
	/// Values are cast to an index into SsNameList, and num means no folder is known.
	/// </summary>
	public enum SSType {
		ListPilot,
		ListTk,
		MenuListIconItem,
		MenuListCC,
		Story,
		battleparam,
		num
	}
	
	public static SsAnimation GetAnimation(string ssa_path) {
		// Only the file name without its extension is matched, and bundles are tried in list
		// order, so the first one holding the name wins.
		string name = Path.GetFileNameWithoutExtension(ssa_path);
		foreach (string ssName in SsNameList) {
			AssetBundle bundle = AssetBundleManager.GetAssetBundle(ssName);
			if (bundle != null) {
				if (bundle.Contains(name)) {
					return bundle.Load(name) as SsAnimation;
				}
			}
		}
		return null;
	}
	
	public static SsAnimation GetAnimation(string folderName, string ssa_name) {
		AssetBundle bundle = AssetBundleManager.GetAssetBundle(folderName);
		if (bundle != null) {
			if (bundle.Contains(ssa_name)) {
				return bundle.Load(ssa_name) as SsAnimation;
			}
		}
		return null;
	}

	public static TextAsset GetTextAsset(string ssa_path, 
			SSType type = SSType.num)
	{
		//フォルダ名決まってる場合（その方が速いので）
		string name = Path.GetFileNameWithoutExtension(ssa_path);
		if (type != SSType.num) {
			AssetBundle folderNameBundle = AssetBundleManager.GetAssetBundle(SsNameList[(int)type]);
			if (folderNameBundle != null) {
				if (folderNameBundle.Contains(name)) {
					return folderNameBundle.Load(name) as TextAsset;
				}
			}
		}

		//フォルダ名がわからない場合（検索）
		foreach (string ssName in SsNameList) {
			AssetBundle bundle = AssetBundleManager.GetAssetBundle(ssName);
			if (bundle != null) {
				if (bundle.Contains(name)) {
					return bundle.Load(name) as TextAsset;
				}
			}
		}
		return null;
	}
}
