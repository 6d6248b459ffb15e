/*
 * Tracks daily and short-cycle timers, daily quest flags, game-boost counts and roulette spins,
 * reading and writing every value through DataMaskManager under string keys. Each timer key holds
 * a tick count as text, with a companion key ending in _ACTIVE that holds 1 or 0. Activate methods
 * store the next boundary time and set the flag, check methods clear the flag once enough time has
 * passed, and time-left methods subtract now from the stored time. CheckDailyResets and the
 * network variants first ask UTime for the time and save it under LAST_NETWORK_TIME, then do their
 * work in a callback, so their effects land asynchronously.
 */
using UnityEngine;
using System;
using Assets.UTime;


public class DailyManager
{
    private float DAILY_HOURS = 22f;
    private string DAILY_RESET = "DAILY_RESET";
    private string DAILY_LOGIN = "DAILY_LOGIN";
    private string DAILY_QUEST = "DAILY_QUEST";
    private string DAILY_ROULETTE = "DAILY_ROULETTE";

    private int DAILY_PLAY_NOTIF = 1;
    /// <summary>
    /// Notification id that RouletteStartTimer cancels and then schedules again, so each new
    /// roulette reminder replaces the pending one.
    /// </summary>
    private int DAILY_ROULETTE_NOTIF = 2;

    /// <summary>
    /// Running coin total that UpdateDailyCollect must reach to mark the collect quest done.
    /// </summary>
    public int DQ_COINS_MAX = 500;

    /// <summary>
    /// In-memory copy of the games used. Only GetGameBoostWillReset and ResetGameBoost sync it and
    /// MAX_GAMES with storage, and GetRemainingGameBoosts reads these copies.
    /// </summary>
    private int CURRENT_GAMES;

// + DAILY MULTIADS
    private string DAILY_MULTIADS = "DAILY_MULTIADS";
    private float DM_HOURS = 22f;

// + DAILY ADS
    private string DAILY_ADS = "DAILY_ADS";
    /// <summary>
    /// Fractional hours work because the timer loops step with DateTime.AddHours, which takes a
    /// double.
    /// </summary>
    private float DA_HOURS = 0.5f; // 30 Minutes

// + DAILY BOOST
    private string DAILY_BOOST = "DAILY_BOOST";
    private float DB_HOURS = 6f;

// + GAMES
    private string DAILY_GAME_BOOST = "DAILY_GAME_BOOST";
    private static DailyManager _instance;
    private int MAX_GAMES = 3;

    /// <summary>
    /// Created lazily on first access, and init runs only on that first creation.
    /// </summary>
    public static DailyManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new DailyManager();
                _instance.init();
            }
            return _instance;
        }
    }

    public void init()
    {

    }

    // coming up net time
    private string LAST_NETWORK_TIME = "LAST_NETWORK_TIME";

