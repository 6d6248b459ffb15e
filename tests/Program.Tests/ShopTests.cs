using System;
using System.IO;
using Rewired.Integration.UnityUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The jobs "coin shop with in-app purchases" (coin packs and bundles through PopupShopHandler,
/// IAPManager and IAPUnity over the billing stand-in; the story / sector gate of
/// SagaMapManager.CheckPurchaseMap and PopupPurchaseStoryHandler) and "units with upgrades"
/// (CharInfoHandler's unlock and upgrade buttons).
/// </summary>
public class ShopTests
{
	const float Frame = 1f / 60f;

	[Fact]
	public void CoinPackPaysOnlyWhenThePurchaseSucceeds()
	{
		UnityPurchasing.NewAccount();
		UISceneHandler ui = StartMenu("shop");
		PopupShopHandler shop = OpenShop(ui);

		shop.OnBuyCoinPack1();
		Assert.Equal(0, SaveManager.Instance.GetCoins());
		Assert.False(GameObject.Find("CanvasTransition/PopupShop").transform.Find("Spinner").gameObject.activeSelf);

		UnityPurchasing.SucceedNextPurchase();
		shop.OnBuyCoinPack1();
		Assert.Equal(3000, SaveManager.Instance.GetCoins());

		// The store account owned nothing before and a coin pack is used up, so a restore grants nothing.
		shop.OnRestoreStart();
		Assert.Equal(3000, SaveManager.Instance.GetCoins());
		Assert.False(IAPManager.Instance.GetProductRestored(IAPManager.Bundle1));
		Assert.False(IAPManager.Instance.DidRestorePurchases);
	}

	[Fact]
	public void BundleUnlocksTheStoryOnceAndIsRestoredAfterAReinstall()
	{
		UnityPurchasing.NewAccount();
		UISceneHandler ui = StartMenu("bundle");
		PopupShopHandler shop = OpenShop(ui);
		Button bundleButton = GameObject.Find("CanvasTransition/PopupShop/Image/Scroll View/Viewport/Content/ShopSlot4/Button").GetComponent<Button>();
		Assert.True(bundleButton.interactable);

		// A declined bundle leaves the story, the coins and the slot alone.
		shop.OnBuyBundle1();
		EngineLoop.Run(0.5f);
		Assert.False(SaveManager.Instance.GetStoryPurchased());
		Assert.Equal(0, SaveManager.Instance.GetCoins());
		Assert.True(bundleButton.interactable);

		UnityPurchasing.SucceedNextPurchase();
		shop.OnBuyBundle1();
		EngineLoop.Run(0.5f);
		Assert.True(SaveManager.Instance.GetStoryPurchased());
		Assert.Equal(50000, SaveManager.Instance.GetCoins());
		Assert.False(bundleButton.interactable);
		Assert.Equal("Already\nPurchased", bundleButton.transform.Find("Text").GetComponent<Text>().text);

		// A later restore hands the bundle back, and its coins are not given out again.
		shop.OnRestoreStart();
		Assert.Equal(50000, SaveManager.Instance.GetCoins());
		Assert.True(SagaMapManager.Instance.CheckPurchaseMap(() => { }, () => { }, 4));
		Assert.False(IAPManager.Instance.DidRestorePurchases);

		// After a reinstall (new prefs) the store account still owns the bundle: a restore grants it.
		shop = OpenShop(StartMenu("bundle-reinstall"));
		Assert.False(SaveManager.Instance.GetStoryPurchased());
		shop.OnRestoreStart();
		Assert.True(SaveManager.Instance.GetStoryPurchased());
		Assert.Equal(50000, SaveManager.Instance.GetCoins());
		Assert.True(IAPManager.Instance.GetProductRestored(IAPManager.Bundle1));
		Assert.True(IAPManager.Instance.DidRestorePurchases);
	}

	[Fact]
	public void SectorStaysLockedUntilPaidForWithCoinsOrTheStoryPack()
	{
		StartMenu("story");
		int succeeded = 0, failed = 0;
		Action success = () => succeeded++, fail = () => failed++;

		Assert.True(SagaMapManager.Instance.CheckPurchaseMap(success, fail, 1));
		Assert.False(SagaMapManager.Instance.CheckPurchaseMap(success, fail, 2));
		PopupPurchaseStoryHandler popup = OpenedStoryPopup();

		// Unpaid story pack: the popup's cancel path runs and the sector stays closed.
		popup.DoPurchaseStory();
		Assert.Equal((0, 1), (succeeded, failed));
		Assert.False(SaveManager.Instance.GetStoryPurchased());

		// Too few coins for the sector: the coin shop opens instead.
		SaveManager.Instance.AddCoins(2999);
		popup.DoUnlockNext();
		Assert.NotNull(GameObject.Find("CanvasTransition/PopupShop"));
		Assert.Equal(2999, SaveManager.Instance.GetCoins());
		Assert.False(SagaMapManager.Instance.Sectors[1].purchased);
		Assert.Equal(0, succeeded);

		SaveManager.Instance.AddCoins(1);
		popup.DoUnlockNext();
		Assert.Equal(0, SaveManager.Instance.GetCoins());
		Assert.Equal(1, succeeded);

		// The bought sector is kept across a restart; the next one is still closed.
		Restart();
		StartMenu(null);
		Assert.True(SagaMapManager.Instance.CheckPurchaseMap(success, fail, 2));
		Assert.False(SagaMapManager.Instance.CheckPurchaseMap(success, fail, 3));
		popup = OpenedStoryPopup();

		UnityPurchasing.SucceedNextPurchase();
		popup.DoPurchaseStory();
		Assert.Equal(2, succeeded);
		Assert.True(SaveManager.Instance.GetStoryPurchased());
		Assert.True(SagaMapManager.Instance.CheckPurchaseMap(success, fail, 6));
	}

	[Fact]
	public void BuyingAUnitAndAnUpgradeSpendsTheirPrice()
	{
		StartMenu("units");
		(CharInfoHandler info, CharInfoHandler upgrades) = BuildCharacterSelect();
		SaveManager.Instance.AddCoins(600);

		info.SetInfo(1);
		Assert.False(SaveManager.Instance.GetUnitUnlocked(1));
		ConfirmUnlock(info);
		Assert.True(SaveManager.Instance.GetUnitUnlocked(1));
		Assert.Equal(100, SaveManager.Instance.GetCoins());

		// Eddie's fourth upgrade has levels; the first costs 100.
		upgrades.DoUpgradeUnitSlot(3);
		Assert.Equal(1, SaveManager.Instance.GetUpgradeForUnit(0, 3));
		Assert.Equal(0, SaveManager.Instance.GetCoins());
	}

	/// <summary>Takes what the item scroller selects, in the place of the item info panel.</summary>
	class ItemInfo : MonoBehaviour
	{
		public GameObject Item;
		public int Index = -1;
		void SetInfo(GameObject item) { Item = item; }
		void SetUpgrades(int index) { Index = index; }
	}

	[Fact]
	public void ItemScrollerSelectsEachItemItSnapsTo()
	{
		StartMenu("items");
		ItemInfo info = new GameObject("Item Info").AddComponent<ItemInfo>();
		GameObject view = Ui("Item Scroller/Scroll View", typeof(ScrollRect), typeof(ScrollFilmLayer), typeof(ShopScrollerHandler));
		for (int i = 0; i < 3; i++) Ui("Item Scroller/Scroll View/Viewport/Content/Item" + i);
		EngineLoop.Step(Frame);
		Assert.Equal((view.GetComponent<ScrollFilmLayer>().GetItems()[0], 0), (info.Item, info.Index));

		// Each later snap selects its item too: full scale, the others at 0.9.
		view.GetComponent<ScrollFilmLayer>().SnapToIndex(2);
		EngineLoop.Run(0.2f);
		Assert.Equal(("Item2", 2), (info.Item.name, info.Index));
		view.GetComponent<ScrollFilmLayer>().SnapToIndex(1);
		EngineLoop.Run(0.2f);
		Assert.Equal(("Item1", 1), (info.Item.name, info.Index));
		Assert.Equal((1f, 0.9f), (info.Item.transform.localScale.x, GameObject.Find("Item Scroller/Scroll View/Viewport/Content/Item2").transform.localScale.x));
	}

	[Fact]
	public void UpgradesStopAtTheirCapAndShortCoinsBuyNothing()
	{
		StartMenu("upgrades");
		(CharInfoHandler info, CharInfoHandler upgrades) = BuildCharacterSelect();

		SaveManager.Instance.AddCoins(99);
		upgrades.DoUpgradeUnitSlot(3);
		Assert.Equal(0, SaveManager.Instance.GetUpgradeForUnit(0, 3));
		Assert.Equal(99, SaveManager.Instance.GetCoins());
		Assert.NotNull(GameObject.Find("CanvasTransition/PopupShop"));

		// Levels cost 100, 300, 700, 1500 and 2500; the fifth is the last.
		SaveManager.Instance.AddCoins(5001 + 1000);
		for (int i = 0; i < 6; i++) upgrades.DoUpgradeUnitSlot(3);
		Assert.Equal(5, SaveManager.Instance.GetUpgradeForUnit(0, 3));
		Assert.Equal(1000, SaveManager.Instance.GetCoins());

		// A one-off upgrade is bought once, at its own price.
		upgrades.DoUpgradeUnitSlot(0);
		upgrades.DoUpgradeUnitSlot(0);
		Assert.Equal(1, SaveManager.Instance.GetUpgradeForUnit(0, 0));
		Assert.Equal(250, SaveManager.Instance.GetCoins());

		// Each unit bought raises the next one's price: 500, then 1250.
		SaveManager.Instance.AddCoins(1250);
		info.SetInfo(1);
		ConfirmUnlock(info);
		Assert.Equal(1000, SaveManager.Instance.GetCoins());
		info.SetInfo(2);
		ConfirmUnlock(info);
		Assert.False(SaveManager.Instance.GetUnitUnlocked(2));
		Assert.Equal(1000, SaveManager.Instance.GetCoins());
	}

	// ---- set-up ----

	static void Restart()
	{
		SaveManager.Instance.SelfDestruct();
		SagaMapManager.Instance.SelfDestruct();
		EngineLoop.Reset();
	}

	/// <summary>
	/// A menu scene after the splash: the camera's UISceneHandler, the canvases and the selector the
	/// popups use, and the services the splash starts (a restart starts them again). A name gives a
	/// fresh prefs folder.
	/// </summary>
	internal static UISceneHandler StartMenu(string name)
	{
		if (name != null)
		{
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), name + "-" + Guid.NewGuid().ToString("N")));
			EngineLoop.Reset();
			SaveManager.Instance.SelfDestruct();
			SagaMapManager.Instance.SelfDestruct();
		}
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		UISceneHandler ui = camera.AddComponent<UISceneHandler>();
		camera.AddComponent<AudioManager>();
		Ui("CanvasTransition", typeof(Canvas));
		Ui("Canvas", typeof(Canvas));
		Ui("Canvas/UICoins/Coins", typeof(Text));
		GameObject events = new GameObject("EventSystem");
		events.AddComponent<EventSystem>();
		events.AddComponent<RewiredStandaloneInputModule>();
		events.AddComponent<UISelector>();
		UISceneHandler.DidInitServices = false;
		ui.InitializeServices();
		EngineLoop.Step(Frame);
		return ui;
	}

	/// <summary>The object at a path of names, made with a RectTransform where missing, with the given components.</summary>
	internal static GameObject Ui(string path, params Type[] components)
	{
		Transform parent = null;
		GameObject go = null;
		foreach (string part in path.Split('/'))
		{
			Transform found = parent == null ? GameObject.Find(part)?.transform : parent.Find(part);
			if (found == null)
			{
				go = new GameObject(part);
				go.AddComponent<RectTransform>();
				if (parent != null) go.transform.SetParent(parent, false);
				found = go.transform;
			}
			parent = found;
		}
		go = parent.gameObject;
		foreach (Type t in components) if (go.GetComponent(t) == null) go.AddComponent(t);
		return go;
	}

	static PopupShopHandler OpenShop(UISceneHandler ui)
	{
		ui.BuyCoins();
		EngineLoop.Step(Frame);
		return GameObject.Find("CanvasTransition/PopupShop").GetComponent<PopupShopHandler>();
	}

	static PopupPurchaseStoryHandler OpenedStoryPopup()
	{
		PopupPurchaseStoryHandler[] popups = GameObject.Find("CanvasTransition").GetComponentsInChildren<PopupPurchaseStoryHandler>();
		EngineLoop.Step(Frame);
		return popups[popups.Length - 1];
	}

	/// <summary>
	/// The character select screen's parts that CharInfoHandler looks up: the scroller, the info
	/// panel (with the unlock button) and the upgrade panel, each panel with its own handler.
	/// </summary>
	static (CharInfoHandler, CharInfoHandler) BuildCharacterSelect()
	{
		GameObject scroller = Ui("Canvas/Character Scroller");
		GameObject view = new GameObject("Scroll View");
		view.SetActive(false);
		view.AddComponent<RectTransform>();
		view.transform.SetParent(scroller.transform, false);
		view.AddComponent<CharacterScrollerHandler>().CharButtons = new GameObject[0];
		Ui("Canvas/Character Scroller/Scroll View/Viewport/Content");
		view.SetActive(true);
		Ui("Canvas/Character Scroller/PlayButton", typeof(Image), typeof(Button));
		Ui("Canvas/UICoins/BuyCoins", typeof(Image), typeof(Button));
		Ui("Canvas/Popup").SetActive(false);
		Ui("Canvas/Character Info/NameBg/Name", typeof(Text));
		Ui("Canvas/Character Info/Description", typeof(Text));
		Ui("Canvas/Character Info/Image/UpgradesButton", typeof(Button), typeof(NotifIconHandler));
		Ui("Canvas/Character Info/Image/Soon");
		Ui("Canvas/Character Info/Image/UnlockButton", typeof(Button), typeof(NotifIconHandler));
		Ui("Canvas/Character Info/Image/UnlockButton/Sector", typeof(Text));
		Ui("Canvas/Character Info/Image/UnlockButton/Price", typeof(Text));
		Ui("Canvas/Upgrade Info/InfoButton", typeof(Button));
		CharInfoHandler info = Ui("Canvas/Character Info").AddComponent<CharInfoHandler>();
		CharInfoHandler upgrades = Ui("Canvas/Upgrade Info").AddComponent<CharInfoHandler>();
		EngineLoop.Step(Frame);
		return (info, upgrades);
	}

	/// <summary>The unlock button, then Ok on the confirm popup it opens.</summary>
	static void ConfirmUnlock(CharInfoHandler info)
	{
		info.DoUnlockWithConfirm();
		PopupConfirmHandler[] popups = GameObject.Find("CanvasTransition").GetComponentsInChildren<PopupConfirmHandler>();
		EngineLoop.Step(Frame);
		popups[popups.Length - 1].OnConfirm();
		EngineLoop.Run(0.3f);
	}
}
