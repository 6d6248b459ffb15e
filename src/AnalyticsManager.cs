/*
 * Turns game moments into named analytics events. Every Log method packs its arguments into a new
 * dictionary under fixed keys and hands it to send, the only call into Unity Analytics, so the
 * event and key strings here are what reports show. The class holds no event data. Its one shared
 * flag, FirstTimeUserExp, is set only while the "First Open" FTUE step is logged. LevelsLabel is a
 * separate helper that turns a level number into a bucket label and sends nothing.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;

/// <summary>
/// Lazily created singleton. Every Log call sends one named event with its values to the engine's
/// analytics service; nothing is kept here.
/// </summary>
public class AnalyticsManager
{
	// Ad placements, for the ad events.
	public const string CatBoostAds = "Boost Ads";
	public const string CatButtonAds = "Button Ads";
	public const string CatContinues = "Continue Ads";

	// Store products, for LogIAPBuy.
	public const string IAPCoinPack1 = "Coin Pack 1";
	public const string IAPCoinPack2 = "Coin Pack 2";
	public const string IAPCoinPack3 = "Coin Pack 3";
	public const string IAPStoryPack = "Story Pack";
	public const string IAPStoryBundle1 = "Story Bundle 1";
	public const string IAPStoryBundle2 = "Story Bundle 2";
	public const string IAPStoryBundle3 = "Story Bundle 3";
	public const string IAPStoryBundle4 = "Story Bundle 4";

	// Coin shop items, for LogShopBuy.
	public const string ShopContinueCoins = "Continue Coins";
	public const string ShopSkipLevels = "Skip Levels";

	/// <summary>
	/// True for the whole session in which the game is first opened (no control scheme chosen yet).
	/// </summary>
	public static bool FirstTimeUserExp;

	/// <summary>
	/// Set on the first read of Instance and kept for the rest of the run; the constructor's trace
	/// line appears once for each instance made.
	/// </summary>
	private static AnalyticsManager _instance;
	public static AnalyticsManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new AnalyticsManager();
			}
			return _instance;
		}
	}

	public AnalyticsManager()
	{
		Trace.Log("NEW ANALYTICS MANAGER");
	}

	/// <summary>
	/// The result of Analytics.CustomEvent is dropped, so no Log method reports whether an event
	/// was accepted.
	/// </summary>
	private void send(string eventName, Dictionary<string, object> data)
	{
		Analytics.CustomEvent(eventName, data);
	}

	/// <summary>
	/// Campaign levels come as sector * 100 + level and read "Sector 3"; other modes are grouped by
	/// five, so 7 reads "Levels 6-10".
	/// </summary>
	public string LevelsLabel(int level, int mode)
	{
		// Campaign uses integer division, so 305 gives "Sector 3" and 99 gives "Sector 0". Other
		// modes first raise the level to at least 1, then put it in a block of five: 11 gives
		// (11-1)/5*5+1 = 11, so "Levels 11-15", and 0 or a negative level gives "Levels 1-5".
		if (mode == (int)GameMode.CAMPAIGN)
			return "Sector " + (level / 100);
		int low = (Mathf.Max(level, 1) - 1) / 5 * 5 + 1;
		return "Levels " + low + "-" + (low + 4);
	}

	public void LogAlienStart(string alien, int mode, int level)
	{
		// mode arrives as the int value of GameMode, the same form LevelsLabel compares against,
		// and is sent as that number.
		send("Alien Start", new Dictionary<string, object> { { "alien", alien }, { "mode", mode }, { "level", level } });
	}

	public void LogAlienEnd(string alien, int mode, int level)
	{
		send("Alien End", new Dictionary<string, object> { { "alien", alien }, { "mode", mode }, { "level", level } });
	}

	public void LogAlienDeath(string alien, string killer, int mode, int level)
	{
		send("Alien Death", new Dictionary<string, object> { { "alien", alien }, { "killer", killer }, { "mode", mode }, { "level", level } });
	}

	public void LogAlienBuy(string alien, bool unlock, string item, int level, int price)
	{
		send("Alien Buy", new Dictionary<string, object> { { "alien", alien }, { "unlock", unlock }, { "item", item }, { "level", level }, { "price", price } });
	}

	public void LogScreenEnter(string screen)
	{
		send("Screen Enter", new Dictionary<string, object> { { "screen", screen } });
	}

	public void LogButtonEvent(string button)
	{
		send("Button", new Dictionary<string, object> { { "button", button } });
	}

	/// <summary>
	/// Only this overload refreshes FirstTimeUserExp from SaveManager.FirstPlay, and only for the
	/// exact, case-sensitive step "First Open". It does so before the event is sent. The overloads
	/// that take a value never touch the flag, even with that step name.
	/// </summary>
	public void LogFTUEGeneric(string step)
	{
		if (step == "First Open")
			FirstTimeUserExp = SaveManager.Instance.FirstPlay();
		send("FTUE", new Dictionary<string, object> { { "step", step } });
	}

	/// <summary>
	/// Shares the "FTUE" event name with the other two overloads, so one event can carry "value" as
	/// an int here or as a string below.
	/// </summary>
	public void LogFTUEGeneric(string step, int value)
	{
		send("FTUE", new Dictionary<string, object> { { "step", step }, { "value", value } });
	}

	public void LogFTUEGeneric(string step, string value)
	{
		send("FTUE", new Dictionary<string, object> { { "step", step }, { "value", value } });
	}

	public void LogCampaignUnlock(int sector, int level)
	{
		send("Campaign Unlock", new Dictionary<string, object> { { "sector", sector }, { "level", level } });
	}

	public void LogSessionCoins(int coins, int mode, int level)
	{
		send("Session Coins", new Dictionary<string, object> { { "coins", coins }, { "mode", mode }, { "level", level } });
	}

	public void LogPowerup(string powerup, int mode, int level)
	{
		send("Powerup", new Dictionary<string, object> { { "powerup", powerup }, { "mode", mode }, { "level", level } });
	}

	public void LogPowerupAlien(string alien, int mode, int level)
	{
		send("Powerup Alien", new Dictionary<string, object> { { "alien", alien }, { "mode", mode }, { "level", level } });
	}

	public void LogContinue(int coins, int mode, int level)
	{
		send("Continue", new Dictionary<string, object> { { "coins", coins }, { "mode", mode }, { "level", level } });
	}

	public void LogContinueAds(string network)
	{
		// The three ad methods use the placement constant itself as the event name, so editing
		// CatContinues, CatButtonAds or CatBoostAds renames the event that reaches the service.
		send(CatContinues, new Dictionary<string, object> { { "network", network } });
	}

	public void LogButtonAds(string network)
	{
		send(CatButtonAds, new Dictionary<string, object> { { "network", network } });
	}

	public void LogBoostAds(string network)
	{
		send(CatBoostAds, new Dictionary<string, object> { { "network", network } });
	}

	public void LogFailedAds(string placement, string network)
	{
		// Unlike the three methods above, this one sends the placement as a parameter of a single
		// shared event name.
		send("Failed Ads", new Dictionary<string, object> { { "placement", placement }, { "network", network } });
	}

	public void LogBoostTime(int hour)
	{
		send("Boost Time", new Dictionary<string, object> { { "hour", hour } });
	}

	public void LogDailyLogin(int logins)
	{
		send("Daily Login", new Dictionary<string, object> { { "logins", logins } });
	}

	public void LogDailyQuest(int quest)
	{
		send("Daily Quest", new Dictionary<string, object> { { "quest", quest } });
	}

	public void LogDailyRoulette(int spin, int reward, int alien)
	{
		send("Daily Roulette", new Dictionary<string, object> { { "spin", spin }, { "reward", reward }, { "alien", alien } });
	}

	public void LogIAPBuy(string product, string screen, int coins)
	{
		send("IAP Buy", new Dictionary<string, object> { { "product", product }, { "screen", screen }, { "coins", coins } });
	}

	public void LogShopBuy(string item, string label, int cost)
	{
		send("Shop Buy", new Dictionary<string, object> { { "item", item }, { "label", label }, { "cost", cost } });
	}

	public void LogShopUp()
	{
		// An event with no parameters; a fresh empty dictionary is built on every call.
		send("Shop Up", new Dictionary<string, object>());
	}

	public void LogShopDown()
	{
		send("Shop Down", new Dictionary<string, object>());
	}
}
