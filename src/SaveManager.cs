/*
 * Stores player progress and settings through DataMaskManager's keyed get and set calls, and holds
 * the fixed table of playable characters with their upgrade lists. Callers reach it through the
 * lazily created Instance, whose init fills CharData first. It then builds the masked availability
 * lists, which write unlock flags keyed by each character's English name and so need CharData
 * already filled. Last, it derives the per-character upgrade and kill key lists from CharData.
 * Per-unit values such as upgrade levels, unlock flags and tickets use keys built from
 * GetEnglishName plus a suffix, while global values use the fixed key strings held in fields.
 * Coins and the alien purchase counter are flushed with PlayerPrefs.Save, and SelfDestruct drops
 * the instance so the next access rebuilds everything.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Rewired;

/// <summary>
/// A plain class rather than a component: its only instance lives in a static field, so it outlives
/// scene loads until SelfDestruct clears that field.
/// </summary>
public class SaveManager
{
	#region Persistance
	public static bool WebDemoMode;
	/// <summary>
	/// Holds the results of DataMaskManager.Mask for each playable position, not the raw positions,
	/// so lookups must pass through Mask as well. It stays null until Instance has run init, and
	/// each rebuild replaces the list with a new one.
	/// </summary>
	public static List<int> AvailalbleCharacters;
	/// <summary>
	/// Same scheme as the character list, but sector numbers start at 1, so SectorAvailable(0) only
	/// matches if Mask(0) equals one of the stored results.
	/// </summary>
	public static List<int> AvailableSectors;

	// Persistence
	private string COINS = "PREF_COINS";
	/// <summary>
	/// Each of these strings is a storage key handed to DataMaskManager. Renaming one leaves
	/// earlier saves under the old key, and reads then fall back to the default given at the call
	/// site.
	/// </summary>
	private string LAST_SCORE = "LAST_SCORE";
	private string LAST_LVL = "LAST_LVL";
	private string HIGH_SCORE_ENDLESS = "HIGH_SCORE_ENDLESS";
	private string HIGH_LVL_ENDLESS = "HIGH_LVL_ENDLESS";
	private string HIGH_SCORE_BOSS = "HIGH_SCORE_BOSS";
	private string HIGH_LVL_BOSS = "HIGH_LVL_BOSS";
	private string HIGH_SCORE_SURVIVAL = "HIGH_SCORE_SURVIVAL";
	private string HIGH_LVL_SURVIVAL = "HIGH_LVL_SURVIVAL";

	/// <summary>
	/// Besides holding the gamepad setting, this key serves as the first-play marker: FirstPlay
	/// checks whether any value has been stored under it.
	/// </summary>
	private string GAMEPAD = "GAMEPAD";
	private string AUDIO = "AUDIO";

	/// <summary>
	/// Filled by initUpgradeData with one entry per CharData position, in the same order, so
	/// UPGRADE_LEVEL[i] is the upgrade_key of CharData[i]; it stays null until init has run.
	/// </summary>
	private List<string> UPGRADE_LEVEL;
	/// <summary>
	/// Built in the same pass as UPGRADE_LEVEL from each character's kills_key, so both lists share
	/// CharData's ordering and length.
	/// </summary>
	private List<string> KILLS;
	/// <summary>
	/// Purchase counter read by GetAlienPrice. It starts at 1 when nothing is stored, is
	/// incremented by BuyAlienUnlock and is written back to 1 by ResetUpgradeForUnit.
	/// </summary>
	private string ALIENSBOUGHT = "ALIENS_BOUGHT";
	/// <summary>
	/// Holds the install date as a tick count in string form; GetInstallTime writes it on first
	/// read.
	/// </summary>
	private string INSTALL_TIME = "INSTALL_TIME";
	private string RATING_PENDING = "RATING_PENDING";
	private string RATING_PLAYS = "RATING_PLAYS";
	/// <summary>
	/// Besides SetEndlessUnlocked, GetEndlessUnlocked writes this key itself once the saga map
	/// condition holds.
	/// </summary>
	private string ENDLESS_UNLOCKED = "ENDLESS_UNLOCKED";
	private string BOSS_RUSH_UNLOCKED = "BOSS_RUSH_UNLOCKED";
	private string SURVIVAL_UNLOCKED = "SURVIVAL_UNLOCKED";

	/// <summary>
	/// Stored as 1 or 0 and read with default 0, so the flag is false until SetStoryPurchased(true)
	/// runs.
	/// </summary>
	private string FULL_STORY_PURCHASED = "FULL_STORY_PURCHASED";

	/// <summary>
	/// Masks the raw index before the search, because the list holds masked values; passing an
	/// already masked value would mask it twice. Throws NullReferenceException if called before
	/// Instance has built the list.
	/// </summary>
	public static bool CharacterAvailable(int i)
	{
		// List.Contains does a linear search over the 14 stored entries.
		return AvailalbleCharacters.Contains(DataMaskManager.Mask(i));
	}

	/// <summary>
	/// Works like CharacterAvailable against the sector list, and needs the same prior
	/// initialisation.
	/// </summary>
	public static bool SectorAvailable(int i)
	{
		return AvailableSectors.Contains(DataMaskManager.Mask(i));
	}

	#endregion

	/// <summary>
	/// Backing field for the lazy singleton; null both before first access and after SelfDestruct.
	/// </summary>
	private static SaveManager _instance;
	/// <summary>
	/// First access constructs the object and runs init before returning it, so a caller never sees
	/// an instance without CharData or the key lists.
	/// </summary>
	public static SaveManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new SaveManager();
				// init is called here rather than in the constructor, so an object made directly
				// with new has null CharData and key lists until init is called on it.
				_instance.init();
			}
			return _instance;
		}
	}

	public SaveManager()
	{
		// Logs once per construction, so each rebuild after SelfDestruct also shows up.
		Trace.Log("NEW SAVE MANAGER");
	}

	/// <summary>
	/// Only clears the static reference. Saved values and the static availability lists stay as
	/// they are until the next Instance access runs init and replaces the lists.
	/// </summary>
	public void SelfDestruct()
	{
		_instance = null;
	}

	/// <summary>
	/// The order matters: initAvailabilityData calls SetUnitUnlocked, which indexes CharData
	/// through GetEnglishName, and initUpgradeData loops over CharData, so initCharacterData must
	/// run first. With another order both would throw on a null list.
	/// </summary>
	public void init()
	{
		initCharacterData();
		initAvailabilityData();
		initUpgradeData();
	}

	/// <summary>
	/// Rebuilds both static lists from scratch and then writes persistent unlock flags, so it runs
	/// on every init, not only on a fresh save.
	/// </summary>
	private void initAvailabilityData()
	{
		// Characters use positions 0 through 13 and sectors use 1 through 5. CharData has 15
		// entries (0 through 14), so this list is written separately from that table.
		AvailalbleCharacters = new List<int>(new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13 });
		AvailableSectors = new List<int>(new int[] { 1, 2, 3, 4, 5 });

		// Each entry is replaced in place by its masked form, so after this loop the lists no
		// longer contain raw indices and all lookups go through Mask.
		for (int i = 0; i < AvailalbleCharacters.Count; ++i)
			AvailalbleCharacters[i] = DataMaskManager.Mask(AvailalbleCharacters[i]);

		for (int i = 0; i < AvailableSectors.Count; ++i)
			AvailableSectors[i] = DataMaskManager.Mask(AvailableSectors[i]);

		// Writes the unlocked flag as 1 for positions 6 through 13 on every init, so any 0 stored
		// for these positions is overwritten each time Instance is built. Positions 0 through 5
		// keep their stored flags; position 0 defaults to unlocked in GetUnitUnlocked.
		SetUnitUnlocked(6, true);
		SetUnitUnlocked(7, true);
		SetUnitUnlocked(8, true);
		SetUnitUnlocked(9, true);
		SetUnitUnlocked(10, true);
		SetUnitUnlocked(11, true);
		SetUnitUnlocked(12, true);
		SetUnitUnlocked(13, true);
	}

	/// <summary>
	/// Builds the fixed table of 15 characters in order, so each entry's index field equals its
	/// list position (0 through 14). Each entry has seven upgrades with indexes 0 through 6.
	/// Display names and descriptions are resolved once here through LocalizableText, so they
	/// reflect the language active at init time.
	/// </summary>
	private void initCharacterData()
	{
		// Characters
		CharData = new List<CharacterData>();

		// A struct local without new: the compiler only allows it to be used as a whole once every
		// field has been assigned. A field added to CharacterData therefore has to be set in each
		// block below before its CharData.Add.
		CharacterData character;
		// Reused the same way for every upgrade; all six fields are reassigned before each Add, so
		// no value leaks from one upgrade into the next.
		UpgradeData upgrade;
		// Position 0 is the only entry priced at 0, and GetUnitUnlocked treats it as unlocked when
		// no flag is stored.
		character.index = 0;
		character.name = LocalizableText.getLocalTextAt("alien1_name");
		character.animator_key = "Sprites/Aliens/Eddie/Eddie";
		character.sprite_key = "Sprites/Aliens/Eddie/Idle/eddy_idle0001";
		character.upgrade_key = "EDDIE_LEVEL";
		character.kills_key = "EDDIE_KILLS";
		character.textures_folder = "Sprites/Aliens/Eddie";
		character.description = LocalizableText.getLocalTextAt("alien1_desc");
		// A fresh list for each character is required. CharacterData is a struct, but its List
		// fields are references, so reusing one list would make every stored entry share and keep
		// growing the same components.
		character.components = new List<string>();
		character.components.Add("EddieShoot");
		// Also a new list per character, for the same reason: the copy added to CharData keeps a
		// reference to this list, not a snapshot of it.
		character.upgrades = new List<UpgradeData>();
		character.price = 0;
		// Upgrade order in the list is the upgrade index used by GetUpgradeForUnit and
		// AddUpgradeForUnit, so reordering these entries changes which saved level belongs to
		// which upgrade.
		upgrade.index = 0;
		upgrade.name = LocalizableText.getLocalTextAt("alien1_upgrade1_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien1_upgrade1_desc");
		// The first upgrades of each character are marked unique, and the rest are non-unique.
		// Across the whole table every non-unique upgrade costs 250.
		upgrade.unique = true;
		upgrade.price = 750;
		upgrade.icon = "Sprites/Powerups/asset_interceptor";
		// List.Add stores a copy of the struct, so the following assignments to upgrade do not
		// change the entry just added.
		character.upgrades.Add(upgrade);
		upgrade.index = 1;
		upgrade.name = LocalizableText.getLocalTextAt("alien1_upgrade2_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien1_upgrade2_desc");
		upgrade.unique = true;
		upgrade.price = 750;
		upgrade.icon = "Sprites/Powerups/asset_up_bullet";
		character.upgrades.Add(upgrade);
		upgrade.index = 2;
		upgrade.name = LocalizableText.getLocalTextAt("alien1_upgrade3_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien1_upgrade3_desc");
		upgrade.unique = true;
		upgrade.price = 750;
		upgrade.icon = "Sprites/Powerups/asset_up_bullet";
		character.upgrades.Add(upgrade);
		upgrade.index = 3;
		upgrade.name = LocalizableText.getLocalTextAt("alien1_upgrade4_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien1_upgrade4_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_up_damage";
		character.upgrades.Add(upgrade);
		upgrade.index = 4;
		upgrade.name = LocalizableText.getLocalTextAt("alien1_upgrade5_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien1_upgrade5_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_up_shield";
		character.upgrades.Add(upgrade);
		upgrade.index = 5;
		upgrade.name = LocalizableText.getLocalTextAt("alien1_upgrade6_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien1_upgrade6_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_up_health";
		character.upgrades.Add(upgrade);
		upgrade.index = 6;
		upgrade.name = LocalizableText.getLocalTextAt("alien1_upgrade7_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien1_upgrade7_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_up_range";
		character.upgrades.Add(upgrade);
		// Adds a copy of character that holds references to the two lists built above; the next
		// block allocates new lists before filling them.
		CharData.Add(character);

		// Price 1500; three unique upgrades priced 500, 1000 and 750 come before the four
		// non-unique ones at 250.
		character.index = 1;
		character.name = LocalizableText.getLocalTextAt("alien2_name");
		character.animator_key = "Sprites/Aliens/Rifle/Rifle";
		character.sprite_key = "Sprites/Aliens/Rifle/Idle/rifle_alien_idle0001";
		character.upgrade_key = "RIFLE_LEVEL";
		character.kills_key = "RIFLE_KILLS";
		character.textures_folder = "Sprites/Aliens/Rifle";
		character.description = LocalizableText.getLocalTextAt("alien2_desc");
		character.components = new List<string>();
		character.components.Add("AssaultRifleShoot");
		character.upgrades = new List<UpgradeData>();
		character.price = 1500;
		upgrade.index = 0;
		upgrade.name = LocalizableText.getLocalTextAt("alien2_upgrade1_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien2_upgrade1_desc");
		upgrade.unique = true;
		upgrade.price = 500;
		upgrade.icon = "Sprites/Powerups/asset_pierce";
		character.upgrades.Add(upgrade);
		upgrade.index = 1;
		upgrade.name = LocalizableText.getLocalTextAt("alien2_upgrade2_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien2_upgrade2_desc");
		upgrade.unique = true;
		upgrade.price = 1000;
		upgrade.icon = "Sprites/Powerups/asset_multishot";
		character.upgrades.Add(upgrade);
		upgrade.index = 2;
		upgrade.name = LocalizableText.getLocalTextAt("alien2_upgrade3_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien2_upgrade3_desc");
		upgrade.unique = true;
		upgrade.price = 750;
		upgrade.icon = "Sprites/Powerups/asset_multishot";
		character.upgrades.Add(upgrade);
		upgrade.index = 3;
		upgrade.name = LocalizableText.getLocalTextAt("alien2_upgrade4_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien2_upgrade4_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_up_damage";
		character.upgrades.Add(upgrade);
		upgrade.index = 4;
		upgrade.name = LocalizableText.getLocalTextAt("alien2_upgrade5_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien2_upgrade5_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_cooldown";
		character.upgrades.Add(upgrade);
		upgrade.index = 5;
		upgrade.name = LocalizableText.getLocalTextAt("alien2_upgrade6_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien2_upgrade6_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_up_health";
		character.upgrades.Add(upgrade);
		upgrade.index = 6;
		upgrade.name = LocalizableText.getLocalTextAt("alien2_upgrade7_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien2_upgrade7_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_up_range";
		character.upgrades.Add(upgrade);
		CharData.Add(character);

		// Price 2000; this entry has four unique upgrades (indexes 0 through 3) and three
		// non-unique ones.
		character.index = 2;
		character.name = LocalizableText.getLocalTextAt("alien3_name");
		character.animator_key = "Sprites/Aliens/Missile/Missile";
		character.sprite_key = "Sprites/Aliens/Missile/Idle/missle_alien_idle0001";
		character.upgrade_key = "MISSILE_LEVEL";
		character.kills_key = "MISSILE_KILLS";
		character.textures_folder = "Sprites/Aliens/Missile";
		character.description = LocalizableText.getLocalTextAt("alien3_desc");
		character.components = new List<string>();
		character.components.Add("MissilesShoot");
		character.upgrades = new List<UpgradeData>();
		character.price = 2000;
		upgrade.index = 0;
		upgrade.name = LocalizableText.getLocalTextAt("alien3_upgrade1_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien3_upgrade1_desc");
		upgrade.unique = true;
		upgrade.price = 750;
		upgrade.icon = "Sprites/Powerups/asset_up_bullet";
		character.upgrades.Add(upgrade);
		upgrade.index = 1;
		upgrade.name = LocalizableText.getLocalTextAt("alien3_upgrade2_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien3_upgrade2_desc");
		upgrade.unique = true;
		upgrade.price = 750;
		upgrade.icon = "Sprites/Powerups/asset_up_bullet";
		character.upgrades.Add(upgrade);
		upgrade.index = 2;
		upgrade.name = LocalizableText.getLocalTextAt("alien3_upgrade3_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien3_upgrade3_desc");
		upgrade.unique = true;
		upgrade.price = 1250;
		upgrade.icon = "Sprites/Powerups/asset_multishot";
		character.upgrades.Add(upgrade);
		upgrade.index = 3;
		upgrade.name = LocalizableText.getLocalTextAt("alien3_upgrade4_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien3_upgrade4_desc");
		upgrade.unique = true;
		upgrade.price = 750;
		upgrade.icon = "Sprites/Powerups/asset_cooldown";
		character.upgrades.Add(upgrade);
		upgrade.index = 4;
		upgrade.name = LocalizableText.getLocalTextAt("alien3_upgrade5_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien3_upgrade5_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_up_damage";
		character.upgrades.Add(upgrade);
		upgrade.index = 5;
		upgrade.name = LocalizableText.getLocalTextAt("alien3_upgrade6_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien3_upgrade6_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_up_health";
		character.upgrades.Add(upgrade);
		upgrade.index = 6;
		upgrade.name = LocalizableText.getLocalTextAt("alien3_upgrade7_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien3_upgrade7_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_up_range";
		character.upgrades.Add(upgrade);
		CharData.Add(character);

		// Price 3000; four unique upgrades, so only indexes 4 through 6 are the 250-coin
		// repeatable ones.
		character.index = 3;
		character.name = LocalizableText.getLocalTextAt("alien4_name");
		character.animator_key = "Sprites/Aliens/Tank/Tank";
		character.sprite_key = "Sprites/Aliens/Tank/Idle/tank_alien_idle0001";
		character.upgrade_key = "TANK_LEVEL";
		character.kills_key = "TANK_KILLS";
		character.textures_folder = "Sprites/Aliens/Tank";
		character.description = LocalizableText.getLocalTextAt("alien4_desc");
		character.components = new List<string>();
		character.components.Add("ShotgunShoot");
		character.upgrades = new List<UpgradeData>();
		character.price = 3000;
		upgrade.index = 0;
		upgrade.name = LocalizableText.getLocalTextAt("alien4_upgrade1_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien4_upgrade1_desc");
		upgrade.unique = true;
		upgrade.price = 500;
		upgrade.icon = "Sprites/Powerups/asset_pierce";
		character.upgrades.Add(upgrade);
		upgrade.index = 1;
		upgrade.name = LocalizableText.getLocalTextAt("alien4_upgrade2_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien4_upgrade2_desc");
		upgrade.unique = true;
		upgrade.price = 1000;
		upgrade.icon = "Sprites/Powerups/asset_interceptor";
		character.upgrades.Add(upgrade);
		upgrade.index = 2;
		upgrade.name = LocalizableText.getLocalTextAt("alien4_upgrade3_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien4_upgrade3_desc");
		upgrade.unique = true;
		upgrade.price = 1250;
		upgrade.icon = "Sprites/Powerups/asset_explosion";
		character.upgrades.Add(upgrade);
		upgrade.index = 3;
		upgrade.name = LocalizableText.getLocalTextAt("alien4_upgrade4_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien4_upgrade4_desc");
		upgrade.unique = true;
		upgrade.price = 750;
		upgrade.icon = "Sprites/Powerups/asset_shield_recharge";
		character.upgrades.Add(upgrade);
		upgrade.index = 4;
		upgrade.name = LocalizableText.getLocalTextAt("alien4_upgrade5_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien4_upgrade5_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_up_damage";
		character.upgrades.Add(upgrade);
		upgrade.index = 5;
		upgrade.name = LocalizableText.getLocalTextAt("alien4_upgrade6_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien4_upgrade6_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_up_health";
		character.upgrades.Add(upgrade);
		upgrade.index = 6;
		upgrade.name = LocalizableText.getLocalTextAt("alien4_upgrade7_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien4_upgrade7_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_up_shield";
		character.upgrades.Add(upgrade);
		CharData.Add(character);

		// Price 3500; four unique upgrades priced 750, 750, 1250 and 750.
		character.index = 4;
		character.name = LocalizableText.getLocalTextAt("alien5_name");
		character.animator_key = "Sprites/Aliens/Sniper/Sniper";
		character.sprite_key = "Sprites/Aliens/Sniper/Idle/sniper_alien_idle0001";
		character.upgrade_key = "SNIPER_LEVEL";
		character.kills_key = "SNIPER_KILLS";
		character.textures_folder = "Sprites/Aliens/Sniper";
		character.description = LocalizableText.getLocalTextAt("alien5_desc");
		character.components = new List<string>();
		character.components.Add("SniperShoot");
		character.upgrades = new List<UpgradeData>();
		character.price = 3500;
		upgrade.index = 0;
		upgrade.name = LocalizableText.getLocalTextAt("alien5_upgrade1_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien5_upgrade1_desc");
		upgrade.unique = true;
		upgrade.price = 750;
		upgrade.icon = "Sprites/Powerups/asset_rapid";
		character.upgrades.Add(upgrade);
		upgrade.index = 1;
		upgrade.name = LocalizableText.getLocalTextAt("alien5_upgrade2_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien5_upgrade2_desc");
		upgrade.unique = true;
		upgrade.price = 750;
		upgrade.icon = "Sprites/Powerups/asset_up_bullet";
		character.upgrades.Add(upgrade);
		upgrade.index = 2;
		upgrade.name = LocalizableText.getLocalTextAt("alien5_upgrade3_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien5_upgrade3_desc");
		upgrade.unique = true;
		upgrade.price = 1250;
		upgrade.icon = "Sprites/Powerups/asset_multishot";
		character.upgrades.Add(upgrade);
		upgrade.index = 3;
		upgrade.name = LocalizableText.getLocalTextAt("alien5_upgrade4_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien5_upgrade4_desc");
		upgrade.unique = true;
		upgrade.price = 750;
		upgrade.icon = "Sprites/Powerups/asset_cooldown";
		character.upgrades.Add(upgrade);
		upgrade.index = 4;
		upgrade.name = LocalizableText.getLocalTextAt("alien5_upgrade5_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien5_upgrade5_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_up_damage";
		character.upgrades.Add(upgrade);
		upgrade.index = 5;
		upgrade.name = LocalizableText.getLocalTextAt("alien5_upgrade6_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien5_upgrade6_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_up_health";
		character.upgrades.Add(upgrade);
		upgrade.index = 6;
		upgrade.name = LocalizableText.getLocalTextAt("alien5_upgrade7_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien5_upgrade7_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_up_range";
		character.upgrades.Add(upgrade);
		CharData.Add(character);

		// Price 4000; the unique upgrades here cost 1000, 500 and 750.
		character.index = 5;
		character.name = LocalizableText.getLocalTextAt("alien6_name");
		character.animator_key = "Sprites/Aliens/Energy/Energy";
		character.sprite_key = "Sprites/Aliens/Energy/Idle/energy_alien_idle0001";
		character.upgrade_key = "ENERGY_LEVEL";
		character.kills_key = "ENERGY_KILLS";
		character.textures_folder = "Sprites/Aliens/Energy";
		character.description = LocalizableText.getLocalTextAt("alien6_desc");
		character.components = new List<string>();
		character.components.Add("EnergyGunShoot");
		character.upgrades = new List<UpgradeData>();
		character.price = 4000;
		upgrade.index = 0;
		upgrade.name = LocalizableText.getLocalTextAt("alien6_upgrade1_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien6_upgrade1_desc");
		upgrade.unique = true;
		upgrade.price = 1000;
		upgrade.icon = "Sprites/Powerups/asset_explosion";
		character.upgrades.Add(upgrade);
		upgrade.index = 1;
		upgrade.name = LocalizableText.getLocalTextAt("alien6_upgrade2_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien6_upgrade2_desc");
		upgrade.unique = true;
		upgrade.price = 500;
		upgrade.icon = "Sprites/Powerups/asset_shield_recharge";
		character.upgrades.Add(upgrade);
		upgrade.index = 2;
		upgrade.name = LocalizableText.getLocalTextAt("alien6_upgrade3_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien6_upgrade3_desc");
		upgrade.unique = true;
		upgrade.price = 750;
		upgrade.icon = "Sprites/Powerups/asset_up_damage";
		character.upgrades.Add(upgrade);
		upgrade.index = 3;
		upgrade.name = LocalizableText.getLocalTextAt("alien6_upgrade4_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien6_upgrade4_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_up_shield";
		character.upgrades.Add(upgrade);
		upgrade.index = 4;
		upgrade.name = LocalizableText.getLocalTextAt("alien6_upgrade5_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien6_upgrade5_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_up_damage";
		character.upgrades.Add(upgrade);
		upgrade.index = 5;
		upgrade.name = LocalizableText.getLocalTextAt("alien6_upgrade6_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien6_upgrade6_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_up_health";
		character.upgrades.Add(upgrade);
		upgrade.index = 6;
		upgrade.name = LocalizableText.getLocalTextAt("alien6_upgrade7_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien6_upgrade7_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_up_range";
		character.upgrades.Add(upgrade);
		CharData.Add(character);

		// From this entry on, the localization key number no longer follows the list position:
		// position 6 uses the alien9 keys, so code must look characters up by position, not by
		// text key.
		character.index = 6;
		character.name = LocalizableText.getLocalTextAt("alien9_name");
		character.animator_key = "Sprites/Aliens/Geist/Geist";
		character.sprite_key = "Sprites/Aliens/Geist/Idle";
		character.upgrade_key = "GEIST_LEVEL";
		character.kills_key = "GEIST_KILLS";
		character.textures_folder = "Sprites/Aliens/Geist";
		character.description = LocalizableText.getLocalTextAt("alien9_desc");
		character.components = new List<string>();
		character.components.Add("GhostShoot");
		character.upgrades = new List<UpgradeData>();
		character.price = 5000;
		upgrade.index = 0;
		upgrade.name = LocalizableText.getLocalTextAt("alien9_upgrade1_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien9_upgrade1_desc");
		upgrade.unique = true;
		upgrade.price = 750;
		upgrade.icon = "Sprites/Powerups/asset_up_bullet";
		character.upgrades.Add(upgrade);
		upgrade.index = 1;
		upgrade.name = LocalizableText.getLocalTextAt("alien9_upgrade2_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien9_upgrade2_desc");
		upgrade.unique = true;
		upgrade.price = 1000;
		upgrade.icon = "Sprites/Powerups/asset_interceptor";
		character.upgrades.Add(upgrade);
		upgrade.index = 2;
		upgrade.name = LocalizableText.getLocalTextAt("alien9_upgrade3_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien9_upgrade3_desc");
		upgrade.unique = true;
		upgrade.price = 750;
		upgrade.icon = "Sprites/Powerups/asset_pierce";
		character.upgrades.Add(upgrade);
		upgrade.index = 3;
		upgrade.name = LocalizableText.getLocalTextAt("alien9_upgrade4_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien9_upgrade4_desc");
		upgrade.unique = true;
		upgrade.price = 1000;
		upgrade.icon = "Sprites/Powerups/asset_up_damage";
		character.upgrades.Add(upgrade);
		upgrade.index = 4;
		upgrade.name = LocalizableText.getLocalTextAt("alien9_upgrade5_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien9_upgrade5_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_up_damage";
		character.upgrades.Add(upgrade);
		upgrade.index = 5;
		upgrade.name = LocalizableText.getLocalTextAt("alien9_upgrade6_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien9_upgrade6_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_up_health";
		character.upgrades.Add(upgrade);
		upgrade.index = 6;
		upgrade.name = LocalizableText.getLocalTextAt("alien9_upgrade7_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien9_upgrade7_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_up_range";
		character.upgrades.Add(upgrade);
		CharData.Add(character);

		// Position 7, price 3000, resolves text from the alien13 keys.
		character.index = 7;
		character.name = LocalizableText.getLocalTextAt("alien13_name");
		character.animator_key = "Sprites/Aliens/Cov/Cov";
		character.sprite_key = "Sprites/Aliens/Cov/Idle";
		character.upgrade_key = "GEIST_LEVEL";
		character.kills_key = "GEIST_KILLS";
		character.textures_folder = "Sprites/Aliens/Cov";
		character.description = LocalizableText.getLocalTextAt("alien13_desc");
		character.components = new List<string>();
		character.components.Add("GrowShoot");
		character.upgrades = new List<UpgradeData>();
		character.price = 3000;
		upgrade.index = 0;
		upgrade.name = LocalizableText.getLocalTextAt("alien13_upgrade1_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien13_upgrade1_desc");
		upgrade.unique = true;
		upgrade.price = 1250;
		upgrade.icon = "Sprites/Powerups/asset_up_bullet";
		character.upgrades.Add(upgrade);
		upgrade.index = 1;
		upgrade.name = LocalizableText.getLocalTextAt("alien13_upgrade2_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien13_upgrade2_desc");
		upgrade.unique = true;
		upgrade.price = 1000;
		upgrade.icon = "Sprites/Powerups/asset_interceptor";
		character.upgrades.Add(upgrade);
		upgrade.index = 2;
		upgrade.name = LocalizableText.getLocalTextAt("alien13_upgrade3_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien13_upgrade3_desc");
		upgrade.unique = true;
		upgrade.price = 500;
		upgrade.icon = "Sprites/Powerups/asset_pierce";
		character.upgrades.Add(upgrade);
		upgrade.index = 3;
		upgrade.name = LocalizableText.getLocalTextAt("alien13_upgrade4_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien13_upgrade4_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_regen";
		character.upgrades.Add(upgrade);
		upgrade.index = 4;
		upgrade.name = LocalizableText.getLocalTextAt("alien13_upgrade5_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien13_upgrade5_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_up_damage";
		character.upgrades.Add(upgrade);
		upgrade.index = 5;
		upgrade.name = LocalizableText.getLocalTextAt("alien13_upgrade6_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien13_upgrade6_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_up_health";
		character.upgrades.Add(upgrade);
		upgrade.index = 6;
		upgrade.name = LocalizableText.getLocalTextAt("alien13_upgrade7_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien13_upgrade7_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_up_range";
		character.upgrades.Add(upgrade);
		CharData.Add(character);

		// Price 6000; the unique upgrades cost 500, 750 and 1000 in that order.
		character.index = 8;
		character.name = LocalizableText.getLocalTextAt("alien11_name");
		character.animator_key = "Sprites/Aliens/Fire/Fire";
		character.sprite_key = "Sprites/Aliens/Fire/Idle";
		character.upgrade_key = "FIRE_LEVEL";
		character.kills_key = "FIRE_KILLS";
		character.textures_folder = "Sprites/Aliens/FIRE";
		character.description = LocalizableText.getLocalTextAt("alien11_desc");
		character.components = new List<string>();
		character.components.Add("FireShoot");
		character.upgrades = new List<UpgradeData>();
		character.price = 6000;
		upgrade.index = 0;
		upgrade.name = LocalizableText.getLocalTextAt("alien11_upgrade1_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien11_upgrade1_desc");
		upgrade.unique = true;
		upgrade.price = 500;
		upgrade.icon = "Sprites/Powerups/asset_pierce";
		character.upgrades.Add(upgrade);
		upgrade.index = 1;
		upgrade.name = LocalizableText.getLocalTextAt("alien11_upgrade2_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien11_upgrade2_desc");
		upgrade.unique = true;
		upgrade.price = 750;
		upgrade.icon = "Sprites/Powerups/asset_up_bullet";
		character.upgrades.Add(upgrade);
		upgrade.index = 2;
		upgrade.name = LocalizableText.getLocalTextAt("alien11_upgrade3_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien11_upgrade3_desc");
		upgrade.unique = true;
		upgrade.price = 1000;
		upgrade.icon = "Sprites/Powerups/asset_explosion";
		character.upgrades.Add(upgrade);
		upgrade.index = 3;
		upgrade.name = LocalizableText.getLocalTextAt("alien11_upgrade4_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien11_upgrade4_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_up_damage";
		character.upgrades.Add(upgrade);
		upgrade.index = 4;
		upgrade.name = LocalizableText.getLocalTextAt("alien11_upgrade5_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien11_upgrade5_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_cooldown";
		character.upgrades.Add(upgrade);
		upgrade.index = 5;
		upgrade.name = LocalizableText.getLocalTextAt("alien11_upgrade6_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien11_upgrade6_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_up_health";
		character.upgrades.Add(upgrade);
		upgrade.index = 6;
		upgrade.name = LocalizableText.getLocalTextAt("alien11_upgrade7_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien11_upgrade7_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_up_range";
		character.upgrades.Add(upgrade);
		CharData.Add(character);

		// Position 9 uses the alien7 text keys and costs 4500.
		character.index = 9;
		character.name = LocalizableText.getLocalTextAt("alien7_name");
		character.animator_key = "Sprites/Aliens/Bomb/Bomb";
		character.sprite_key = "Sprites/Aliens/Bomb/Idle";
		character.upgrade_key = "BOMB_LEVEL";
		character.kills_key = "BOMB_KILLS";
		character.textures_folder = "Sprites/Aliens/Bomb";
		character.description = LocalizableText.getLocalTextAt("alien7_desc");
		character.components = new List<string>();
		character.components.Add("CrystalShoot");
		character.upgrades = new List<UpgradeData>();
		character.price = 4500;
		upgrade.index = 0;
		upgrade.name = LocalizableText.getLocalTextAt("alien7_upgrade1_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien7_upgrade1_desc");
		upgrade.unique = true;
		upgrade.price = 1250;
		upgrade.icon = "Sprites/Powerups/asset_explosion";
		character.upgrades.Add(upgrade);
		upgrade.index = 1;
		upgrade.name = LocalizableText.getLocalTextAt("alien7_upgrade3_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien7_upgrade3_desc");
		upgrade.unique = true;
		upgrade.price = 500;
		upgrade.icon = "Sprites/Powerups/asset_up_bullet";
		character.upgrades.Add(upgrade);
		upgrade.index = 2;
		upgrade.name = LocalizableText.getLocalTextAt("alien7_upgrade2_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien7_upgrade2_desc");
		upgrade.unique = true;
		upgrade.price = 500;
		upgrade.icon = "Sprites/Powerups/asset_up_bullet";
		character.upgrades.Add(upgrade);
		upgrade.index = 3;
		upgrade.name = LocalizableText.getLocalTextAt("alien7_upgrade4_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien7_upgrade4_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_up_damage";
		character.upgrades.Add(upgrade);
		upgrade.index = 4;
		upgrade.name = LocalizableText.getLocalTextAt("alien7_upgrade5_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien7_upgrade5_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_up_damage";
		character.upgrades.Add(upgrade);
		upgrade.index = 5;
		upgrade.name = LocalizableText.getLocalTextAt("alien7_upgrade6_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien7_upgrade6_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_up_health";
		character.upgrades.Add(upgrade);
		upgrade.index = 6;
		upgrade.name = LocalizableText.getLocalTextAt("alien7_upgrade7_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien7_upgrade7_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_up_range";
		character.upgrades.Add(upgrade);
		CharData.Add(character);

		// Position 10, price 5000, with unique upgrades priced 1000, 750 and 500.
		character.index = 10;
		character.name = LocalizableText.getLocalTextAt("alien8_name");
		character.animator_key = "Sprites/Aliens/Buzz/Buzz";
		character.sprite_key = "Sprites/Aliens/Buzz/Idle";
		character.upgrade_key = "BUZZ_LEVEL";
		character.kills_key = "BUZZ_KILLS";
		character.textures_folder = "Sprites/Aliens/Buzz";
		character.description = LocalizableText.getLocalTextAt("alien8_desc");
		character.components = new List<string>();
		character.components.Add("BuzzShoot");
		character.upgrades = new List<UpgradeData>();
		character.price = 5000;
		upgrade.index = 0;
		upgrade.name = LocalizableText.getLocalTextAt("alien8_upgrade1_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien8_upgrade1_desc");
		upgrade.unique = true;
		upgrade.price = 1000;
		upgrade.icon = "Sprites/Powerups/asset_up_bullet";
		character.upgrades.Add(upgrade);
		upgrade.index = 1;
		upgrade.name = LocalizableText.getLocalTextAt("alien8_upgrade2_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien8_upgrade2_desc");
		upgrade.unique = true;
		upgrade.price = 750;
		upgrade.icon = "Sprites/Powerups/asset_explosion";
		character.upgrades.Add(upgrade);
		upgrade.index = 2;
		upgrade.name = LocalizableText.getLocalTextAt("alien8_upgrade3_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien8_upgrade3_desc");
		upgrade.unique = true;
		upgrade.price = 500;
		upgrade.icon = "Sprites/Powerups/asset_up_speed";
		character.upgrades.Add(upgrade);
		upgrade.index = 3;
		upgrade.name = LocalizableText.getLocalTextAt("alien8_upgrade4_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien8_upgrade4_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_multishot";
		character.upgrades.Add(upgrade);
		upgrade.index = 4;
		upgrade.name = LocalizableText.getLocalTextAt("alien8_upgrade5_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien8_upgrade5_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_up_damage";
		character.upgrades.Add(upgrade);
		upgrade.index = 5;
		upgrade.name = LocalizableText.getLocalTextAt("alien8_upgrade6_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien8_upgrade6_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_up_health";
		character.upgrades.Add(upgrade);
		upgrade.index = 6;
		upgrade.name = LocalizableText.getLocalTextAt("alien8_upgrade7_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien8_upgrade7_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_up_shield";
		character.upgrades.Add(upgrade);
		CharData.Add(character);

		// Position 11 draws its text from the alien10 keys and costs 5500.
		character.index = 11;
		character.name = LocalizableText.getLocalTextAt("alien10_name");
		character.animator_key = "Sprites/Aliens/Razor/Razor";
		character.sprite_key = "Sprites/Aliens/Razor/Idle";
		character.upgrade_key = "RAZOR_LEVEL";
		character.kills_key = "RAZOR_KILLS";
		character.textures_folder = "Sprites/Aliens/Razor";
		character.description = LocalizableText.getLocalTextAt("alien10_desc");
		character.components = new List<string>();
		character.components.Add("RazorSlash");
		character.upgrades = new List<UpgradeData>();
		character.price = 5500;
		upgrade.index = 0;
		upgrade.name = LocalizableText.getLocalTextAt("alien10_upgrade1_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien10_upgrade1_desc");
		upgrade.unique = true;
		upgrade.price = 750;
		upgrade.icon = "Sprites/Powerups/asset_up_jump";
		character.upgrades.Add(upgrade);
		upgrade.index = 1;
		upgrade.name = LocalizableText.getLocalTextAt("alien10_upgrade2_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien10_upgrade2_desc");
		upgrade.unique = true;
		upgrade.price = 500;
		upgrade.icon = "Sprites/Powerups/asset_up_range";
		character.upgrades.Add(upgrade);
		upgrade.index = 2;
		upgrade.name = LocalizableText.getLocalTextAt("alien10_upgrade3_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien10_upgrade3_desc");
		upgrade.unique = true;
		upgrade.price = 1000;
		upgrade.icon = "Sprites/Powerups/asset_up_bullet";
		character.upgrades.Add(upgrade);
		upgrade.index = 3;
		upgrade.name = LocalizableText.getLocalTextAt("alien10_upgrade4_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien10_upgrade4_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_cooldown";
		character.upgrades.Add(upgrade);
		upgrade.index = 4;
		upgrade.name = LocalizableText.getLocalTextAt("alien10_upgrade5_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien10_upgrade5_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_up_damage";
		character.upgrades.Add(upgrade);
		upgrade.index = 5;
		upgrade.name = LocalizableText.getLocalTextAt("alien10_upgrade6_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien10_upgrade6_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_up_health";
		character.upgrades.Add(upgrade);
		upgrade.index = 6;
		upgrade.name = LocalizableText.getLocalTextAt("alien10_upgrade7_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien10_upgrade7_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_up_shield";
		character.upgrades.Add(upgrade);
		CharData.Add(character);


		// Position 12 takes its text from the alien14 keys, price 6500.
		character.index = 12;
		character.name = LocalizableText.getLocalTextAt("alien14_name");
		character.animator_key = "Sprites/Aliens/Goblyn/Goblyn";
		character.sprite_key = "Sprites/Aliens/Goblyn/Character";
		character.upgrade_key = "GOBLYN_LEVEL";
		character.kills_key = "GOBLYN_KILLS";
		character.textures_folder = "Sprites/Aliens/Goblyn";
		character.description = LocalizableText.getLocalTextAt("alien14_desc");
		character.components = new List<string>();
		character.components.Add("GoblynShoot");
		character.upgrades = new List<UpgradeData>();
		character.price = 6500;
		upgrade.index = 0;
		upgrade.name = LocalizableText.getLocalTextAt("alien14_upgrade1_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien14_upgrade1_desc");
		upgrade.unique = true;
		upgrade.price = 500;
		upgrade.icon = "Sprites/Powerups/asset_explosion";
		character.upgrades.Add(upgrade);
		upgrade.index = 1;
		upgrade.name = LocalizableText.getLocalTextAt("alien14_upgrade2_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien14_upgrade2_desc");
		upgrade.unique = true;
		upgrade.price = 750;
		upgrade.icon = "Sprites/Powerups/asset_up_bullet";
		character.upgrades.Add(upgrade);
		upgrade.index = 2;
		upgrade.name = LocalizableText.getLocalTextAt("alien14_upgrade3_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien14_upgrade3_desc");
		upgrade.unique = true;
		upgrade.price = 1000;
		upgrade.icon = "Sprites/Powerups/asset_pierce";
		character.upgrades.Add(upgrade);
		upgrade.index = 3;
		upgrade.name = LocalizableText.getLocalTextAt("alien14_upgrade4_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien14_upgrade4_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_multishot";
		character.upgrades.Add(upgrade);
		upgrade.index = 4;
		upgrade.name = LocalizableText.getLocalTextAt("alien14_upgrade5_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien14_upgrade5_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_up_damage";
		character.upgrades.Add(upgrade);
		upgrade.index = 5;
		upgrade.name = LocalizableText.getLocalTextAt("alien14_upgrade6_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien14_upgrade6_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_up_health";
		character.upgrades.Add(upgrade);
		upgrade.index = 6;
		upgrade.name = LocalizableText.getLocalTextAt("alien14_upgrade7_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien14_upgrade7_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_cooldown";
		character.upgrades.Add(upgrade);
		CharData.Add(character);


		// Position 13 uses the alien12 keys and costs 6500, like position 12.
		character.index = 13;
		character.name = LocalizableText.getLocalTextAt("alien12_name");
		character.animator_key = "Sprites/Aliens/Tron/Tron";
		character.sprite_key = "Sprites/Aliens/Tron/Idle";
		character.upgrade_key = "TRON_LEVEL";
		character.kills_key = "TRON_KILLS";
		character.textures_folder = "Sprites/Aliens/Tron";
		character.description = LocalizableText.getLocalTextAt("alien12_desc");
		character.components = new List<string>();
		character.components.Add("TronShoot");
		character.upgrades = new List<UpgradeData>();
		character.price = 6500;
		upgrade.index = 0;
		upgrade.name = LocalizableText.getLocalTextAt("alien12_upgrade1_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien12_upgrade1_desc");
		upgrade.unique = true;
		upgrade.price = 500;
		upgrade.icon = "Sprites/Powerups/asset_interceptor";
		character.upgrades.Add(upgrade);
		upgrade.index = 1;
		upgrade.name = LocalizableText.getLocalTextAt("alien12_upgrade2_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien12_upgrade2_desc");
		upgrade.unique = true;
		upgrade.price = 750;
		upgrade.icon = "Sprites/Powerups/asset_up_bullet";
		character.upgrades.Add(upgrade);
		upgrade.index = 2;
		upgrade.name = LocalizableText.getLocalTextAt("alien12_upgrade3_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien12_upgrade3_desc");
		upgrade.unique = true;
		upgrade.price = 1000;
		upgrade.icon = "Sprites/Powerups/asset_pierce";
		character.upgrades.Add(upgrade);
		upgrade.index = 3;
		upgrade.name = LocalizableText.getLocalTextAt("alien12_upgrade4_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien12_upgrade4_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_up_damage";
		character.upgrades.Add(upgrade);
		upgrade.index = 4;
		upgrade.name = LocalizableText.getLocalTextAt("alien12_upgrade5_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien12_upgrade5_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_up_shield";
		character.upgrades.Add(upgrade);
		upgrade.index = 5;
		upgrade.name = LocalizableText.getLocalTextAt("alien12_upgrade6_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien12_upgrade6_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_up_health";
		character.upgrades.Add(upgrade);
		upgrade.index = 6;
		upgrade.name = LocalizableText.getLocalTextAt("alien12_upgrade7_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien12_upgrade7_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_up_range";
		character.upgrades.Add(upgrade);
		CharData.Add(character);

		// Last entry, position 14, price 6500; GetEnglishName(14) and every per-unit key for this
		// position come from the name resolved here.
		character.index = 14;
		character.name = LocalizableText.getLocalTextAt("alien14_name");
		character.animator_key = "Sprites/Aliens/Astro/Astro";
		character.sprite_key = "Sprites/Aliens/Astro/Idle";
		character.upgrade_key = "ASTRO_LEVEL";
		character.kills_key = "ASTRO_KILLS";
		character.textures_folder = "Sprites/Aliens/Astro";
		character.description = LocalizableText.getLocalTextAt("alien14_desc");
		character.components = new List<string>();
		character.components.Add("AstroShoot");
		character.upgrades = new List<UpgradeData>();
		character.price = 6500;
		upgrade.index = 0;
		upgrade.name = LocalizableText.getLocalTextAt("alien14_upgrade1_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien14_upgrade1_desc");
		upgrade.unique = true;
		upgrade.price = 500;
		upgrade.icon = "Sprites/Powerups/asset_interceptor";
		character.upgrades.Add(upgrade);
		upgrade.index = 1;
		upgrade.name = LocalizableText.getLocalTextAt("alien14_upgrade2_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien14_upgrade2_desc");
		upgrade.unique = true;
		upgrade.price = 750;
		upgrade.icon = "Sprites/Powerups/asset_up_bullet";
		character.upgrades.Add(upgrade);
		upgrade.index = 2;
		upgrade.name = LocalizableText.getLocalTextAt("alien14_upgrade3_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien14_upgrade3_desc");
		upgrade.unique = true;
		upgrade.price = 1000;
		upgrade.icon = "Sprites/Powerups/asset_pierce";
		character.upgrades.Add(upgrade);
		upgrade.index = 3;
		upgrade.name = LocalizableText.getLocalTextAt("alien14_upgrade4_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien14_upgrade4_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_up_damage";
		character.upgrades.Add(upgrade);
		upgrade.index = 4;
		upgrade.name = LocalizableText.getLocalTextAt("alien14_upgrade5_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien14_upgrade5_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_up_shield";
		character.upgrades.Add(upgrade);
		upgrade.index = 5;
		upgrade.name = LocalizableText.getLocalTextAt("alien14_upgrade6_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien14_upgrade6_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_up_health";
		character.upgrades.Add(upgrade);
		upgrade.index = 6;
		upgrade.name = LocalizableText.getLocalTextAt("alien14_upgrade7_name");
		upgrade.description = LocalizableText.getLocalTextAt("alien14_upgrade7_desc");
		upgrade.unique = false;
		upgrade.price = 250;
		upgrade.icon = "Sprites/Powerups/asset_up_range";
		character.upgrades.Add(upgrade);
		CharData.Add(character);
	}


	/// <summary>
	/// Filled only by initCharacterData; positions in this list are the unitIndex and index
	/// arguments taken by the per-unit methods below.
	/// </summary>
	public List<CharacterData> CharData;

	/// <summary>
	/// Static description of one playable character. Keys and paths are plain strings resolved
	/// elsewhere, and name and description already hold localized text.
	/// </summary>
	public struct CharacterData
	{
		public int index;
		public string name;
		public string animator_key;
		public string sprite_key;
		/// <summary>
		/// Collected into UPGRADE_LEVEL by initUpgradeData; per-upgrade levels are stored under
		/// keys built from the English name instead.
		/// </summary>
		public string upgrade_key;
		public string kills_key;
		public string description;
		public string textures_folder;
		/// <summary>
		/// Holds the names of the components listed for this character as strings; this class only
		/// stores them.
		/// </summary>
		public List<string> components;
		public List<UpgradeData> upgrades;
		/// <summary>
		/// Purchase price in coins as listed for this character.
		/// </summary>
		public int price;
	}

	/// <summary>
	/// One entry in a character's upgrade list; index matches its list position within that
	/// character.
	/// </summary>
	public struct UpgradeData
	{
		public int index;
		public string name;
		public string description;
		/// <summary>
		/// Marks an upgrade as one of the first group for its character; the 250-coin upgrades
		/// later in each list all have it false.
		/// </summary>
		public bool unique;
		public int price;
		public string icon;
	}

	/// <summary>
	/// Converts the localized name stored in CharData back through
	/// LocalizableText.getEnglishTextOf. The result is the stem of every per-unit storage key, so
	/// unlock, upgrade and ticket values are keyed by it rather than by the display language. An
	/// index outside 0 through 14 throws ArgumentOutOfRangeException from the list indexer.
	/// </summary>
	public string GetEnglishName(int index)
	{
		return LocalizableText.getEnglishTextOf(CharData[index].name);
	}

	/// <summary>
	/// Rebuilds both key lists from CharData in list order, so it must run after initCharacterData;
	/// running it twice replaces the lists instead of appending to them.
	/// </summary>
	private void initUpgradeData()
	{
		UPGRADE_LEVEL = new List<string>();
		KILLS = new List<string>();

		for (int i = 0; i < CharData.Count; ++i)
		{
			UPGRADE_LEVEL.Add(CharData[i].upgrade_key);
			KILLS.Add(CharData[i].kills_key);
		}
	}

	/// <summary>
	/// Returns 0 when no coin value has been stored.
	/// </summary>
	public int GetCoins()
	{
		return DataMaskManager.GetDecryptedInt(COINS, 0);
	}

	/// <summary>
	/// Accepts negative amounts for spending. The sum is floored at 0, and the result is flushed
	/// with PlayerPrefs.Save right away, unlike most other setters in this class.
	/// </summary>
	public void AddCoins(int i)
	{
		int coins = DataMaskManager.GetDecryptedInt(COINS, 0);
		// Example: with 300 coins, AddCoins(-500) computes -200, and Mathf.Max stores 0, so a
		// purchase larger than the balance simply empties it.
		DataMaskManager.SetEncryptedInt(COINS, Mathf.Max(coins + i, 0));
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Writes 0 under the first six UPGRADE_LEVEL keys, those of positions 0 through 5, so
	/// UPGRADE_LEVEL must already hold at least six keys. It does not touch the keys that
	/// GetUpgradeForUnit reads.
	/// </summary>
	public void ResetUpgrades()
	{
		DataMaskManager.SetEncryptedInt(UPGRADE_LEVEL[0], 0);
		DataMaskManager.SetEncryptedInt(UPGRADE_LEVEL[1], 0);
		DataMaskManager.SetEncryptedInt(UPGRADE_LEVEL[2], 0);
		DataMaskManager.SetEncryptedInt(UPGRADE_LEVEL[3], 0);
		DataMaskManager.SetEncryptedInt(UPGRADE_LEVEL[4], 0);
		DataMaskManager.SetEncryptedInt(UPGRADE_LEVEL[5], 0);

	}

	/// <summary>
	/// Default 0 when no run has been recorded.
	/// </summary>
	public int GetLastScore()
	{
		return DataMaskManager.GetDecryptedInt(LAST_SCORE, 0);
	}

	/// <summary>
	/// Defaults to level 1, not 0, when nothing is stored.
	/// </summary>
	public int GetLastLvl()
	{
		return DataMaskManager.GetDecryptedInt(LAST_LVL, 1);
	}

	/// <summary>
	/// Overwrites both values with no comparison, unlike the high-score setters; level is written
	/// before score.
	/// </summary>
	public void SetLastScore(int lastScore, int level)
	{
		DataMaskManager.SetEncryptedInt(LAST_LVL, level);
		DataMaskManager.SetEncryptedInt(LAST_SCORE, lastScore);
	}

	/// <summary>
	/// Defaults to 1, the same as GetLastLvl.
	/// </summary>
	public int GetHighLvlEndless()
	{
		return DataMaskManager.GetDecryptedInt(HIGH_LVL_ENDLESS, 1);
	}

	public int GetHighScoreEndless()
	{
		return DataMaskManager.GetDecryptedInt(HIGH_SCORE_ENDLESS, 0);
	}

	/// <summary>
	/// Score and level are kept as a pair: if either one beats its stored value, both are replaced.
	/// </summary>
	public void SetHighScoreEndless(int lastScore, int level)
	{
		int oldHighScore = GetHighScoreEndless();
		int oldHighLvl = GetHighLvlEndless();

		// Example: stored 1000 points at level 5, new run 800 at level 6; the level test passes,
		// so 800 and 6 are saved together. Equal values on both sides write nothing.
		if (lastScore > oldHighScore || level > oldHighLvl)
		{
			DataMaskManager.SetEncryptedInt(HIGH_LVL_ENDLESS, level);
			DataMaskManager.SetEncryptedInt(HIGH_SCORE_ENDLESS, lastScore);
		}
	}

	public int GetHighLvlBoss()
	{
		return DataMaskManager.GetDecryptedInt(HIGH_LVL_BOSS, 1);
	}

	public int GetHighScoreBoss()
	{
		return DataMaskManager.GetDecryptedInt(HIGH_SCORE_BOSS, 0);
	}

	/// <summary>
	/// Same pair rule as SetHighScoreEndless, applied to the boss keys.
	/// </summary>
	public void SetHighScoreBoss(int lastScore, int level)
	{
		int oldHighScore = GetHighScoreBoss();
		int oldHighLvl = GetHighLvlBoss();

		if (lastScore > oldHighScore || level > oldHighLvl)
		{
			DataMaskManager.SetEncryptedInt(HIGH_LVL_BOSS, level);
			DataMaskManager.SetEncryptedInt(HIGH_SCORE_BOSS, lastScore);
		}
	}

	/// <summary>
	/// Stored value greater than 0 means on. When nothing is stored the default 2 applies, so the
	/// result is true until a value of 0 or below is written.
	/// </summary>
	public bool GetGamepad()
	{
		return DataMaskManager.GetDecryptedInt(GAMEPAD, 2) > 0;
	}

	/// <summary>
	/// Returns the same stored integer as GetGamepad, widened to float; the default is 2.0 when
	/// nothing is stored.
	/// </summary>
	public float GetGamepadSize()
	{
		return DataMaskManager.GetDecryptedInt(GAMEPAD, 2);
	}

	/// <summary>
	/// Any call stores a value under the key, which also makes FirstPlay return false unless the
	/// value passed is -1.
	/// </summary>
	public void SetGamepad(int b)
	{
		DataMaskManager.SetEncryptedInt(GAMEPAD, b);
	}

	/// <summary>
	/// Reads the level saved under the English name plus "_UP" plus the upgrade index, and caps it
	/// at 5. For example, a unit named Eddie with upgrade 3 uses the key Eddie_UP3.
	/// </summary>
	public int GetUpgradeForUnit(int unitIndex, int upgradeIndex)
	{
		return Mathf.Min(DataMaskManager.GetDecryptedInt(GetEnglishName(unitIndex) + "_UP" + upgradeIndex, 0), 5);
	}

	/// <summary>
	/// Read, increment, write back, with the same key format as GetUpgradeForUnit; the name is
	/// resolved twice, once for reading and once for writing.
	/// </summary>
	public void AddUpgradeForUnit(int unitIndex, int upgradeIndex)
	{
		int level = DataMaskManager.GetDecryptedInt(GetEnglishName(unitIndex) + "_UP" + upgradeIndex, 0);

		// Caps at 5: a stored 4 becomes 5, and a stored 5 stays 5, so repeated calls at the cap
		// store the same value again. Coins are not handled here.
		level = Mathf.Min(level + 1, 5);

		DataMaskManager.SetEncryptedInt(GetEnglishName(unitIndex) + "_UP" + upgradeIndex, level);
	}

	/// <summary>
	/// Sets the upgrade's level to 0 and, in the same call, writes 1 into the alien purchase
	/// counter, which brings GetAlienPrice back to its starting 500.
	/// </summary>
	public void ResetUpgradeForUnit(int unitIndex, int upgradeIndex)
	{
		DataMaskManager.SetEncryptedInt(GetEnglishName(unitIndex) + "_UP" + upgradeIndex, 0);
		DataMaskManager.SetEncryptedInt(ALIENSBOUGHT, 1);
	}

	/// <summary>
	/// The id is used directly as the storage key, so an achievement id equal to any other key in
	/// this class would read and overwrite that value.
	/// </summary>
	public int LoadAchievementProgress(string id)
	{
		return DataMaskManager.GetDecryptedInt(id, 0);
	}

	/// <summary>
	/// Stores progress as given, with no comparison against the previous value.
	/// </summary>
	public void SaveAchievementProgress(string id, int progress)
	{
		DataMaskManager.SetEncryptedInt(id, progress);
	}

	/// <summary>
	/// A unit counts as unlocked only when the stored value is exactly 1.
	/// </summary>
	public bool GetUnitUnlocked(int index)
	{
		string unit_str = GetEnglishName(index) + "_UNLOCKED";
		// Position 0 defaults to unlocked and every other position defaults to locked when no flag
		// has been stored. Positions 6 through 13 are set to 1 on each init anyway.
		int default_value = (index == 0 ? 1 : 0);

		return DataMaskManager.GetDecryptedInt(unit_str, default_value) == 1;
	}

	/// <summary>
	/// Writes 1 or 0 under the English name plus "_UNLOCKED"; initAvailabilityData relies on this,
	/// which is why CharData must exist before it runs.
	/// </summary>
	public void SetUnitUnlocked(int index, bool b)
	{
		string unit_str = GetEnglishName(index) + "_UNLOCKED";

		DataMaskManager.SetEncryptedInt(unit_str, b ? 1 : 0);
	}

	public void SetAudioOn(bool b)
	{
		DataMaskManager.SetEncryptedInt(AUDIO, b ? 1 : 0);
	}

	/// <summary>
	/// Sound is on by default; only a stored 1 or no stored value counts as on.
	/// </summary>
	public bool GetAudioOn()
	{
		return DataMaskManager.GetDecryptedInt(AUDIO, 1) == 1;
	}

	/// <summary>
	/// Price grows with the purchase counter, which starts at 1. Each loop step adds 500 times the
	/// step number to 1.5 times the previous price rounded up to a multiple of 250, and the final
	/// result is capped at 50000.
	/// </summary>
	public int GetAlienPrice()
	{
		// Uses the same default of 1 as BuyAlienUnlock, so with no stored counter the loop body
		// does not run.
		int bought = DataMaskManager.GetDecryptedInt(ALIENSBOUGHT, 1);

		int currPrice = 500;

		// Trace: counter 1 gives 500. Counter 2: 500 + ceil(750 / 250) × 250 = 1250. Counter 3:
		// 1000 + ceil(1875 / 250) × 250 = 1000 + 2000 = 3000. Counter 4: 1500 + 4500 = 6000. The
		// price then goes 11000, 19000, 31500, and 50750 at counter 8, which is capped.
		for (int i = 1; i < bought; ++i)
		{
			currPrice = i * 500 + Mathf.CeilToInt(Mathf.CeilToInt(currPrice * 1.5f / 250)) * 250;
		}

		// The loop still runs counter − 1 times on every call, even once the cap is reached.
		return Mathf.Min(currPrice, 50000);
	}

	/// <summary>
	/// Charges the current price and then raises the counter, so the amount taken is the price the
	/// player was shown. Callers should check GetCoins against GetAlienPrice first: no comparison
	/// is made here, and AddCoins only floors the balance at 0. Unlocking the unit itself is left
	/// to the caller.
	/// </summary>
	public void BuyAlienUnlock()
	{
		// The price is read before the counter changes; moving the increment above this line would
		// charge the next, higher price.
		int value = -GetAlienPrice();
		AddCoins(value);

		// Read again instead of reusing a value from GetAlienPrice; the default 1 matches the one
		// used there.
		int bought = DataMaskManager.GetDecryptedInt(ALIENSBOUGHT, 1);

		bought++;

		DataMaskManager.SetEncryptedInt(ALIENSBOUGHT, bought);

		// Flushes the new counter; AddCoins already flushed the coin change separately.
		PlayerPrefs.Save();

		// Requires the main camera to carry a UISceneHandler; otherwise GetComponent returns null
		// and this line throws NullReferenceException after the coins and counter have already
		// been saved. The negative amount is passed on as the change.
		Camera.main.GetComponent<UISceneHandler>().UpdateCoins(value);
	}

	/// <summary>
	/// On first call it records today's date and returns it; later calls return the stored date.
	/// </summary>
	public DateTime GetInstallTime()
	{
		// The literal "null" marks a missing value, so a stored string equal to "null" is also
		// treated as never set.
		string str = DataMaskManager.GetDecryptedString(INSTALL_TIME, "null");

		if (str == "null")
		{
			// DateTime.Today has its time set to midnight, so the recorded install time has day
			// resolution.
			DateTime dt = DateTime.Today;
			str = dt.Ticks.ToString();
			DataMaskManager.SetEncryptedString(INSTALL_TIME, str);
		}

		// The stored ticks are rebuilt with DateTimeKind.Unspecified, not Local; long.Parse throws
		// FormatException if the stored string is not a number.
		return new DateTime(long.Parse(str));
	}

	/// <summary>
	/// Both rating values are plain integers with default 0 and no range checks.
	/// </summary>
	public int GetRatingPending()
	{
		return DataMaskManager.GetDecryptedInt(RATING_PENDING, 0);
	}

	public void SetRatingPending(int i)
	{
		DataMaskManager.SetEncryptedInt(RATING_PENDING, i);
	}

	public int GetRatingPlays()
	{
		return DataMaskManager.GetDecryptedInt(RATING_PLAYS, 0);
	}

	public void SetRatingPlays(int i)
	{
		DataMaskManager.SetEncryptedInt(RATING_PLAYS, i);
	}

	/// <summary>
	/// Stored as 1 or 0; unlike endless mode, nothing in this class sets it automatically.
	/// </summary>
	public void SetBossRushUnlocked(bool b)
	{
		DataMaskManager.SetEncryptedInt(BOSS_RUSH_UNLOCKED, b ? 1 : 0);
	}

	public bool GetBossRushUnlocked()
	{
		return DataMaskManager.GetDecryptedInt(BOSS_RUSH_UNLOCKED, 0) == 1;
	}

	public void SetStoryPurchased(bool b)
	{
		DataMaskManager.SetEncryptedInt(FULL_STORY_PURCHASED, b ? 1 : 0);
	}

	public bool GetStoryPurchased()
	{
		return DataMaskManager.GetDecryptedInt(FULL_STORY_PURCHASED, 0) == 1;
	}

	public void SetEndlessUnlocked(bool b)
	{
		DataMaskManager.SetEncryptedInt(ENDLESS_UNLOCKED, b ? 1 : 0);
	}

	/// <summary>
	/// This getter can write. If the saga map's first sector shows stars on its third level, the
	/// unlocked flag is saved before it is read. Once saved, it stays true even if
	/// SetEndlessUnlocked(false) is called later, because the next read sets it again.
	/// </summary>
	public bool GetEndlessUnlocked()
	{
		// Requires SagaMapManager.Instance to have at least one sector with at least three levels;
		// a shorter list throws an index exception before the stored flag is read.
		if (SagaMapManager.Instance.Sectors[0].levels[2].stars > 0)
		{
			SetEndlessUnlocked(true);
		}

		return DataMaskManager.GetDecryptedInt(ENDLESS_UNLOCKED, 0) == 1;
	}

	/// <summary>
	/// One-time flag stored under the literal key "FirstUpgrade": true only after a setter call
	/// with true.
	/// </summary>
	public bool FirstUpgrade
	{
		set
		{
			DataMaskManager.SetEncryptedInt("FirstUpgrade", value ? 1 : 0);
		}
		get
		{
			return DataMaskManager.GetDecryptedInt("FirstUpgrade", 0) == 1;
		}
	}

	/// <summary>
	/// Same scheme as FirstUpgrade, under its own literal key, default false.
	/// </summary>
	public bool FirstCharacter
	{
		set
		{
			DataMaskManager.SetEncryptedInt("FirstCharacter", value ? 1 : 0);
		}
		get
		{
			return DataMaskManager.GetDecryptedInt("FirstCharacter", 0) == 1;
		}
	}

	/// <summary>
	/// Same scheme again, default false until set.
	/// </summary>
	public bool FirstEndless
	{
		set
		{
			DataMaskManager.SetEncryptedInt("FirstEndless", value ? 1 : 0);
		}
		get
		{
			return DataMaskManager.GetDecryptedInt("FirstEndless", 0) == 1;
		}
	}

	// Last version

	public string LastVersion
	{
		// The only string property here; the value is stored as given.
		set
		{
			DataMaskManager.SetEncryptedString("LastVersion", value);
		}
		// Returns the literal default when nothing has been stored, so code comparing it against
		// the running version sees that default on a fresh install.
		get
		{
			return DataMaskManager.GetDecryptedString("LastVersion", "1.0.0");
		}
	}

	/// <summary>
	/// Continue tickets are a single global count with default 0; the setter stores any value,
	/// including negative ones.
	/// </summary>
	public int TicketsContinue
	{
		set
		{
			DataMaskManager.SetEncryptedInt("TicketsContinue", value);
		}
		get
		{
			return DataMaskManager.GetDecryptedInt("TicketsContinue", 0);
		}
	}

	/// <summary>
	/// Per-unit count stored under the English name plus "_TICKETS", default 0.
	/// </summary>
	public int GetTicketsAlien(int index)
	{
		return DataMaskManager.GetDecryptedInt(GetEnglishName(index) + "_TICKETS", 0);
	}

	/// <summary>
	/// Adds value to the current count with no clamp, so a negative value can take the count below
	/// zero.
	/// </summary>
	public void AddTicketsAlien(int index, int value)
	{
		int tickets = GetTicketsAlien(index);

		// The name is resolved again here; the key must match the one GetTicketsAlien built.
		DataMaskManager.SetEncryptedInt(GetEnglishName(index) + "_TICKETS", tickets + value);
	}

	/// <summary>
	/// On by default: the getter returns true when nothing is stored.
	/// </summary>
	public bool HapticFeedback
	{
		set
		{
			DataMaskManager.SetEncryptedInt("HapticFeedback", value ? 1 : 0);
		}
		get
		{
			return DataMaskManager.GetDecryptedInt("HapticFeedback", 1) == 1;
		}
	}

	/// <summary>
	/// Off by default, the opposite of HapticFeedback.
	/// </summary>
	public bool TouchPressure
	{
		set
		{
			DataMaskManager.SetEncryptedInt("TouchPressure", value ? 1 : 0);
		}
		get
		{
			return DataMaskManager.GetDecryptedInt("TouchPressure", 0) == 1;
		}
	}

	/// <summary>
	/// Reading with -1 as the default tells an empty slot apart from any real setting: any stored
	/// value other than -1 makes this false.
	/// </summary>
	public bool FirstPlay()
	{
		return DataMaskManager.GetDecryptedInt(GAMEPAD, -1) == -1;
	}

	/// <summary>
	/// Defaults to level 1 like the other high-level getters.
	/// </summary>
	public int GetHighLvlSurvival()
	{
		return DataMaskManager.GetDecryptedInt(HIGH_LVL_SURVIVAL, 1);
	}

	public int GetHighScoreSurvival()
	{
		return DataMaskManager.GetDecryptedInt(HIGH_SCORE_SURVIVAL, 0);
	}

	/// <summary>
	/// Same pair rule as the endless and boss setters: if either the score or the level improves,
	/// both are overwritten.
	/// </summary>
	public void SetHighScoreSurvival(int lastScore, int level)
	{
		int oldHighScore = GetHighScoreSurvival();
		int oldHighLvl = GetHighLvlSurvival();

		if (lastScore > oldHighScore || level > oldHighLvl)
		{
			DataMaskManager.SetEncryptedInt(HIGH_LVL_SURVIVAL, level);
			DataMaskManager.SetEncryptedInt(HIGH_SCORE_SURVIVAL, lastScore);
		}
	}

	/// <summary>
	/// Stored as 1 or 0 and read with default 0, so survival stays locked until it is set
	/// explicitly.
	/// </summary>
	public void SetSurvivalUnlocked(bool b)
	{
		DataMaskManager.SetEncryptedInt(SURVIVAL_UNLOCKED, b ? 1 : 0);
	}

	public bool GetSurvivalUnlocked()
	{
		return DataMaskManager.GetDecryptedInt(SURVIVAL_UNLOCKED, 0) == 1;
	}
}
