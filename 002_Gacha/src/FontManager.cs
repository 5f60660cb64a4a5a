using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Resident font bundle: downloaded once with the other resident assets (AssetBundleManager) and
/// kept loaded; MenuText.ChangeFont takes its fonts from it first.
/// </summary>
public static class FontManager {
	public const string BUNDLE_NAME = "Font";

	public static bool isDownloadError = false;
	public static bool isDownloading = false;
	private static bool s_IsDownloaded = false;

	/// <summary>
	/// 0 until the bundle was handled, then 1 (also after a failure: see isDownloadError).
	/// </summary>
	public static float DownloadProgress {
		get {
			return s_IsDownloaded ? 1.0f : 0.0f;
		}
	}

	public static void ResetDownloadAsset() {
		s_IsDownloaded = false;
		isDownloadError = false;
		if (AssetBundleManager.Instance != null) {
			AssetBundleManager.Instance.UnloadAssetBundle(BUNDLE_NAME, true);
		}
	}

	public static void StartDownload(AssetBundleManager manager) {
		if (isDownloading) {
			return;
		}
		isDownloading = true;
		ResetDownloadAsset();
		manager.StartCoroutine(Load(manager));
	}

	private static IEnumerator Load(AssetBundleManager manager) {
		yield return manager.StartCoroutine(manager.LoadCoroutine(BUNDLE_NAME, delegate(AssetBundle bundle) {
			if (bundle == null) {
				isDownloadError = true;
			}
		}));
		s_IsDownloaded = true;
		isDownloading = false;
	}

	/// <summary>
	/// The font of that name (the file name of the path) from the bundle, or null.
	/// </summary>
	public static Font GetFont(string font_path) {
		if (string.IsNullOrEmpty(font_path)) {
			return null;
		}
		AssetBundle bundle = AssetBundleManager.GetAssetBundle(BUNDLE_NAME);
		if (bundle == null) {
			return null;
		}
		string name = Path.GetFileNameWithoutExtension(font_path);
		if (!bundle.Contains(name)) {
			return null;
		}
		return bundle.Load(name) as Font;
	}
}
