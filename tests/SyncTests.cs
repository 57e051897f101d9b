/*
 * These tests drive sign-in, sync, restart, offline start, logout and list filtering through the
 * cache and asset singletons against the harness server. Most tests begin with SyncAs, which
 * resets the harness, signs in and requires the Home screen with no engine exceptions. Restart
 * starts the app again while keeping the persistent folder, so a test can check what survives into
 * a second start. Ids sorts ids so assertions compare sets of ids rather than list order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SyncTests
{
	/// <summary>
	/// These properties read the singletons and the user path at each access, so after Restart or a
	/// new sign-in they return whatever is current then.
	/// </summary>
	static CacheManager Cache { get { return CacheManager.Instance; } }
	static AssetManager Assets { get { return AssetManager.Instance; } }
	static string UserPath { get { return CacheManager.GetBaseUserPath(); } }

	// A fresh start of the app on the same phone: engine and app state cleared, the persistent folder kept.
	static void Restart()
	{
		// The persistent folder from the first start is saved so the new install can be pointed
		// back at it.
		string keep = Harness.DataPath;
		Harness.NewInstall();
		// This is a non-recursive delete, so the folder NewInstall made must still be empty or the
		// call throws.
		Directory.Delete(Harness.DataPath);
		Harness.DataPath = keep;
		// The environment variable is reset too, so code that reads the persistent path from it
		// finds the kept folder.
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", keep);
	}

	static void SyncAs(string email, string passcode)
	{
		Harness.Reset();
		Assert.Equal("Home", Harness.StartAs(email, passcode));
		Assert.Empty(EngineHost.Exceptions);
	}

	/// <summary>
	/// Sorting drops list order but keeps duplicates, so {3, 1, 1} compares equal to {1, 1, 3}.
	/// </summary>
	static int[] Ids<T>(IEnumerable<T> models, Func<T, int> id)
	{
		return models.Select(id).OrderBy(i => i).ToArray();
	}

	[Fact]
	public void FirstSyncMergesDefaultAndServerCatalogueAndDownloadsFiles()
	{
		SyncAs(Harness.RepEmail, Harness.RepPasscode);

		Assert.True(Cache.cacheLoaded);
		// Brands 1 and 2 come with the default cache (brand 1 is checked below) and 3 to 5 come
		// from the server.
		Assert.Equal(new[] { 1, 2, 3, 4, 5 }, Ids(Cache.BrandManager.Brands, b => b.brandID));
		Assert.Equal(new[] { 1, 2, 8, 9, 10, 11 }, Ids(Cache.PDFManager.Pdfs, p => p.pdfID));
		Assert.Equal(new[] { 1, 2, 11, 12, 13, 14, 15, 16 }, Ids(Cache.ColorManager.Colors, c => c.colorID));
		Assert.True(Cache.BrandManager.GetBrand(1).fromDefaultCache);
		Assert.False(Cache.BrandManager.GetBrand(3).fromDefaultCache);
		// File paths are relative to the user's folder, and some sit in a PDFs subfolder.
		foreach (string file in new[] { "3_harbor.png", "4_maple.png", "5_globe.png", "1_maple-leaf.png", "HarborSellSheet.pdf", "HarborSellSheet.png",
			"MapleSellSheet.pdf", "GlobeSellSheet.png", "FoamSoapGuide.pdf", "PDFs/StoreInformation.pdf", "PDFs/GeneralCare.pdf" })
			Assert.True(File.Exists(UserPath + file), file);
		// Every cache named here must be written as non-empty JSON after the first sync.
		foreach (string cache in new[] { "Brands", "Colors", "Soaps", "Systems", "PDFs", "Matrix", "LogoDecal", "HomeTiles", "FAQ" })
		{
			JSONObject saved = new JSONObject(File.ReadAllText(UserPath + cache + ".cache"));
			Assert.True(saved.Count > 0, cache);
		}
		// Server brand 5 is saved under its id as a string key.
		Assert.True(new JSONObject(File.ReadAllText(UserPath + "Brands.cache")).GetField("5") != null);
	}

	[Fact]
	public void LaterStartPullsOnlyWhatTheServerChanged()
	{
		SyncAs(Harness.RepEmail, Harness.RepPasscode);
		// The path is taken before Restart so the later checks look in the folder the first sync
		// filled.
		string user = UserPath;
		File.Delete(user + "HarborSellSheet.pdf");
		File.Delete(user + "MapleSellSheet.pdf");
		// Both PDFs are deleted but only PDF 9 changes on the server, so a file back on disk shows
		// it was downloaded again.
		Harness.Server.TouchEntry("PDFs", 9, "PDFName", "Maple Wash Sell Sheet 2");
		Harness.Server.TouchEntry("Colors", 14, "Name", "Deep Harbor Blue");

		Restart();
		Assert.Equal("Home", Harness.Start());

		Assert.Empty(EngineHost.Exceptions);
		Assert.True(File.Exists(user + "MapleSellSheet.pdf")); // changed: pulled again
		Assert.False(File.Exists(user + "HarborSellSheet.pdf")); // unchanged: not pulled
		Assert.Equal("Maple Wash Sell Sheet 2", Cache.PDFManager.GetModelByUrlOrID(null, 9).name);
		Assert.Equal("Deep Harbor Blue", Cache.ColorManager.GetColor(14).name);
		Assert.Equal("Deep Harbor Blue", new JSONObject(File.ReadAllText(user + "Colors.cache")).GetField("14").GetField("Name").str);
		Assert.Equal(new[] { 1, 2, 3, 4, 5 }, Ids(Cache.BrandManager.Brands, b => b.brandID));
		// The colour edit replaces entry 14 rather than adding one, so the count stays at 8.
		Assert.Equal(8, Cache.ColorManager.Colors.Count);
	}

	[Fact]
	public void OfflineStartContinuesWithCachedData()
	{
		SyncAs(Harness.RepEmail, Harness.RepPasscode);
		// With the server stopped and cleared, the restart has nothing to reach.
		Harness.Server.Stop();
		Harness.Server = null;

		Restart(); // nothing listens: the phone has no network
		Assert.Equal("Home", Harness.Start());

		Assert.Empty(EngineHost.Exceptions);
		Assert.True(Cache.cacheLoaded);
		Assert.Equal(new[] { 1, 2, 3, 4, 5 }, Ids(Assets.GetBrandList(), b => b.brandID));
		Assert.Equal(new[] { 1, 2, 8, 9, 10, 11 }, Ids(Assets.GetPDFList(), p => p.pdfID));
		// The cache files written by the first sync must still hold server entries after the
		// offline start.
		Assert.NotNull(new JSONObject(File.ReadAllText(UserPath + "Brands.cache")).GetField("5"));
		Assert.NotNull(new JSONObject(File.ReadAllText(UserPath + "PDFs.cache")).GetField("9"));
	}

	[Fact]
	public void LogoutClearsModelsAndCachesAndDeletesTheUsersFolder()
	{
		SyncAs(Harness.RepEmail, Harness.RepPasscode);
		// The path is kept so the test can check afterwards that the folder was removed.
		string user = UserPath;

		Cache.LogoutUser(true);

		Assert.False(Cache.cacheLoaded);
		Assert.Empty(Cache.BrandManager.Brands);
		Assert.Empty(Cache.ColorManager.Colors);
		Assert.Empty(Cache.PDFManager.Pdfs);
		Assert.Empty(Cache.MatrixManager.Matrix);
		Assert.Equal(0, Cache.BrandManager.cache.Count);
		Assert.Null(Cache.PDFManager.serverCache);
		Assert.False(Directory.Exists(user));
		Assert.True(Cache.GetActiveUser().IsDefaultUser());
		// The saved user file at the data root is rewritten with the DEFAULT user.
		Assert.Equal("DEFAULT", new User(new JSONObject(File.ReadAllText(Harness.DataPath + "/user.cache"))).email);
		Assert.Empty(Assets.GetBrandList());
	}

	[Fact]
	public void BrandListFollowsSelectedBrandForTelnonoUsersAndSelectedRegion()
	{
		SyncAs(Harness.RepEmail, Harness.RepPasscode);
		Cache.GetActiveUser().selectedBrand = "Maple Wash"; // not a telnono.example user: ignored
		Assert.Equal(new[] { 1, 2, 3, 4, 5 }, Ids(Assets.GetBrandList(), b => b.brandID));

		// SyncAs resets again, so lee signs in from a clean start.
		SyncAs("lee@telnono.example", "135790");
		User lee = Cache.GetActiveUser();
		Assert.Equal(new[] { 1, 2, 3, 4, 5 }, Ids(Assets.GetBrandList(), b => b.brandID));
		lee.selectedBrand = "Maple Wash";
		// Brands 1 and 2 stay in every filtered list here, and one server brand is added for the
		// selected brand.
		Assert.Equal(new[] { 1, 2, 4 }, Ids(Assets.GetBrandList(), b => b.brandID));
		lee.selectedBrand = "All Brands";
		lee.selectedRegion = "Canada";
		// The region filter then drops brand 3 for Canada and brand 4 for the United States, while
		// Global keeps all five.
		Assert.Equal(new[] { 1, 2, 4, 5 }, Ids(Assets.GetBrandList(), b => b.brandID));
		lee.selectedRegion = "United States";
		Assert.Equal(new[] { 1, 2, 3, 5 }, Ids(Assets.GetBrandList(), b => b.brandID));
		lee.selectedRegion = "Global";
		Assert.Equal(5, Assets.GetBrandList().Count);
		// Only three names are returned, in this order, though five brands are loaded.
		Assert.Equal(new[] { "Harbor Hand Care", "Maple Wash", "Globe Clean" }, Assets.GetAvailableBrandNames());
	}

	[Fact]
	public void BrandCatalogueListsSystemsSoapsAndColoursWithOverrides()
	{
		SyncAs(Harness.RepEmail, Harness.RepPasscode);

		Assert.Equal(new[] { "LTX", "ADX", "FMX-20" }, Assets.GetSystemList(3).Select(s => s.name));
		Assert.Equal(new[] { 1, 2, 3 }, Assets.GetSystemList(1).Select(s => s.systemID));
		Assert.Equal(new[] { 12, 13 }, Assets.GetSoapList(4).Select(s => s.soapID));
		Assert.Equal(new[] { 1, 2 }, Assets.GetColorList(1).Select(c => c.colorID));
		Assert.Equal(new[] { 14, 12 }, Assets.GetColorList(3).Select(c => c.colorID)); // 14 replaces the original 11 before it
		Assert.Equal(new[] { 15, 13 }, Assets.GetColorList(4).Select(c => c.colorID)); // 15 replaces 12
		Assert.Equal(new[] { 14, 13 }, Assets.GetColorList(5).Select(c => c.colorID)); // 11 and a second override (16) dropped
		Assert.Equal(new[] { 1, 2, 3, 4, 5 }, Ids(Assets.GetMatrix(), m => m.matrixID));
		Assert.Equal(4, Assets.GetMatrix().First(m => m.matrixID == 3).brandID);
		// Group 1 appears twice, so two tiles share it.
		Assert.Equal(new[] { 1, 1, 2 }, Ids(Assets.GetHomeTileList(), t => t.tileGroupID));
		Assert.Equal("How do I pick a dispenser?", Assets.GetFAQList().First(f => f.faqID == 1).question);
	}

	[Fact]
	public void PdfListFollowsRegionNoCustomBrandsAndTheBrandsCustomPdfs()
	{
		SyncAs(Harness.RepEmail, Harness.RepPasscode);
		User user = Cache.GetActiveUser();

		Assert.Equal(new[] { 1, 2, 8, 9, 10, 11 }, Ids(Assets.GetPDFList(), p => p.pdfID));
		user.selectedRegion = "Canada";
		// The Canada region drops PDF 8.
		Assert.Equal(new[] { 1, 2, 9, 10, 11 }, Ids(Assets.GetPDFList(), p => p.pdfID));
		user.selectedBrand = "Globe Clean";
		// These are the same ids, 8 and 10, that the ShowModel test expects for brand 5's
		// customPdfIDs. Combined with Canada, the list keeps 10 but loses 8.
		Assert.Equal(new[] { 1, 2, 10 }, Ids(Assets.GetPDFList(), p => p.pdfID));
		user.selectedRegion = "";
		// An empty region applies no region filter, so 8 returns.
		Assert.Equal(new[] { 1, 2, 8, 10 }, Ids(Assets.GetPDFList(), p => p.pdfID));
		user.selectedBrand = "No Custom Brands";
		// This choice leaves only PDFs 1 and 2.
		Assert.Equal(new[] { 1, 2 }, Ids(Assets.GetPDFList(), p => p.pdfID));
	}

	[Fact]
	public void LogosAndLogoDecalsLoadFromTheDownloadedFiles()
	{
		SyncAs(Harness.RepEmail, Harness.RepPasscode);

		Texture2D logo = Assets.GetBrandLogo(3), decal = Assets.LoadLogoDecalImage(15);
		Assert.Equal(4, logo.width); // the placeholder art is 4 x 4; a missing file gives an empty 2 x 2
		Assert.Equal(4, decal.height);
		Assert.Null(Assets.GetBrandLogo(1)); // a default brand's logo ships with the app
		Assert.Null(Assets.LoadLogoDecalImage(14)); // no decal
		Assert.Null(Assets.LoadLogoDecalImage(1)); // a default colour
	}

	[Fact]
	public void ShowModelReadsBrandsFromBrandsJson()
	{
		SyncAs(Harness.RepEmail, Harness.RepPasscode);
		// Read undoes doubled quotes, so the file holds the brands with each quote doubled
		string brands = "[" + string.Join(",", Cache.BrandManager.cache.list.Select(b => b.ToString())) + "]";
		// The file goes to the base path, not the user's folder.
		File.WriteAllText(CacheManager.GetBasePath() + "Brands.json", brands.Replace("\"", "\"\""));

		ShowModel show = new ShowModel();
		show.Read();

		Assert.Equal(new[] { 1, 2, 3, 4, 5 }, Ids(show.aBrands, b => b.brandID));
		// Brand 1's logoUrl reads back as an empty string.
		Assert.Equal("", show.aBrands.First(b => b.brandID == 1).logoUrl);
		Assert.Equal(new List<int> { 8, 10 }, show.aBrands.First(b => b.brandID == 5).customPdfIDs);
	}
}
