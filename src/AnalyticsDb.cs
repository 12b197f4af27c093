using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// What analytics reports about the player and the last game, and the once-only events already
/// tagged.
/// </summary>
public class AnalyticsDb
{
    public class PlayerAttributes
    {
        public int retries;
        public int coinsUsed;
        public int coinsEarned;
        public int highscore;

        [XmlIgnore]
        public int highscoreIntervaled
        {
            get { return highscore / 10 * 10; }
        }
    }

    public class GameAttributes
    {
        public int lastScore;
        public bool lastIsNewHighscore;
        public int lastCoinEarned;
        public int lastCharacterUsed;
    }

    public PlayerAttributes playerAttributes = new PlayerAttributes();
    public GameAttributes gameAttributes = new GameAttributes();
    public List<string> taggedOnceEvents = new List<string>();
}
