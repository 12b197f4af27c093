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
