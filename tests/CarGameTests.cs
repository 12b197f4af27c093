/*
 * Drives the car game through the Game harness, one rule per test: the first round, speed and
 * braking, stopping, coins and near misses, intersections, lane cars and the train light, the
 * draw-order checkers, crashes and the object pool. Each test makes a fresh Game in a using
 * declaration, so the saved data starts wiped and Dispose fails the test if any script logged an
 * exception. Most tests call Round first, then send text commands and read the scene objects,
 * OG.db and the log.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class CarGameTests
{
    [Fact]
    public void StartSetsUpARoundFromTheSavedGame()
    {
        using Game game = new Game();
        // Round waits 1.5 seconds and taps ad_close only if the character is in the AD state, so
        // the checks below see an idle first round.
        game.Round();

        Assert.Equal(CGAME_STATE.IDLE, game.Character.m_eState);
        Assert.Equal("LEVEL 1", game.Label("m_labelLevel"));
        Assert.Equal("BEST 0", game.Label("m_labelBestScore"));
        Assert.Equal("0", game.Label("m_labelCurrency"));
        Assert.Equal(12, Host.SceneObjects.Count(go => go.activeInHierarchy && go.GetComponent<CLevelIntersection>() != null));
        Assert.True(game.Character.m_listCars[0].sprite.activeSelf);
        Assert.False(game.Character.m_listCars[1].sprite.activeSelf);
    }

    [Fact]
    public void DrivingAcceleratesToTheMaximumSteersAndBrakesWithTheEnginePitch()
    {
        using Game game = new Game();
        game.Round();
        // The first AudioSource on the audio manager is the engine: it loops the chosen car's
        // clip, and its pitch is checked at top speed and after braking.
        AudioSource engine = Singleton<OAudioMgr>.Instance.GetComponents<AudioSource>()[0];
        Assert.Same(game.Character.m_listCars[0].engineAudio, engine.clip);
        Assert.True(engine.loop && engine.isPlaying);
        // Four seconds of holding btn_game are expected to reach top speed, with the vertical
        // velocity between 8 and 8.2 and the pitch near 2.
        game.Run("press btn_game", "wait 4");
        Assert.Equal(CGAME_STATE.ACCELERATE, game.Character.m_eState);
        Assert.InRange(game.Body.velocity.y, 8f, 8.2f);
        Assert.InRange(engine.pitch, 1.9f, 2.1f);
        Assert.Equal(Character.m_currentScore + "m", game.Label("m_labelScore"));
        Assert.True(Character.m_currentScore > 10);
        Assert.True(game.Find("Main Camera").transform.position.y > -20);

        float x = game.Scene.Car.transform.position.x;
        game.Run("side left", "wait 1");
        Assert.True(game.Scene.Car.transform.position.x < x);

        // Releasing brakes: a drag above 10 is expected to bring the speed under 1 within 2
        // seconds and the pitch back to between 1 and 1.1.
        game.Run("release", "wait 2");
        Assert.Equal(CGAME_STATE.STOP, game.Character.m_eState);
        Assert.True(game.Body.drag > 10);
        Assert.True(game.Body.velocity.y < 1);
        Assert.InRange(engine.pitch, 1f, 1.1f);
    }

    [Fact]
    public void ACarLeftStoppedIsCaughtByTheCamera()
    {
        using Game game = new Game();
        // Two seconds of speed and 5 seconds after release leave the car in STOP; the test expects
        // 30 more seconds of standing still to end the round in DIE.
        game.Round().Run("press btn_game", "wait 2", "release", "wait 5");
        Assert.Equal(CGAME_STATE.STOP, game.Character.m_eState);
        game.Run("wait 30");
        Assert.Equal(CGAME_STATE.DIE, game.Character.m_eState);
    }

    [Fact]
    public void CoinsAndNearMissesPay()
    {
        using Game game = new Game();
        game.Round().Run("press btn_game", "wait 2");
        // The active coin nearest the car is the one trigger Coin is expected to hit, so its value
        // is read before it is collected.
        GameObject coin = Host.SceneObjects.Where(go => go.activeInHierarchy && go.name == "Coin")
            .OrderBy(go => Vector3.Distance(go.transform.position, game.Scene.Car.transform.position)).First();
        int value = coin.GetComponent<CCoinChecker>().m_currentCoinValue;

        game.Run("trigger Coin");
        Assert.Equal(value, OG.db.Game.Currency);
        Assert.False(coin.activeSelf);

        game.Run("leave Car nearmiss");
        Assert.Equal(value + 2, OG.db.Game.Currency);
        Assert.Equal("NEAR MISS!", game.Label("m_objectNearMiss"));

        // After release and 3 seconds of slowing, a further near miss pays nothing, so the
        // currency stays at value + 2.
        game.Run("release", "wait 3", "leave Car nearmiss");
        Assert.Equal(value + 2, OG.db.Game.Currency);
    }

    [Fact]
    public void IntersectionsSpawnTheNextAndLevelsRise()
    {
        using Game game = new Game();
        game.Round();
        // Each pass enters the active intersection nearest the car, which must then be hidden
        // while the level manager's index rises by one; three passes reach LEVEL 2.
        for (int i = 0; i < 3; i++)
        {
            int index = CLevelManager.Instance.m_currentIndex;
            GameObject entered = Host.SceneObjects.Where(go => go.activeInHierarchy && go.GetComponent<CLevelIntersection>() != null)
                .OrderBy(go => Vector3.Distance(go.transform.position, game.Scene.Car.transform.position)).First();
            game.Run("trigger " + entered.name);
            Assert.False(entered.activeSelf);
            Assert.Equal(index + 1, CLevelManager.Instance.m_currentIndex);
        }
        Assert.Equal("LEVEL 2", game.Label("m_labelLevel"));
    }

    [Fact]
    public void LaneCarsDriveWrapAndStopWhenHit()
    {
        using Game game = new Game();
        game.Round();
        // Picks an active lane car that is not a train and has a positive m_direction, so its
        // local x is expected to grow.
        CLevelIntersectionCar car = Host.SceneObjects.Select(go => go.GetComponent<CLevelIntersectionCar>())
            .First(c => c != null && c.gameObject.activeInHierarchy && c.GetComponent<CTrain>() == null && c.m_direction > 0);
        float x = car.transform.localPosition.x;
        game.Run("wait 0.5");
        Assert.True(car.transform.localPosition.x > x);

        // One unit past m_maxPosition, the car must wrap to below m_minPosition + 1 within a tenth
        // of a second.
        car.transform.localPosition = new Vector3(car.m_maxPosition + 1, 0, 0);
        game.Run("wait 0.1");
        Assert.True(car.transform.localPosition.x < car.m_minPosition + 1);

        car.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(game.Scene.Car));
        Vector3 stopped = car.transform.localPosition;
        game.Run("wait 0.5");
        Assert.Equal(stopped, car.transform.localPosition);
    }

    [Fact]
    public void TrainLightFollowsTheTrain()
    {
        using Game game = new Game();
        game.Round();
        // light is the train's CTrain component. Each position is followed by a short wait so the
        // scripts see it; moving from -35 to -20 must show red, and from 0 to 20 green.
        GameObject train = game.Find("Train");
        CTrain light = train.GetComponent<CTrain>();
        train.transform.localPosition = new Vector3(-35, 0, 0);
        game.Run("wait 0.05");
        train.transform.localPosition = new Vector3(-20, 0, 0);
        game.Run("wait 0.05");
        Assert.Same(light.m_redLight, light.m_stopLight.sprite);
        train.transform.localPosition = new Vector3(0, 0, 0);
        game.Run("wait 0.05");
        train.transform.localPosition = new Vector3(20, 0, 0);
        game.Run("wait 0.05");
        Assert.Same(light.m_greenLight, light.m_stopLight.sprite);
    }

    [Fact]
    public void CheckersChangeTheDrawOrderOfPassingCars()
    {
        using Game game = new Game();
        game.Round();
        GameObject car = game.Find("Car");
        Collider2D other = car.GetComponent<Collider2D>();
        Transform player = game.Scene.Car.transform;
        // The player's front child sets the passing car's sorting order to -8 and die sets it to
        // 8; back holds the car in the dimension handler until its trigger exit.
        player.Find("front").SendMessage("OnTriggerEnter2D", other);
        Assert.Equal(-8, car.GetComponent<SpriteRenderer>().sortingOrder);
        player.Find("die").SendMessage("OnTriggerEnter2D", other);
        Assert.Equal(8, car.GetComponent<SpriteRenderer>().sortingOrder);
        player.Find("back").SendMessage("OnTriggerEnter2D", other);
        Assert.Same(car, game.Character.m_scriptDimensionHandler.collidedObject);
        player.Find("back").SendMessage("OnTriggerExit2D", other);
        Assert.Null(game.Character.m_scriptDimensionHandler.collidedObject);
    }

    [Fact]
    public void CrashEndsTheRoundSavesTheBestAndOpensTheResults()
    {
        using Game game = new Game();
        game.Round().Run("press btn_game", "wait 3", "collide Car");
        int score = Character.m_currentScore;
        Assert.Equal(CGAME_STATE.DIE, game.Character.m_eState);
        // The crash score becomes the best in the game data, in the first car's record and in the
        // saved GameDb.xml, and the Game Ended and Highscore Reached events are logged.
        Assert.Equal(score, OG.db.Game.BestScore);
        Assert.Equal(score, OG.db.Game.Character[0].best);
        Assert.Contains("<BestScore>" + score + "</BestScore>", File.ReadAllText(Game.Data("Datastores/GameDb.xml")));
        Assert.True(game.Logged("TagEvent Game Ended"));
        Assert.True(game.Logged("TagEvent Highscore Reached"));
        Assert.Null(game.Popup);

        game.Run("wait 1.5");
        Assert.Equal("SResultsPopup", game.Popup);
        Assert.Equal("CAR BEST " + score, game.Label("m_labelCarBestScore"));

    }

    [Fact]
    public void ObstacleWallEndsTheRoundWithoutAHighscoreBelowTheBest()
    {
        using Game game = new Game();
        // A best of 500 set before the round is out of reach after one second of driving.
        OG.db.Game.BestScore = 500;
        game.Round().Run("press btn_game", "wait 1");
        GameObject wall = new GameObject("Wall") { tag = "ObstacleDie" };
        game.Scene.Car.SendMessage("OnCollisionEnter2D", new Collision2D(wall));
        Assert.Equal(CGAME_STATE.DIE, game.Character.m_eState);
        Assert.Equal(500, OG.db.Game.BestScore);
        Assert.False(game.Logged("Highscore Reached"));
        Assert.False(game.Scene.Results.m_enableNewBest);
    }

    [Fact]
    public void PoolsHandOutTheirCopiesInTurn()
    {
        using Game game = new Game();
        Resources.Register("Cone", new GameObject("Cone"));
        OObjectMgr pool = Singleton<OObjectMgr>.Instance;
        pool.AddNewObject("Cone", 2, new GameObject("Cones"));
        // Spawn2D hands out the 2 copies in turn at the given point with z = 0: the third call
        // reuses the first copy and moves it to (5, 6).
        GameObject first = pool.Spawn2D("Cone", new Vector2(1, 2));
        GameObject second = pool.Spawn2D("Cone", new Vector2(3, 4));
        Assert.NotSame(first, second);
        Assert.True(first.activeSelf && second.activeSelf);
        Assert.Equal(new Vector3(1, 2, 0), first.transform.position);
        Assert.Same(first, pool.Spawn2D("Cone", new Vector2(5, 6)));
        Assert.Equal(new Vector3(5, 6, 0), first.transform.position);
        pool.ResetAll();
        Assert.False(first.activeSelf || second.activeSelf);
    }
}
