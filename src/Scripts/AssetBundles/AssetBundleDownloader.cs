/*
 * Fetches the server's list of asset bundles and their hashes, downloads into Unity's cache each
 * bundle whose recorded hash or cached version is out of date, then loads the bundles and hands
 * their contents to the sound, sprite, material and avatar-part managers. AssetsDownLoad is the
 * entry coroutine and must run first, because it fills assetBundleURL and the three ABHashSet
 * lists that LoadSound, LoadSprite and LoadAvatarParts read. It then runs those three in that
 * order. PlayerPrefs keeps, under each bundle path, the hash last downloaded for it. The long
 * loops yield periodically, so their work is spread over several frames.
 */
using UnityEngine;
using System.Text;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;

public class AssetBundleDownloader : MonoBehaviour 
{
	private string assetBundleURL;

	/// <summary>
	/// AssetsDownLoad fills these lists by sorting on path, and each one is read by its matching
	/// Load coroutine. Nothing clears them, so every call to AssetsDownLoad appends to them again.
	/// </summary>
	private List<ABHashSet> SoundABList = new List<ABHashSet>();
	private List<ABHashSet> SpriteABList = new List<ABHashSet>();
	private List<ABHashSet> AvatarPartsABList = new List<ABHashSet>();

	// 起動時のダウンロードでアセットバンドルの一覧が取れたか
	public bool HasBundles
	{
		get { return SoundABList.Count + SpriteABList.Count + AvatarPartsABList.Count != 0; }
	}
	
	public IEnumerator AssetsDownLoad(Loading loading)
	{
        // Counts loop iterations. With the check in each loop, the counter has to exceed 65, so a
        // loop yields once every 66 iterations and then restarts from 0.
        int returnCounter = 0;
        int returnCountMax = 64;

        loading.gameObject.SetActive(true);
        loading.Show(0.5f);
        
		// Requests made with a version hash below rely on the cache system, so this waits one
		// frame at a time until the cache is ready.
		while (!Caching.ready) 
        {
			yield return 0;
		}

        GameObject go = GameObject.Find("MainController");
        ConstLoader constLoader = go.GetComponent<ConstLoader>();

        // The bundle root is the server URL, then Major_Minor with the minor zero-padded to two
        // digits, then Android/AssetBundles/. For example, build 1.5 gives
        // 1_05/Android/AssetBundles/ after the server URL.
        assetBundleURL = MainController.Instance.ServerInfoURL;
        assetBundleURL += string.Format("{0}_{1:D2}/",
           constLoader.BuildVersion.Major,
           constLoader.BuildVersion.Minor);
        assetBundleURL += "Android/";
        assetBundleURL += "AssetBundles/";

        // The hash list is plain text with one bundle per line, written as its relative path, a
        // comma, and its hash string.
        WWW www = new WWW(assetBundleURL+"AssetBundleHashs.txt");
		yield return www;

		List<string> urlList = new List<string>();
		List<string> hashList = new List<string>();

		string[] data = www.text.Split('\n');
        returnCounter = 0;

        for (int i = 0; i < data.Length; i++)
		{
            returnCounter++;
            if (returnCounter > returnCountMax + 1)
            {
                returnCounter = 0;
                yield return 0;
            }

            // Lines without a comma, such as an empty last line, are skipped. Only the first two
            // comma-separated fields are used.
            if (data[i].Contains(","))
            {
				string[] par = data[i].Split(',');
				urlList.Add(par[0]);
				hashList.Add(par[1]);

				ABHashSet abhs1 = new ABHashSet(par[0],par[1]);
				// Bundles are sorted by a substring of their path. Paths containing bgm/ or se/ go
				// to the sound list, paths containing avatarparts go to the avatar-parts list, and
				// everything else is treated as a sprite bundle.
				if (par[0].Contains("bgm/")) 
				{
					SoundABList.Add(abhs1);
				}
				else if (par[0].Contains("se/")) 
				{
					SoundABList.Add(abhs1);
				}
				else if (par[0].Contains("avatarparts")) 
				{
					AvatarPartsABList.Add(abhs1);
				}
				else 
				{
					SpriteABList.Add(abhs1);
				}

            }
        }

		List<string> updateHashList = new List<string>();
		List<string> updateURLList = new List<string>();
        returnCounter = 0;

        for (int i = 0; i < urlList.Count; i++) 
		{
            returnCounter++;
            if (returnCounter > returnCountMax + 1)
            {
                returnCounter = 0;
                yield return 0;
            }

            // A bundle is queued for download when no hash is recorded for its path, when the
            // recorded hash differs from the listed one, or when Unity's cache does not hold that
            // path at that hash.
            if (!PlayerPrefs.HasKey (urlList[i]) || PlayerPrefs.GetString(urlList[i]) != hashList[i] | !Caching.IsVersionCached(urlList[i],Hash128.Parse(hashList[i]))) 
			{
				updateURLList.Add(urlList[i]);
				updateHashList.Add(hashList[i]);
			}
		}
		// The progress display is set up for downloading only when at least one bundle needs
		// fetching. With zero bundles it goes straight to the loading view further down.
		int dlMax = updateURLList.Count;
        if (dlMax != 0) 
		{
			loading.InitDownLoadInfo(dlMax);
			loading.ViewDownLoading();
		}
        returnCounter = 0;

        // Downloads run one after another. Each one waits for its request to finish, then advances
        // the progress count by one.
        for (int i = 0; i < updateURLList.Count; i++) 
		{
            returnCounter++;
            if (returnCounter > returnCountMax + 1)
            {
                returnCounter = 0;
                yield return 0;
            }

            string path = Path.Combine (assetBundleURL, updateURLList[i]);
			// Passing the hash makes Unity store the bundle in its cache under that version. The
			// bundle is not used here; the Load coroutines request it again with the same hash.
			UnityWebRequest download = UnityWebRequest.GetAssetBundle(path,Hash128.Parse(updateHashList[i]), 0);
            AsyncOperation ao = download.Send();
			
			while (!ao.isDone) 
			{
				yield return 0;
			}
			// Recording the hash lets a later start skip this bundle while the cache still holds
			// that version.
			PlayerPrefs.SetString(updateURLList[i], updateHashList[i]);	
			loading.IncCount();
		}
		yield return 0;
        loading.ViewLoading();

		// The three loaders run in sequence, and each one reads the lists and assetBundleURL
		// filled in above.
		yield return StartCoroutine(LoadSound());
		yield return StartCoroutine(LoadSprite());
		yield return StartCoroutine (LoadAvatarParts());
		yield break;
	}

