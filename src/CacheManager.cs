/*
 * MonoBehaviour singleton that owns every model manager and drives syncing them with a remote web
 * service. Awake creates the manager components once, on the same GameObject. StartUpdateCache
 * first loads the default and user caches and merges them; then, when online, it downloads server
 * data and diffs each manager's local cache against its server cache into pull and push buffers.
 * The pulls run in two passes, with deferred managers handled after recent shares. Update consumes
 * inspector trigger flags and periodically starts PushData on managers once the cache is loaded.
 * It also holds the active user, persisted to user.cache, and helpers that download files and
 * images and save and load PNGs.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System;


public class CacheManager : MonoBehaviour
{
#region members
	public const string dateTimeFormat = "MM/dd/yy hh:mm:ss.fff tt";
	public const string dateTimeReadableFormat = "MM/dd/yy h:mm:ss tt";
	/// <summary>
	/// Passed as the size reduction to ThumbnailCreator.CreateThumbnail when LoadImageToFile is
	/// given a thumbnail path.
	/// </summary>
	public const int kThumbnailSizeReduction = 2;
	/// <summary>
	/// Base address of the service; each endpoint constant below is appended to it.
	/// </summary>
	public const string kApiUrl = "https://placement-sync.example/v3WS/v3SyncWS.asmx";
	public const string kEndpointSendShare = "/SendShares";
    public const string kEndpointGetMainSync = "/GetMainSync";
    public const string kEndpointGetRecentShares = "/GetRecentShares";
    public const string kEndpointGetGallery = "/GetGallery";
    public const string kEndpointSendImageForGallery = "/SendImageForGallery";
    public const string kEndpointDeleteImage = "/DeleteImage";
    public const string kEndpointUpdateImage = "/UpdateImage";


    /// <summary>
    /// Filled in Init with a JSON content type and sent with every sync request.
    /// </summary>
    public Dictionary<string, string> headers;

	/// <summary>
	/// When set, UpdateLocalCache logs out and switches to the fixed test user instead of loading
	/// the saved one.
	/// </summary>
	[SerializeField]
	private bool useTestUser = false;
	/// <summary>
	/// Static, so a second CacheManager waking up does not add a second set of manager components.
	/// </summary>
	private static bool initialized = false;

	/// <summary>
	/// Static list whose order sets the order in which every loop here visits the managers.
	/// </summary>
	private static List<AModelManager> modelManagers = null;
	[SerializeField]
	private bool setDefaultUser = false;
	[SerializeField]
	private bool doLogoutUser = false;
	[SerializeField]
	private bool allowPushData = true;
	[SerializeField]
	private bool deleteCacheOnLogout = true;
	
	/// <summary>
	/// One-shot trigger for StartUpdateCache; Update consumes it only while the network is
	/// verified.
	/// </summary>
	[SerializeField]
	private bool startUpdateCache = false;
	/// <summary>
	/// Controls loading and merging of each manager's default cache in UpdateLocalCache.
	/// </summary>
	private bool loadDefaultCache = true;
	
	[SerializeField]
	private InternetCheck internetCheck = null; 
	
	/// <summary>
	/// Seconds between push rounds started from Update.
	/// </summary>
	public float pushBufferTimeBetweenPush = 10;
	public float pushBufferTimeAccrued;
	public bool cacheLoaded;
	/// <summary>
	/// Guards against a second StartUpdateCache running while one is in progress.
	/// </summary>
	private bool cacheLoading;

	/// <summary>
	/// Counts image loads between calls to Resources.UnloadUnusedAssets in LoadImageToFile.
	/// </summary>
	private int dumpCount;
	#endregion
	
	
	
	#region Singleton
	private static CacheManager instance;
	/// <summary>
	/// Falls back to a CacheManager found in the scene, then to an instance of the Resources
	/// prefab, then to a new GameObject, adding the component if it is missing. The found or
	/// created object is returned but not stored here; the static field is assigned only in Awake.
	/// </summary>
	public static CacheManager Instance
	{
		get
		{
			if(instance == null)
			{
				//try find in scene
				CacheManager cachemanager = UnityEngine.Object.FindObjectOfType(typeof(CacheManager)) as CacheManager;
				
				//try find in asset
				if(cachemanager == null)
				{
					GameObject prefab = Resources.Load("Prefabs/CacheManager") as GameObject;
					if(prefab != null)
					{
						prefab = GameObject.Instantiate(prefab);
					}
					
					//instantiate new default CacheManager gameObject in scene
					if(prefab == null)
					{
						Debug.LogWarning("Prefab in resources not found! Creating default GameObject.");
						prefab = new GameObject("CacheManager");
					}
					
					//add in missing component if there is one
					cachemanager = prefab.GetComponent<CacheManager>();
					if(cachemanager == null)
					{
						Debug.LogWarning("Adding missing CacheManager component to GameObject");
						cachemanager = prefab.AddComponent<CacheManager>();
					}
				}
				return cachemanager;
			}
			return instance;
		}
	}








	
	public static string GetBasePath()
	{
		// Every manager and user path is built by concatenating onto this path, which ends in a
		// slash.
		string path = Application.persistentDataPath + "/";
		return path;
	}

	
	/// <summary>
	/// Per-user folder named by the active user's email; LogoutUser deletes it recursively.
	/// </summary>
	public static string GetBaseUserPath()
	{
		//userSubFolder
		string path = GetBasePath() + activeUser.email + "/";
		return path;
	}
	
	/// <summary>
	/// These accessors read through the static instance, so they return the singleton's managers
	/// even when called on another CacheManager.
	/// </summary>
	public MatrixManager MatrixManager
	{ get { return instance.matrixManager; } }

	public BrandManager BrandManager
	{ get { return instance.brandManager; } }
	
	public SoapManager SoapManager
	{ get { return instance.soapManager; } }
	
	public SystemManager SystemManager
	{ get { return instance.systemManager; } }

	public ColorManager ColorManager
	{ get { return instance.colorManager; } }
	
	public PDFManager PDFManager
	{ get { return instance.pdfManager; } }
	
	public HomeTilesManager HomeTilesManager
	{ get { return instance.homeTilesManager; } }

	public ShareManager ShareManager
	{ get { return instance.shareManager; } }
	
	public PhotoManager PhotoManager
	{ get { return instance.photoManager; } }

	public LogoDecalManager LogoDecalManager
	{ get { return instance.logoDecalManager; } }

	public FAQManager FAQManager
	{ get { return instance.faqManager; } }
	#endregion
	
	private MatrixManager matrixManager;
	private BrandManager brandManager;
	private SoapManager soapManager;
	private SystemManager systemManager;
	private ColorManager colorManager;
	private PDFManager pdfManager;
	private HomeTilesManager homeTilesManager;
	private ShareManager shareManager;
	private PhotoManager photoManager;
	private LogoDecalManager logoDecalManager;
	private FAQManager faqManager;
	
	private static User activeUser = null;
	private static string kUserCacheFilename = "user.cache";
	
	/// <summary>
	/// Fixed user that UpdateLocalCache switches to when useTestUser is set.
	/// </summary>
	private static User testUser = new User("test","user", "test.user@mail.example", "1000001");
	
	void Init()
	{
		// Managers are added as components so they can run their own coroutines on this
		// GameObject.
		if( ! initialized)
		{
			matrixManager = gameObject.AddComponent<MatrixManager>();
			brandManager = gameObject.AddComponent<BrandManager>();
			soapManager = gameObject.AddComponent<SoapManager>();
			systemManager = gameObject.AddComponent<SystemManager>();
			colorManager = gameObject.AddComponent<ColorManager>();
         	pdfManager = gameObject.AddComponent<PDFManager>();
         	homeTilesManager = gameObject.AddComponent<HomeTilesManager>();
			shareManager = gameObject.AddComponent<ShareManager>();
			photoManager = gameObject.AddComponent<PhotoManager>();
			logoDecalManager = gameObject.AddComponent<LogoDecalManager>();
			faqManager = gameObject.AddComponent<FAQManager>();

			// shareManager and brandManager come last, so loads, diffs and pulls reach them after
			// the other managers.
			modelManagers = new List<AModelManager> { matrixManager, soapManager, systemManager, logoDecalManager, colorManager, pdfManager, photoManager, homeTilesManager, faqManager, shareManager, brandManager };
			
			headers = new Dictionary<string, string>();
			headers.Add("Content-Type", "application/json");
			
			// Starting the timer at the interval lets the first push round begin in the first
			// eligible Update.
			pushBufferTimeAccrued = pushBufferTimeBetweenPush; //push immediately once
			
			initialized = true;
		}
	}

	// Use this for initialization
	private void Awake () 
	{
		// The first CacheManager becomes the instance and survives scene loads; later ones destroy
		// their GameObject.
		if(instance == null)
		{
			instance = this;
			DontDestroyOnLoad(this.gameObject);
		}
		else
		{
			if(this != instance)
			{
				Destroy(this.gameObject);
			}
			
			DontDestroyOnLoad(this.gameObject);
		}
		Init();
	}

	// Use this for initialization
	private void Start () 
	{
		cacheLoaded = false;

		//test for generating ids
		Debug.Log (AssetManager.GenerateUniqueID ());
	}
	
	// Update is called once per frame
	private void Update () 
	{
		// All work below waits until the reachability check reports NetVerified; flags set while
		// offline stay pending.
		if(InternetReachabilityVerifier.Instance != null && InternetReachabilityVerifier.Instance.status == InternetReachabilityVerifier.Status.NetVerified)
		{
			if(startUpdateCache)
			{
				if(!cacheLoaded && !cacheLoading)
				{
					StartCoroutine(StartUpdateCache());
				}
				// Reset even when a load was already running or done, so each toggle requests at
				// most one load.
				startUpdateCache = false;
			}
	
			
			if(setDefaultUser)
			{
				SetDefaultUser();
				setDefaultUser = false;
			}
			
			
			if(doLogoutUser)
			{
				LogoutUser(true);
				doLogoutUser = false;	
			}
			
			// Example: with an interval of 10, once 10 seconds of frame time have accrued while
			// the cache is loaded, a round starts and the timer resets to 0.
			pushBufferTimeAccrued += Time.deltaTime;
			if(allowPushData && cacheLoaded && pushBufferTimeAccrued >= pushBufferTimeBetweenPush)
			{
				pushBufferTimeAccrued = 0;
				foreach(AModelManager man in modelManagers)
				{
					// Skipping managers that are still pushing keeps at most one PushData running
					// per manager.
					if(!man.IsPushingData)
					{
						StartCoroutine(man.PushData());
					}
				}
			}
		}
	}
	
	public IEnumerator StartUpdateCache()
	{
		// Does nothing if a load is done or running. When neither verified nor pending, the cache
		// is marked loaded with local data only; otherwise UpdateCache clears the flags when it
		// finishes.
		if(!cacheLoaded && !cacheLoading)
		{
			cacheLoading = true;
			yield return StartCoroutine(UpdateLocalCache());

			if(InternetReachabilityVerifier.Instance.status == InternetReachabilityVerifier.Status.NetVerified || InternetReachabilityVerifier.Instance.status == InternetReachabilityVerifier.Status.PendingVerification)
				yield return StartCoroutine(UpdateCache());
			else
			{
				Debug.LogWarning("No Internet Connection, continuing with cached data");
				cacheLoaded = true;
				cacheLoading = false;
			}
		}
		
		yield break;
	}
	
	private IEnumerator UpdateLocalCache()
	{
		// The user is set first, because the user caches loaded below live in the user's folder.
		if(useTestUser)
		{
			LogoutUser();
			SetActiveUser(testUser);
		}
		else
		{
			GetActiveUser();
		}
			
		
		//LOAD DEFAULT CACHE
		if(loadDefaultCache)
		{
			foreach(var man in modelManagers)
			{
				man.LoadDefaultCache();
			}
		}
		
		//LOAD USER CACHE
		foreach(var man in modelManagers)
		{
			man.LoadLocalCache();
		}
		
		//NOW MERGE DEFAULT CACHE INTO USER CACHE
		//also updates the photos model from the cache file that has any pending photos
		//pull buffer also INITs the models
		if(loadDefaultCache)
		{
			foreach(var man in modelManagers)
			{
				// With push disabled, this diff only fills pull buffers from what serverCache
				// holds at this point, plus the photo delete filtering; the local-cache pass that
				// cleans or pushes entries is skipped.
				DiffCaches(man, true); //disable Push Buffer
			}
		
			//clear server cache AFTER diff since it is used in diff
			foreach(var man in modelManagers)
			{
				// Leaves the server caches empty for the later downloads; GetGallery and
				// GetRecentShares log an error if they are not.
				if(man.serverCache != null)
					man.serverCache.Clear();
			}

			
			//FINALLY INIT CACHE DATA TO MODELS FROM MERGED PULLBUFFER
			foreach(var man in modelManagers)
			{
				man.CachePullBufferNoDownload();
			}
		}
		
		yield break;
	}

	
	/// <summary>
	/// The first pass diffs and pulls every non-deferred manager after the main sync and gallery
	/// downloads. The second pass handles the deferred managers, such as BrandManager, after recent
	/// shares arrive. Each PullData is awaited, so managers pull one after another.
	/// </summary>
	private IEnumerator UpdateCache()
	{
		//GET FIRST CACHE FROM SERVER (not recentshares)
		yield return StartCoroutine(DownloadCache());
			
		//DIFF BUT DONT INIT THE PULL BUFFER!!!
		foreach(var man in modelManagers)
		{
			if(!man.deferProcessingSpecialCase)
				DiffCaches(man);
		}
		
		foreach(var man in modelManagers)
		{
			if(!man.deferProcessingSpecialCase)
			{
				yield return StartCoroutine(man.PullData());
			}
		}
		
		//now before we can process recentshares we need to download them
		yield return StartCoroutine(DownloadRecentShares());
		
		//now we have recent shares in pull buffers but we havent initialized models yet!!!
		
		foreach(var man in modelManagers)
		{
			if(man.deferProcessingSpecialCase)
				DiffCaches(man);
		}
		
		foreach(var man in modelManagers)
		{
			if(man.deferProcessingSpecialCase)
			{
				yield return StartCoroutine(man.PullData());
			}
		}
		
		Debug.Log("Caching Finished!");
		cacheLoaded = true;
		cacheLoading = false;
	}
	
	private IEnumerator DownloadCache()
	{
		
		// The same UTF-8 body, built from the user's data header, is posted to both endpoints; the
		// gallery request starts only after the main sync completes.
		string dataString = activeUser.GetUserDataHeader();
		byte[] postData = System.Text.Encoding.UTF8.GetBytes(dataString);
		
		yield return StartCoroutine(GetMainSync(postData, headers)); 
		yield return StartCoroutine(GetGallery(postData, headers));
	}

	private IEnumerator DownloadRecentShares()
	{
		
		string dataString = activeUser.GetUserDataHeader();
		byte[] postData = System.Text.Encoding.UTF8.GetBytes(dataString);
		

		
		yield return StartCoroutine(GetRecentShares(postData, headers));
		
	}
	
	/// <summary>
	/// On a request error it logs and stops, leaving every server cache untouched. Otherwise each
	/// manager whose backend method is "GetMainSync" gets its own field of "d"; for example,
	/// BrandManager would receive d["Brands"].
	/// </summary>
	private IEnumerator  GetMainSync(byte[] postData, Dictionary <string,string> headers) { //process array of objects
		WWW www = new WWW(kApiUrl + kEndpointGetMainSync, postData, headers);
		yield return www;
		
		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.LogError(" GetMainSync() Failed! ");
			Debug.LogError(" Error: " + www.error);
			yield break;
		}
		
		string response = System.Text.Encoding.UTF8.GetString(www.bytes);
		JSONObject json = new JSONObject(response);
		JSONObject d = json.GetField("d");
		foreach(var model in modelManagers)
		{
			if(model.GetBackendMethodName() != "GetMainSync")
				continue;
			
			JSONObject modelEntries = d.GetField(model.GetModelField());
			model.InitServerCache(modelEntries);
		}
	}
	private IEnumerator  GetGallery(byte[] postData, Dictionary <string,string> headers) { //process array of objects
		WWW www = new WWW(kApiUrl + kEndpointGetGallery, postData, headers);
		yield return www;
		
		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.LogError(" GetGallery() Failed! ");
			Debug.LogError(" Error: " + www.error);
			yield break;
		}
		
		string response = System.Text.Encoding.UTF8.GetString(www.bytes);
		JSONObject json = new JSONObject(response);
		JSONObject d = json.GetField("d");
		
		// The type test is false when the list is null, so a response without an array changes
		// nothing.
		if (d.list is List<JSONObject>) {
			if (CacheManager.Instance.PhotoManager.serverCache != null && CacheManager.Instance.PhotoManager.serverCache.Count > 0) {
				Debug.LogError("server cache not cleared before GetGallery!");
			}
			CacheManager.Instance.PhotoManager.InitServerCache (d);
		}

		
	}
	private IEnumerator  GetRecentShares(byte[] postData, Dictionary <string,string> headers) { //process array of objects

		

	
		WWW www = new WWW(kApiUrl + kEndpointGetRecentShares, postData, headers);
		yield return www;
		
		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.LogError(" GetRecentShares() Failed! ");
			Debug.LogError(" Error: " + www.error);
			yield break;
		}

		string response = System.Text.Encoding.UTF8.GetString(www.bytes);
		JSONObject json = new JSONObject(response);
		JSONObject d = json.GetField("d");

		// Same handling as GetGallery, but the array goes to ShareManager.
		if (d.list is List<JSONObject>) {
			if (CacheManager.Instance.ShareManager.serverCache != null && CacheManager.Instance.ShareManager.serverCache.Count > 0) {
				Debug.LogError("server cache not cleared before GetRecentShares!");
			}
			CacheManager.Instance.ShareManager.InitServerCache(d);
		}
		
		yield break;
	}


	
	/// <summary>
	/// Each server entry is pulled when the local cache or the local entry is missing. When either
	/// side lacks a timestamp, it is pulled unless the server marks it DefaultEntry. BrandManager
	/// entries with both timestamps are always pulled. Otherwise the parsed timestamps decide:
	/// local later pushes (unless disabled or ShareManager), server later pulls, equal does
	/// nothing, and unparsable only logs. Local entries absent from the server are cleaned if
	/// already sent and not default, or pushed if never sent.
	/// </summary>
	void DiffCaches(AModelManager manager, bool disablePush = false)
	{
		JSONObject localCache = manager.cache;
		JSONObject serverCache = manager.serverCache;
		string primaryKey	= manager.GetKey();
		
		//should return pullbuffer list of entries that need to be added or need to be updated from the server cache based on timestamp
		if(serverCache != null && serverCache.list != null)
		{
			//check for need to pull
			foreach(JSONObject serverEntry in serverCache.list)
			{
				string key = manager.GetIDValue(serverEntry);
				
				//local cache doesnt exist so just pull the whole thing
				if(localCache == null)
				{
					manager.pullBuffer.AddField(key, serverEntry);
					continue;
				}
				
				//see if the model exists in localCache
				JSONObject localEntry = localCache.GetField(key);
				
				//model doesnt exist locally, pull it down
				if(localEntry == null)
				{
					manager.pullBuffer.AddField(key, serverEntry);
					continue;
				}
				//check if localentry has modified timestamp
				else if(localEntry.GetField(manager.GetTimestampFieldname()) == null || serverEntry.GetField(manager.GetTimestampFieldname()) == null)
				{
					//localentry or server entry doesnt have timestamp
					if(serverEntry.GetField("DefaultEntry") == null || serverEntry.GetField("DefaultEntry").b == false)
					{
						manager.pullBuffer.AddField(key, serverEntry);
					}
					continue;
				}

				// Reached only when both timestamps exist, so those brand entries are pulled on
				// every sync regardless of time.
				if(manager.GetType() == typeof(BrandManager))
				{
					//for branding, dont timestamp check, just always pull, since nothing will be modified
					manager.pullBuffer.AddField(key, serverEntry);
					continue;
				}
				
				DateTime localModified;
				DateTime serverModified;
				if(!DateTime.TryParse(localEntry.GetField(manager.GetTimestampFieldname()).str, out localModified) ||
				   !DateTime.TryParse(serverEntry.GetField(manager.GetTimestampFieldname()).str, out serverModified))
				{
					Debug.LogWarning("Entry does not contain valid " + manager.GetTimestampFieldname() + " field:" + manager.GetModelField() + " " + localEntry + " " + serverEntry);
				}
				else
				{
					//compare the timestamp
					if(localModified > serverModified) //server is behind, push it up
					{
						if(!disablePush && manager.GetType() != this.ShareManager.GetType())
							manager.pushBuffer.AddField(key, localEntry);
					}
					else if(localModified < serverModified) //local is behind, pull down the new
					{
						manager.pullBuffer.AddField(key, serverEntry);
					}
				}
				//else they are the same do nothing
			}
		}

		//now check for push
		//check the localcache, also can be optimized
		if(localCache.list != null && !disablePush) 
		{
			foreach(JSONObject localEntry in localCache.list)
			{
				// Local keys come straight from the primary key field, while server keys come from
				// GetIDValue.
				string key = localEntry.GetField(primaryKey).ToStringPlain();
				
				JSONObject serverEntry = null;
				if(serverCache != null)
					serverEntry = serverCache.GetField(key);
				
				if(serverCache == null || serverEntry == null)
				{
					//throw away the local version if its an old refrence
					if(JSONObject.TryGetFieldBool(localEntry, "SentToServer") && !JSONObject.TryGetFieldBool(localEntry, "DefaultEntry"))
					{ //remove from cache file and remove from the model manager list
						
						//this needs to work for all managers
						if(manager.GetType() != this.ShareManager.GetType())
						{
							// For BrandManager and ColorManager, Clean only drops the in-memory
							// model.
							manager.Clean(localEntry);
							
							Debug.Log("Disabling old refrence: " + localEntry);
						}
					}
					else if(!JSONObject.TryGetFieldBool(localEntry, "SentToServer") && manager.GetType() != this.ShareManager.GetType())
					{
						manager.pushBuffer.AddField(key, localEntry);
					}
				}
				//else they exist in both caches and are in sync
			}
		}
		
		
		//special handling for gallery deletion
		if(manager == this.PhotoManager)
		{
			// Photos queued for deletion but not yet sent are taken out of the pull buffer, so the
			// pull does not restore them.
			if(this.PhotoManager.deleteBuffer != null && this.PhotoManager.deleteBuffer.list != null)
			{
				foreach(JSONObject deletePhoto in this.PhotoManager.deleteBuffer.list)
				{
					string uniquePhotoID = string.Empty;
					if(JSONObject.TryGetFieldString(deletePhoto, "UniquePhotoID", out uniquePhotoID))
					{
						//if it exists in the pulllist, remove it.
						if(this.PhotoManager.pullBuffer.TryRemoveElementContaining("UniquePhotoID", uniquePhotoID))
						{
							Debug.LogWarning("Removing photo from pullBuffer. It exists in the deleteBuffer which has not been sent to server yet. deletePhoto: " + deletePhoto);
						}
					}
				}
			}
		}

		// Matched by the manager name string; the brand cache is written after every diff.
		if(manager.GetManagerName() == "Brand Manager")
		{
			manager.SaveCache();
		}
	}
	
	
	/// <summary>
	/// Builds a new texture of the same size from the source's pixels; Apply uploads them before
	/// the copy is returned.
	/// </summary>
	public Texture2D CopyTexture(Texture2D sourceTex)
	{
		Color32[] pix = sourceTex.GetPixels32();
		Texture2D nTex = new Texture2D(sourceTex.width, sourceTex.height);
		nTex.SetPixels32(pix);
		nTex.Apply();
		return nTex;
	}
	
	/// <summary>
	/// Only spaces are escaped. The file is written only when there is no error and at least one
	/// byte arrived, so an empty successful download writes nothing and logs nothing.
	/// </summary>
	public IEnumerator LoadFileToFile(string url, string filepath)
	{
		url = url.Replace(" ", "%20");
		WWW www = new WWW(url);
		yield return www;
		if(string.IsNullOrEmpty(www.error) && www.bytesDownloaded > 0)
		{
			if(!Directory.Exists(Path.GetDirectoryName(filepath)))
			{
				Directory.CreateDirectory(Path.GetDirectoryName(filepath));
			}
			FileStream writer = File.Create(filepath);
			writer.Write(www.bytes, 0, www.bytes.Length);
			writer.Close();
		}else if(!string.IsNullOrEmpty(www.error))
		{
			Debug.LogError("LoadFile error: " + www.error);
		}
	}
	
	public IEnumerator LoadImageToFile(string url, string filepath)
	{
		// Same download without a thumbnail.
		yield return StartCoroutine(LoadImageToFile(url, filepath, null));
	}


	public IEnumerator LoadImageToFile(string url, string filepath, string thumbnailPath)
	{ //this is now memory bloated when loading high resolution images
		url = url.Replace(" ", "%20");
		Debug.Log("Loading File at: " + url);
		if(url.Contains("635779027660092060_0_8FA86F5A-69E3-4B2B-B52B-21536ACCFDB2"))
			yield break;
		WWW www = new WWW(url);
		yield return www;
		if(string.IsNullOrEmpty(www.error) && www.texture != null)
		{
			//memory bloat on ios
			Texture2D intermediateTex = new Texture2D(www.texture.width, www.texture.height);

			// The image is copied into a separate texture, so the request can be disposed before
			// saving.
			www.LoadImageIntoTexture(intermediateTex);
			www.Dispose();
			www = null;

			// Trace: calls 1 to 6 raise the count from 0 to 6; call 7 sees 6, unloads unused
			// assets and resets to 0, so unloading happens on every seventh successful image.
			if(dumpCount <= 5)
			{
				dumpCount++;
			}
			else
			{
				Resources.UnloadUnusedAssets();
				dumpCount = 0;
			}
			// The full image is saved first, and the thumbnail is made from a copy of it.
			SavePNG(intermediateTex, filepath);
			if(thumbnailPath != null)
			{
				Texture2D thumbTex = CopyTexture(intermediateTex);
				ThumbnailCreator.CreateThumbnail(thumbTex, kThumbnailSizeReduction);
				SavePNG(thumbTex, thumbnailPath);
			}
		}else if(!string.IsNullOrEmpty(www.error))
		{
			Debug.LogError("LoadImage error: " + www.error);
		}
	}
	
	
	public void SavePNG(Texture2D texture, string filepath)
	{
		// Creates a missing directory; File.Create overwrites any existing file.
		if(!Directory.Exists(Path.GetDirectoryName(filepath)))
		{
			Directory.CreateDirectory(Path.GetDirectoryName(filepath));
		}
		FileStream writer = File.Create(filepath);
		byte[] st = texture.EncodeToPNG();
		writer.Write(st, 0, st.Length);
		writer.Close();
	}
	
	public Texture2D LoadPNG(string filePath) 
	{
		// Starts as 2x2 RGBA32 without mipmaps; LoadImage resizes it to the file's image, and if
		// the file cannot be read the 2x2 texture is returned instead of null.
		Texture2D tex = new Texture2D(2, 2, TextureFormat.RGBA32, false);
		
		byte[] fileData = LoadLocalFileSynchroBytes(filePath);
		if (fileData != null)
		{
			tex.LoadImage(fileData);
		}
		else
		{
			Debug.Log("IMAGE FAILED: " + filePath);
		}
		
		return tex;
	}
	
	
	
	WWW LoadLocalFileSynchro(string filePath){
		
		string path = filePath;
		
		if(filePath.Contains("://") == false)
			path = "file:///" + filePath;
		

		
		WWW loader = new WWW(path);
		while(!loader.isDone && string.IsNullOrEmpty(loader.error))
		{
			Debug.Log("Loading....");
		}
		
		if(!string.IsNullOrEmpty(loader.error))
		{
			Debug.LogError("Could not load file: " + path);
			Debug.LogError(loader.error);
		}
		return loader;
		
	}
	
	
	
	byte[] LoadLocalFileSynchroBytes(string filePath)
	{
		return LoadLocalFileBytesSync(filePath);
	}

	byte[] LoadLocalFileBytesSync(string filePath)
	{
		// Paths containing "#" return null without any request.
		if(filePath.Contains("#")) //not a valid file
		{
			return null; //OVERVIEW IMAGE NOT FOUND ON APK!!!
		}

		if(!filePath.Contains("jar"))
		{
			filePath = "file://" + filePath;
		}
		WWW www = new WWW(filePath);
		bool done;
		bool hasErro;
		// Polls the request on the calling thread until it finishes without error, which returns
		// the bytes, or reports an error, which returns null.
		while (true) 
		{
			done = www.isDone;
			hasErro = !string.IsNullOrEmpty(www.error);
			
			if(done && !hasErro)
			{
				Debug.Log("Success: " + filePath);
				return www.bytes;
			}
			
			if(hasErro)
			{
				Debug.Log("Cache To Bytes Error: " + www.error);
				return null;
			}
		}
	}

	private void LoadActiveUser()
	{
		string CACHE_FILE = GetBasePath() + kUserCacheFilename;
		// A missing file, an empty file or an invalid stored user all end with the default user
		// set.
		if(File.Exists(CACHE_FILE))
		{
			StreamReader reader = new StreamReader(CACHE_FILE);
			string s = reader.ReadToEnd();
			reader.Close();
			
			JSONObject load = null;

			if(!string.IsNullOrEmpty(s))
			{
				load = new JSONObject(s);
				SetActiveUser(new User(load));
			}
			else
			{
				SetDefaultUser();
			}

			if(activeUser == null || !activeUser.IsValidUser())
			{
				Debug.LogError("Invalid user logged in, setting to default user.");
				SetDefaultUser();
			}
		}
		else
		{
			SetDefaultUser();
		}
		
	}
	
	
	private void SaveActiveUser()
	{
		// Only valid users are written; the file is overwritten each time.
		if(activeUser != null && activeUser.IsValidUser())
		{
			JSONObject jsonUser = activeUser.ToJSON();
			if(jsonUser != null)
			{
				string toCache = jsonUser.ToString();
				
				string CACHE_FILE = GetBasePath() + kUserCacheFilename;
				StreamWriter bw = File.CreateText(CACHE_FILE);
				bw.WriteLine(toCache);
				bw.Close();
			}
		}
	}
	
	public User GetActiveUser()
	{		
		// Reloads from disk whenever no user is set or the default user is active. If none is set
		// even then, it returns a new User that is not stored.
		if(activeUser == null || activeUser.IsDefaultUser())
		{
			LoadActiveUser();
			
			if(activeUser == null)
			{
				return new User();
			}
			
			return activeUser;
		}
		
		return activeUser;
	}

	
	public void SetDefaultUser()
	{
		SetActiveUser(new User());
	}
	
	public void SetActiveUser(User active)
	{
		// Switching users after the cache has loaded only logs a warning; the switch still goes
		// ahead.
		if(cacheLoaded)
		{
			if(!activeUser.IsDefaultUser() || !active.IsDefaultUser()) //dont want to switch from user to user without logging out first
			{
				Debug.LogWarning("User must be logged out before switching users");
			}
		}
		
		// An invalid user leaves the current active user and the saved file unchanged.
		if(active.IsValidUser())
		{
			activeUser = active;
			SaveActiveUser();
			Debug.Log("Active user saved: " + active.email);
		}		
	}	
	
	public void LogoutUser(bool deleteUserCache = true)
	{
		// Every manager's caches and models are cleared before the loaded flag drops, so the next
		// StartUpdateCache rebuilds them.
		foreach(AModelManager man in modelManagers)
		{
			man.ResetCaches();
			man.ClearModels();
		}
		cacheLoaded = false;
		
		// The user folder is deleted only when both flags allow it and the current user is not the
		// default one.
		if(deleteUserCache && deleteCacheOnLogout && !GetActiveUser().IsDefaultUser())
		{
			Directory.Delete(GetBaseUserPath(), true);
		}
		
		//initialize the default cache again
		Debug.Log("User Logged out: " + (activeUser == null ? "null user" : activeUser.email ));
		SetDefaultUser(); //set active user to the default test user
	}
}