/* DAILY TIMERS (NORMAL)
    */
    private void checkDailyReset(string key, float hours)
    {
        // Clears key_ACTIVE once at least `hours` whole hours lie between the stored start and the
        // last slot boundary before now. Slots are laid out from midnight in steps of `hours`, and
        // the loop leaves elapsedHours as that boundary's hour minus the stored hour. Example,
        // hours 0.5, stored 10:30, now 11:05: the last pass sees today_end at 11:00, so
        // elapsedHours is 1, which is ≥ 0.5, and the flag clears. At 10:50 elapsedHours is still
        // 0.
        DateTime today_start = DateTime.Today;
        DateTime today_now = DateTime.Now;
        DateTime today_end = DateTime.Today;

        int elapsedHours = 0;

        // Passes today's midnight ticks as the fallback argument. long.Parse throws if the stored
        // text is not a plain integer.
        string today_str = DataMaskManager.GetDecryptedString(key, today_start.Ticks.ToString());
        DateTime day_started = new DateTime(long.Parse(today_str));

        // Only the day of year is compared. A stored date on another day is replaced by today's
        // midnight before the hour difference is taken.
        if (day_started.DayOfYear != today_start.DayOfYear)
        {
            today_str = today_start.Ticks.ToString();
            DataMaskManager.SetEncryptedString(key, today_str);
            day_started = new DateTime(long.Parse(today_str));
        } 

        while (today_now.Ticks > today_end.Ticks )
        {
            elapsedHours = today_end.Hour - day_started.Hour;
            today_end = today_end.AddHours(hours);
        } 

        if (elapsedHours >= hours)
        {
            DataMaskManager.SetEncryptedInt(key + "_ACTIVE", 0);
        }
    }

    private void activateDaily(string key, float hours)
    {
        // Stores the first slot boundary after now, stepping from midnight by `hours`. The key is
        // rewritten on each pass, so its last value is that boundary. Example, hours 0.5 at 10:20:
        // the passes end at 10:30, which is stored.
        DateTime today_start = DateTime.Today;
        DateTime today_now = DateTime.Now;
        DateTime today_end = DateTime.Today;

        int elapsedHours = 0;

        while (today_now.Ticks > today_end.Ticks )
        {
            elapsedHours = today_end.Hour - today_now.Hour;
            today_end = today_end.AddHours(hours);
            DataMaskManager.SetEncryptedString(key, today_end.Ticks.ToString());
        } 

        // Set after the boundary is saved, so the Is…Waiting methods report true until a check
        // clears the flag.
        DataMaskManager.SetEncryptedInt(key + "_ACTIVE", 1);

        Trace.Log("Next Daily " + key + " will be on " + today_end.ToLongDateString());
    }

    /// <summary>
    /// Any stored value other than 1, including the 0 fallback, counts as inactive.
    /// </summary>
    private bool isDailyActive(string key)
    {
        int active = DataMaskManager.GetDecryptedInt(key + "_ACTIVE", 0);
        return active == 1;
    }

    /// <summary>
    /// Returns the stored time plus `hours`, minus now. After activateDaily the stored time is the
    /// next boundary, so with hours 0.5, stored 10:30 and now 10:40, the result is 20 minutes. The
    /// result turns negative once that moment passes, and with the fallback it measures from
    /// today's midnight.
    /// </summary>
    private TimeSpan dailyTimeLeft(string key, float hours)
    {
        DateTime today_start = DateTime.Today;
        DateTime today_now = DateTime.Now;

        string today_str = DataMaskManager.GetDecryptedString(key, today_start.Ticks.ToString());
        DateTime day_started = new DateTime(long.Parse(today_str));
        day_started = day_started.AddHours(hours);

        return day_started - today_now; ;
    }

    /// <summary>
    /// Returns the stored time as fractional hours: 10:30 gives 10.5. A date from another day is
    /// first reset to today's midnight, which gives 0, so even this read can write to storage.
    /// </summary>
    private float getLastDailyHour(string key)
    {
        DateTime today_start = DateTime.Today;
        string today_str = DataMaskManager.GetDecryptedString(key, today_start.Ticks.ToString());
        DateTime day_started = new DateTime(long.Parse(today_str));

        if (day_started.DayOfYear != today_start.DayOfYear)
        {
            today_str = today_start.Ticks.ToString();
            DataMaskManager.SetEncryptedString(key, today_str);
            day_started = new DateTime(long.Parse(today_str));
        } 

        return day_started.Hour + day_started.Minute / 60f;
    }

/* GAME BOOST HALF
    */
    public void CheckHalfAdsReset()
    {
        // DA_HOURS of 0.5 drives both the slot stepping and the time-left offset for this
        // half-hour cycle.
        checkDailyReset(DAILY_ADS, DA_HOURS);
    }

    public bool IsHalfAdsWaiting()
    {
        return isDailyActive(DAILY_ADS);
    }

    public void ActivateHalfAds()
    {
        activateDaily(DAILY_ADS, DA_HOURS);
    }

    public TimeSpan HalfAdsTimeLeft()
    {
        return dailyTimeLeft(DAILY_ADS, DA_HOURS);
    }

    public float GetLastHalfAdsHour()
    {
        return getLastDailyHour(DAILY_ADS);
    }