	IEnumerator LoadSound()
	{
		// Downloads nothing itself. It only hands the bundle root URL and the sound bundle list to
		// Sound.
		Sound.GetInstance ().SetABURL (assetBundleURL);
		Sound.GetInstance ().SetABHashSets (SoundABList.ToArray());
		yield return 0;
		yield return 0;
	}

	//パーツをリストにブチ込む
	void setObj(Object o, List<Sprite> SpriteList)
	{
		// Sorts one loaded asset by type. Sprites are appended to the caller's list, and textures
		// are registered as masks under the asset name. Materials that have a shader are switched
		// to the masked premultiplied shader and registered by name. Other types are ignored.
		if (o is Sprite) 
		{
			SpriteList.Add (o as Sprite);
		}
		if (o is Texture)
		{	
			Texture t = o as Texture;
			ULMaterial.GetInstance ().SetMask(o.name,t);
		}
		if (o is Material)
		{	
			Material m = o as Material;
			if(m.shader!=null)
			{
				m.shader = Shader.Find("Custom/WithMaskPremultiplied");
				ULMaterial.GetInstance().SetData(o.name,m);
			}
		}
	}

	/// <summary>
	/// Loads a single bundle from an eight-bundle batch in which at least one bundle failed. It
	/// returns at once if this request produced no bundle. Otherwise it loads the asset named by
	/// path with its sub-assets, passes each one to setObj, and unloads the bundle.
	/// </summary>
	private IEnumerator LoadSpriteBundle(DownloadHandlerAssetBundle dhab, string path, List<Sprite> SpriteList)
	{
		if (dhab == null || dhab.assetBundle == null)
		{
			yield break;
		}
		AssetBundleRequest abr = dhab.assetBundle.LoadAssetWithSubAssetsAsync(path);
		while (!abr.isDone)
		{
			yield return 0;
		}
		foreach (Object o in abr.allAssets)
		{
			setObj(o,SpriteList);
		}
		dhab.assetBundle.Unload(false);
	}

