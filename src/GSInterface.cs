/*
 * Base class for game-service back ends. Each operation is an empty virtual for subclasses to
 * override, and _achievementID maps AchievementManager ids to platform ids once a subclass's
 * Initialize fills it.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class GSInterface 
{
    protected GamesServicesManager _manager;
    protected Dictionary<string,string> _achievementID;
	
    public void SetManager(GamesServicesManager manager)
    {
        _manager = manager;
    }

    public virtual void Initialize ()
    {
    }
	
    public virtual void Authenticate(Action<bool> didAuthenticate)
    {
    }

    public virtual void SignOut()
    {
    }

    public virtual void IncrementAchievement(string id)
    {        
    }

    public virtual void SyncAchievements()
    {
    }

    public virtual void OpenNativeAchievements()
    {
    }
}
