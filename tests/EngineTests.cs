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
        Assert.Equal(0, go.transform.localPosition.x);
        Engine.RunFrames(15);
        float moved = go.transform.localPosition.x;
        Assert.InRange(moved, 0.01f, 9.9f);
        Engine.RunFrames(25);
        Assert.True(go.GetComponent<MoveTo>() == null);
        float stopped = go.transform.localPosition.x;
        Engine.RunFrames(10);
        Assert.Equal(stopped, go.transform.localPosition.x);
    }
}