	IEnumerator LoadSprite()
	{
		// Sprite bundles are fetched in parallel batches of eight, and the leftover count % 8 are
		// fetched one by one. For example, 19 bundles give count 16, so two batches of eight,
		// followed by three single loads. Sprites from all bundles are collected here and passed
		// to SpriteManager at the end.
		List<Sprite>SpriteList = new List<Sprite>();
		int count = SpriteABList.Count;
		int mod = count % 8;
		count -= mod;

		for (int i = 0; i < count;) 
		{
			string path1 = Path.Combine (assetBundleURL, SpriteABList[i].path);
			string path2 = Path.Combine (assetBundleURL, SpriteABList[i+1].path);
			string path3 = Path.Combine (assetBundleURL, SpriteABList[i+2].path);
			string path4 = Path.Combine (assetBundleURL, SpriteABList[i+3].path);
			string path5 = Path.Combine (assetBundleURL, SpriteABList[i+4].path);
			string path6 = Path.Combine (assetBundleURL, SpriteABList[i+5].path);
			string path7 = Path.Combine (assetBundleURL, SpriteABList[i+6].path);
			string path8 = Path.Combine (assetBundleURL, SpriteABList[i+7].path);

			UnityWebRequest download1 = UnityWebRequest.GetAssetBundle(path1,SpriteABList[i].hash, 0);
			UnityWebRequest download2 = UnityWebRequest.GetAssetBundle(path2,SpriteABList[i+1].hash, 0);
			UnityWebRequest download3 = UnityWebRequest.GetAssetBundle(path3,SpriteABList[i+2].hash, 0);
			UnityWebRequest download4 = UnityWebRequest.GetAssetBundle(path4,SpriteABList[i+3].hash, 0);
			UnityWebRequest download5 = UnityWebRequest.GetAssetBundle(path5,SpriteABList[i+4].hash, 0);
			UnityWebRequest download6 = UnityWebRequest.GetAssetBundle(path6,SpriteABList[i+5].hash, 0);
			UnityWebRequest download7 = UnityWebRequest.GetAssetBundle(path7,SpriteABList[i+6].hash, 0);
			UnityWebRequest download8 = UnityWebRequest.GetAssetBundle(path8,SpriteABList[i+7].hash, 0);

			// All eight requests are started before any is awaited, so they run at the same time.
			// The loop below waits until every one of them has finished.
			AsyncOperation ao1 = download1.Send();
			AsyncOperation ao2 = download2.Send();
			AsyncOperation ao3 = download3.Send();
			AsyncOperation ao4 = download4.Send();
			AsyncOperation ao5 = download5.Send();
			AsyncOperation ao6 = download6.Send();
			AsyncOperation ao7 = download7.Send();
			AsyncOperation ao8 = download8.Send();
			
			while (!ao1.isDone|| 
				!ao2.isDone|| 
				!ao3.isDone|| 
				!ao4.isDone|| 
				!ao5.isDone|| 
				!ao6.isDone|| 
				!ao7.isDone|| 
				!ao8.isDone
				) 
			{
				yield return 0;
			}
			
			DownloadHandlerAssetBundle dhab1 = (DownloadHandlerAssetBundle)download1.downloadHandler;
			DownloadHandlerAssetBundle dhab2 = (DownloadHandlerAssetBundle)download2.downloadHandler;
			DownloadHandlerAssetBundle dhab3 = (DownloadHandlerAssetBundle)download3.downloadHandler;
			DownloadHandlerAssetBundle dhab4 = (DownloadHandlerAssetBundle)download4.downloadHandler;
			DownloadHandlerAssetBundle dhab5 = (DownloadHandlerAssetBundle)download5.downloadHandler;
			DownloadHandlerAssetBundle dhab6 = (DownloadHandlerAssetBundle)download6.downloadHandler;
			DownloadHandlerAssetBundle dhab7 = (DownloadHandlerAssetBundle)download7.downloadHandler;
			DownloadHandlerAssetBundle dhab8 = (DownloadHandlerAssetBundle)download8.downloadHandler;
			// The batched path is taken only when all eight requests produced a bundle. If any
			// failed, the else branch loads the others one at a time and skips the failed ones.
			if(	dhab1 != null && dhab1.assetBundle != null &&
				dhab2 != null && dhab2.assetBundle != null &&
				dhab3 != null && dhab3.assetBundle != null &&
				dhab4 != null && dhab4.assetBundle != null &&
				dhab5 != null && dhab5.assetBundle != null &&
				dhab6 != null && dhab6.assetBundle != null &&
				dhab7 != null && dhab7.assetBundle != null &&
				dhab8 != null && dhab8.assetBundle != null
				)
			{
				// Each asset is looked up under the same relative path used to request its bundle,
				// together with its sub-assets, which setObj then sorts by type.
				AssetBundleRequest abr1 = dhab1.assetBundle.LoadAssetWithSubAssetsAsync(SpriteABList[i].path);
				AssetBundleRequest abr2 = dhab2.assetBundle.LoadAssetWithSubAssetsAsync(SpriteABList[i+1].path);
				AssetBundleRequest abr3 = dhab3.assetBundle.LoadAssetWithSubAssetsAsync(SpriteABList[i+2].path);
				AssetBundleRequest abr4 = dhab4.assetBundle.LoadAssetWithSubAssetsAsync(SpriteABList[i+3].path);
				AssetBundleRequest abr5 = dhab5.assetBundle.LoadAssetWithSubAssetsAsync(SpriteABList[i+4].path);
				AssetBundleRequest abr6 = dhab6.assetBundle.LoadAssetWithSubAssetsAsync(SpriteABList[i+5].path);
				AssetBundleRequest abr7 = dhab7.assetBundle.LoadAssetWithSubAssetsAsync(SpriteABList[i+6].path);
				AssetBundleRequest abr8 = dhab8.assetBundle.LoadAssetWithSubAssetsAsync(SpriteABList[i+7].path);
				
				while (!abr1.isDone||
					!abr2.isDone||
					!abr3.isDone||
					!abr4.isDone||
					!abr5.isDone||
					!abr6.isDone||
					!abr7.isDone||
					!abr8.isDone
					) 
				{	
					yield return 0;
				}
				Object[] os;
				
				os = abr1.allAssets;
				foreach (Object o in os) 
				{
					setObj(o,SpriteList);
				}
				os = abr2.allAssets;
				foreach (Object o in os) 
				{
					setObj(o,SpriteList);
				}
				os = abr3.allAssets;
				foreach (Object o in os) 
				{
					setObj(o,SpriteList);
				}
				os = abr4.allAssets;
				foreach (Object o in os) 
				{
					setObj(o,SpriteList);
				}
				os = abr5.allAssets;
				foreach (Object o in os) 
				{
					setObj(o,SpriteList);
				}
				os = abr6.allAssets;
				foreach (Object o in os) 
				{
					setObj(o,SpriteList);
				}
				os = abr7.allAssets;
				foreach (Object o in os) 
				{
					setObj(o,SpriteList);
				}
				os = abr8.allAssets;
				foreach (Object o in os) 
				{
					setObj(o,SpriteList);
				}

				// Unload(false) frees the bundles but keeps the assets already loaded from them.
				// Those assets remain referenced by SpriteList and by the mask and material
				// registrations.
				dhab1.assetBundle.Unload(false);
				dhab2.assetBundle.Unload(false);
				dhab3.assetBundle.Unload(false);
				dhab4.assetBundle.Unload(false);
				dhab5.assetBundle.Unload(false);
				dhab6.assetBundle.Unload(false);
				dhab7.assetBundle.Unload(false);
				dhab8.assetBundle.Unload(false);
			}
			else
			{
				yield return StartCoroutine(LoadSpriteBundle(dhab1, SpriteABList[i].path, SpriteList));
				yield return StartCoroutine(LoadSpriteBundle(dhab2, SpriteABList[i+1].path, SpriteList));
				yield return StartCoroutine(LoadSpriteBundle(dhab3, SpriteABList[i+2].path, SpriteList));
				yield return StartCoroutine(LoadSpriteBundle(dhab4, SpriteABList[i+3].path, SpriteList));
				yield return StartCoroutine(LoadSpriteBundle(dhab5, SpriteABList[i+4].path, SpriteList));
				yield return StartCoroutine(LoadSpriteBundle(dhab6, SpriteABList[i+5].path, SpriteList));
				yield return StartCoroutine(LoadSpriteBundle(dhab7, SpriteABList[i+6].path, SpriteList));
				yield return StartCoroutine(LoadSpriteBundle(dhab8, SpriteABList[i+7].path, SpriteList));
			}
			
			i+=8;
		}

		//余り
		for (int i = count; i < count+mod;) 
		{
			// The remaining bundles are fetched one at a time. A bundle whose request produced
			// nothing is skipped without any further step.
			string path1 = Path.Combine (assetBundleURL, SpriteABList[i].path);
			UnityWebRequest download1 = UnityWebRequest.GetAssetBundle(path1,SpriteABList[i].hash, 0);
			AsyncOperation ao1 = download1.Send();

			while (!ao1.isDone) 
			{
				yield return 0;
			}
			DownloadHandlerAssetBundle dhab1 = (DownloadHandlerAssetBundle)download1.downloadHandler;

			if(	dhab1 != null && dhab1.assetBundle != null)
			{
				AssetBundleRequest abr1 = dhab1.assetBundle.LoadAssetWithSubAssetsAsync(SpriteABList[i].path);
				while (!abr1.isDone) 
				{
					yield return 0;
				}
				Object[] os;
				
				os = abr1.allAssets;
				foreach (Object o in os) 
				{
					setObj(o,SpriteList);
				}

				dhab1.assetBundle.Unload(false);
			}
			i++;
		}

		// Called once, after every batch and every remaining bundle has been sorted.
		SpriteManager.Instance.SetSpriteAll (SpriteList);
		yield return 0;
		yield break;
	}