/* GAME BOOST (MULTIADS)
    */
    // check daily reset
    public void CheckMultiAdsReset()
    {
        // Unlike checkDailyReset, this ignores DM_HOURS. It clears the flag only when the stored
        // date is on another day of the year, and rewrites the key to today's midnight at the same
        // time.
        DateTime today_start = DateTime.Today;
        DateTime today_now = DateTime.Now;
        DateTime today_end = DateTime.Today;

        string today_str = DataMaskManager.GetDecryptedString(DAILY_MULTIADS, today_start.Ticks.ToString());
        DateTime day_started = new DateTime(long.Parse(today_str));

        if (day_started.DayOfYear != today_start.DayOfYear)
        {
            today_str = today_start.Ticks.ToString();
            DataMaskManager.SetEncryptedString(DAILY_MULTIADS, today_str);
            DataMaskManager.SetEncryptedInt(DAILY_MULTIADS + "_ACTIVE", 0);
        } 
    }

    public bool IsMultiAdsWaiting()
    {
        return isDailyActive(DAILY_MULTIADS);
    }

    public void ActivateMultiAds()
    {
        // Stepping by 22 hours from midnight stores 22:00 when activated before then, or 20:00 the
        // next day when activated later.
        activateDaily(DAILY_MULTIADS, DM_HOURS);
    }

    public TimeSpan MultiAdsTimeLeft()
    {
        // Counts 22 hours from the stored boundary, not from the moment of activation.
        return dailyTimeLeft(DAILY_MULTIADS, DM_HOURS);
    }

    public float GetLastMultiAdsHour()
    {
        return getLastDailyHour(DAILY_MULTIADS);
    }

    // daily limits
    public bool GetGameBoostWillReset() // after game ends
    {
        // Reloads both counters from storage with 0 fallbacks. If MAX_GAMES comes back 0 the
        // result is true regardless of the count; otherwise, for example, 3 used of 3 also gives
        // true.
        CURRENT_GAMES = DataMaskManager.GetDecryptedInt(DAILY_GAME_BOOST + "_CUR", 0);
        MAX_GAMES = DataMaskManager.GetDecryptedInt(DAILY_GAME_BOOST + "_MAX", 0);

        return CURRENT_GAMES >= MAX_GAMES || MAX_GAMES == 0;
    }

    public void ResetGameBoost()
    {
        // Restores 3 boosts and persists both counters, so memory and storage agree afterwards.
        CURRENT_GAMES = 0;
        MAX_GAMES = 3;

        DataMaskManager.SetEncryptedInt(DAILY_GAME_BOOST + "_CUR", CURRENT_GAMES);
        DataMaskManager.SetEncryptedInt(DAILY_GAME_BOOST + "_MAX", MAX_GAMES);
    }

    public int GetRemainingGameBoosts()
    {
        // Uses the in-memory counters as last synced in this session. For example, 1 used of 3
        // gives 2.
        return MAX_GAMES - CURRENT_GAMES;
    }

    public void ConsumeGameBoost()
    {
        // Increments the in-memory count and persists only _CUR. Without an earlier reload,
        // counting starts from the value held in memory, which is 0 on a new instance.
        CURRENT_GAMES = CURRENT_GAMES + 1;

        DataMaskManager.SetEncryptedInt(DAILY_GAME_BOOST + "_CUR", CURRENT_GAMES);
    }

    public int GetGameBoostHour()
    {
        // DateTime.Today is midnight, so this returns 0.
        DateTime today_start = DateTime.Today;
        return today_start.Hour;
    }

/* ALL ABOUT NETWORK TIME STUFF LOL*/
    public DateTime GetNetworkTimeSaved()
    {
        // The saved value is either a tick count (the first-run seed in getNetworkTimeNow) or
        // DateTime text (after a successful fetch), so both formats are tried, and anything
        // unparseable falls back to the device clock.
        string last_net = DataMaskManager.GetDecryptedString(LAST_NETWORK_TIME, DateTime.Now.Ticks.ToString());
        long last_ticks;
        if (long.TryParse(last_net, out last_ticks))
        {
            return new DateTime(last_ticks);
        }

        DateTime last_time;
        return DateTime.TryParse(last_net, out last_time) ? last_time : DateTime.Now;
    }

    /// <summary>
    /// Fetches UTC time asynchronously and saves it as local-time text. On failure it seeds the key
    /// with device ticks only when the "null" fallback shows nothing was saved. The callback then
    /// runs whether or not the fetch worked, with key and hours passed through unchanged, so
    /// callers read the saved value.
    /// </summary>
    private void getNetworkTimeNow(Action<string, float> callback, string key, float hours)
    {
        // newapi
        UTime.GetUtcTimeAsync((success, error, netTime) =>
        {
            // newapi            
            if (success)
            {
                DataMaskManager.SetEncryptedString(LAST_NETWORK_TIME, netTime.ToLocalTime().ToString()); // save it on daily manager
            }
            else if (DataMaskManager.GetDecryptedString(LAST_NETWORK_TIME, "null") == "null")
            {
                DataMaskManager.SetEncryptedString(LAST_NETWORK_TIME, DateTime.Now.Ticks.ToString()); // NO NET YET, first time
            }

            if (callback != null){
                callback(key, hours);
            }
        });
    }

