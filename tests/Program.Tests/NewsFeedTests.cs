using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The job "news feed and house ad": NewsFeedDownloader and CustomAd fetch their manifest and images
/// through WWW from their server (here a local folder, through UNITY_URL_REDIRECT) into the
/// persistent data folder; the news popup (NewsFeed/PopupNewsFeed, which the main menu opens after
/// an update and the Daily screen's News button) and CustomAd show what was kept, also when the
/// server cannot be reached, and CustomAd falls back to the built-in list GalsavelAds/addata.
/// </summary>
public class NewsFeedTests
{
	static readonly string NewsServer = NewsFeedDownloadRoutine.SERVER_URL;
	const string AdServer = "https://files.example/ads/";

	static string Start(string name)
	{
		string data = Path.Combine(Path.GetTempPath(), name + "-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", data);
		EngineLoop.Reset();
		return data;
	}

	/// <summary>A folder standing in for a server, holding the given files.</summary>
	static string Server(params (string name, object content)[] files)
	{
		string dir = Path.Combine(Path.GetTempPath(), "server-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		foreach (var (name, content) in files)
		{
			if (content is string text) File.WriteAllText(Path.Combine(dir, name), text);
			else File.WriteAllBytes(Path.Combine(dir, name), (byte[])content);
		}
		return dir;
	}

	static byte[] Png(int width, int height)
	{
		return new Texture2D(width, height).EncodeToPNG();
	}

	static void Redirect(string server, string folder)
	{
		Environment.SetEnvironmentVariable("UNITY_URL_REDIRECT", server + "=file://" + folder + "/");
	}

	/// <summary>Steps frames (loads run in the background) until done, at most about 10 s.</summary>
	static void StepUntil(Func<bool> done)
	{
		for (int i = 0; i < 2000 && !done(); i++)
		{
			Thread.Sleep(2);
			EngineLoop.Step(1f / 60f);
		}
		Assert.True(done());
	}

	/// <summary>The list of the news popup that is open, once NewsFeedLoader has filled it.</summary>
	static GameObject NewsList()
	{
		GameObject content = GameObject.Find("CanvasTransition/PopupNewsFeed(Clone)/Image/Scroll View/Viewport/Content");
		EngineLoop.Step(1f / 60f);
		Assert.False(content.activeSelf);
		StepUntil(() => content.activeSelf);
		return content;
	}

	/// <summary>The main menu (MainMenuAnimator with the parts it animates) a second after it
	/// starts, its house ad shown less than an hour ago so that it stays hidden.</summary>
	static void OpenMainMenu()
	{
		ShopTests.StartMenu(null);
		foreach (string part in new[] { "Left/Story", "Left/Modes", "Left/Achievements", "Right/Tutorial", "Right/Activities", "Right/About",
			"Center/Ehdi", "Center/Raffa", "Center/Queen", "Center/Lucy", "Center/Matta", "Center/Ballsy", "Center/Title", "Center/Boost" })
			ShopTests.Ui("Canvas/Menu/" + part, typeof(Image));
		ShopTests.Ui("Canvas/Menu/ActivitiesNotif", typeof(NotifIconHandler));
		CustomAd ad = HouseAd();
		ad.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
		ad.serverURL = "file://" + Path.Combine(Path.GetTempPath(), "no-ads-" + Guid.NewGuid().ToString("N")) + "/";
		ad.showInterval = 60f;
		PlayerPrefs.SetString(CustomAd.LASTSHOWN_KEY, DateTime.Now.ToString());
		ShopTests.Ui("Canvas/Menu").AddComponent<MainMenuAnimator>();
		EngineLoop.Run(1.1f);
	}

	static void AssertShowsNews(GameObject content)
	{
		Assert.Equal(3, content.transform.childCount);
		Transform first = content.transform.GetChild(0);
		Assert.Equal("Sector 2 is open", first.Find("Text").GetComponent<Text>().text);
		Assert.Equal("https://example.invalid/s2", first.Find("Button").GetComponent<CustomAdButton>().link);
		Assert.Equal(3, first.Find("Icon").GetComponent<Image>().sprite.texture.width);
		Assert.Equal(6, first.Find("Mask/Image").GetComponent<Image>().sprite.texture.width);
		Assert.Equal("New unit: Tron", content.transform.GetChild(1).Find("Text").GetComponent<Text>().text);
		Assert.Equal("Links", content.transform.GetChild(2).name);
	}

	/// <summary>The main menu's house ad (CanvasTransition/IndigoAds), inactive until the menu shows it.</summary>
	static CustomAd HouseAd()
	{
		GameObject ads = new GameObject("IndigoAds");
		ads.SetActive(false);
		GameObject banner = new GameObject("InternalAd");
		banner.AddComponent<RectTransform>();
		banner.transform.SetParent(ads.transform, false);
		GameObject x = new GameObject("X");
		x.AddComponent<RectTransform>().sizeDelta = new Vector2(100f, 80f);
		x.transform.SetParent(banner.transform, false);
		banner.AddComponent<Button>();
		CustomAdButton button = banner.AddComponent<CustomAdButton>();
		button.targetImage = banner.AddComponent<Image>();
		button.xImage = x.AddComponent<Image>();
		CustomAd ad = ads.AddComponent<CustomAd>();
		ad.serverURL = AdServer;
		ad.parentObject = banner;
		ad.button = button;
		return ad;
	}

	/// <summary>What MainMenuAnimator.updateLogin does with the house ad.</summary>
	static bool ShowFromMenu(CustomAd ad)
	{
		ad.StartDownloader();
		ad.gameObject.SetActive(true);
		return ad.WillDisplayAd;
	}

	[Fact]
	public void NewsAreDownloadedShownAndKeptWhenTheServerIsDown()
	{
		string manifest = "[{\"icon\": \"s2_icon.png\", \"image\": \"s2.png\", \"message\": \"Sector 2 is open\", \"link\": \"https://example.invalid/s2\"},"
			+ " {\"icon\": \"tron_icon.png\", \"image\": \"tron.png\", \"message\": \"New unit: Tron\", \"link\": \"https://example.invalid/tron\"}]";
		string server = Server(("newsdata.json", manifest), ("s2_icon.png", Png(3, 3)), ("s2.png", Png(6, 4)),
			("tron_icon.png", Png(3, 3)), ("tron.png", Png(6, 4)));
		try
		{
			string data = Start("news");
			Redirect(NewsServer, server);

			// The menu scene's downloader fetches everything and flags the update for the menu popup.
			new GameObject("NewsFeed").AddComponent<NewsFeedDownloader>();
			StepUntil(() => GameObject.Find("CustomNewsDownloader") == null);
			Assert.Equal(manifest, File.ReadAllText(Path.Combine(data, "newsdata.json")));
			foreach (string image in new[] { "s2_icon.png", "s2.png", "tron_icon.png", "tron.png" })
				Assert.True(File.Exists(Path.Combine(data, image)), image);
			Assert.Empty(Directory.GetFiles(data, "temp_*"));
			Assert.True(NewsFeedDownloader.DidUpdateNews);

			// The main menu then pops the news up once and clears the flag.
			OpenMainMenu();
			Assert.False(NewsFeedDownloader.DidUpdateNews);
			AssertShowsNews(NewsList());

			// A restart that finds the same news fetches nothing and does not flag it again.
			EngineLoop.Reset();
			new GameObject("NewsFeed").AddComponent<NewsFeedDownloader>();
			StepUntil(() => GameObject.Find("CustomNewsDownloader") == null);
			Assert.False(NewsFeedDownloader.DidUpdateNews);

			// With the server unreachable the kept news are still shown by the Daily screen's News.
			Redirect(NewsServer, Path.Combine(server, "missing"));
			EngineLoop.Reset();
			new GameObject("NewsFeed").AddComponent<NewsFeedDownloader>();
			EngineLoop.Run(0.5f);
			Assert.Equal(manifest, File.ReadAllText(Path.Combine(data, "newsdata.json")));
			DailyTests.BuildScene();
			DailyTests.OpenDailyScreen().DoNews();
			AssertShowsNews(NewsList());
		}
		finally
		{
			Environment.SetEnvironmentVariable("UNITY_URL_REDIRECT", null);
		}
	}

	[Fact]
	public void ChangedNewsReplaceTheOldImagesAndNamesOutsideTheFolderAreRefused()
	{
		string first = "[{\"icon\": \"a_icon.png\", \"image\": \"a.png\", \"message\": \"\", \"link\": \"\"}]";
		string escape = "escape-" + Guid.NewGuid().ToString("N") + ".png";
		string second = "[{\"icon\": \"../" + escape + "\", \"image\": \"b.png\", \"message\": \"\", \"link\": \"\"}]";
		string server1 = Server(("newsdata.json", first), ("a_icon.png", Png(2, 2)), ("a.png", Png(4, 4)));
		// The second server serves from a subfolder, with a file just above it.
		string server2 = Path.Combine(Server((escape, Png(2, 2))), "news");
		Directory.CreateDirectory(server2);
		File.WriteAllText(Path.Combine(server2, "newsdata.json"), second);
		File.WriteAllBytes(Path.Combine(server2, "b.png"), Png(4, 4));
		try
		{
			string data = Start("news-changed");
			Redirect(NewsServer, server1);
			new GameObject("NewsFeed").AddComponent<NewsFeedDownloader>();
			StepUntil(() => GameObject.Find("CustomNewsDownloader") == null);
			Assert.True(File.Exists(Path.Combine(data, "a.png")));

			Redirect(NewsServer, server2);
			EngineLoop.Reset();
			new GameObject("NewsFeed").AddComponent<NewsFeedDownloader>();
			StepUntil(() => GameObject.Find("CustomNewsDownloader") == null);
			Assert.Equal(second, File.ReadAllText(Path.Combine(data, "newsdata.json")));
			Assert.False(File.Exists(Path.Combine(data, "a.png")));
			Assert.False(File.Exists(Path.Combine(data, "a_icon.png")));
			Assert.True(File.Exists(Path.Combine(data, "b.png")));
			Assert.False(File.Exists(Path.Combine(data, "..", escape)));
			Assert.False(File.Exists(Path.Combine(data, "..", "temp_" + escape)));

			// An answer that is not a list of news changes nothing: the kept news keep their images.
			File.WriteAllText(Path.Combine(server2, "newsdata.json"), "{\"error\": \"busy\"}");
			EngineLoop.Reset();
			new GameObject("NewsFeed").AddComponent<NewsFeedDownloader>();
			TextWriter console = Console.Out;
			StringWriter log = new StringWriter();
			Console.SetOut(log);
			try { StepUntil(() => log.ToString().Contains("[NewsFeed]")); }
			finally { Console.SetOut(console); }
			Assert.Equal(second, File.ReadAllText(Path.Combine(data, "newsdata.json")));
			Assert.True(File.Exists(Path.Combine(data, "b.png")));
		}
		finally
		{
			Environment.SetEnvironmentVariable("UNITY_URL_REDIRECT", null);
		}
	}

	[Fact]
	public void NewsListOpensEmptyWhenTheFirstAnswerIsNotAList()
	{
		string server = Server(("newsdata.json", "{\"error\": \"busy\"}"));
		try
		{
			string data = Start("news-not-a-list");
			Redirect(NewsServer, server);
			new GameObject("NewsFeed").AddComponent<NewsFeedDownloader>();
			StepUntil(() => File.Exists(Path.Combine(data, "newsdata.json")));
			EngineLoop.Run(0.5f);
			Assert.Equal("", File.ReadAllText(Path.Combine(data, "newsdata.json")));

			// The Daily screen's News still opens its list, holding only the links.
			DailyTests.BuildScene();
			DailyTests.OpenDailyScreen().DoNews();
			Assert.Equal(new[] { "Links" }, NewsList().transform.Cast<Transform>().Select(t => t.name));
		}
		finally
		{
			Environment.SetEnvironmentVariable("UNITY_URL_REDIRECT", null);
		}
	}

	[Fact]
	public void HouseAdFallsBackToTheBuiltInListWhenTheServerIsDown()
	{
		try
		{
			string data = Start("housead-builtin");
			Redirect(AdServer, Path.Combine(Path.GetTempPath(), "missing-" + Guid.NewGuid().ToString("N")));
			CustomAd ad = HouseAd();
			Assert.True(ShowFromMenu(ad));
			StepUntil(() => ad.parentObject.activeSelf);

			Assert.Equal(Resources.Load<TextAsset>("GalsavelAds/addata").text, File.ReadAllText(Path.Combine(data, "addata.json")));
			Assert.Equal("http://localhost/", ad.button.link);
			Assert.NotNull(ad.button.targetImage.sprite);
			Assert.Equal("ad1.png", PlayerPrefs.GetString(CustomAd.LASTSHOWN_FILE));
		}
		finally
		{
			Environment.SetEnvironmentVariable("UNITY_URL_REDIRECT", null);
		}
	}

	[Fact]
	public void HouseAdShowsTheServersAdsAfterARestartInTurnAndNotTooOften()
	{
		string manifest = "[{\"afilename\": \"spring.png\", \"alink\": \"https://example.invalid/spring\", \"xicon\": \"x.png\", \"xiconoffset\": [\"0.5\", \"-0.25\"]},"
			+ " {\"afilename\": \"summer.png\", \"alink\": \"https://example.invalid/summer\", \"xicon\": \"x.png\", \"xiconoffset\": [\"0\", \"0\"]}]";
		string server = Server(("addata.json", manifest), ("spring.png", Png(8, 4)), ("summer.png", Png(9, 4)), ("x.png", Png(2, 2)));
		try
		{
			string data = Start("housead");
			Redirect(AdServer, server);

			// The first launch keeps the built-in ad on screen and replaces the cache in the background.
			ShowFromMenu(HouseAd());
			StepUntil(() => GameObject.Find("CustomAdDownloader") == null);
			Assert.Equal(manifest, File.ReadAllText(Path.Combine(data, "addata.json")));
			foreach (string image in new[] { "spring.png", "summer.png", "x.png" })
				Assert.True(File.Exists(Path.Combine(data, image)), image);
			Assert.False(File.Exists(Path.Combine(data, "ad1.png")));
			Assert.Empty(Directory.GetFiles(data, "temp_*"));

			// After a restart the server's first ad shows, its close icon placed by its offset.
			EngineLoop.Reset();
			CustomAd ad = HouseAd();
			Assert.True(ShowFromMenu(ad));
			StepUntil(() => ad.parentObject.activeSelf);
			Assert.Equal("https://example.invalid/spring", ad.button.link);
			Assert.Equal(8, ad.button.targetImage.sprite.texture.width);
			Assert.Equal(2, ad.button.xImage.sprite.texture.width);
			Assert.Equal(new Vector2(50f, -20f), ad.button.xImage.rectTransform.anchoredPosition);

			// The next showing takes the next ad.
			ad.gameObject.SetActive(false);
			ad.gameObject.SetActive(true);
			StepUntil(() => ad.parentObject.activeSelf);
			Assert.Equal("https://example.invalid/summer", ad.button.link);
			Assert.Equal(9, ad.button.targetImage.sprite.texture.width);

			// Within showInterval minutes of the last showing the ad hides itself.
			ad.gameObject.SetActive(false);
			ad.showInterval = 60f;
			ad.gameObject.SetActive(true);
			Assert.False(ad.gameObject.activeSelf);
			Assert.False(ad.WillDisplayAd);
		}
		finally
		{
			Environment.SetEnvironmentVariable("UNITY_URL_REDIRECT", null);
		}
	}
}
