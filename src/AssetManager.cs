using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;
using System.Linq;

public class AssetManager : MonoBehaviour {
	private StaticDefaultPDFManager staticDefaultPDFManager;

	private static AssetManager instance;
	private AssetManager() {}

    [SerializeField]
    private int hardcodeLastBrandIDAlwaysAvailable = 2; // all brands with brandID less than or equal to this number (ex. 1, 2) should always be available no matter what

    [SerializeField]
    private int hardcodeLastPdfIDAlwaysAvailable = 7; // all pdfs with pdfIDs less than or equal to this number (ex: 1-7) should always be available no matter what

    private static bool initialized = false;
	public StaticDefaultPDFManager StaticDefaultPDFManager {
		get {
			return staticDefaultPDFManager;
		}
	}
	
	public static AssetManager Instance {
		get {
			if (instance == null) {
				//First we try to find it
				var tempInstance = FindObjectOfType<AssetManager>();
				
				// If we can't find it, then load the prefab
				if (tempInstance == null) {
					UnityEngine.Object prefab = Resources.Load("Prefabs/AssetManager");
					
					GameObject tempInstanceGO = null;
					
					if (prefab != null) 
						tempInstanceGO = Instantiate (prefab) as GameObject; 
					
					
					// If things are really screwed up, and the prefab is missing, we'll create a new GameObject
					// and add the singleton script. This shouldn't happen.
					if (tempInstanceGO == null) {
						Debug.LogWarning("Prefab in resources not found! Creating default GameObject.");
						tempInstanceGO = new GameObject("AssetManager");
					} 
					
					tempInstance = tempInstanceGO.GetComponent<AssetManager>();
					
					// Make sure it worked.
					// If it is still missing, we'll just add it manually here.
					if (tempInstance == null) {
						Debug.LogWarning("Adding missing CacheManager component to GameObject");
						tempInstance = tempInstanceGO.AddComponent<AssetManager>();
					}
				}
				
				return tempInstance;
			}
			
			return instance;
		}
	}

	private void Awake() {
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad (gameObject);
		} 
		else {
			if (this != instance)
				Destroy (gameObject);

			DontDestroyOnLoad (gameObject);
		}
		
