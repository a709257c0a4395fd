/*
 * Keeps the player's progression in PlayerPrefs and derives game numbers from it. Coins, record,
 * both distance caps and the offline limit are read and written through PlayerPrefs on every
 * access. Level, fakeLevel and upgrade counts are also cached in static fields. Init must run
 * first: on a first launch, detected by a missing Coins key, it seeds defaults, then loads the
 * caches and creates the upgrades dictionary that UpgradeItem needs. Raising the level or buying
 * upgrades raises the caps or the offline limit; upgrade effects scale with level, and prices grow
 * 20% per purchase.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class Gamification
{
    //Gamification numbers. Change here //
    static string[] upgradeNames = new string[] { "Engine", "Speed", "Tire", "Offline" };
    static float[] upgradeEffects = new float[] { 50f, 30f, 20f, 50f };
    static readonly int manualDistanceAdditionLevelLimit = 4;
    static readonly float manualDistanceAddition = 250f;

    static bool isInited = false;
    public static Dictionary<string, int> upgrades;

    public static int engine;
    public static int speed;
    public static int tires;

    private static int _level;

    public static int level
    {
        get
        {
            return _level;
        }

        set
        {
            // The caps and the saved level change only when the level rises; a lower value updates
            // only the cached field.
            if (value > _level)
            {
                // Through level 4 limits grow 5% per level, then by a flat 250; example: 250
                // becomes 262.
                maxJumpDistance = value <= manualDistanceAdditionLevelLimit ? Mathf.Round(maxJumpDistance * 1.05f) : maxJumpDistance + manualDistanceAddition;

                maxBounceJumpDistance = value <= manualDistanceAdditionLevelLimit ? Mathf.Round(maxBounceJumpDistance * 1.05f) : maxBounceJumpDistance + manualDistanceAddition;
                PlayerPrefs.SetInt("Level", value);
            }
            _level = value;
        }
    }

    private static int _fakeLevel;

    public static int fakeLevel
    {
        get
        {
            return _fakeLevel;
        }

        set
        {
            _fakeLevel = value;
            PlayerPrefs.SetInt("FakeLevel", value);
        }
    }


    public static int coins
    {
        get
        {
            // Not cached; an absent key reads as 0.
            return PlayerPrefs.GetInt("Coins");
        }
        set
        {
            PlayerPrefs.SetInt("Coins", value);
        }
    }

    public static float record
    {
        get
        {
            return PlayerPrefs.HasKey("Record") ? PlayerPrefs.GetFloat("Record") : 0;
        }
        set
        {
            PlayerPrefs.SetFloat("Record", value);
        }
    }

    public static float maxJumpDistance
    {
        get
        {
            // Reads 0 until Init has seeded the key.
            return PlayerPrefs.GetFloat("MaxJumpDistance");
        }
        set
        {
            PlayerPrefs.SetFloat("MaxJumpDistance", value);
        }
    }

    public static float maxBounceJumpDistance
    {
        get
        {
            return PlayerPrefs.GetFloat("MaxBounceJumpDistance");
        }
        set
        {
            PlayerPrefs.SetFloat("MaxBounceJumpDistance", value);
        }
    }

    public static float maxOfflineEarning
    {
        get
        {
            return PlayerPrefs.GetFloat("MaxOfflineEarning");
        }
        set
        {
            PlayerPrefs.SetFloat("MaxOfflineEarning", value);
        }
    }

    public static void Init()
    {
        if (isInited)
        {
            return;
        }
        isInited = true;
        //Game first start
        if (!PlayerPrefs.HasKey("Coins"))
        {
            PlayerPrefs.SetInt("Level", 0);
            PlayerPrefs.SetInt("FakeLevel", 0);
            PlayerPrefs.SetInt("Coins", 100);
            PlayerPrefs.SetInt("Engine", 0);
            PlayerPrefs.SetInt("Speed", 0);
            PlayerPrefs.SetInt("Tire", 0);
            PlayerPrefs.SetInt("Offline", 0);
            PlayerPrefs.SetFloat("MaxJumpDistance", 250f);
            PlayerPrefs.SetFloat("MaxBounceJumpDistance", 400f);
            PlayerPrefs.SetFloat("MaxOfflineEarning", 80f);
            PlayerPrefs.SetFloat("LastLaunch", TimeInSeconds());
        }
        _level = PlayerPrefs.GetInt("Level");
        _fakeLevel = PlayerPrefs.GetInt("FakeLevel");
        // Assigning through the properties writes the loaded values straight back to PlayerPrefs.
        coins = PlayerPrefs.GetInt("Coins");
        upgrades = new Dictionary<string, int>();
        upgrades.Add("Engine", PlayerPrefs.GetInt("Engine"));
        upgrades.Add("Speed", PlayerPrefs.GetInt("Speed"));
        upgrades.Add("Tire", PlayerPrefs.GetInt("Tire"));
        upgrades.Add("Offline", PlayerPrefs.GetInt("Offline"));
        maxJumpDistance = PlayerPrefs.GetFloat("MaxJumpDistance");
        maxBounceJumpDistance = PlayerPrefs.GetFloat("MaxBounceJumpDistance");
    }

    public static int OfflineEarning()
    {
        float currentTime = TimeInSeconds();
        float previousTime = PlayerPrefs.GetFloat("LastLaunch");
        // Fraction of a two-hour window since LastLaunch, clamped to 0..1, so a clock set
        // backwards pays nothing. One hour with a limit of 80 pays 40. Reading does not reset the
        // clock; SaveOfflineEarning does.
        float offlineFraction = (currentTime - previousTime) / (2 * 3600);
        if (offlineFraction > 1)
        {
            offlineFraction = 1;
        }
        if (offlineFraction < 0)
        {
            offlineFraction = 0f;
        }
        return (int)Mathf.Round(offlineFraction * maxOfflineEarning);
    }

    public static void SaveOfflineEarning(int price)
    {
        coins += price;
        ResetEarningTime();
    }

    public static void ResetEarningTime()
    {
        PlayerPrefs.SetFloat("LastLaunch", TimeInSeconds());
    }

    static float TimeInSeconds()
    {
        var offset = new DateTime(2018, 4, 1, 0, 0, 0, DateTimeKind.Utc);
        // UTC time measured from a fixed UTC instant; a float holds whole seconds only to about
        // 16.7 million, so later values lose precision.
        return Mathf.Round((float)(DateTime.UtcNow - offset).TotalSeconds);
    }

    public static float BallSpeed()
    {
        // Grows 10% per Speed upgrade, so two upgrades give 55·1.21 = 66.55.
        return 55f * Mathf.Pow(1.1f, UpgradeIndex(UpgradeType.Speed));
    }

    public static int EarningForFlight(float distance)
    {
        // Pays 0.6·1.05^(level+2) per unit of distance; 1000 at level 2 gives 729.
        return (int)Mathf.Round(distance * (0.6f * Mathf.Pow(1.05f, level + 2)));
    }

    public static void FlightOver(float distance)
    {
        // Same formula as EarningForFlight, with the coins added and the record raised in one
        // step.
        int flightScore = (int)Mathf.Round(distance * (0.6f * Mathf.Pow(1.05f, level + 2)));
        coins += flightScore;
        if (distance > record)
        {
            record = distance;
        }
    }


    public static void UpgradeItem(UpgradeType type)
    {
        // The price is taken before the count increments, so each purchase costs the price for the
        // previous count. With too few coins nothing changes. Indices 0 to 2 (Engine, Speed, Tire)
        // raise the jump caps, and index 3 (Offline) raises the offline limit.
        int typeId = (int)type - 1;
        string typeName = upgradeNames[typeId];

        int price = UpgradePrice(type);
        if (coins >= price)
        {
            coins -= price;
            upgrades[typeName]++;
            PlayerPrefs.SetInt(typeName, upgrades[typeName]);
            if (typeId < 3)
            {
                CalculateMaxJumpDistance(upgradeEffects[typeId]);
            }
            else
            {
                CalculateOfflineEarning(upgradeEffects[typeId]);
            }
        }
    }

    /// <summary>
    /// Both caps get the same increment. It is the flat effect at level 0, effect·1.2^(level+2) at
    /// levels 1 to 9, and a fixed 1.2^11 multiple from level 10 on. An Engine upgrade (50) at level
    /// 1 adds round(86.4) = 86.
    /// </summary>
    private static void CalculateMaxJumpDistance(float effect)
    {
        float maxJumpDistance = Gamification.maxJumpDistance;
        //If first level - effect works only one time
        if (level == 0)
        {
            maxJumpDistance += effect;
        }
        //If level between 1 and 9, distance is increased on 120% of level
        else if (level <= 9)
        {
            maxJumpDistance += Mathf.Round(effect * Mathf.Pow(1.2f, level + 2));
        }
        else
        {
            maxJumpDistance += Mathf.Round(effect * Mathf.Pow(1.2f, 11));
        }

        Gamification.maxJumpDistance = maxJumpDistance;

        float maxBounceJumpDistance = Gamification.maxBounceJumpDistance;
        //If first level - effect works only one time
        if (level == 0)
        {
            maxBounceJumpDistance += effect;
        }
        //If level between 1 and 9, distance is increased on 120% of level
        else if (level <= 9)
        {
            maxBounceJumpDistance += Mathf.Round(effect * Mathf.Pow(1.2f, level + 2));
        }
        else
        {
            maxBounceJumpDistance += Mathf.Round(effect * Mathf.Pow(1.2f, 11));
        }

        Gamification.maxBounceJumpDistance = maxBounceJumpDistance;
    }

    /// <summary>
    /// Unlike the jump caps, this multiplier keeps growing past level 9. An Offline upgrade (50) at
    /// level 2 adds round(103.68) = 104.
    /// </summary>
    private static void CalculateOfflineEarning(float effect)
    {
        float maxOfflineEarning = Gamification.maxOfflineEarning;
        //If first level - effect works only one time
        if (level == 0)
        {
            maxOfflineEarning += effect;
        }
        else
        {
            maxOfflineEarning += Mathf.Round(effect * Mathf.Pow(1.2f, level + 2));
        }

        Gamification.maxOfflineEarning = maxOfflineEarning;
    }

    public static int UpgradePrice(UpgradeType type)
    {
        int typeId = (int)type - 1;
        string typeName = upgradeNames[typeId];
        // 200 grown 20% per past purchase, counted from PlayerPrefs; three purchases give
        // round(345.6) = 346.
        float upgradePrice = 200f;
        var everUpgraded = PlayerPrefs.GetInt(typeName);
        for (int i = 0; i < everUpgraded; i++)
        {
            upgradePrice *= 1.2f;
        }
        return (int)Mathf.Round(upgradePrice);
    }

    public static int UpgradeLevel(UpgradeType type)
    {
        int typeId = (int)type - 1;
        string typeName = upgradeNames[typeId];
        // Ten times the purchase count plus one, so no purchases give 10.
        return (PlayerPrefs.GetInt(typeName) + 1) * 10;
    }

    public static int UpgradeIndex(UpgradeType type)
    {
        int typeId = (int)type - 1;
        string typeName = upgradeNames[typeId];
        return PlayerPrefs.GetInt(typeName);
    }

    public static bool isUpgradeAvailable(UpgradeType type)
    {
        return UpgradePrice(type) <= coins;
    }

    public static string FormattedUpgradePrice(UpgradeType type)
    {
        var price = UpgradePrice(type);
        // Prices of a million or more are shown in millions to three decimals, so 1234567 becomes
        // $1.235M.
        string priceString = price >= 1000000 ? Math.Round(price / 1000000.0, 3).ToString() + "M" : price.ToString();
        return "$" + priceString;
    }

    public static float rampDistance()
    {
        // fakeLevel 0 gives 300 and any other value below 2 gives 500. From 2 on, the ramp is 1000
        // per level plus one, so level 3 gives 4000.
        if (fakeLevel >= 2)
        {
            return (level + 1) * 1000;
        }
        else
        {
            return fakeLevel == 0 ? 300f : 500f;
        }
    }

    public static int LevelForDistance(float distance)
    {
        // Whole thousands, so 2999 gives 2.
        return (int)Mathf.Floor(distance / 1000f);
    }

    public static float VelocityForJumpDistance(float jumpDistance)
    {
        // Between 1000 and 5000, the speed is the distance rounded up to a thousand, divided by
        // 10, so 2300 gives 300. Flight divides by this value for jumps between 4000 and 5000.
        if (jumpDistance <= 1000f)
        {
            return 200f;
        }
        if (jumpDistance <= 5000)
        {
            float upperBorder = Mathf.Ceil(jumpDistance / 1000f) * 1000;
            return upperBorder / 10f;
        }
        return 500;
    }
}