/* DAILY TIMERS (NET TIME)
    */
    private void checkDailyResetNetWork(string key, float hours)
    {
        // All work happens inside the UTime callback, using times from GetNetworkTimeSaved instead
        // of the device clock. Nothing changes before the callback fires.
        Action<string, float> call_metric = (netKey, netHours) =>
        {            
            DateTime network_datetime = GetNetworkTimeSaved();
            DateTime today_start = GetNetworkTimeSaved();
            today_start.AddHours(-today_start.Hour);
            today_start.AddMinutes(-today_start.Minute);
            today_start.AddSeconds(-today_start.Second);

            DateTime today_now = GetNetworkTimeSaved();
            today_now.AddHours(-today_start.Hour);
            today_now.AddMinutes(-today_start.Minute);
            today_now.AddSeconds(-today_start.Second);

            int elapsedHours = 0;

            string today_str = DataMaskManager.GetDecryptedString(netKey, today_start.Ticks.ToString());
            DateTime day_started = new DateTime(long.Parse(today_str));

            if (day_started.DayOfYear != today_start.DayOfYear)
            {
                today_str = today_start.Ticks.ToString();
                DataMaskManager.SetEncryptedString(netKey, today_str);
                day_started = new DateTime(long.Parse(today_str));
            } 

            while (network_datetime.Ticks > today_now.Ticks )
            {
                elapsedHours = today_now.Hour - day_started.Hour;
                today_now = today_now.AddHours(netHours);
            } 

            // Clears key_ACTIVE when the whole-hour gap reaches netHours.
            if (elapsedHours >= netHours)
            {
                DataMaskManager.SetEncryptedInt(netKey + "_ACTIVE", 0);
            }
        };
        getNetworkTimeNow(call_metric, key, hours);
    }

    private void activateDailyNetwork(string key, float hours)
    {
        // Runs inside the UTime callback. It writes the stepped boundary to the key on each loop
        // pass, then sets key_ACTIVE to 1.
        Action<string, float> call_metric = (netKey, netHours) =>
        {            
            DateTime network_datetime = GetNetworkTimeSaved();
            DateTime today_start = GetNetworkTimeSaved();
            today_start.AddHours(-today_start.Hour);
            today_start.AddMinutes(-today_start.Minute);
            today_start.AddSeconds(-today_start.Second);

            DateTime today_end = GetNetworkTimeSaved();
            today_end.AddHours(-today_start.Hour);
            today_end.AddMinutes(-today_start.Minute);
            today_end.AddSeconds(-today_start.Second);

            int elapsedHours = 0;

            while (network_datetime.Ticks > today_end.Ticks )
            {
                elapsedHours = today_end.Hour - network_datetime.Hour;
                today_end = today_end.AddHours(netHours);
                DataMaskManager.SetEncryptedString(netKey, today_end.Ticks.ToString());
            } 

            DataMaskManager.SetEncryptedInt(netKey + "_ACTIVE", 1);

            Trace.Log("Next Daily " + netKey + " will be on " + today_end.ToLongDateString());
        };
        getNetworkTimeNow(call_metric, key, hours); 
    }

    /// <summary>
    /// Synchronous and without a new fetch: returns the stored time plus `hours`, minus the last
    /// saved network time.
    /// </summary>
    private TimeSpan dailyTimeLeftNetwork(string key, float hours)
    {
        DateTime network_datetime = GetNetworkTimeSaved();
        DateTime today_start = GetNetworkTimeSaved();
        today_start.AddHours(-today_start.Hour);
        today_start.AddMinutes(-today_start.Minute);
        today_start.AddSeconds(-today_start.Second);

        string today_str = DataMaskManager.GetDecryptedString(key, today_start.Ticks.ToString());
        DateTime day_started = new DateTime(long.Parse(today_str));
        day_started = day_started.AddHours(hours);

        return day_started - network_datetime;
    }

    /// <summary>
    /// Like getLastDailyHour, but takes the day to compare from the saved network time. It may also
    /// rewrite the key.
    /// </summary>
    private float getLastDailyHourNetwork(string key)
    {
        DateTime today_start = GetNetworkTimeSaved();
        today_start.AddHours(-today_start.Hour);
        today_start.AddMinutes(-today_start.Minute);
        today_start.AddSeconds(-today_start.Second);
        
        string today_str = DataMaskManager.GetDecryptedString(key, today_start.Ticks.ToString());
        DateTime day_started = new DateTime(long.Parse(today_str));

        if (day_started.DayOfYear != today_start.DayOfYear)
        {
            today_str = today_start.Ticks.ToString();
            DataMaskManager.SetEncryptedString(key, today_str);
            day_started = new DateTime(long.Parse(today_str));
        } 

        return day_started.Hour + day_started.Minute / 60f;
    }

