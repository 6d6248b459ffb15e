/*
 * Static actions that grant store purchases by writing straight to SaveManager. The bundle methods
 * combine coins, the story unlock, unit unlocks and upgrades.
 */
using UnityEngine;

public class IAPActions 
{
    public static void BuyCoins(int amount)
    {
        SaveManager.Instance.AddCoins(amount);
    }

    public static void BuyStory()
    {
		SaveManager.Instance.SetStoryPurchased(true);
		SagaMapManager.Instance.SaveSectors();
		// Writes the story purchase and saved sectors to disk now rather than waiting for the
		// application to quit.
		PlayerPrefs.Save();
    }

    public static void BuyAliens(int[] indexes)
    {
		for (int i = 0; i < indexes.Length; i++)
		{
			SaveManager.Instance.SetUnitUnlocked(indexes[i], true);
		}
    }

    public static void UpgradeAliens(int[] indexes)
    {
        for(int i = 0; i < indexes.Length; i++)
        {
            // Each unit receives five upgrades at each upgrade index from 0 to 6, which is 35
            // calls per unit.
            for(int j = 0; j < 7; j++)
            {
                SaveManager.Instance.AddUpgradeForUnit(indexes[i], j);
                SaveManager.Instance.AddUpgradeForUnit(indexes[i], j);
                SaveManager.Instance.AddUpgradeForUnit(indexes[i], j);
                SaveManager.Instance.AddUpgradeForUnit(indexes[i], j);
                SaveManager.Instance.AddUpgradeForUnit(indexes[i], j);
            }
        }
    }

	public static void BuyBundle2()
	{
		BuyCoins(50000);
		BuyStory();
		BuyAliens(new int[] { 0, 1, 2, 3, 4, 5 });
	}

	public static void BuyBundle3()
	{
		BuyCoins(50000);
		BuyStory();
		BuyAliens(new int[] { 0, 1, 2, 3, 4, 5 });
        UpgradeAliens(new int[] { 0, 1, 2, 3, 4, 5 });
	}

	public static void BuyBundle4()
	{
		BuyCoins(50000);
		BuyStory();
		// Unlocks twelve units but upgrades only the first six.
		BuyAliens(new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 });
		UpgradeAliens(new int[] { 0, 1, 2, 3, 4, 5 });
	}
}
