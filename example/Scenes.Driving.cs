/*
 * Builds the car that the editor and race scenes share, then the rest of those two scenes. Parts
 * are connected by assigning fields on scripts added to named GameObjects. BuildCar makes the
 * car's hierarchy, Controls and its helper scripts, and it returns a Car holding the scripts the
 * scene builders need. EditorScene and RaceScene each create CarParts, a track kit and a level
 * loader before the car, then give car.restart to the loader as its placer. Pause builds a pause
 * menu whose buttons all call PauseMenu.OnClick. Effects adds the sound, camera, tyre and shadow
 * scripts, and only RaceScene calls it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Build;

public static partial class Scenes
{
    /// <summary>The car that scenes 1 and 2 share: four chassis, each with the steering joints and
    /// tyres that Controls finds by name; its colliders on layer 8 so its own rays miss them.</summary>
    public class Car
    {
        /// <summary>
        /// The RcCar object holds Main and the flip-over animation, so hiding it, as BuildCar does
        /// when active is false, leaves the whole car off.
        /// </summary>
        public GameObject root;
        public Controls controls;
        public BodyRemoval body;
        public Restart restart;
        public InputHandler input;
    }

    /// <summary>
    /// Main carries the rigidbody, Controls, AirControl and BodyRemoval. The input handler and
    /// Restart sit on their own objects and are linked back through fields.
    /// </summary>
    static Car BuildCar(CarParts parts, bool active)
    {
        var car = new Car { root = Obj("RcCar") };
        GameObject main = Obj("Main", car.root.transform);
        // Main, Body, Spoiler and every tyre go on layer 8, while Drift and the holder objects
        // keep their layer unset. Because Host ignores collisions between layer 8 and itself,
        // these colliders never collide with each other.
        main.tag = "Player";
        main.layer = 8;
        Rigidbody mainRigid = main.AddComponent<Rigidbody>();
        main.AddComponent<BoxCollider>().size = new Vector3(1, 2, 0.5f);
        GameObject bodyObject = Obj("Body", main.transform);
        bodyObject.layer = 8;
        MeshCollider bodyCollider = bodyObject.AddComponent<MeshCollider>();
        GameObject spoiler = Obj("Spoiler", bodyObject.transform, 0, 0.8f, 0.3f);
        spoiler.layer = 8;
        GameObject drift = Obj("Drift", main.transform);
        Rigidbody driftRigid = drift.AddComponent<Rigidbody>();
        ConfigurableJoint drifter = drift.AddComponent<ConfigurableJoint>();
        var wheels = new System.Collections.Generic.List<Rigidbody>();
        // Four chassis are built, each with its own four tyres, so wheels ends up with sixteen
        // rigidbodies that Restart receives.
        GameObject[] chassis = Many(4, i =>
        {
            GameObject c = Obj("Chassis" + i, main.transform);
            // Front sides start with F. A front tyre hangs from a steering holder offset 0.5 left
            // or right, 0.7 on y and -0.6 on z, and the tyre itself gets no offset. A rear tyre is
            // offset on the chassis by the same x and z but -0.7 on y. For FL the holder is at
            // (-0.5, 0.7, -0.6); for BR the tyre is at (0.5, -0.7, -0.6).
            foreach (string side in new[] { "FL", "FR", "BR", "BL" })
            {
                bool front = side[0] == 'F';
                // The ConfigurableJoint is added to the holder and the holder's transform is taken
                // back from it, so the front tyre becomes a child of FLSteering or FRSteering.
                Transform holder = front ? Obj(side + "Steering", c.transform, side[1] == 'L' ? -0.5f : 0.5f, 0.7f, -0.6f).AddComponent<ConfigurableJoint>().transform : c.transform;
                GameObject tire = front ? Obj("Tire" + side, holder) : Obj("Tire" + side, holder, side[1] == 'L' ? -0.5f : 0.5f, -0.7f, -0.6f);
                tire.layer = 8;
                tire.AddComponent<BoxCollider>().size = Vector3.one * 0.6f;
                // Tyre rigidbodies are collected in building order: chassis 0 first, and within
                // each chassis the order FL, FR, BR, BL.
                wheels.Add(tire.AddComponent<Rigidbody>());
            }
            return c;
        });

        Controls controls = main.AddComponent<Controls>();
        car.controls = controls;
        controls.carParts = parts;
        // speeds and groundRayLength each hold four values, as many as carTypes has chassis.
        controls.carTypes = chassis;
        controls.speeds = new float[] { 40, 30, 50, 25 };
        controls.groundRayLength = new[] { 1.5f, 1.8f, 1.4f, 2f };
        controls.mainRigidbody = mainRigid;
        controls.driftController = driftRigid;
        controls.driftRotater = drifter;
        controls.bodyFilter = bodyObject.AddComponent<MeshFilter>();
        controls.bodyCollider = bodyCollider;
        controls.spoilerFilter = spoiler.AddComponent<MeshFilter>();
        controls.spoilerCollider = spoiler.AddComponent<MeshCollider>();
        controls.rimFilters = Many(4, i => Obj("Rim" + i, main.transform).AddComponent<MeshFilter>());
        // The mask 1 is bit 0 alone, which selects layer 0 and so leaves out the car's layer 8
        // colliders. Effects gives the same value to NewTracks, SeeThroughStuff and ShadowTest.
        controls.layerMask = 1;
        controls.motorForce = 20; controls.steeringAngle = 30; controls.throttleRotation = 2; controls.brakeForce = 10;
        controls.driftAmount = 2; controls.driftSens = 0.3f; controls.steerHelp = 1; controls.steerHelpMult = 0.1f;
        controls.counterActRotate = -0.1f; controls.cARSteering = -0.05f; controls.cARSpeedMult = 0.1f;
        controls.keepStraightForce = 0.01f; controls.goingStraightSens = 1; controls.speedforceIncrease = 0.1f;
        controls.slideDampen = -0.1f; controls.letOffResetTime = 0.5f;
        controls.flipOverForce = 30; controls.flipOverUp = 20; controls.flipOverDelta = 20;
        // The flip-over animation is a child of the car root rather than Main, and it starts
        // hidden. Effects later adds the look-at scripts to it.
        controls.flipOverAnim = Obj("FlipOverAnim", car.root.transform);

        // One input handler is read by Controls and AirControl here, and in the race scene also by
        // StabilityAids, both CenterSliders and the wheel-collider test car.
        car.input = Obj("CarInput").AddComponent<InputHandler>();
        car.input.snapAnalogSpeed = 5;
        controls.input = car.input;
        AirControl air = main.AddComponent<AirControl>();
        air.mainRigidbody = mainRigid;
        air.controlAmount = 5;
        air.userInput = car.input;

        // BodyRemoval gets the same body object and mesh collider that Controls holds, so both
        // work on one body.
        car.body = main.AddComponent<BodyRemoval>();
        car.body.controlScript = controls;
        car.body.bodyStrength = 8;
        car.body.body = bodyObject;
        car.body.col = bodyCollider;

        // Restart gets the root, the Main and Drift rigidbodies, all sixteen tyre rigidbodies, the
        // drift joint and BodyRemoval. Its RestartButton calls its OnClick.
        car.restart = Obj("Restart").AddComponent<Restart>();
        car.restart.car = car.root;
        car.restart.mainRigid = mainRigid;
        car.restart.driftRigid = driftRigid;
        car.restart.wheels = wheels.ToArray();
        car.restart.drifter = drifter;
        car.restart.body = car.body;
        Button("RestartButton", car.restart.transform, car.restart.OnClick);
        Hide(controls.flipOverAnim);
        if (!active) Hide(car.root);
        return car;
    }

    /// <summary>
    /// Every button is wired to the same PauseMenu.OnClick, and the GameObjects that Button returns
    /// are stored in the menu's fields. timer may be null, as the editor passes it. PauseMenu and
    /// ControlsMenu start hidden, and Resume, Home, LeaderboardButton and ControlsButton are hidden
    /// with their PauseMenu parent, so only PauseButton shows.
    /// </summary>
    static PauseMenu Pause(Transform parent, Timer timer, LoadLevel loader)
    {
        PauseMenu pause = Obj("Pause", parent).AddComponent<PauseMenu>();
        pause.time = timer;
        pause.level = loader;
        pause.pauseButton = Button("PauseButton", pause.transform, pause.OnClick);
        pause.pauseMenu = Obj("PauseMenu", pause.transform);
        pause.resume = Button("Resume", pause.pauseMenu.transform, pause.OnClick);
        pause.home = Button("Home", pause.pauseMenu.transform, pause.OnClick);
        pause.leaderButton = Button("LeaderboardButton", pause.pauseMenu.transform, pause.OnClick);
        pause.controlsButton = Button("ControlsButton", pause.pauseMenu.transform, pause.OnClick);
        pause.controlsMenu = Obj("ControlsMenu", pause.transform);
        Hide(pause.pauseMenu, pause.controlsMenu);
        return pause;
    }

    /// <summary>
    /// Builds the editor scene. TrackKit gets true and no timer, where RaceScene passes false and
    /// its timer. The car is built hidden and linked to the loader and the editor, and the editor
    /// gets its cameras, grids, UI buttons and dialogs.
    /// </summary>
    static void EditorScene()
    {
        CarParts parts = Parts("CarParts");
        LevelEditor editor = TrackKit(true, null);
        LoadLevel loader = Loader(editor);
        Car car = BuildCar(parts, false);
        loader.placer = car.restart;
        editor.RcCar = car.root;
        editor.restartScript = car.restart;
        editor.maxHeight = 5; editor.minHeight = -2; editor.maxScale = 3; editor.adjustmentAmount = 0.5f;
        editor.displaySeperation = 20;
        editor.mouseDragSensitivity = 1; editor.clickCancelSensitivty = 15; editor.camMoveSensitivity = 3;
        editor.repeatDelay = 0.4f; editor.repeatRate = 0.1f;
        editor.editorCamMoveSpeed = 0.05f;
        // The mover and its camera both get (-40, 60, -40). The camera's 90-degree turn about x
        // points its forward axis straight down.
        GameObject mover = Obj("CameraMover", null, -40, 60, -40);
        editor.editorCameraMover = mover.transform;
        editor.mainCam = Cam("EditorCam", mover.transform, new Vector3(-40, 60, -40), new Vector3(90, 0, 0), false);
        editor.pieceCam = Obj("PieceCam", null, 500, 0, 0).transform;
        editor.modCam = Obj("ModCam", null, 500, -50, 0).transform;
        editor.pieceGrid = Obj("PieceGrid", null, 1000, 0, 0);
        // Only PieceGrid gets a camera. It is orthographic, and a size of 60 is half its view
        // height, so it shows 120 units top to bottom.
        Camera gridCam = editor.pieceGrid.AddComponent<Camera>();
        gridCam.orthographic = true;
        gridCam.orthographicSize = 60;
        editor.modGrid = Obj("ModGrid", null, 1000, 0, 0);
        // An object named Prefabs must be found here, or .transform throws a null reference. The
        // cell goes on layer 9, and gridMask 1 << 9 (512) selects that layer alone.
        editor.pieceBG = Obj("GridCell", Engine.FindAny("Prefabs").transform);
        editor.pieceBG.layer = 9;
        editor.pieceBG.AddComponent<BoxCollider>().size = new Vector3(16, 11, 1);
        editor.gridMask = 1 << 9;

        editor.editorUI = Obj("EditorUI");
        editor.raceControls = Obj("RaceControls");
        editor.grid = Obj("Grid");
        Pause(editor.raceControls.transform, null, loader);
        Transform ui = editor.editorUI.transform;
        // Each of these nine names is both the button name, with its first letter capitalised, and
        // the exact name of a public LevelEditor field, which reflection fills with the new
        // button. For "moveUp" the button is MoveUp and the field is moveUp. A name with no such
        // field makes GetField return null, and SetValue then throws.
        foreach (string name in new[] { "pieceLeft", "pieceRight", "modLeft", "modRight", "rotate", "moveUp", "moveDown", "scaleUp", "scaleDown" })
        {
            GameObject b = Button(char.ToUpper(name[0]) + name.Substring(1), ui, editor.OnClick);
            // downs and ups are keyed by button name so that Host.Press can run OnDown before the
            // held frames and OnUp after them. b is declared inside the loop, so each lambda keeps
            // its own button.
            downs[b.name] = () => editor.OnDown(b);
            ups[b.name] = editor.OnUp;
            typeof(LevelEditor).GetField(name).SetValue(editor, b);
        }
        editor.pieceCenter = Button("PieceCenter", ui, editor.OnClick);
        editor.modCenter = Button("ModCenter", ui, editor.OnClick);
        editor.checkPoint = Button("CheckPointButton", ui, editor.OnClick);
        editor.changeWorld = Button("ChangeWorld", ui, editor.OnClick);
        editor.save = Button("Save", ui, editor.OnClick);
        editor.saveMenu = Obj("SaveMenu", ui);
        editor.textInput = Obj("TitleInput", editor.saveMenu.transform).AddComponent<InputField>();
        editor.levelTitleSave = Button("SaveTitle", editor.saveMenu.transform, editor.OnClick);
        editor.warningMenu = Obj("CheckpointWarning", ui);
        editor.warningClose = Button("CheckpointWarningClose", editor.warningMenu.transform, editor.OnClick);
        editor.finishWarning = Obj("FinishWarning", ui);
        editor.finishWarningClose = Button("FinishWarningClose", editor.finishWarning.transform, editor.OnClick);
        editor.test = Button("TestDrive", null, editor.OnClick);
        editor.driveEditButton = editor.test.GetComponent<Image>();
        // RotTester goes on Main, the object holding Controls. It gets Main's transform as its
        // target and a new RotBase under the car root as its base.
        RotTester rot = car.controls.gameObject.AddComponent<RotTester>();
        rot.target = car.controls.transform;
        rot.baseT = Obj("RotBase", car.root.transform).transform;
        // The grids, the race controls with their pause menu, and the three dialogs start hidden.
        // The editor UI, the Grid object and TestDrive stay shown, and TitleInput and SaveTitle
        // are hidden through SaveMenu.
        Hide(editor.pieceGrid, editor.modGrid, editor.raceControls, editor.saveMenu, editor.warningMenu, editor.finishWarning);
        Done();
    }

    /// <summary>
    /// The timer is made first because TrackKit, the car's Restart, the pause menu and the start
    /// menu all take it. After it come the shown car, the race labels and voting, replay recording
    /// and the ghost, two cameras, the leaderboard start menu, the pause menu, stunt scoring and
    /// the Effects scripts.
    /// </summary>
    static void RaceScene()
    {
        CarParts parts = Parts("CarParts");
        Timer timer = Obj("Timer").AddComponent<Timer>();
        LevelEditor kit = TrackKit(false, timer);
        LoadLevel loader = Loader(kit);
        Car car = BuildCar(parts, true);
        loader.placer = car.restart;
        car.restart.raceTime = timer;
        Transform main = car.controls.transform;
        Transform ui = Obj("RaceUI").transform;

        timer.levelInfo = loader;
        timer.timer = Label("Time", ui);
        timer.lastLap = Label("LastLap", ui);
        timer.bestLap = Label("BestLap", ui);
        timer.checkpointDis = Label("Checkpoints", ui);
        timer.endRace = Obj("EndRace", ui);
        GameObject voteMenu = Obj("VoteMenu", ui);
        timer.rateMenu = voteMenu;
        SendLevelVote vote = voteMenu.AddComponent<SendLevelVote>();
        vote.level = loader;
        Button("VoteUp", voteMenu.transform, vote.VoteUp);
        Button("VoteDown", voteMenu.transform, vote.VoteDown);

        // Restart, Timer and the start menu hold this same recorder. The recorder holds the ghost
        // player as its replayer, and it targets Main at an interval of 0.1.
        RecordReplay recorder = Obj("Recorder").AddComponent<RecordReplay>();
        recorder.target = main;
        recorder.recordInterval = 0.1f;
        car.restart.replaySystem = recorder;
        timer.replaysystem = recorder;
        PlayReplay ghost = Obj("Ghost").AddComponent<PlayReplay>();
        recorder.replayer = ghost;
        // The ghost gets four chassis, as many as the car's carTypes, and all start hidden.
        ghost.vehicles = Many(4, i =>
        {
            GameObject chassis = Obj("GhostChassis" + i, ghost.transform);
            Hide(chassis);
            return chassis.transform;
        });
        ghost.body = Obj("GhostBody", ghost.transform).AddComponent<MeshFilter>();
        ghost.spoiler = Obj("GhostSpoiler", ghost.transform).AddComponent<MeshFilter>();
        ghost.levelInfo = loader;
        ghost.carParts = parts;
        ghost.lerpSpeed = 10;
        GameObject canvas = Obj("Canvas", ui);
        canvas.AddComponent<RectTransform>();
        ghost.canvas = Obj("CanvasRect", null).AddComponent<RectTransform>();
        ghost.replayUser = Obj("GhostName", null).AddComponent<RectTransform>();

        // FollowCam starts at (0, 10, -10) tilted 45 degrees down, and TopCam looks straight down
        // from a height of 80. cameras[0] is the follow camera, which the ghost also uses and
        // which Effects points the flip animation at.
        GameObject followCam = Cam("FollowCam", null, new Vector3(0, 10, -10), new Vector3(45, 0, 0), false).gameObject;
        GameObject topCam = Cam("TopCam", null, new Vector3(-45, 80, -45), new Vector3(90, 0, 0), false).gameObject;
        CamSwitcher cams = Obj("Cameras").AddComponent<CamSwitcher>();
        cams.cameras = new[] { followCam, topCam };
        cams.replayer = ghost;
        Button("ChangeCamera", cams.transform, cams.ChangeCamera);
        ghost.cam = followCam.GetComponent<Camera>();

        GameObject startMenuObject = Obj("RaceStartMenu", ui);
        RaceStartMenu startMenu = startMenuObject.AddComponent<RaceStartMenu>();
        OnlineScores scores = Obj("Scores").AddComponent<OnlineScores>();
        CreateLeaderBoard board = Obj("Leaderboard").AddComponent<CreateLeaderBoard>();
        board.scoreDownloader = scores;
        board.seperationDistance = 1;
        board.baseTile = Obj("ScoreTile", Obj("ScoreTiles", startMenuObject.transform).transform);
        LevelTile tile = board.baseTile.AddComponent<LevelTile>();
        tile.Name = Label("ScoreName", tile.transform);
        tile.Title = Label("ScoreTime", tile.transform);
        tile.downloadButton = Obj("RaceButton", tile.transform);
        // Unity names an instantiated copy of ScoreTile "ScoreTile(Clone)", so this registers a
        // press action for tiles the leaderboard makes at run time. GameObject.Find returns one
        // active clone, and the action races the player of whichever tile it finds.
        buttons["ScoreTile(Clone)"] = () => startMenu.RacePlayer(GameObject.Find("ScoreTile(Clone)").GetComponent<LevelTile>());
        scores.boardCreator = board;
        scores.placeHolder = Obj("NoScores", startMenuObject.transform);
        startMenu.onlineScores = scores;
        startMenu.replaySystem = recorder;
        startMenu.replayName = Label("GhostLabel", ui);
        startMenu.onlineTime = Label("OnlineTime", ui);
        startMenu.restart = car.restart;
        // The Leaderboard button shows the start menu again by setting it active directly.
        startMenu.StartMenuButton = Button("Leaderboard", ui, () => startMenuObject.SetActive(true));
        Button("RaceAlone", startMenuObject.transform, startMenu.Play);
        timer.onlineScore = scores;
        timer.startMenu = startMenu;

        // Unlike the editor's pause menu, this one has no parent and does have the timer. Its Vote
        // button is added under PauseMenu after Pause returns and starts hidden.
        PauseMenu pause = Pause(null, timer, loader);
        pause.voteButton = Button("Vote", pause.pauseMenu.transform, pause.OnClick);
        pause.voteMenu = voteMenu;
        pause.startMenu = startMenuObject;

        // StuntCoins sits on Main and reads the same Controls and rigidbody. Its texts are
        // TextMeshes under StuntDisplay, which starts hidden.
        StuntCoins stunts = main.gameObject.AddComponent<StuntCoins>();
        stunts.controls = car.controls;
        stunts.mainTrans = main;
        stunts.mainRigid = car.controls.mainRigidbody;
        stunts.driftThreshold = 2; stunts.driftPointMult = 1; stunts.flipPointMult = 5;
        stunts.textDisplay = Obj("StuntDisplay", ui);
        stunts.infoText = Obj("StuntInfo", stunts.textDisplay.transform).AddComponent<TextMesh>();
        stunts.coinText = Obj("StuntCoinText", stunts.textDisplay.transform).AddComponent<TextMesh>();
        Effects(car, followCam, cams, kit);
        Hide(timer.endRace, voteMenu, pause.voteButton, board.baseTile, stunts.textDisplay, ghost.replayUser.gameObject);
        Done();
    }

    /// <summary>The scripts that move, scale, colour or sound parts of the car, its wheels, the
    /// cameras and the track.</summary>
    static void Effects(Car car, GameObject followCam, CamSwitcher cams, LevelEditor kit)
    {
        Controls controls = car.controls;
        // Only chassis 0 is used. The tyres, arm, hub, tracks and motor sound all come from
        // carTypes[0], so the other three chassis get none of these scripts.
        Transform main = controls.transform, chassis = controls.carTypes[0].transform;
        // Tire finds a tyre by its Rigidbody's object name among chassis 0's children. First
        // throws when no name matches, so only FL, FR, BR and BL work.
        Transform Tire(string side) => chassis.GetComponentsInChildren<Rigidbody>().First(r => r.name == "Tire" + side).transform;
        Rigidbody mainRigid = controls.mainRigidbody;

        StabilityAids aids = main.gameObject.AddComponent<StabilityAids>();
        aids.mainRigidbody = mainRigid;
        aids.useAntiSpin = true; aids.counterActRotate = -0.5f; aids.spinOutSens = 2;
        aids.useAutoStraight = true; aids.goingStraightSens = 1; aids.keepStraightForce = 0.01f; aids.speedForceIncrease = 0.1f;
        aids.userInput = car.input;
        // The chained assignment gives StabilityAids and Controls one shared NormalRotation object
        // under Main.
        aids.normalRotation = controls.normalRotation = Obj("NormalRotation", main).transform;
        // The first letter of the slider name picks the field: ThrottleSlider goes to
        // throttleSlider, SteeringSlider to steeringSlider.
        foreach (string slider in new[] { "ThrottleSlider", "SteeringSlider" })
        {
            CenterSlider center = Obj(slider, null).AddComponent<CenterSlider>();
            center.slider = center.gameObject.AddComponent<Slider>();
            center.input = car.input;
            if (slider[0] == 'T') car.input.throttleSlider = center.slider; else car.input.steeringSlider = center.slider;
        }

        AarmRotation arm = Obj("ArmFL", chassis).AddComponent<AarmRotation>();
        arm.target = Tire("FL"); arm.rotateRate = 5; arm.amplifier = 10;
        RearHub hub = Obj("HubBR", chassis).AddComponent<RearHub>();
        hub.thisTrans = hub.transform; hub.target = Tire("BR");
        // Each tyre effect watches a different tyre of chassis 0: the contact check FR, the trail
        // BL, and the arm FL, while the hub and the track maker both use BR.
        CheckCollision contact = Tire("FR").gameObject.AddComponent<CheckCollision>();
        TireTracks trail = Tire("BL").gameObject.AddComponent<TireTracks>();
        trail.trail = Obj("Trail", Tire("BL")).AddComponent<TrailRenderer>();
        // NewTracks is a child of the BR tyre and also reads that tyre as pos. Its rays have
        // length 1.5 and hit only layer 0.
        NewTracks tracks = Obj("TrackMaker", Tire("BR")).AddComponent<NewTracks>();
        tracks.skidM = Obj("Skidmarks").AddComponent<Skidmarks>();
        tracks.pos = Tire("BR"); tracks.rigid = mainRigid; tracks.width = 0.3f; tracks.rayLength = 1.5f; tracks.mask = 1;
        tracks.tireNoises = tracks.gameObject.AddComponent<AudioSource>();
        tracks.pitchRange = 0.1f; tracks.useParticles = true; tracks.particleDist = 0.5f;
        tracks.emitter = Obj("Dust", null).AddComponent<ParticleSystem>();
        MotorSound motor = main.gameObject.AddComponent<MotorSound>();
        motor.parent = mainRigid; motor.rcControls = controls;
        // The wheels are every Rigidbody found under chassis 0, the tyres included.
        motor.wheels = chassis.GetComponentsInChildren<Rigidbody>();
        motor.source1 = Obj("MotorSource", main).AddComponent<AudioSource>();
        motor.source2 = Obj("RollingSource", main).AddComponent<AudioSource>();
        motor.rollingVolumeMult = 0.05f; motor.rollingPitchMult = 0.05f; motor.pitchMult = 1; motor.pitchStart = 0.8f; motor.volumeMult = 0.5f;
        SteeringSound steer = main.gameObject.AddComponent<SteeringSound>();
        steer.rcControls = controls; steer.pitchRange = 0.1f;
        steer.steeringSource = Obj("SteeringSource", main).AddComponent<AudioSource>();

        Position follow = followCam.AddComponent<Position>();
        follow.target = main; follow.targetRig = mainRigid;
        follow.offset = new Vector3(0, 0, -10); follow.height = 8; follow.lerpSpeed = 5; follow.limit = new Vector3(20, 0, 20);
        SeeThroughStuff see = followCam.AddComponent<SeeThroughStuff>();
        see.target = main; see.mask = 1;
        see.mainMaterial = kit.mainMaterial;
        see.renderers = new MeshRenderer[8];
        see.old = new MeshRenderer[8];
        LocalFollow shadowFollow = Obj("ShadowAnchor", null).AddComponent<LocalFollow>();
        shadowFollow.target = main; shadowFollow.targetRigid = mainRigid; shadowFollow.distance = 0.1f;
        ShadowTest shadow = shadowFollow.gameObject.AddComponent<ShadowTest>();
        shadow.target1 = Tire("FL"); shadow.target2 = Tire("BR"); shadow.middle = main;
        shadow.shadow1 = Obj("Shadow", null).transform; shadow.layerMask = 1; shadow.rotate = true;
        LookAtWithOffset look = controls.flipOverAnim.AddComponent<LookAtWithOffset>();
        look.selectiveLook = Vector3.one;
        SetFlipAnimCam flipCam = controls.flipOverAnim.AddComponent<SetFlipAnimCam>();
        flipCam.camSetting = cams; flipCam.lookTarget = look;
        // look.target is set after SetFlipAnimCam takes look, and it points the flip animation at
        // the follow camera, cameras[0].
        look.target = cams.cameras[0].transform;
        MoveTo banner = Obj("StartBanner", null, 0, 10, 0).AddComponent<MoveTo>();
        banner.delay = 1; banner.time = 2; banner.stopDelay = 4; banner.position = new Vector3(0, 5, 0);

        // This takes the first modifier of the kit's first modifier piece, so the kit needs at
        // least one of each or the indexing throws.
        GameObject booster = kit.modifierPieces[0].modifiers[0];
        TextureScroll scroll = booster.AddComponent<TextureScroll>();
        scroll.renderer = booster.GetComponent<MeshRenderer>(); scroll.offsetAmount = 0.05f;

        // A wheel-collider test car and a spinning wheel, driven by the same input.
        GameObject testCar = Obj("WheelColliderCar", null, 200, 0, 0);
        WheelColliderControls wheelCar = testCar.AddComponent<WheelColliderControls>();
        wheelCar.userInput = car.input; wheelCar.maxMotorTorque = 400; wheelCar.maxSteeringAngle = 30; wheelCar.maxBrakeTorque = 400;
        wheelCar.axleInfos = new System.Collections.Generic.List<AxleInfo>();
        // There are two axles. Axle 0 at z 0 steers and axle 1 at z 2 drives; each has wheel
        // colliders at x -1 and x 1, with visual transforms added with no offset.
        for (int a = 0; a < 2; a++)
            wheelCar.axleInfos.Add(new AxleInfo
            {
                leftWheel = Obj("WheelL" + a, testCar.transform, -1, 0, a * 2).AddComponent<WheelCollider>(),
                rightWheel = Obj("WheelR" + a, testCar.transform, 1, 0, a * 2).AddComponent<WheelCollider>(),
                visualLeftWheel = Obj("VisualL" + a, testCar.transform).transform,
                visualRightWheel = Obj("VisualR" + a, testCar.transform).transform,
                motor = a == 1, steering = a == 0
            });
        // The spinning wheel sits at x 210, ten units past the test car at 200, and has a
        // non-kinematic Rigidbody.
        GameObject spinner = Obj("MotionWheel", null, 210, 0, 0);
        spinner.AddComponent<Rigidbody>().isKinematic = false;
        ExampleWheelController wheel = spinner.AddComponent<ExampleWheelController>();
        wheel.acceleration = 1;
        wheel.motionVectorRenderer = spinner.AddComponent<MeshRenderer>();
    }
}
