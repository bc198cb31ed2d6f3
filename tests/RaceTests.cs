/*
 * End-to-end race tests that drive the running game through Game's scripted commands (clicks, key
 * presses, moves and frame steps). They then check scene objects, on-screen text, values saved in
 * PlayerPrefs and the logged output. Every test starts the game itself, and most build and open a
 * track through the Race helper. Lap then carries the car off the finish, through or past the
 * checkpoint, and back, so lap timing can be controlled by frame counts. The tests share no
 * fields: state passes between steps only through the running game and PlayerPrefs, so the order
 * of commands inside a test matters.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RaceTests
{
    /// <summary>A track with the finish at (-40, -40) and a checkpoint with a booster at (-40, -30), opened in the race.</summary>
    static void Race(string title = "Loop")
    {
        Game.Start();
        Game.MakeTrack(title);
        Game.Run("click TestLevel", "frames 20");
    }

    /// <summary>
    /// Looked up again on every use, so it returns whatever Rigidbody named Main exists at that
    /// moment, including after a restart.
    /// </summary>
    static Rigidbody Main => Game.Find<Rigidbody>("Main");

    /// <summary>Carries the car off the finish, through the checkpoint after the given frames, and back.</summary>
    static void Lap(int frames, bool checkpoint = true)
    {
        // Moving to z -50 instead of -30 misses the checkpoint, which gives a lap that reaches the
        // finish without crossing it. The frame count is how long the car stays away, so a larger
        // count gives a longer lap time.
        Game.Run(checkpoint ? "move Main -40 1 -30" : "move Main -40 1 -50", "frames " + frames, "move Main -40 1 -40", "frames 2");
        // Clears the car's velocity before the 20 settling frames, so the next check starts from a
        // car at rest on the finish.
        Main.velocity = Vector3.zero;
        Game.Run("frames 20");
    }

    [Fact]
    public void KeysReachTheWheelsAndSteeringAndTheCarFlipsBoostsLosesItsBodyAndRestarts()
    {
        Race();
        Controls controls = Game.Find<Controls>("Main");
        // Holding accelerate for 20 frames must spin the front-right tire faster than 1 rad/s.
        Game.Run("key up 20");
        Assert.True(Game.Find<Rigidbody>("TireFR").angularVelocity.magnitude > 1);
        Input.SetKey("right", true);
        Game.Run("frames 3");
        // Holding right sets axis2 to 1 and leaves axis1 at 0. The front-right steering joint's
        // target must then match a 30 degree roll about z, to 3 decimals.
        Assert.Equal((1f, 0f), (controls.axis2, controls.axis1));
        Assert.Equal(Quaternion.Euler(0, 0, 30).z, Game.Find<ConfigurableJoint>("FRSteering").targetRotation.z, 3);
        Input.SetKey("right", false);

        // Pitching the car 90 degrees and setting it down at height 0.8 must make Controls report
        // it as upside-down and show the flip animation.
        Game.Find<Transform>("RcCar").eulerAngles = new Vector3(90, 0, 0);
        Game.Run("move Main -40 0.8 -40", "frames 3");
        Assert.True(controls.upsideDown);
        Assert.True(Game.Shown("FlipOverAnim"));
        // While upside-down, a drag on the screen must push driftController upward, giving it a
        // positive y velocity.
        Game.Run("drag 500 500 300 0", "frames 10");
        Assert.True(controls.driftController.velocity.y > 0);

        // Restart clears the upside-down state and leaves the car almost still, below 0.5. Moving
        // the car onto the checkpoint then fires the booster, which logs BOOST! and drives the car
        // below -5 along x.
        Game.Run("press RestartButton", "frames 20");
        Assert.False(controls.upsideDown);
        Assert.True(Main.velocity.magnitude < 0.5f);
        Game.Run("move Main -40 1 -30");
        Assert.Contains("BOOST!", Game.Output.ToString());
        Assert.True(Main.velocity.x < -5);

        // Launching the car from height 2.5 at 12 units/s toward -z must knock Body loose, leaving
        // it with no parent and on layer 2. Restart must put Body back under Main without a
        // Rigidbody and return RcCar to (-40, 1, -40).
        Game.Run("move Main -40 2.5 -42");
        Main.velocity = new Vector3(0, 0, -12);
        Game.Run("frames 20");
        Assert.True(Game.Find<Transform>("Body").parent == null);
        Assert.Equal(2, Engine.FindAny("Body").layer);
        Game.Run("press RestartButton", "frames 20");
        Assert.Equal(Main.transform, Game.Find<Transform>("Body").parent);
        Assert.True(Game.Find<Rigidbody>("Body") == null);
        Assert.Equal(new Vector3(-40, 1, -40), Game.Find<Transform>("RcCar").position);
    }

    [Fact]
    public void ALapWithEveryCheckpointIsTimedSavedAndRacedAsAGhost()
    {
        Race();
        Timer timer = Game.Find<Timer>("Timer");
        // Before any lap, the HUD shows 0 of 1 checkpoints and a zero time.
        Assert.Equal(("0/1", "0:0:0"), (Game.Text("Checkpoints"), Game.Text("Time")));
        // A lap that skips the checkpoint counts nothing and leaves LastLap empty.
        Lap(70, checkpoint: false);
        Assert.Equal((0, ""), (timer.laps, Game.Text("LastLap")));
        Game.Run("press RestartButton", "frames 20");
        // A 30-frame lap through the checkpoint is not counted, while the 70-frame lap below is.
        Lap(30);
        Assert.Equal(0, timer.laps);
        Game.Run("press RestartButton", "frames 20");
        Lap(70);
        Assert.Equal(1, timer.laps);
        // The best time is stored under the level UID plus "Time". It must lie between 1.1 and 1.3
        // and is shown as 0:1:… in both BestLap and LastLap.
        float best = PlayerPrefs.GetFloat(Game.Find<LoadLevel>("LevelLoader").UID + "Time");
        Assert.InRange(best, 1.1f, 1.3f);
        Assert.StartsWith("0:1:", Game.Text("BestLap"));
        Assert.Equal(Game.Text("BestLap"), Game.Text("LastLap"));
        // The replay is stored under the UID plus "Replay". The test checks its leading fields and
        // one position/rotation pair, then expects the loaded ghost to appear.
        string replay = PlayerPrefs.GetString(Game.Find<LoadLevel>("LevelLoader").UID + "Replay");
        Assert.StartsWith("0.1;0;0;1;", replay);
        Assert.Contains(";-4000,100,-3000;-707,0,0,707;", replay);
        Assert.Contains("Replay Loaded, Starting Playback", Game.Output.ToString());
        Assert.True(Game.Shown("GhostChassis0"));

        // A slower 150-frame lap raises the lap count to 2 but must leave the saved best time
        // unchanged, so BestLap and LastLap now differ.
        Game.Run("press RestartButton", "frames 20");
        Lap(150);
        Assert.Equal(2, timer.laps);
        Assert.Equal(best, PlayerPrefs.GetFloat(Game.Find<LoadLevel>("LevelLoader").UID + "Time"));
        Assert.NotEqual(Game.Text("BestLap"), Game.Text("LastLap"));
    }

    [Fact]
    public void ScoresOfAnOnlineLevelAreListedAndBeatingAPlayersGhostEndsTheRace()
    {
        Game.Start();
        // A unique title keeps the search below from matching levels left by other runs.
        string title = Game.Unique();
        Game.Run("type Alice", "press NameOk");
        Game.MakeTrack(title);
        // Uploads the track under the first player's name, then finds it by searching and opens
        // it. With no scores yet, NoScores is shown.
        Game.Run("click Upload", "click UploadYes", "frames 2", "click LevelBack", "click LevelBack", "click OnlineLevels", "frames 15",
            "press SortSearch", "type " + title, "press SearchGo", "frames 15", "click PlayOnline", "frames 5");
        Assert.True(Game.Shown("NoScores"));
        Game.Run("press RaceAlone", "frames 20");
        // Racing alone and finishing a lap must submit a score.
        Lap(100);
        Assert.Contains("Score Submited", Game.Output.ToString());

        // A second player name is set in scene 0 and the same level is opened again. The first
        // player's score is now listed, with a time of 0:1: followed by one to three digits.
        Game.Run("scene 0", "press NameButton", "type Bob", "press NameOk", "click Edit", "click OnlineLevels", "frames 15",
            "press SortSearch", "type " + title, "press SearchGo", "frames 15", "click PlayOnline", "frames 5");
        Assert.False(Game.Shown("NoScores"));
        Assert.Equal("Alice", Game.Text("ScoreName"));
        Assert.Matches(@"^0:1:\d{1,3}$", Game.Text("ScoreTime"));
        // Choosing the score tile races against that player's ghost. A 70-frame lap beats the
        // earlier 100-frame one, which must end the race and open the vote menu.
        Game.Run("press ScoreTile(Clone)", "frames 20");
        Assert.Equal("Alice", Game.Text("GhostLabel"));
        Assert.StartsWith("Alice's Time: 0:1:", Game.Text("OnlineTime"));
        Lap(70);
        Assert.True(Game.Shown("EndRace"));
        Assert.True(Game.Shown("VoteMenu"));
        Game.Run("scene 2", "frames 5");
        // In scene 2, ScoreName shows the newer player, while the last active level tile carries
        // the first player's name.
        Assert.Equal(("Bob", "Alice"), (Game.Text("ScoreName"), Engine.All<LevelTile>().Where(t => t.gameObject.activeInHierarchy).Select(t => t.Name.text).Last()));
    }

    [Fact]
    public void PauseStopsTimeAndVotesCountOncePerLevel()
    {
        Game.Start();
        Game.Run("click Edit", "click MyLevels", "click BuildLevel", "scene 2");
        // Pausing in a locally built level stops time and does not show the Vote button.
        Game.Run("press PauseButton");
        Assert.Equal(0, Time.timeScale);
        Assert.False(Game.Shown("Vote"));
        // Resume first sets the time scale to 0.9, and it reaches 1 within 10 frames.
        Game.Run("press Resume");
        Assert.Equal(0.9f, Time.timeScale);
        Game.Run("frames 10");
        Assert.Equal(1, Time.timeScale);
        Assert.False(Game.Shown("PauseMenu"));

        // Home from the pause menu loads level 4 with the time scale back at 1.
        Game.Run("press PauseButton", "press Home", "frames 2");
        Assert.Equal((4, 1f), (Application.loadedLevel, Time.timeScale));
        string title = Game.Unique();
        Game.Run("scene 0", "type Carol", "press NameOk");
        Game.MakeTrack(title);
        Game.Run("click Upload", "click UploadYes", "frames 2", "click LevelBack", "click LevelBack", "click OnlineLevels", "frames 15",
            "press SortSearch", "type " + title, "press SearchGo", "frames 15", "click PlayOnline", "frames 5", "press RaceAlone", "frames 20");
        // CurrentID holds the online level's id, which keys the vote records checked below.
        string id = Game.Str("CurrentID");
        Lap(80);
        Game.Run("press PauseButton");
        Assert.True(Game.Shown("Vote"));
        Assert.True(Game.Shown("VoteMenu"));
        // An up-vote sets Voted<id> to 1 and appends ",<id>" to UpVotedLevels. Switching to a
        // down-vote sets it to 2 and removes the id again.
        Game.Run("press VoteUp", "frames 2");
        Assert.Equal((1, "," + id), (Game.Int("Voted" + id), Game.Str("UpVotedLevels")));
        Game.Run("press Vote", "press VoteDown", "frames 2");
        Assert.Equal((2, ""), (Game.Int("Voted" + id), Game.Str("UpVotedLevels")));
        // Repeating the same down-vote closes the menu without logging again, so the log still
        // holds one Rated: True and one Rated: False. A later up-vote sets the record back to 1
        // and logs a second True.
        Game.Run("press Vote", "press VoteDown", "frames 2");
        Assert.False(Game.Shown("VoteMenu"));
        Assert.Equal((1, 1), (Game.Count("Rated: True"), Game.Count("Rated: False")));
        Game.Run("press Vote", "press VoteUp", "frames 2");
        Assert.Equal((1, 2), (Game.Int("Voted" + id), Game.Count("Rated: True")));

        // After these votes, the online list must show the level with a rating of 1.
        Game.Run("scene 3", "click OnlineLevels", "frames 15", "press SortSearch", "type " + title, "press SearchGo", "frames 15");
        Assert.Equal("1", Game.Text("TileRating"));
        // Replacing the up-voted list with a single other id must leave the favourites sort with
        // no level names.
        PlayerPrefs.SetString("UpVotedLevels", ",9999");
        Game.Run("press SortMyFavorites", "frames 15");
        Assert.Empty(Game.Find<DownloadLevels>("Downloader").LevelNames);
    }

    [Fact]
    public void DriftsAndFlipsInTheAirEarnCoins()
    {
        Race();
        StuntCoins stunts = Game.Find<StuntCoins>("Main");
        int start = Game.Int("Coins");
        // Moving along the car's right axis for 36 frames shows no stunt text. Moving along its up
        // axis for 36 frames shows Drift!. Stopping then awards 3 coins, which are added to the
        // saved Coins count.
        Main.velocity = Main.transform.right * 5;
        Game.Run("frames 36");
        Assert.Equal("", Game.Find<TextMesh>("StuntInfo").text);
        Main.velocity = Main.transform.up * 5;
        Game.Run("frames 36");
        Assert.Equal("Drift!", Game.Find<TextMesh>("StuntInfo").text);
        Main.velocity = Vector3.zero;
        Game.Run("frames 2");
        Assert.Equal(3, stunts.totalEarned);
        Assert.Equal(start + 3, Game.Int("Coins"));

        Transform car = Game.Find<Transform>("RcCar");
        // Lifted to height 20, the car is pitched through five angles one frame apart, from -90 to
        // 270 degrees, which is a full turn. Landing must show Stunt! and add 5 more coins.
        Game.Run("move Main -40 20 -40", "frames 2");
        foreach (float x in new[] { -90f, 0f, 90f, 180f, 270f })
        {
            car.eulerAngles = new Vector3(x, 0, 0);
            Game.Run("frames 1");
        }
        Game.Run("move Main -40 1 -40", "frames 2");
        Assert.Equal("Stunt!", Game.Find<TextMesh>("StuntInfo").text);
        Assert.Equal(start + 3 + 5, Game.Int("Coins"));
        // After 70 more frames, the stunt display must be hidden again.
        Game.Run("frames 70");
        Assert.False(Game.Shown("StuntDisplay"));
    }
}
