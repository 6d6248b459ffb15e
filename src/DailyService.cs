/*
 * Static shortcut that returns DailyManager.Instance to callers of this class.
 */
using UnityEngine;

public class DailyService {

    public static DailyManager Manager 
    {
        get { return DailyManager.Instance; }        
    }
}
