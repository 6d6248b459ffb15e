/*
 * Static shortcut that returns GamesServicesManager.Instance to callers of this class.
 */
using UnityEngine;

public class GameServicesService {

	public static GamesServicesManager Manager 
	{
		get { return GamesServicesManager.Instance; }        
	}
}
