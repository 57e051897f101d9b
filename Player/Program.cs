// The start: does the Unity player's part for the first (splash) scene and no more. It creates
// what the splash scene and the persistent prefabs hold, activates them as a scene load does,
// runs frames until a level load is asked for, and prints that level.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class SplashScene
{
	public const string LevelName = "Splash";

	// The default PDFs that StreamingAssets/TelnonoPDFs ships, as the AssetManager prefab lists them.
	public static List<PDFDefaultData> DefaultPDFs()
	{
		return new List<PDFDefaultData> {
			new PDFDefaultData { pdfId = 1, name = "StoreInformation" },
			new PDFDefaultData { pdfId = 2, name = "GeneralCare" },
		};
	}

	public static void Load()
	{
		Application.LoadLevel(LevelName);
		List<GameObject> scene = new List<GameObject>();

		GameObject verifier = Create(scene, "InternetReachabilityVerifier", null);
		verifier.AddComponent<InternetReachabilityVerifier>();
		InternetCheck internetCheck = verifier.AddComponent<InternetCheck>();

		GameObject cache = Create(scene, "CacheManager", null);
		EngineHost.SetField(cache.AddComponent<CacheManager>(), "internetCheck", internetCheck);

		Create(scene, "HolderObject", "Holder").AddComponent<Holder>();
		// LoginChecker starts first: it loads the saved user whose folder the default PDFs go to.
		Create(scene, "LoginChecker", null).AddComponent<LoginChecker>();

		GameObject assets = Create(scene, "AssetManager", "AssetManager");
		assets.AddComponent<AssetManager>();
		EngineHost.SetField(assets.AddComponent<StaticDefaultPDFManager>(), "pdfImages", DefaultPDFs());

		foreach (GameObject go in scene)
		{
			go.SetActive(true);
		}
	}

	private static GameObject Create(List<GameObject> scene, string name, string tag)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		if (tag != null)
		{
			go.tag = tag;
		}
		scene.Add(go);
		return go;
	}

	// Runs frames until a level other than the splash is loaded; returns that level's name.
	public static string Run(int maxFrames)
	{
		EngineHost.RunUntil(() => Application.loadedLevelName != LevelName, maxFrames);
		return Application.loadedLevelName;
	}
}

public static class Program
{
	public static int Main(string[] args)
	{
		SplashScene.Load();
		string level = SplashScene.Run(30 * 60);
		Console.WriteLine(level);
		return level == SplashScene.LevelName ? 1 : 0;
	}
}
