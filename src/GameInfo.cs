/*
 * Holds the game's economy and save state and exposes itself through the static current. Awake
 * loads saved data, builds one LocationInfo per scene in the build and wires the four upgrade
 * buttons to one handler. It then either restores money, level, experience and the current
 * location's athletes and fans and offers an offline reward, or starts fresh. Every Money
 * assignment refreshes all four buttons, so purchases, rewards and passive income all pass through
 * that setter. Save runs on focus loss and rebuilds only the current location's spawned objects.
 */
using Spawns;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Waypoints;

public class GameInfo : MonoBehaviour
{
    public static GameInfo current;
    public Button PriceButton;
    public Button SpeedButton;
    public Button AthleteButton;
    public Button FansButton;
    public ProgressBar ProgressBar;
    public MoneyHolder MoneyHolder;
    public SpawnPoint SpawnPoint;
    public SpawnFanzone SpawnFanzone;
    public StadiumButton StadiumButtom;
    public LevelUpPopup BackRewardPopup;
    public LevelUpPopup LevelUpPopup;

    private long level;
    public long Level
    {
        get
        {
            return level;
        }
        set
        {
            level = value;
            Enhance.LogEvent($"LevelUp {level} Loc.{CurrentLocation}");
            var isNewLocation = false;
            // Index 0 is skipped. Each closed location whose AvailableLevel is now reached is
            // opened, and NewLocation is true only when this assignment opened one.
            for (int i = 1; i < location.Length; i++)
            {
                if (location[i].AvailableLevel <= value && location[i].isOpen == false)
                {
                    location[i].isOpen = isNewLocation = true;
                }
            }
            StadiumButtom.NewLocation = isNewLocation;
        }
    }

    public LocationInfo[] location;

    public int CurrentLocation;
    private GameData GameData;
    public Utils.FileSystem FileSystem;

    public long BackRewardAmount;

    public DateTime CurrentTime
    {
        get
        {
            return DateTime.Now;
        }
    }

    private void Awake()
    {
        Enhance.ServiceTermsOptIn(new[] { "appodeal" });
        current = this;
        FileSystem = new Utils.FileSystem();
        GameData = FileSystem.Load();

        ProgressBar.CallbackLvlUpClick = OpenLevelPopup;
        // All four buttons share one handler, which tells them apart by the GameObject name each
        // Button passes.
        PriceButton.OnClick = SpeedButton.OnClick = AthleteButton.OnClick = FansButton.OnClick = LocationInfoLevelUpHandler;

        // One entry per scene in the build, defaulting to all levels 1 and AvailableLevel i * 10,
        // so location 3 needs level 30. A loaded save replaces this whole array.
        location = new LocationInfo[SceneManager.sceneCountInBuildSettings];
        for (int i = 0; i < location.Length; i++)
        {       
            location[i].PriceLevel = location[i].FansLevel =  location[i].SpeedLevel = location[i].AthleteLevel = 1;
        }

        for (int i = 0; i < location.Length; i++)
        {
            location[i].AvailableLevel = i * 10;
        }

        if (GameData != null)
        {
            // When a save exists, every Help-tagged object is destroyed and every isFirst flag is
            // cleared below.
            var helpbuttons = GameObject.FindGameObjectsWithTag("Help");
            foreach (var item in helpbuttons)
            {
                Destroy(item);
            }
            Debug.Log("LOAD DATA:: " + GameData.CurrentLocation);
            location = GameData.locations;
            // location is assigned before Money and Level because both setters index it, and Level
            // opens locations from it.
            Money =     GameData.Money;           
            Level =     GameData.Level;           
            CurrentExp =     GameData.CurrentExp;

            for (int i = 0; i < GameData.athletes[CurrentLocation].Length; i++)
            {
                SpawnPoint.Spawn(GameData.athletes[CurrentLocation][i]);
            }

            for (int i = 0; i < GameData.fans[CurrentLocation].Length; i++)
            {
                SpawnFanzone.Spawn(GameData.fans[CurrentLocation][i]);
            }

            StadiumButtom.isFirst = ProgressBar.isFirst = FansButton.isFirst = SpeedButton.isFirst = PriceButton.isFirst = AthleteButton.isFirst = false;

            // Limited to the first five seconds since app start, so reloading the scene later in
            // the same run gives no second offline reward.
            if (Time.realtimeSinceStartup < 5)
            {
                BackRewardAmount = 0;
                // FILETIME ticks are 100 ns, as TimeSpan's are, so this gives whole minutes. The
                // total is capped at 1440 (one day).
                var mins = (CurrentTime.ToFileTimeUtc() - GameData.LastTime) / TimeSpan.TicksPerMinute;
                mins = mins > 1440 ? 1440 : mins;
               
                // Sums minutes times EarnPerSeconds over every location, with no AvailableLevel
                // check. With all levels at 1, location 0 gives about 0.128 per minute, so a full
                // day yields 184 from it.
                for (int i = 0; i < location.Length; i++)
                {
                    BackRewardAmount += (long)(mins * EarnPerSeconds(i));
                }

                BackRewardPopup.Amount = BackRewardAmount;
                Debug.Log(mins);
                // The popup opens only when at least one minute has passed, but its collect
                // callbacks are wired either way.
                if (mins > 0)
                {
                    BackRewardPopup.IsOpen = true;
                }

                BackRewardPopup.CallbackCollect = BackRewardCollect;
                BackRewardPopup.CallbackCollectX2 = BackRewardCollectX2;
                Enhance.LogEvent($"Open location id:{CurrentLocation}");
            }           
        }
        else
        {
            Enhance.LogEvent("First start");
            Level = 1;
            CurrentExp = 0;
            Money = 0;
            StadiumButtom.isFirst = ProgressBar.isFirst = FansButton.isFirst = SpeedButton.isFirst = PriceButton.isFirst = AthleteButton.isFirst = true;
        }

        MoneyUp(0);

    }

