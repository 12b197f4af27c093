/// <summary>
/// Holds one game database and one analytics database in static fields reachable from anywhere;
/// both stay null until assigned.
/// </summary>
public static class OG
{
	public static GameDb db;
	public static AnalyticsDb analyticsDb;
}