/* DAILY QUESTS & LOGINS
    */
    public void CheckDailyResets()
    {
        // Runs in the UTime callback with key DAILY_RESET, comparing the stored date with the
        // saved network date by day of year. If the fallback is returned the days match, and
        // nothing resets.
        Action<string, float> call_metric = (key, hours) =>
        {            
            DateTime network_datetime = GetNetworkTimeSaved();
            DateTime today_start = GetNetworkTimeSaved();
            today_start.AddHours(-today_start.Hour);
            today_start.AddMinutes(-today_start.Minute);
            today_start.AddSeconds(-today_start.Second);

            DateTime today_now = GetNetworkTimeSaved();
            today_now.AddHours(-today_start.Hour);
            today_now.AddMinutes(-today_start.Minute);
            today_now.AddSeconds(-today_start.Second);

            string today_str = DataMaskManager.GetDecryptedString(key, today_start.Ticks.ToString());
            DateTime day_started = new DateTime(long.Parse(today_str));

            // On a new day the login reward becomes claimable again, the login count rises by one,
            // the three quest flags and collected coins go to 0, and spins refill to 3.
            if (day_started.DayOfYear != today_start.DayOfYear)
            {
                today_str = today_start.Ticks.ToString();
                DataMaskManager.SetEncryptedString(key, today_str);
                day_started = new DateTime(long.Parse(today_str));

                // EVENTS
                DidDailyLogin = 0;
                // CurrentLogins reads with a fallback of 1, so the first day change from that
                // fallback stores 2.
                CurrentLogins = CurrentLogins + 1;
                DidDailyStory = 0;
                DidDailyEndless = 0;
                DidDailyCollect = 0;
                CurrentCoins = 0;

                CurrentRoulette = 3;
            }
        };
        getNetworkTimeNow(call_metric, DAILY_RESET, 0);
    }

    public void PopupDailyQuests(bool always) // from menu
    {
        // With always false, the popup opens only when at least one quest flag is 1.
        if (always || DidDailyStory == 1 || DidDailyEndless == 1 || DidDailyCollect == 1)
        {
            GameObject popup = (GameObject)GameObject.Instantiate(
                                   AssetManager.Instance.Load("UI/Popup/PopupDailyQuests"), Vector3.zero,
                                   new Quaternion());

            // Parents under the scene object named CanvasTransition with worldPositionStays false,
            // so the prefab keeps its local layout. That object must exist.
            popup.transform.SetParent(UnityEngine.GameObject.Find("CanvasTransition").transform, false);
            popup.GetComponent<PopupConfirmHandler>().SetCallBacks(null, null);
        }
    }

// + DAILY STORY
    public int DidDailyStory
    {
        // 0 means not done and 1 means done. CheckDailyResets sets it back to 0 on a new day.
        get { return DataMaskManager.GetDecryptedInt(DAILY_QUEST + "_STORY", 0); }
        set { DataMaskManager.SetEncryptedInt(DAILY_QUEST + "_STORY", value); }
    }

    public void UpdateDailyStory()
    {
        if (DidDailyStory == 0) // if was 0
        {
            DidDailyStory = 1;
        }
    }

// + DAILY ENDLESS
    public int DidDailyEndless
    {
        get { return DataMaskManager.GetDecryptedInt(DAILY_QUEST + "_ENDLESS", 0); }
        set { DataMaskManager.SetEncryptedInt(DAILY_QUEST + "_ENDLESS", value); }
    }

    public void UpdateDailyEndless()
    {
        if (DidDailyEndless == 0) // if was 0
        {
            DidDailyEndless = 1;
        }
    }

