/*
 * Static shortcut that returns IAPManager.Instance to callers of this class.
 */
using UnityEngine;

public class IAPService 
{
	public static IAPManager Manager 
	{
		get { return IAPManager.Instance; }        
	}
}