    /// <summary>
    /// Adds the computed amount once; the X2 variant adds it twice. Both go through the Money
    /// setter, which refreshes the buttons.
    /// </summary>
    void BackRewardCollect()
    {
        Money += BackRewardAmount;
    }

    void BackRewardCollectX2()
    {
        Money += BackRewardAmount * 2;
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        if (!hasFocus)
        {
            Save();
            Enhance.LogEvent($"Application Exit Loc.{CurrentLocation}");
        }
    }

    public void Save()
    {
        if (GameData == null)
        {
            GameData = new GameData();
        }
        // Only children of this object are collected, so athletes and fans must be spawned under
        // it to be saved.
        Sportman[] sportmen = GetComponentsInChildren<Sportman>();
        Fan[] fans = GetComponentsInChildren<Fan>();

        if (GameData.athletes == null)
        {
            GameData.athletes = new List<AthleteData[]>();
        }

        if (GameData.fans == null)
        {
            GameData.fans = new List<FanData[]>();
        }

        // Pads both lists to one entry per location and replaces null entries with empty arrays,
        // so indexing by CurrentLocation below is valid and other locations keep their earlier
        // data.
        for (int i = 0; i < location.Length; i++)
        {
            if (i >= GameData.athletes.Count)
            {
                GameData.athletes.Add(new AthleteData[0]);
            }
            else if (GameData.athletes[i] == null)
            {
                GameData.athletes[i] = new AthleteData[0];
            }

            if (i >= GameData.fans.Count)
            {
                GameData.fans.Add(new FanData[0]);
            }
            else if (GameData.fans[i] == null)
            {
                GameData.fans[i] = new FanData[0];
            }
        }

        Debug.Log(JsonUtility.ToJson(GameData));

        // Only the current location's arrays are rebuilt from live objects. Each athlete keeps its
        // position, skin, waypoint chunk and follow indices, and the four parts of its rotation
        // quaternion.
        GameData.athletes[CurrentLocation] = new AthleteData[sportmen.Length];

        for (int i = 0; i < sportmen.Length; i++)
        {
            GameData.athletes[CurrentLocation][i] = new AthleteData();
            GameData.athletes[CurrentLocation][i].x = sportmen[i].transform.position.x;
            GameData.athletes[CurrentLocation][i].y = sportmen[i].transform.position.y;
            GameData.athletes[CurrentLocation][i].Skin = sportmen[i].CurrentSkin;
            GameData.athletes[CurrentLocation][i].ChunkIndex = sportmen[i].GetComponent<WaypointFollower>().CurrentWaypointChunkIndex;
            GameData.athletes[CurrentLocation][i].FollowIndex = sportmen[i].GetComponent<WaypointFollower>().CurrentFollowIndex;
            GameData.athletes[CurrentLocation][i].rw = sportmen[i].GetComponent<WaypointFollower>().transform.rotation.w;
            GameData.athletes[CurrentLocation][i].rx = sportmen[i].GetComponent<WaypointFollower>().transform.rotation.x;
            GameData.athletes[CurrentLocation][i].ry = sportmen[i].GetComponent<WaypointFollower>().transform.rotation.y;
            GameData.athletes[CurrentLocation][i].rz = sportmen[i].GetComponent<WaypointFollower>().transform.rotation.z;
        }

        GameData.fans[CurrentLocation] = new FanData[fans.Length];

        for (int i = 0; i < fans.Length; i++)
        {
            GameData.fans[CurrentLocation][i] = new FanData();
            GameData.fans[CurrentLocation][i].Skin = fans[i].CurrentFan;
            GameData.fans[CurrentLocation][i].Cell = fans[i].Cell;
        }
        GameData.locations = location;

        GameData.CurrentExp = CurrentExp;
        GameData.Money = Money;
        GameData.Level = Level;
        GameData.CurrentLocation = CurrentLocation;
        GameData.LastTime = CurrentTime.ToFileTimeUtc();

        FileSystem.Save(GameData);
        Debug.Log("SAVE DATA"+ GameData.LastTime );
    }