// + DAILY COLLECT
    public int CurrentCoins
    {
        get { return DataMaskManager.GetDecryptedInt(DAILY_QUEST + "_CURRENTCOINS", 0); }
        set { DataMaskManager.SetEncryptedInt(DAILY_QUEST + "_CURRENTCOINS", value); }
    }

    public int DidDailyCollect
    {
        get { return DataMaskManager.GetDecryptedInt(DAILY_QUEST + "_COLLECT", 0); }
        set { DataMaskManager.SetEncryptedInt(DAILY_QUEST + "_COLLECT", value); }
    }

    /// <summary>
    /// Coins keep adding up after the quest is done. The flag flips when the running total reaches
    /// DQ_COINS_MAX: 300 then 250 gives 550, which is ≥ 500.
    /// </summary>
    public void UpdateDailyCollect(int score)
    {
        CurrentCoins += score;

        if (DidDailyCollect == 0 && CurrentCoins >= DQ_COINS_MAX) // if was 0
        {
            DidDailyCollect = 1;
        }
    }

    public int CurrentLogins
    {
        get { return DataMaskManager.GetDecryptedInt(DAILY_LOGIN + "_CURRENT", 1); }
        set { DataMaskManager.SetEncryptedInt(DAILY_LOGIN + "_CURRENT", value); }
    }

// + DAILY LOGIN
    public int DidDailyLogin
    {
        get { return DataMaskManager.GetDecryptedInt(DAILY_LOGIN + "_REWARDED", 0); }
        set { DataMaskManager.SetEncryptedInt(DAILY_LOGIN + "_REWARDED", value); }
    }

    public void PopupDailyLogin()
    {
        GameObject popup = (GameObject)GameObject.Instantiate(
                               AssetManager.Instance.Load("UI/Popup/PopupDailyLogin"), Vector3.zero,
                               new Quaternion());

        popup.transform.SetParent(UnityEngine.GameObject.Find("CanvasTransition").transform, false);
        popup.GetComponent<PopupConfirmHandler>().SetCallBacks(null, null);
    }

    /// <summary>
    /// Marks the reward claimed once per day, and calls DailyLoginReminder only on that first
    /// claim.
    /// </summary>
    public void UpdateDailyLogin()
    {
        if (DidDailyLogin == 0) // if was 0
        {
            DidDailyLogin = 1;

            DailyLoginReminder();
        }
    }

    public void DailyLoginReminder()
    {
    }