	IEnumerator LoadAvatarParts()
	{
		// This list is declared outside the loop, so each SetAvatarParts call below receives the
		// parts from every bundle loaded so far, not only from the current one.
		List<SpriteRenderer>AvatarPartsList = new List<SpriteRenderer>();
		int count = AvatarPartsABList.Count;
		for (int i = 0; i < count;i++) 
		{
			string path = Path.Combine (assetBundleURL, AvatarPartsABList[i].path);
			UnityWebRequest download = UnityWebRequest.GetAssetBundle(path,AvatarPartsABList[i].hash, 0);
			AsyncOperation ao = download.Send();
			
			while (!ao.isDone) 
			{
				yield return 0;
			}
			
			DownloadHandlerAssetBundle dhab = (DownloadHandlerAssetBundle)download.downloadHandler;

			if(	dhab != null && dhab.assetBundle != null)
			{
				// Loads every asset in the bundle rather than one named asset. Materials get the
				// same shader swap and registration as in setObj, and only GameObjects that carry
				// a SpriteRenderer are collected as parts.
				AssetBundleRequest abr = dhab.assetBundle.LoadAllAssetsAsync();
				
				while (!abr.isDone) 
				{
					yield return 0;
				}
				Object[] os;
				os = abr.allAssets;
				foreach (Object o in os) 
				{
					if (o is Material)
					{	
						Material m = o as Material;
						if(m.shader!=null)
						{
							Debugger.LogRed("material",o.name);

							m.shader = Shader.Find("Custom/WithMaskPremultiplied");
							ULMaterial.GetInstance().SetData(o.name,m);

						}
					}			
					if (o is GameObject) 
					{
						SpriteRenderer sr = (o as GameObject).GetComponent<SpriteRenderer>();
						if (sr != null) 
						{
							AvatarPartsList.Add(sr);
						}
					}
				}
                AvatarPartsManager.Instance.SetAvatarParts (AvatarPartsList);
				
				dhab.assetBundle.Unload(false);
				// After each avatar bundle, unreferenced assets are released and a garbage
				// collection is forced before the next bundle is downloaded.
				Resources.UnloadUnusedAssets ();
				System.GC.Collect ();
			}


		}

	}
}
