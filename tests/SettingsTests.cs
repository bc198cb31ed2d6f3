/*
 * Settings, camera, input and car-effect tests that drive the game through Game's commands and
 * check PlayerPrefs, shown objects and component state. A few tests instead call MaterialFactory,
 * sTools and Replay directly. Near lets Assert.Equal compare Vector3 positions within a distance
 * tolerance.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.PostProcessing;
using Xunit;

public class SettingsTests
{
    [Fact]
    public void SettingsAreSavedAndRestoredAndMusicLivesAcrossScenes()
    {
        Game.Start();
        // At start-up, the screen must be 2160 by 1080 and the target frame rate 60.
        Assert.Equal((2160, 1080), (Screen.width, Screen.height));
        Assert.Equal(60, Application.targetFrameRate);
        Assert.False(Game.Shown("OptionsMenu"));
        // After the On buttons, both prefs read 1 and Music Source 1 is not shown. Pressing
        // MusicSettingOff then shows it.
        Game.Run("frames 15", "press Options", "press MusicSettingOn", "press SoundSettingOn", "press OptionsClose");
        Assert.Equal((1, 1), (Game.Int("Music"), Game.Int("SoundFX")));
        Assert.False(Game.Shown("Music Source 1"));
        Game.Run("press Options", "press MusicSettingOff");
        Assert.True(Game.Shown("Music Source 1"));
        Game.Run("press MusicSettingOn");
        // After a restart the saved choices apply again: Music Source 1 stays hidden, NamePanel's
        // AudioSource is disabled, and the options menu shows SoundSettingOff rather than
        // SoundSettingOn.
        Game.Restart();
        Game.Run("frames 15");
        Assert.False(Game.Shown("Music Source 1"));
        Assert.False(Game.Find<AudioSource>("NamePanel").enabled);
        Game.Run("press Options");
        Assert.True(Game.Shown("SoundSettingOff"));
        Assert.False(Game.Shown("SoundSettingOn"));

        // The music source is enabled in the menus but disabled once a built level opens. Back in
        // scene 0 it is enabled again and exactly one Music component exists, so returning does
        // not add a second one.
        Game.Run("press MusicSettingOff", "click Edit", "frames 15");
        Assert.True(Game.Find<AudioSource>("Music Source 1").enabled);
        Game.Run("click MyLevels", "click BuildLevel");
        Assert.False(Game.Find<AudioSource>("Music Source 1").enabled);
        Game.Run("scene 0", "frames 2");
        Assert.Single(Engine.All<Music>());
        Assert.True(Game.Find<AudioSource>("Music Source 1").enabled);

        // Two presses of k raise the ScreenShot counter to 2 and write Screenshot1.png into a
        // Screenshots folder under persistentDataPath.
        Game.Run("key k", "key k");
        Assert.Equal(2, Game.Int("ScreenShot"));
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Screenshots", "Screenshot1.png")));
        Game.Run("press Website");
        Assert.Contains("Open URL: https://rcgame.example/about", Game.Output.ToString());
        Assert.Equal(Game.Int("Coins").ToString(), Game.Text("CoinCounter"));
        Assert.True(Game.Find<AudioSource>("Settings").isPlaying);
    }

    [Fact]
    public void CameraChoiceCyclesIsSavedAndTheFlipSignFacesIt()
    {
        Game.Start();
        Game.MakeTrack("Cams");
        Game.Run("click TestLevel", "frames 2");
        Assert.True(Game.Shown("FollowCam"));
        // ChangeCamera switches between FollowCam, with CamSetting 0, and TopCam, with CamSetting
        // 1. The choice carries into scene 2, where the ghost uses TopCam and the flip sign
        // targets it when the car is upside-down.
        Game.Run("press ChangeCamera");
        Assert.Equal((true, false, 1), (Game.Shown("TopCam"), Game.Shown("FollowCam"), Game.Int("CamSetting")));
        Game.Run("press ChangeCamera");
        Assert.Equal(0, Game.Int("CamSetting"));
        Game.Run("press ChangeCamera", "scene 2");
        Assert.True(Game.Shown("TopCam"));
        Assert.Equal(Game.Find<Camera>("TopCam"), Game.Find<PlayReplay>("Ghost").cam);
        Game.Find<Transform>("RcCar").eulerAngles = new Vector3(90, 0, 0);
        Game.Run("move Main -40 0.8 -40", "frames 3");
        Assert.Equal(Game.Find<Transform>("TopCam"), Game.Find<LookAtWithOffset>("FlipOverAnim").target);
    }

    [Fact]
    public void TypedTextIsCutAtTheLimitWithoutSpacesAndShownWithACursor()
    {
        Game.Start();
        // Typing before the text box is opened leaves the entry empty.
        Game.Run("type abc", "frames 2");
        Assert.Equal("", Game.Text("EntryText"));
        // "hello world again" is cut to ten characters, with the space turned into an underscore
        // ("hello_worl"), and a cursor bar is added after it.
        Game.Run("click TextSave", "click TextBox", "type hello world again", "frames 2");
        Assert.Equal("hello_worl|", Game.Text("EntryText"));
        NGUIInput entry = Game.Find<NGUIInput>("TextEntry");
        Assert.True(entry.active);
        Game.Run("click TextSave");
        Assert.False(entry.active);
    }

    [Fact]
    public void EmptyTextCannotBeSaved()
    {
        Game.Start();
        // Saving an empty entry keeps it open, showing only the cursor.
        Game.Run("click TextBox", "click TextSave");
        Assert.True(Game.Find<NGUIInput>("TextEntry").active);
        Assert.Equal("|", Game.Text("EntryText"));
    }

    [Fact]
    public void CarEffectsFollowTheWheelsInputsAndContacts()
    {
        Game.Start();
        Game.MakeTrack("Fx");
        Game.Run("click TestLevel", "frames 20");
        // Filtered to the active TireFL so that a same-named inactive body is not picked.
        Transform tire = Engine.All<Rigidbody>().First(r => r.name == "TireFL" && r.gameObject.activeInHierarchy).transform;
        Transform arm = Game.Find<Transform>("ArmFL");
        float armStart = arm.localEulerAngles.x;
        // Moving the tire 0.1 along local z must tilt ArmFL by 5 degrees about x, to 2 decimals.
        // HubBR must then copy TireBR's local z to 4 decimals.
        tire.localPosition += new Vector3(0, 0, 0.1f);
        Game.Run("frames 1");
        Assert.Equal(armStart + 5, arm.localEulerAngles.x, 2);
        Transform hubTarget = Engine.All<Rigidbody>().First(r => r.name == "TireBR" && r.gameObject.activeInHierarchy).transform;
        hubTarget.localPosition = new Vector3(hubTarget.localPosition.x, hubTarget.localPosition.y, -0.9f);
        Game.Run("frames 1");
        Assert.Equal(-0.9f, Game.Find<Transform>("HubBR").localPosition.z, 4);

        // Five frames of full throttle must set the motor sound to volume 0.44 and pitch 1.8.
        // Steering must then play the steering sound.
        Input.SetKey("up", true);
        Game.Run("frames 5");
        AudioSource motor = Game.Find<AudioSource>("MotorSource");
        Assert.Equal((0.44f, 1.8f), (motor.volume, motor.pitch));
        Input.SetKey("up", false);
        Game.Run("key right 5");
        Assert.True(Game.Find<AudioSource>("SteeringSource").isPlaying);

        // After the car settles, the track sound plays and at least one dust particle exists.
        Game.Run("frames 10");
        Assert.True(Game.Find<AudioSource>("TrackMaker").isPlaying);
        Assert.True(Game.Find<ParticleSystem>("Dust").particleCount >= 1);
        Game.Run("move Main -40 2.5 -42");
        MainBody().velocity = new Vector3(0, 0, -12);
        CheckCollision check = Game.Find<CheckCollision>("TireFR");
        bool touched = false;
        // Contact is sampled on every frame. touched records whether any of the 30 frames had
        // contact, and the last frame must also show contact.
        for (int i = 0; i < 30; i++)
        {
            Game.Run("frames 1");
            touched |= check.colliding;
        }
        Assert.True(touched);
        Assert.True(check.colliding);
        // The trail is on right after the contact and must be off again after 150 frames.
        Assert.True(Game.Find<TrailRenderer>("Trail").enabled);
        Game.Run("frames 150");
        Assert.False(Game.Find<TrailRenderer>("Trail").enabled);
    }

    static Rigidbody MainBody() => Game.Find<Rigidbody>("Main");

    [Fact]
    public void CamerasFollowTheCarAndSeeThroughWhatIsInTheWay()
    {
        Game.Start();
        Game.MakeTrack("Cam");
        // After 120 frames, the follow camera must sit within 0.5 of (-40, 9, -50), which is 8
        // above and 10 behind the car's start at (-40, 1, -40).
        Game.Run("click TestLevel", "frames 120");
        Transform cam = Game.Find<Transform>("FollowCam");
        Assert.Equal(new Vector3(-40, 9, -50), cam.position, new Near(0.5f));
        // At 2 units/s along x, the shadow anchor must sit 0.2 ahead of the car on x, which is 0.1
        // times the velocity. The shadow itself sits 0.05 above the ground.
        MainBody().velocity = new Vector3(2, 0, 0);
        Game.Run("frames 1");
        Assert.Equal(MainBody().transform.position + new Vector3(0.2f, 0, 0), Game.Find<Transform>("ShadowAnchor").position, new Near(0.01f));
        Assert.Equal(0.05f, Game.Find<Transform>("Shadow").position.y, 3);
        MainBody().velocity = Vector3.zero;
        // With the car moved to x 4.9, the shadow's z must stay within 1.5 of -40.5.
        Game.Run("move Main 4.9 1 -40", "frames 2");
        Assert.InRange(Game.Find<Transform>("Shadow").position.z, -41.5f, -39.5f);

        // With the car near z -49, the placed wall must be in SeeThroughStuff's list and use the
        // transparent material. Returning to the start removes it from the list and restores the
        // Track material.
        Game.Run("move Main -40 1 -49", "frames 60");
        MeshRenderer wall = Engine.All<MeshRenderer>().First(r => r.name == "1x1Wall(Clone)");
        SeeThroughStuff see = Game.Find<SeeThroughStuff>("FollowCam");
        Assert.Contains(wall, see.renderers);
        Assert.Equal("transMaterial (Instance)", wall.material.name);
        Game.Run("move Main -40 1 -40", "frames 60");
        Assert.DoesNotContain(wall, see.renderers);
        Assert.Equal("Track (Instance)", wall.material.name);
    }

    [Fact]
    public void TrackAndTestScriptsScrollSpinAndMeasure()
    {
        Game.Start();
        Game.MakeTrack("Spin");
        Game.Run("click TestLevel", "frames 1");
        // After 60 frames, the first active TextureScroll's texture offset on x must lie between
        // 0.2 and 0.3.
        Material belt = Engine.All<TextureScroll>().First(t => t.gameObject.activeInHierarchy).renderer.materials[0];
        Game.Run("frames 60");
        Assert.InRange(belt.GetTextureOffset("_MainTex").x, 0.2f, 0.3f);

        // Ten frames of throttle must spin MotionWheel at -10 about x and set its shader's
        // _MotionAmount to 0.1.
        Input.SetKey("up", true);
        Game.Run("frames 10");
        Input.SetKey("up", false);
        Rigidbody wheel = Game.Find<Rigidbody>("MotionWheel");
        Assert.Equal(-10, wheel.angularVelocity.x, 3);
        Assert.Equal(0.1f, Game.Find<MeshRenderer>("MotionWheel").material.GetFloat(Shader.PropertyToID("_MotionAmount")), 3);
        WheelCollider steer = Game.Find<WheelCollider>("WheelL0"), drive = Game.Find<WheelCollider>("WheelL1");
        // Reversing gives WheelL0 no motor torque and WheelL1 a brake torque of 400. Steering left
        // then sets a steer angle of -30 and releases the brake.
        Game.Run("key down 3");
        Assert.Equal((0f, 400f), (steer.motorTorque, drive.brakeTorque));
        Game.Run("key left 3");
        Assert.Equal((-30f, 0f), (steer.steerAngle, drive.brakeTorque));

        // In scene 1, rolling the test target by 45 degrees about z must make RotTester report an
        // airRot of 45, within 1.
        Game.Run("scene 1", "frames 30");
        RotTester rot = Game.Find<RotTester>("Main");
        Game.Run("press TestDrive", "frames 2");
        rot.target.rotation = rot.target.rotation * Quaternion.Euler(0, 0, 45);
        Game.Run("frames 1");
        Assert.Equal(45, rot.airRot, 1);
    }

    [Fact]
    public void LoweringPieceShowsTheWallsTowardHigherNeighbours()
    {
        Game.Start();
        Game.Run("click Edit", "click MyLevels", "frames 2");
        LoadLevel loader = Game.Find<LoadLevel>("LevelLoader");
        // Gives piece 44 and its neighbours 34 and 45 different heights. The walls are listed
        // North, East, South, West, and SetEdges(44) must hide only North, then place and scale
        // East and West as asserted.
        loader.thisLevel.levelPieces[44].height = -1;
        loader.thisLevel.levelPieces[34].height = -3;
        loader.thisLevel.levelPieces[45].height = 1;
        var piece = new GameObject("Lowering");
        LoweringPiece lowering = piece.AddComponent<LoweringPiece>();
        lowering.walls = new[] { "North", "East", "South", "West" }.Select(n => new GameObject(n).transform).ToArray();
        Game.Run("frames 1");
        lowering.SetEdges(44);
        Assert.Equal(new[] { false, true, true, true }, lowering.walls.Select(w => w.gameObject.activeSelf));
        Assert.Equal((new Vector3(0, 0, 2), new Vector3(1, 1, 3)), (lowering.walls[1].localPosition, lowering.walls[1].localScale));
        Assert.Equal(new Vector3(0, 0, 1), lowering.walls[3].localPosition);
    }

    [Fact]
    public void PostProcessingMaterialsAreMadeOncePerShaderAndDestroyedOnDispose()
    {
        Game.Start();
        var factory = new MaterialFactory();
        // Get names the material "PostFX - " plus the last part of the shader path and flags it
        // DontSave. A repeated shader name returns the same instance, and an unknown shader throws
        // ArgumentException.
        Material bloom = factory.Get("Hidden/Post FX/Bloom");
        Assert.Equal(("PostFX - Bloom", HideFlags.DontSave), (bloom.name, bloom.hideFlags));
        Assert.Same(bloom, factory.Get("Hidden/Post FX/Bloom"));
        Assert.Equal("PostFX - Uber Shader", factory.Get("Hidden/Post FX/Uber Shader").name);
        Assert.Throws<System.ArgumentException>(() => factory.Get("Hidden/Post FX/Missing"));
        // Dispose destroys the cached material, so Unity's overloaded == reports it as null, and
        // the next Get builds a new one.
        factory.Dispose();
        Assert.True(bloom == null);
        Assert.NotSame(bloom, factory.Get("Hidden/Post FX/Bloom"));
    }

    [Fact]
    public void SavedTypesConvertAndSerialise()
    {
        // Vector3 and Quaternion survive the round trip through sVector3 and sQuaternion. The
        // quaternion (0,0,2,2) comes back with its raw components, so it is not normalised.
        sTools.sVector3 v = sTools.Positon(new Vector3(1, 2, 3));
        Assert.Equal(new Vector3(1, 2, 3), sTools.Vector3(v));
        Quaternion q = sTools.Quaternion(sTools.Rotation(new Quaternion(0, 0, 2, 2)));
        Assert.Equal((2f, 2f), (q.z, q.w));
        var replay = new Replay { vehicleType = 2, body = 5, spoiler = 1, playBackInterval = 0.1f,
            positions = new System.Collections.Generic.List<sTools.sVector3> { v },
            rotations = new System.Collections.Generic.List<sTools.sQuaternion> { sTools.Rotation(Quaternion.identity) } };
        var stream = new MemoryStream();
#pragma warning disable SYSLIB0011
        // SYSLIB0011 is the obsolete-BinaryFormatter warning, and it is silenced only around these
        // lines.
        var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        formatter.Serialize(stream, replay);
        stream.Position = 0;
        var back = (Replay)formatter.Deserialize(stream);
#pragma warning restore SYSLIB0011
        // Every scalar field and one component of each list survive serialisation.
        Assert.Equal((2, 5, 1, 0.1f, 3f, 1f), (back.vehicleType, back.body, back.spoiler, back.playBackInterval, back.positions[0].z, back.rotations[0].w));
    }
}

class Near : System.Collections.Generic.IEqualityComparer<Vector3>
{
    readonly float tolerance;
    public Near(float tolerance) { this.tolerance = tolerance; }
    public bool Equals(Vector3 a, Vector3 b) => Vector3.Distance(a, b) <= tolerance;
    /// <summary>
    /// Two vectors count as equal when they are within tolerance of each other. The constant hash
    /// means hashing never separates vectors that Equals would match.
    /// </summary>
    public int GetHashCode(Vector3 v) => 0;
}