    private void LocationInfoLevelUpHandler(string name)
    {
        Debug.Log(name);
        // Each case returns at level 100 or more, before the refresh and the log. Otherwise the
        // level rises only if Buy succeeds, and the press is logged either way.
        switch (name)
        {
            case "PriceButton":
                {
                    if(location[CurrentLocation].PriceLevel >= 100)
                    {
                        return;
                    }
                    if (Buy(CostPrice))
                    {
                        location[CurrentLocation].PriceLevel++;
                    }
                    Enhance.LogEvent($"Button press [{name}:{location[CurrentLocation].PriceLevel}] Loc.{CurrentLocation}");
                    break;
                }
            case "SpeedButton":
                {
                    if (location[CurrentLocation].SpeedLevel >= 100)
                    {
                        return;
                    }
                    if (Buy(CostSpeed))
                    {
                        location[CurrentLocation].SpeedLevel++;
                    }
                    Enhance.LogEvent($"Button press [{name}:{location[CurrentLocation].SpeedLevel}] Loc.{CurrentLocation}");
                    break;
                }
            case "FansButton":
                {
                    if (location[CurrentLocation].FansLevel >= 100)
                    {
                        return;
                    }
                    if (Buy(CostFans))
                    {
                        location[CurrentLocation].FansLevel++;
                    }
                    Enhance.LogEvent($"Button press [{name}:{location[CurrentLocation].FansLevel}] Loc.{CurrentLocation}");
                    break;
                }
            case "AthleteButton":
                {
                    if (location[CurrentLocation].AthleteLevel >= 100)
                    {
                        return;
                    }
                    if (Buy(CostAthlete))
                    {
                        location[CurrentLocation].AthleteLevel++;
                    }
                    Enhance.LogEvent($"Button press [{name}:{location[CurrentLocation].AthleteLevel}] Loc.{CurrentLocation}");
                    break;
                }

            default:
                break;
        }
        // Buy set Money before the level rose, so the buttons were refreshed with the old level;
        // this self-assignment refreshes them with the new level and cost.
        Money = Money;
    }

    public bool Buy(long Cost)
    {
        // Compares the float Money with the long cost and deducts only when it is covered; a
        // failed purchase changes nothing.
        if (Money >= Cost)
        {
            Money -= Cost;
            return true;
        }
        return false;
    }

    private float currentExp;

    public float CurrentExp
    {
        get
        {
            return currentExp;
        }
        set
        {
            currentExp = value;
            // Progress is Level plus the fraction of CostLevel earned, capped at 1: at Level 2
            // CostLevel is 50, so 25 experience shows 2.5. Reaching CostLevel only flags the bar;
            // the level rises when the popup is collected.
            ProgressBar.Progress = Level + (currentExp/CostLevel >=1 ? 1: currentExp/CostLevel);
            if (currentExp >= CostLevel)
            {
                ProgressBar.IsLevelUp = true;
            }
        }
    }

    private float money;

    public float Money
    {
        get
        {
            return money;
        }
        set
        {
            money = value;
            // The holder shows money truncated to a whole number. The setter then recomputes each
            // button's affordability, cost and level for the current location.
            MoneyHolder.Money = (long)money;
            SetButtonInfo(PriceButton, location[CurrentLocation].PriceLevel, CostPrice);
            SetButtonInfo(SpeedButton, location[CurrentLocation].SpeedLevel, CostSpeed);
            SetButtonInfo(AthleteButton, location[CurrentLocation].AthleteLevel, CostAthlete);
            SetButtonInfo(FansButton, location[CurrentLocation].FansLevel, CostFans);
        }
    }

