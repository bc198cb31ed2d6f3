/*
 * Xunit tests that drive the running game through Engine and Game. One follows a MoveTo component
 * through its delay, its motion and its self-removal. The other saves an edited level, clears it
 * with CreateNew and reads it back with UnSerialize, then checks the piece fields, the title, the
 * world and the rebuilt track.
 */
using UnityEngine;
using Xunit;

public class EngineTests
{
    [Fact]
    public void MoveToWaitsForItsDelayThenMovesAndRemovesItself()
    {
        Game.Start();
        var go = new GameObject("Mover");
        MoveTo mover = go.AddComponent<MoveTo>();
        mover.delay = 0.5f; mover.time = 2; mover.stopDelay = 1; mover.position = new Vector3(10, 0, 0);
        Engine.RunFrames(25);
        // The test relies on 25 frames falling inside the 0.5 delay, so x must still be exactly 0.
        Assert.Equal(0, go.transform.localPosition.x);
        Engine.RunFrames(15);
        float moved = go.transform.localPosition.x;
        // The range leaves out both the start and the target of 10, so the mover must be part way
        // through its 2-unit time.
        Assert.InRange(moved, 0.01f, 9.9f);
        Engine.RunFrames(25);
        // By now the mover has finished and its stop delay has passed, so the component is gone.
        Assert.True(go.GetComponent<MoveTo>() == null);
        float stopped = go.transform.localPosition.x;
        // Ten more frames leave x where it was, so no motion goes on after removal.
        Engine.RunFrames(10);
        Assert.Equal(stopped, go.transform.localPosition.x);
    }
}

public class SavedLevelTests
{
    [Fact]
    public void SavedLevelComesBackWithItsPiecesTitleAndWorld()
    {
        Game.Start();
        Game.Run("click Edit", "frames 3");
        LoadLevel loader = Game.Find<LoadLevel>("LevelLoader");
        loader.thisLevel.levelPieces[12] = new LevelPiece { basePiece = 4, modifier = 1, rotation = 90, height = 1.5f, scale = 2, isCheckpoint = true };
        loader.thisLevel.title = "Loop";
        loader.thisLevel.worldType = 2;
        loader.SaveLevel();
        loader.CreateNew();
        loader.UnSerialize();
        LevelPiece piece = loader.thisLevel.levelPieces[12];
        Assert.Equal((4, 1, 90, 1.5f, 2f, true), (piece.basePiece, piece.modifier, piece.rotation, piece.height, piece.scale, piece.isCheckpoint));
        // The loaded level must still hold 100 pieces.
        Assert.Equal(("Loop", 2, 100), (loader.thisLevel.title, loader.thisLevel.worldType, loader.thisLevel.levelPieces.Length));
        Assert.True(Engine.FindAny("World2").activeSelf);
        Engine.Frame();
        // The extra frame lets the rebuilt track spawn, and exactly one finish clone must exist
        // among the track pieces.
        Assert.Single(GameObject.FindGameObjectsWithTag("TrackPieces"), p => p.name == "Finish(Clone)");
    }
}
