using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public enum CAR_UPGRADE_TYPE {
    BREAK,
    SPEED,
    HANDLING
}

public static class GameCloudConfigModel
{
    public const string Sku = "speedycar2";
    public const string ConfigSource = "local"; // possible values: local, local_cache, server
    public const int ConfigVersion = 1;
    public const bool InReview = false;

    // if ConfigSource is server, refresh config only if it's longer than this value
    public const double refreshIntervalInHours = 1; // default:1

    // Cross-Sell:
    public const int crossSellImpressions = 3;
}

/// <summary>
/// The saved game. The character list starts empty because XmlSerializer adds loaded records to
/// whatever the constructor put there; the loader tops it up to the ten records the game uses.
/// </summary>
public class GameDb
{
    public class DCharacter
    {
        public int UpgradeBreak;
        public int UpgradeAcceleration;
        public int UpgradeHandling;
        public bool Unlocked;
        public int best;
    }

    public class DGame
    {
        public bool IsBgmEnable = true;
        public int Currency;
        public int BestScore;
        public int CharacterChosen;
        public List<DCharacter> Character = new List<DCharacter>();
        public bool isGiveRateUsBouns;
    }

    public DGame Game = new DGame();

    public bool CanShowFullAd;
    public float TotalPlayTime;

    // Time.time of this run and the coins of this round mean nothing in the next run.
    [XmlIgnore]
    public float NowPlayTime;
    [XmlIgnore]
    public int ThisRoundCurrency;
}