		Init();
	}
	
	private void Init() {
		if(!initialized) {
			staticDefaultPDFManager = gameObject.GetComponent<StaticDefaultPDFManager>();
		
			initialized = true;
		}
	}

	#region Util
    public static string GenerateUniqueID() {
        // ex. 635387722330099654_20_4b70ecd68ce15ce18f54dc0ecd08ebfa...
        // which is the creation DateTime.Now.Ticks plus "_" , an increased int ID forautomatic sequencing per ticks sequence, and "_",  plus the genuinely unique to the device SystemInfo.deviceUniqueIdentifier.

        // we combine the creation DateTime ticks with the SystemInfo.deviceUniqueIdentifier.
        return DateTime.Now.Ticks.ToString() + "_" + Convert.ToString(0) + "_" + SystemInfo.deviceUniqueIdentifier;
    }

    public static string ModifyUniqueIDSequence(string uniqueID, int sequence) {
        string[] tokens = uniqueID.Split('_');
        return tokens[0] + "_" + sequence + "_" + tokens[2];
    }

    public static string IncrementUniqueIDSequence(string uniqueID) {
        string[] tokens = uniqueID.Split('_');
        return tokens[0] + "_" + (int.Parse(tokens[1]) + 1) + "_" + tokens[2];
    }

    public static DateTime GetCreationDate(string uniqueID) {
        DateTime retDateTime = new DateTime(1753, 1, 1);

        if (!string.IsNullOrEmpty(uniqueID)) {
            string[] tokens = uniqueID.Split('_');
            if (tokens.Length >= 1) {
                long ticks = 0;
                if(long.TryParse(tokens[0], out ticks))
                    retDateTime = new DateTime(ticks);
                else
                    Debug.LogWarning("Could not get date from uniqueID: " + uniqueID);
            }
        }
        return retDateTime;
    }
	#endregion

    #region Matrix Getters
    /// <summary>
    /// Retrieves full Matrix List from CacheManager
    /// </summary>
    public ReadOnlyCollection<MatrixModel> GetMatrix() {
        if (CacheManager.Instance.cacheLoaded) {
            return CacheManager.Instance.MatrixManager.Matrix;
        } else {
            return new List<MatrixModel>().AsReadOnly();
        }
    }


    #endregion

    #region Brand Getters
    /// <summary>
    /// Retrieves filtered Brands List from CacheManager (recieving region on CacheManager's selected User)
    /// </summary>
    public ReadOnlyCollection<BrandModel> GetBrandList() {
        if (CacheManager.Instance.cacheLoaded) {
            List<BrandModel> brands = new List<BrandModel>(CacheManager.Instance.BrandManager.Brands);
            var selectedUser = CacheManager.Instance.GetActiveUser();

            // if user can select brand, we can limit shown Brands to only a selected name match (selectedUser.selectedBrand)
            if (selectedUser != null && selectedUser.CanSelectBrand() && !string.IsNullOrEmpty(selectedUser.selectedBrand) && selectedUser.selectedBrand != "All Brands") {
                for (int i = brands.Count - 1; i >= 0; i--) { // remove any brands not within our selected Brand name, or brands in the hardcodedAlwaysAvailible list (i.e: default brands that are not customizable)
                    var brand = brands[i];
                    if (brand.name != selectedUser.selectedBrand && brand.brandID > hardcodeLastBrandIDAlwaysAvailable)
                        brands.RemoveAt(i);
                }
            }

            // region filtering
            for (int i = brands.Count - 1; i >= 0; i--) { // remove any brands not within our selected Region... USE GLOBAL to go full blown to see all brands
                var brand = brands[i];
                if(selectedUser != null && !string.IsNullOrEmpty(selectedUser.selectedRegion) && selectedUser.selectedRegion != "Global" && brand.region != "Global" && brand.region != selectedUser.selectedRegion )
                    brands.RemoveAt(i);
            }

            return brands.AsReadOnly(); //pass back ReadOnly collection
        } else {
            return new List<BrandModel>().AsReadOnly();
        }
    }
    #endregion

    #region System Getters
    /// <summary>
    /// Retrieves filtered Systems List (from the user's selected Brand) from CacheManager (receiving region on CacheManager's selected User)
    /// </summary>
    public ReadOnlyCollection<SystemModel> GetSystemList(int brandID) {
        if (CacheManager.Instance.cacheLoaded) {
            List<SystemModel> systems = new List<SystemModel>();

            // Get brand by ID, and return all Drink systems for selected brand
            foreach (BrandModel bm in CacheManager.Instance.BrandManager.Brands) {
                if ( bm.brandID == brandID ) {
                    foreach ( int sysID in bm.systemIDs ) {
                        if ( !systems.Contains( CacheManager.Instance.SystemManager.GetSystem(sysID) ) ) {
                            systems.Add( CacheManager.Instance.SystemManager.GetSystem(sysID) );
                        }
                    }
                }
            }
            return systems.AsReadOnly(); //pass back ReadOnly collection

        } else {
            return new List<SystemModel>().AsReadOnly();
        }
    }
    #endregion

    #region Color Getters
    /// <summary>
    /// Retrieves filtered Color List (from the user's selected Brand) from CacheManager (receiving region on CacheManager's selected User)
    /// </summary>
    public ReadOnlyCollection<ColorModel> GetColorList(int brandID) {
        if (CacheManager.Instance.cacheLoaded) {
            List<ColorModel> colors = new List<ColorModel>();
            BrandModel selectedBrand = null;

            // Get brand by ID, and return all Colors for selected brand
            foreach (BrandModel bm in CacheManager.Instance.BrandManager.Brands) {
                if (bm.brandID == brandID) {
                    selectedBrand = bm;
                }
            }

            if (selectedBrand != null) {
                foreach (int colID in selectedBrand.colorIDs) {
                    var col = CacheManager.Instance.ColorManager.GetColor(colID);

                    // error checking
                    if (col == null) {
                        Debug.LogError("Brand references color that does not exist! ColorID: " + colID);
                        continue;
                    }

                    // pull original to check against
                    ColorModel origCol = CacheManager.Instance.ColorManager.GetColor(col.originalColorID);

                    // validation
                    if (col != null && origCol != null) {
                        // Brand ColorIDs can override the original color properties (for name, material, logoDecal etc) it's leveraging, if the brands color module ID already exists in the brand.colorIDs list, skip it, we've got a duplicate!
                        if (colors.Contains(col)) {
                            Debug.LogWarning("ColorID " + col.colorID + " already exists in brandID " + selectedBrand.brandID + " list. Duplicate colorID: " + col.colorID + " not added.");
                        } else if (col != origCol) { // this is an override color, let's make sure we want to add it.
                                                     // iterate over our colors to see if we have another colorID that has the same originalColorID as this override... if so, don't add this override (and send warning), keep the original override color already in the brands colorID list.
                            if (colors.Contains(origCol)) {
                                Debug.LogWarning("standard colorID: " + origCol.colorID + " is in BrandID " + selectedBrand.brandID + " list but overridden by colorID: " + col.colorID + ". Standard colorID: " + origCol.colorID + " removed from filtered list.");
                                colors.Remove(origCol);
                            }

                            bool isOverridenAlready = false;
                            foreach (ColorModel iCol in colors) {
                                if (iCol.originalColorID == col.originalColorID) {
                                    Debug.LogWarning("colorID: " + col.colorID + " is in BrandID " + selectedBrand.brandID + " list and overrides originalColorID " + col.originalColorID + " but that color is already overridden by colorID: " + iCol.colorID + ". New Override not added.");
                                    isOverridenAlready = true;
                                    break;
                                }
                            }

                            if (!isOverridenAlready)
                                colors.Add(col);
                        } else if (col == origCol) { // this is a non overriding original color, let's make sure we want to add it..
                                                        // let's make sure we may have already added this originalColor from an override colorID, if so, don't add this original color (and send warning), keep the override color already in the brands colorID list.
                            bool isOverridenAlready = false;
                            foreach (ColorModel iCol in colors) {
                                if (iCol.originalColorID == col.colorID) {
                                    Debug.LogWarning("standard colorID: " + col.colorID + " is in BrandID " + selectedBrand.brandID + " list but already overridden by colorID: " + iCol.colorID + ". Standard colorID: " + col.colorID + " not added.");
                                    isOverridenAlready = true;
                                    break;
                                }
                            }

                            if (!isOverridenAlready)
                                colors.Add(col);
                        } else { // add Color
                            colors.Add(col);
                        }
                    }
                }
            }

            return colors.AsReadOnly(); //pass back ReadOnly collection

        } else {
            return new List<ColorModel>().AsReadOnly();
        }
    }
    #endregion

    #region Soap Getters
    /// <summary>
    /// Retrieves filtered Soap List (from the user's selected Brand) from CacheManager (receiving region on CacheManager's selected User)
    /// </summary>
    public ReadOnlyCollection<SoapModel> GetSoapList(int brandID) {
        if (CacheManager.Instance.cacheLoaded) {
            List<SoapModel> soaps = new List<SoapModel>();

            // Get brand by ID, and return all soaps for selected brand
            foreach (BrandModel bm in CacheManager.Instance.BrandManager.Brands) {
                if (bm.brandID == brandID) {
                    foreach (int soapID in bm.soapIDs) {
                        if (!soaps.Contains(CacheManager.Instance.SoapManager.GetSoap(soapID))) {
                            soaps.Add(CacheManager.Instance.SoapManager.GetSoap(soapID));
                        }
                    }
                }
            }

            return soaps.AsReadOnly(); //pass back ReadOnly collection

        } else {
            return new List<SoapModel>().AsReadOnly();
        }
    }
    #endregion

    #region PDF Getters
    /// <summary>
    /// Returns a Filtered PDF list based on currently selected Brand & Region OR StaticDefaultBrand pdfIDs
    /// </summary>
    public ReadOnlyCollection<PDFModel> GetPDFList() {
        if (CacheManager.Instance.cacheLoaded) {

            User user = CacheManager.Instance.GetActiveUser();
            List<PDFModel> pdfList = new List<PDFModel>();

            // filter by region first
            foreach (PDFModel pm in CacheManager.Instance.PDFManager.Pdfs) {
                // Add matches (including global regions) or global pdfs to the list
                if (string.IsNullOrEmpty(user.selectedRegion) || user.selectedRegion == "Global" || pm.region == "Global" || pm.region == user.selectedRegion)
                    pdfList.Add(pm);
            }

            BrandModel brand = CacheManager.Instance.BrandManager.GetBrand(user.selectedBrand);

            // if we should force "No Custom Brands", then remove any PDFs that are not in the static list (hardcodedAlwaysAvailable)
            if (user.selectedBrand == "No Custom Brands") {
                for (int i = pdfList.Count - 1; i >= 0; i--) { // remove any PDFs that are not in the static list
                    if (pdfList[i] != null && !pdfList[i].fromDefaultCache && pdfList[i].pdfID > hardcodeLastPdfIDAlwaysAvailable) {
                        pdfList.RemoveAt(i);
                    }
                }
            }


            // only show reports that are part of the selected Brand's custom list, always show hardcoded PDFs (ex. Store Information, General Care And History instruction sheets)
            if (brand != null) {
                for (int i = pdfList.Count - 1; i >= 0; i--) { // remove any PDFs that are not in the static list, or the list of custom PDF items for this Brand
                    if (pdfList[i] != null && !pdfList[i].fromDefaultCache && pdfList[i].pdfID > hardcodeLastPdfIDAlwaysAvailable && !brand.customPdfIDs.Contains(pdfList[i].pdfID)) {
                        pdfList.RemoveAt(i);
                    }
                }
            }

            return pdfList.AsReadOnly(); //pass back ReadOnly collection
        } else {
            return new List<PDFModel>().AsReadOnly();
        }
    }
    #endregion
    
    #region Share Getters
    /// <summary>
    /// Retrieves full Share List from CacheManager
    /// </summary>
    public ReadOnlyCollection<ShareModel> GetShareList() {
        if (CacheManager.Instance.cacheLoaded) {
            List<ShareModel> shareList = new List<ShareModel>();

            foreach (ShareModel sm in CacheManager.Instance.ShareManager.RecentShares) {
                if (sm.VerifyShareModel(true)) {
                    shareList.Add(sm);
                }
            }

            return shareList.AsReadOnly(); //pass back ReadOnly collection
        } else {
            return new List<ShareModel>().AsReadOnly();
        }
    }
    #endregion

    #region Photo Getters
    /// <summary>
    /// Retrieves full Photo List from CacheManager
    /// </summary>
    public ReadOnlyCollection<PhotoModel> GetPhotoList() {
        if (CacheManager.Instance.cacheLoaded) {
            return CacheManager.Instance.PhotoManager.Photos;
        } else {
            return new List<PhotoModel>().AsReadOnly();
        }
    }
    #endregion

    #region Home Tile Getters
    public ReadOnlyCollection<HomeTileModel> GetHomeTileList() {
        if (CacheManager.Instance.cacheLoaded) {
            return CacheManager.Instance.HomeTilesManager.HomeTiles;
        } else {
            return new List<HomeTileModel>().AsReadOnly();
        }
    }
    #endregion

    #region FAQ Getters
    public ReadOnlyCollection<FAQModel> GetFAQList() {
        if (CacheManager.Instance.cacheLoaded) {
            return CacheManager.Instance.FAQManager.Faqs;
        } else {
            return new List<FAQModel>().AsReadOnly();
        }
    }
    #endregion

    #region Photo Asset Retrieval
    /// <summary>
    /// Loads a Texture2D image of a user-saved Photo from platform-dependent local file path (based on loadedPhotoID)
    /// </summary>
    public Texture2D GetPhoto(string uniquePhotoID) {
        return CacheManager.Instance.PhotoManager.GetPhoto(uniquePhotoID);
    }

    /// <summary>
    /// Destroys Photo and unloads the Photo texture
    /// </summary>
    public void UnloadPhoto(string uniquePhotoID) {
        CacheManager.Instance.PhotoManager.UnloadPhoto(uniquePhotoID);
    }
    #endregion

    #region File Asset Retrieval
    /// <summary>
    /// Returns platform dependent full PDF file URL, on success
    /// NOTE: searches the cached PDF list and gets the path using CacheManager.Instance.PDFManager
    /// </summary>
    public string GetPDFPath(int pdfID) {
        // if cache loaded, try to retrieve locally
        if (CacheManager.Instance.cacheLoaded) {
            PDFModel pm = CacheManager.Instance.PDFManager.Pdfs.FirstOrDefault(x => x.pdfID == pdfID);

            if (pm != null && !string.IsNullOrEmpty(pm.filename)) {
                return CacheManager.Instance.PDFManager.GetPdfPath(pm); //platform dependent path
            }
        }

        // error check, unknown pdfID
        Debug.LogWarning("GetPDFPath: Could not find PDF with pdfID: " + pdfID);
        return string.Empty;
    }

    /// <summary>
    /// Returns platform dependent full PDF file URL, on success (if PDFModel provided not from default cache)
    /// NOTE: does not verity for valid PDFModel, or whether PDF already exists on local device.. Will Return path regardless of this!
    /// </summary>
    public string GetPDFPath(PDFModel model) {
        return CacheManager.Instance.PDFManager.GetPdfPath(model);
    }
    #endregion

    #region Brand Logo Asset Retrieval
    /// <summary>
    /// Loads a Texture2D image of a Brands logo from platform-dependent local file path (if not DefaultBrand)
    /// NOTE: Attempting to load a Default Logo resource will fail!
    /// NOTE: Will not verify whether file exists.
    /// </summary>
    public Texture2D GetBrandLogo(int brandID) {
        if (!CacheManager.Instance.BrandManager.GetBrand(brandID).fromDefaultCache) {
            return CacheManager.Instance.BrandManager.LoadBrandLogo(brandID);
        } else {
            Debug.LogWarning("Attempting to load a default brand logo, this should already be available!");
            return null;
        }
    }
    #endregion

    #region Data Asset Thumbnail Retrieval
    #region Photo
    /// <summary>
    /// Loads a resized Texture2D icon of a user-saved Photo from platform-dependent local file path (based on loadedPhotoID)
    /// </summary>
    public Texture2D GetPhotoThumbnail(string uniquePhotoID) {
        if (CacheManager.Instance.cacheLoaded) {
            return CacheManager.Instance.PhotoManager.GetPhotoThumbnail(uniquePhotoID);
        } else {
            return null;
        }
    }
    
    /// <summary>
    /// Loads a resized Texture2D icon of a user-saved Photo from platform-dependent local file path (based on loadedPhotoID)
    /// </summary>
    public Texture2D GetPhotoThumbnail(PhotoModel model) {
        if (CacheManager.Instance.cacheLoaded && model != null) {
            return CacheManager.Instance.PhotoManager.GetPhotoThumbnail(model.uniquePhotoID);
        } else {
            return null;
        }
    }

    /// <summary>
    /// Destroys resized parphotos and unloads some texture
    /// </summary>
    public void UnloadPhotoThumbnail(string uniquePhotoID) {
        CacheManager.Instance.PhotoManager.UnloadPhotoThumbnail(uniquePhotoID);
    }

    /// <summary>
    /// Destroys resized parphotos and unloads some texture
    /// </summary>
    public void UnloadPhotoThumbnail(PhotoModel model) {
        CacheManager.Instance.PhotoManager.UnloadPhotoThumbnail(model.uniquePhotoID);
    }
    #endregion

    #region PDF
    /// <summary>
    /// Returns a resized Texture2D thumbnail preview of a PDF image based on PDF filename
    /// NOTE: will return null if cache has not loaded!
    /// </summary>
    public Texture2D GetPDFThumbnail(string filename) {
        if (CacheManager.Instance.cacheLoaded) {
            return CacheManager.Instance.PDFManager.GetPdfThumbnail(filename);
        } else {
            return null;
        }
    }

    /// <summary>
    /// Returns a resized Texture2D thumbnail preview of a PDF image based readonly list index (of PDF list)
    /// NOTE: will return null if cache has not loaded!
    /// </summary>
    public Texture2D GetPDFThumbnail(int readOnlyListIndex) {
        if (CacheManager.Instance.cacheLoaded && readOnlyListIndex >= 0 && readOnlyListIndex < GetPDFList().Count) {
            PDFModel pm = Instance.GetPDFList()[readOnlyListIndex];

            if (pm != null && !string.IsNullOrEmpty(pm.filename)) {
                return CacheManager.Instance.PDFManager.GetPdfThumbnail(pm.filename);
            } else {
                return null;
            }
        } else {
            return null;
        }
    }

    /// <summary>
    /// Returns a resized Texture2D thumbnail preview of a PDF image based on PDFModel
    /// NOTE: will return null if cache has not loaded!
    /// </summary>
    public Texture2D GetPDFThumbnail(PDFModel model) {
        if (CacheManager.Instance.cacheLoaded) {
            return GetPDFThumbnail(model.filename);
        }
        else {
            return null;
        }
    }

    /// <summary>
    /// Destroys resized Texture2D thumbnail preview of a PDF image based on PDF filename and unloads texture from memory
    /// </summary>
    public void UnloadPDFThumbnail(string filename) {
        CacheManager.Instance.PDFManager.UnloadPdfThumbnail(filename);
    }

    /// <summary>
    /// Destroys resized Texture2D thumbnail preview of a PDF image based on PDFModel and unloads texture from memory
    /// </summary>
    public void UnloadPDFThumbnail(PDFModel model) {
        CacheManager.Instance.PDFManager.UnloadPdfThumbnail(model.filename);
    }

    /// <summary>
    /// Destroys resized Texture2D thumbnail preview of a PDF image based on PDF readonly list index (of PDF list) and unloads texture from memory
    /// </summary>
    public void UnloadPDFThumbnail(int readOnlyListIndex) {
        if (readOnlyListIndex >= 0 && readOnlyListIndex < GetPDFList().Count) {
            PDFModel pm = GetPDFList()[readOnlyListIndex];

            if (pm != null && !string.IsNullOrEmpty(pm.filename)) {
                CacheManager.Instance.PDFManager.UnloadPdfThumbnail(pm.filename);
            }
        }
    }
    #endregion

    #region Share
    /// <summary>
    /// Returns Share type thumbnail based on Share.. For creating thumbnails list of List<ShareModel> items
    /// </summary>
    public Texture2D GetShareThumbnail(ShareModel share) {
        // Verify
        if (share.VerifyShareModel(true)) {
            switch (share.GetShareType()) {
                case ShareModel.ShareType.PDF:
                    return GetPDFThumbnail(share.GetSharedPDFModel());
                case ShareModel.ShareType.Photo:
                    return GetPhotoThumbnail(share.GetSharedPhotoModel());
                default:
                    return null;
            }

        } else { // not valid Share
            Debug.LogWarning("Error, trying to load from an invalid share!");
            return null;
        }
    }

    /// <summary>
    /// Unloads Share type thumbnail based on Share..
    /// </summary>
    public void UnloadShareThumbnail(ShareModel share) {
        // Verify
        if (share.VerifyShareModel(true)) {
            switch (share.GetShareType()) {
                case ShareModel.ShareType.PDF:
                    UnloadPDFThumbnail(share.GetSharedPDFModel());
                    break;
                case ShareModel.ShareType.Photo:
                    UnloadPhotoThumbnail(share.GetSharedPhotoModel());
                    break;
                default:
                    break;
            }

        } else { // not valid Share
            Debug.LogWarning("Error, trying to unload from an invalid share!");
        }
    }
    #endregion
    #endregion

    #region Data Manipulation Calls
    /// <summary>
    /// Favorites or unfavorites a Photo as a wrapper method to the CacheManager call..
    /// </summary>
    public void FavoritePhoto(PhotoModel model, bool favorite) {
        CacheManager.Instance.PhotoManager.SetPhotoFavorite(model, favorite);
    }

    /// <summary>
    /// Deletes a Photo as a wrapper method to the CacheManager call..
    /// </summary>
    public void DeletePhoto(string uniquePhotoID) {
        CacheManager.Instance.PhotoManager.DeletePhoto(uniquePhotoID);
    }

    /// <summary>
    /// Deletes a Photo as a wrapper method to the CacheManager call as PhotoModel
    /// </summary>
    public void DeletePhoto(PhotoModel pm) {
        DeletePhoto(pm.uniquePhotoID);
    }

    /// <summary>
    /// Deletes a Photo as a wrapper method to the CacheManager call by Photo list index
    /// </summary>
    public void DeletePhoto(int readOnlyListIndex) {
        Debug.LogWarning("DeletePhoto(int readOnlyListIndex) is possibly inaccurate if Photos list has been modified!");
        DeletePhoto(GetPhotoList()[readOnlyListIndex].uniquePhotoID);
    }

    /// <summary>
    /// Saves Photo to user PhotoModel list takes optional dispenser info for dispenser chips display
    /// </summary>
    public string SavePhoto( Texture2D photo, string brandName = "", string dispenserName = "", string fasciaColor = "", string cabColor = "", string pattern = "", string formula = "") {
        return CacheManager.Instance.PhotoManager.SavePhoto( photo, brandName, dispenserName, fasciaColor, cabColor, pattern, formula );
    }

    /// <summary>
    /// Shares the selected PDFs, Photos when parameters are valid.
    /// </summary>
    public string Share(List<string> pdfUrlList, List<int> pdfIDList, List<string> uniquePhotoIDList, string senderFirstName, string senderLastName, string senderEmail, List<string> destinationEmails, List<string> destinationFirstNames, List<string> destinationLastNames, string message) {
        // verify share values are valid
        if ((pdfIDList.Count == 0 && uniquePhotoIDList.Count == 0) || string.IsNullOrEmpty(senderEmail) || destinationEmails.Count == 0 || pdfUrlList.Count != pdfIDList.Count) {
            Debug.LogError("Send Failed, must have at least one PDF -OR- one PHOTO, and have sender and destination emails filled.");
            return null;
        }

        // share PDFs & Photos
        return CacheManager.Instance.ShareManager.Share(pdfUrlList, pdfIDList, uniquePhotoIDList,  senderFirstName, senderLastName, senderEmail, destinationEmails, destinationFirstNames, destinationLastNames, message);
    }

    /// <summary>
    /// Depricated!! Nothing is shared.
    /// </summary>
    public string Share(List<int> pdfIDList, List<string> uniquePhotoIDList, string senderFirstName, string senderLastName, string senderEmail, List<string> destinationEmails, List<string> destinationFirstNames, List<string> destinationLastNames, string message) {
        Debug.LogError("Depricated Share method. Nothing shared!");
        return string.Empty;
    }
    #endregion

    /// <summary>
    /// Returns the names of all brands beyond the always available ones, when there is an active user
    /// </summary>
    public List<string> GetAvailableBrandNames() {
        List<string> brandNames = new List<string>();

        var selectedUser = CacheManager.Instance.GetActiveUser();

        if (selectedUser != null) {
            foreach(BrandModel bm in CacheManager.Instance.BrandManager.Brands) {
                if (bm.brandID > hardcodeLastBrandIDAlwaysAvailable) {                    
                    brandNames.Add(bm.name);
                }
            }
        }
        return brandNames;
    }
    #region Logo Decal
    #region Data Asset Retrieval

    /// <summary>
    /// Returns logo decal Texture2D for the color's logo decal via the LogoDecalManager. Returns null for default or missing colors.
    /// </summary>
    public Texture2D LoadLogoDecalImage(int colorID) {
        ColorModel col = CacheManager.Instance.ColorManager.GetColor(colorID);

        if (col != null && !col.fromDefaultCache && col.logoDecalID != -1) {
            return CacheManager.Instance.LogoDecalManager.LoadLogoDecalImage(col.logoDecalID);
        }
        else {
            Debug.LogWarning("Attempting to load a default logoDecal image, this should already be available!");
            return null;
        }
    }

    /// <summary>
    /// Preloads any and all logo decals available for brand
    /// </summary>
    public void PreloadLogoDecalImages(int brandID) {
         if (CacheManager.Instance.cacheLoaded) {
            List<Texture2D> texList = new List<Texture2D>();
            Texture2D tex;

            // grab brand, get its color props
            BrandModel bm = CacheManager.Instance.BrandManager.GetBrand(brandID);
            foreach(int colID in bm.colorIDs) {
                ColorModel col = CacheManager.Instance.ColorManager.GetColor(colID);
                if(col == null)
                    Debug.LogError("Trying to load from null color");
                else if (col.logoDecalID != -1) {
                    tex = LoadLogoDecalImage(colID);
                    if (tex != null) {
                        texList.Add(tex);
                    }
                }
            }
        } else {
            Debug.LogWarning("Cache not yet loaded, cannot Preload logoDecals!");
        }
    }
    #endregion
    #endregion


    #region Miscelaneous Util
    /// <summary>
    /// Unloads logo decal, photo and PDF assets loaded through the CacheManager
    /// </summary>
    public void DestroyLoadedAssets() {
        CacheManager.Instance.LogoDecalManager.UnloadAssets();
        CacheManager.Instance.PhotoManager.UnloadAssets();
        CacheManager.Instance.PDFManager.UnloadAssets();
    }

    public static void UnloadTexture(Texture2D tex) {
        if (tex != null) {
            Destroy(tex);
            tex = null;
        }
    }
    #endregion

}
