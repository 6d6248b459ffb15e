/*
 * Static shortcut that returns ReplayManager.Instance to callers of this class.
 */
using UnityEngine;

public class ReplayService {

	public static ReplayManager Manager 
	{
		get { return ReplayManager.Instance; }        
	}
}