// + ROULETTE
    public int CurrentRoulette
    {
        // Reads as 0 when the stored value has dropped below 0. The fallback passed is 3.
        get { return Mathf.Max(0, DataMaskManager.GetDecryptedInt(DAILY_ROULETTE + "_CURRENT", 3)); }
        set { DataMaskManager.SetEncryptedInt(DAILY_ROULETTE + "_CURRENT", value); }
    }

    public void RouletteStartTimer()
    {
        // At 0 spins nothing is stored and no reminder is scheduled, which is the case right after
        // the last spin.
        if (CurrentRoulette > 0)
        {
            DateTime today_end = DateTime.Now;
            // The stored spin time is what RouletteTimeLeft measures its 4-hour wait from.
            DataMaskManager.SetEncryptedString(DAILY_ROULETTE + "_LAST", today_end.Ticks.ToString());

            // set notification
            LocalNotification.CancelNotification(DAILY_ROULETTE_NOTIF);
            // The new notification is sent 0.16 s after the cancel, through LeanTween, set 4 hours
            // (14400 seconds) ahead.
            LeanTween.delayedCall(0.16f, () => // lol hack
                {
                    LocalNotification.SendNotification(DAILY_ROULETTE_NOTIF, (long)new System.TimeSpan(4, 0, 0).TotalSeconds, "Agent Aliens", "You can spin the Roulette again!", new Color32(0xff, 0x44, 0x44, 255), true, true, true, "app_icon", LocalNotification.NotificationExecuteMode.ExactAndAllowWhileIdle);
                    
                });
        }
    }

    /// <summary>
    /// Measures 4 hours from the stored spin time. A spin on another day of the year, including the
    /// tick-0 default, gives zero. Example: spin at 13:00 and now 15:30 gives 1:30. From 17:00 on
    /// it gives zero, and after midnight it also gives zero.
    /// </summary>
    public TimeSpan RouletteTimeLeft()
    {
        string key = DAILY_ROULETTE + "_LAST";
        int hours = 4;

        DateTime today_now = DateTime.Now;

        string day_str = DataMaskManager.GetDecryptedString(key, default(DateTime).Ticks.ToString());
        DateTime last_date = new DateTime(long.Parse(day_str));
        DateTime last_date2 = last_date.AddHours(hours);

        if (last_date.DayOfYear != today_now.DayOfYear)
        { 
            return new TimeSpan(0);
        } 

        if (last_date.Ticks == today_now.Ticks)
        { 
            return last_date2 - today_now;
        }

        if (today_now.Ticks >= last_date2.Ticks)
        { 
            return new TimeSpan(0);
        }

        if (today_now.Ticks < last_date2.Ticks)
        { 
            return last_date2 - today_now;
        }

        return new TimeSpan(-1);
    }

    /// <summary>
    /// With spins left, the roulette popup opens with cancel-out off. Otherwise a localized
    /// no-spins notice opens with cancel-out on, and a warning vibration plays.
    /// </summary>
    public void RouletteShow()
    {
        if (CurrentRoulette > 0)
        {
            GameObject popup = (GameObject)GameObject.Instantiate(
                                   AssetManager.Instance.Load("UI/Popup/PopupRoullete"), Vector3.zero,
                                   new Quaternion());

            popup.transform.SetParent(UnityEngine.GameObject.Find("CanvasTransition").transform, false);
            popup.GetComponent<PopupConfirmHandler>().SetCallBacks(null, null);
            popup.GetComponent<PopupConfirmHandler>().SetCancelOut(false);
        }
        else
        {
            GameObject popup = (GameObject)GameObject.Instantiate(
                                   AssetManager.Instance.Load("UI/Popup/PopupNotif"), new Vector3(0f, 0f, -40f),
                                   new Quaternion());

            popup.transform.SetParent(UnityEngine.GameObject.Find("CanvasTransition").transform, false);
            popup.GetComponent<PopupConfirmHandler>().SetText(LocalizableText.getLocalTextAt("roulette_no_spins"), LocalizableText.getLocalTextAt("roulette_no_spins_mes"));
            popup.GetComponent<PopupConfirmHandler>().SetCancelOut(true);
            popup.GetComponent<PopupConfirmHandler>().SetCallBacks(null, null);

            FeedbackManager.Instance.NotifWarning();
        }
    }

    /// <summary>
    /// Index picks the prize. 0 is an alien ticket for alienIndex, or 1500 coins when alienIndex is
    /// -1. 1 is 700 coins, 2 one continue ticket, 3 100 coins, 4 300 coins and 5 three continue
    /// tickets. Any other index grants nothing but still logs, vibrates and spends a spin. Coin
    /// prizes also update the UISceneHandler on the main camera.
    /// </summary>
    public void RouletteReward(int index, int alienIndex)
    {
        if (index == 0) // alien or coins
        {
            if (alienIndex != -1)
            {
                SaveManager.Instance.AddTicketsAlien(alienIndex, 1);
            }
            else
            {
                SaveManager.Instance.AddCoins(1500);
                (Camera.main).GetComponent<UISceneHandler>().UpdateCoins(1500);
            }
        }
        else if (index == 1) // coins
        {
            SaveManager.Instance.AddCoins(700);
            (Camera.main).GetComponent<UISceneHandler>().UpdateCoins(700);
        }
        else if (index == 2) // 1 cont
        {
            SaveManager.Instance.TicketsContinue += 1;
        }
        else if (index == 3) // coins
        {
            SaveManager.Instance.AddCoins(100);
            (Camera.main).GetComponent<UISceneHandler>().UpdateCoins(100);
        }
        else if (index == 4) // coins
        {
            SaveManager.Instance.AddCoins(300);
            (Camera.main).GetComponent<UISceneHandler>().UpdateCoins(300);
        }
        else if (index == 5) // 3 conts
        {
            SaveManager.Instance.TicketsContinue += 3;
        }

        // Logged before the decrement, so the count passed is spins left plus one. With 3 spins
        // left it logs 4.
        AnalyticsManager.Instance.LogDailyRoulette(CurrentRoulette + 1, index, alienIndex);
        FeedbackManager.Instance.NotifSuccess();

        CurrentRoulette -= 1;
        // Restarts the 4-hour timer only if spins remain after this decrement.
        RouletteStartTimer();
    }
}