    public void MoneyUp(float value)
    {
        Money += value;
        CurrentExp += value;
    }

    private void SetButtonInfo(Button button, long Level, long Price)
    {
        // At level 100 a button is never marked affordable. MoneyEnough is set before Level, so
        // the Level setter's MAX handling decides the final look.
        button.MoneyEnough = Level == 100 ? false : Money >= Price;
        button.Cost = Price;
        button.Level = Level;
    }

    private void OpenLevelPopup()
    {
        LevelUpPopup.CallbackCollect = LevelUpCollect;
        LevelUpPopup.CallbackCollectX2 = LevelUpCollectX2;
        LevelUpPopup.IsOpen = true;
        LevelUpPopup.Amount = LevelUpMoney;

    }

    private void LevelUpCollect()
    {
        LevelUpPopup.IsOpen = false;
        Money += LevelUpMoney;
        // Level rises before experience resets, so the CurrentExp setter measures 0 against the
        // new CostLevel. The Level setter may also open new locations here.
        Level++;
        CurrentExp = 0;

        ProgressBar.IsLevelUp = false;
    }

    private void LevelUpCollectX2()
    {
        LevelUpPopup.IsOpen = false;
        
        Money += LevelUpMoney * 2;
        Level++;
        CurrentExp = 0;

        ProgressBar.IsLevelUp = false;
    }

    public long CostPrice
    {
        get
        {
            // Each upgrade cost is a coefficient times the level raised to a power, scaled by K:
            // PriceLevel 10 at location 0 costs 3 * 10^1.9, about 238.
            return (long)(3 * Mathf.Pow(location[CurrentLocation].PriceLevel, 1.9f) * K);
        }
    }

    public long CostSpeed
    {
        get
        {
            return (long)(2 * Mathf.Pow(location[CurrentLocation].SpeedLevel, 1.75f) * K);
        }
    }

    public long CostAthlete
    {
        get
        {
            return (long)(2 * Mathf.Pow(location[CurrentLocation].AthleteLevel, 1.8f) * K);
        }
    }

    public long CostFans
    {
        get
        {
            return (long)(3 * Mathf.Pow(location[CurrentLocation].FansLevel, 1.85f) * K);
        }
    }

    public long CostLevel
    {
        get
        {
            // Grows 1.3 times per level: 39 at Level 1, 50 at Level 2. LevelUpMoney below uses the
            // same base and gives 29 at Level 1.
            return (long)(30 * Mathf.Pow(1.3f, Level));

        }
    }

    public long LevelUpMoney
    {
        get
        {
            return (long)(10 + 15 * Mathf.Pow(1.3f, Level));

        }
    }

    public long AthleteMoneyGrowth
    {
        get
        {
            return 5 * location[CurrentLocation].PriceLevel * K;
        }
    }
    public long FanaticMoneyGrowth
    {
        get
        {
            return location[CurrentLocation].PriceLevel * K;
        }
    }

    public long K
    {
        get
        {
            // Doubles with each location index (1, 2, 4, 8), scaling every cost and income at
            // later locations.
            return (long)Mathf.Pow(2, CurrentLocation);
        }
    }    

    public float EarnPerSeconds(int locationIndex)
    {
        // Uses the given index's levels and 2^index rather than K, so it works for locations other
        // than the current one. Each FansLevel above 1 adds 12 * PricePerFans. SpeedLevel scales
        // the athlete term from 1.535 at level 1 to 5 at level 100, and the total is divided by
        // 60.
        var SellPerSec = 5 * location[locationIndex].PriceLevel * (long)Mathf.Pow(2, locationIndex);
        var PricePerFans = location[locationIndex].PriceLevel * (long)Mathf.Pow(2, locationIndex);
        return (location[locationIndex].AthleteLevel * SellPerSec * (1.5f + 3.5f * (location[locationIndex].SpeedLevel / 100f)) + (location[locationIndex].FansLevel - 1) * PricePerFans * 12) / 60;
    }

    float EarnTime;
    private void FixedUpdate()
    {
        // Once at least a second of fixed time has built up, every other location whose
        // AvailableLevel Level has reached pays one EarnPerSeconds through MoneyUp. The current
        // location is excluded.
        if (EarnTime >= 1)
        {
            EarnTime = 0;
            for (int i = 0; i < location.Length; i++)
            {
                if (i != CurrentLocation && location[i].AvailableLevel <= Level)
                {
                    MoneyUp(EarnPerSeconds(i));
                }
            }
        }
        EarnTime += Time.fixedDeltaTime;
    }
}
