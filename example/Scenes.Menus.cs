/*
 * Registers five scene builders by index and builds the main menu and slot machine scenes. It also
 * holds Parts, which makes the CarParts catalogue that the menu, editor, race and slot scenes each
 * create. Builders make objects with Build's helpers and connect scripts by setting fields.
 * Objects that start off are hidden in one call at the end of each section, and each builder
 * finishes with Done. MainMenuScene builds the menu, the garage car editor with its buttons,
 * colour pickers and templates, a name panel and ads, then calls Settings for the options menu,
 * the music and small helper scripts.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Build;

/// <summary>The scenes, as their scene files would hold them.</summary>
public static partial class Scenes
{
    public static void Register()
    {
        // The index is what Engine.LoadScene and Application.LoadLevel take: Host loads 0 at
        // start, and its scene command loads any index.
        Engine.RegisterScene(0, "MainMenu", MainMenuScene);
        Engine.RegisterScene(1, "LevelEditor", EditorScene);
        Engine.RegisterScene(2, "Race", RaceScene);
        Engine.RegisterScene(3, "LevelSelect", LevelListScene);
        Engine.RegisterScene(4, "SlotMachine", SlotScene);
    }

    /// <summary>22 bodies, 17 rims, 11 spoilers, and decal groups whose textures have the blank's size.</summary>
    public static CarParts Parts(string name)
    {
        CarParts parts = Obj(name).AddComponent<CarParts>();
        // Each kind of part uses one mesh size, and the names carry the index, so the bodies are
        // Body0 to Body21.
        parts.bodies = Many(22, i => Mesh("Body" + i, 1, 2, 0.5f));
        parts.rims = Many(17, i => Mesh("Rim" + i, 0.3f, 0.3f, 0.3f));
        parts.spoilers = Many(11, i => Mesh("Spoiler" + i, 1, 0.3f, 0.2f));
        // There are three groups of four 8x8 textures. Pixel p lies in column p % 8 and is white
        // when that column is at most d + g, otherwise clear, and the alpha rises 0.1 per decal.
        // For group 1, decal 2, columns 0 to 3 are white at alpha 0.7 and columns 4 to 7 are
        // clear.
        parts.decals = Many(3, g => new CarParts.decalGroup
        {
            groupTitle = "Group" + g,
            textures = Many(4, d =>
            {
                var tex = new Texture2D(8, 8) { name = "Decal" + g + "_" + d };
                tex.SetPixels(Many(64, p => p % 8 <= d + g ? new Color(1, 1, 1, 0.5f + 0.1f * d) : Color.clear));
                return tex;
            })
        });
        return parts;
    }

    static Analytics AnalyticsObject() => Obj("Analytics").AddComponent<Analytics>();

    static void MainMenuScene()
    {
        AnalyticsObject();
        Camera uiCam = Cam("UICam", null, new Vector3(0, 0, -10), Vector3.zero, true, 6);
        CarParts parts = Parts("CarParts");

        GameObject menuRoot = Obj("Menu");
        MainMenu menu = menuRoot.AddComponent<MainMenu>();
        menu.UICam = uiCam;
        menu.playButton = Box("Play", menuRoot.transform, -3, 0, 0, 2);
        menu.editButton = Box("Edit", menuRoot.transform, 3, 0, 0, 2);
        menu.aboutButton = Box("About", menuRoot.transform, 0, -3, 0, 1);
        menu.splashScreen = Obj("Splash", menuRoot.transform);
        menu.editPosition = new Vector3(20, 0, -10);

        // The car on its stand in the garage.
        GameObject car = Obj("Car", null, 20, -0.5f, 0);
        MeshFilter body = Obj("Body", car.transform).AddComponent<MeshFilter>();
        MeshFilter spoiler = Obj("SpoilerMount", body.transform, 0, 0.8f, 0.3f).AddComponent<MeshFilter>();
        // Even-numbered rims go at x -0.5 and odd ones at 0.5; rims 0 and 1 go at y 0.6 and rims 2
        // and 3 at -0.6. So rim 3 sits at (0.5, -0.6, 0).
        MeshFilter[] rims = Many(4, i => Obj("Rim" + i, car.transform, i % 2 == 0 ? -0.5f : 0.5f, i < 2 ? 0.6f : -0.6f, 0).AddComponent<MeshFilter>());
        GameObject[] chassis = Many(4, i =>
        {
            GameObject c = Obj("Chassis" + i, car.transform);
            // Wheels is each chassis's first child, and TireFR is Wheels's first child. wheelPos
            // below reaches chassis 0's tyre by calling GetChild(0) twice, so adding an earlier
            // child would change what it finds.
            Obj("TireFR", Obj("Wheels", c.transform).transform, 0.5f, 0.6f, 0);
            return c;
        });

        GameObject controls = Obj("GarageControls");
        GameObject editCam = Obj("EditCam", null, 20, 0, 0);
        Cam("EditView", editCam.transform, new Vector3(20, 0, -10), Vector3.zero, false);
        CombineTextures combiner = Obj("Textures").AddComponent<CombineTextures>();
        // The blank is 8x8 like every decal texture from Parts, with every pixel white at zero
        // alpha.
        combiner.blank = new Texture2D(8, 8) { name = "Blank" };
        combiner.blank.SetPixels(Many(64, i => new Color(1, 1, 1, 0)));
        combiner.parts = parts;
        CarEditor editor = Obj("Garage").AddComponent<CarEditor>();
        editor.texCombiner = combiner;
        menu.editControls = controls;
        editor.menuScript = menu;
        editor.UICam = uiCam;
        editor.carParts = parts;
        editor.car = car.transform;
        editor.bodyMesh = body;
        editor.spoilerMesh = spoiler;
        editor.spoilerPos = spoiler.transform;
        editor.rimFilters = rims;
        editor.rcTypes = chassis;
        editor.typeTitles = new[] { "Buggy", "Truck", "Racer", "Crawler" };
        editor.editControls = controls;
        editor.editCam = editCam;
        editor.editCamRotate = 0.2f; editor.camMomentum = 5;
        editor.swipeSpeed = 0.004f; editor.swipeMomentum = 4; editor.swipeMagnet = 0.02f; editor.magnetStrength = 10;
        editor.itemSepDis = 1;
        editor.bodyPos = Obj("BodyPos", car.transform, 0, 0, 0.4f).transform;
        editor.decalPos = Obj("DecalPos", car.transform, 0.4f, 0, 0.2f).transform;
        editor.wheelPos = chassis[0].transform.GetChild(0).GetChild(0);
        // All three materials are made with no shader, and combiner.carColor takes the same body
        // material object the editor holds.
        editor.carColor = new Material((Shader)null) { name = "CarColor" };
        editor.rimColor = new Material((Shader)null) { name = "RimColor" };
        editor.spoilerColor = new Material((Shader)null) { name = "SpoilerColor" };
        combiner.carColor = editor.carColor;

        Transform c0 = controls.transform;
        editor.typeLeft = Button("TypeLeft", c0, editor.OnClick);
        editor.typeRight = Button("TypeRight", c0, editor.OnClick);
        editor.back = Button("Back", c0, editor.OnClick);
        editor.play = Button("PlayCar", Obj("PlayPanel", c0).transform, editor.OnClick);
        editor.editButton = Button("EditCar", Obj("EditPanel", c0).transform, editor.OnClick);
        editor.carType = Label("CarType", c0);
        editor.coins = Label("Coins", c0);
        editor.gems = Label("Gems", c0);
        editor.newVehicleMenu = Obj("NewVehicleMenu", c0);
        Button("BuyVehicle", editor.newVehicleMenu.transform, editor.BuyNewVehicle);
        editor.newTypeLeft = Button("NewTypeLeft", c0, editor.NewTypeLeft);
        editor.newTypeRight = Button("NewTypeRight", c0, editor.NewTypeRight);
        editor.newTypeOkay = Button("NewTypeDone", c0, editor.NewTypeDone);
        editor.selectCoinsMenu = Obj("SelectCoinsMenu", c0);
        // The new-vehicle controls and the coin selection menu start hidden. The type arrows,
        // Back, PlayCar, EditCar and the labels stay shown.
        Hide(editor.newVehicleMenu, editor.newTypeLeft, editor.newTypeRight, editor.newTypeOkay, editor.selectCoinsMenu);

        Transform e = editCam.transform;
        editor.bodyLeft = Button("BodyLeft", e, editor.OnClickEditor);
        editor.bodyRight = Button("BodyRight", e, editor.OnClickEditor);
        editor.bodyButton = Button("BodyButton", e, editor.OnClickEditor);
        editor.wheelButton = Button("WheelButton", e, editor.OnClickEditor);
        editor.spoilerButton = Button("SpoilerButton", e, editor.OnClickEditor);
        editor.decalButton = Button("DecalButton", e, editor.OnClickEditor);
        editor.editBack = Button("EditBack", e, editor.OnClickEditor);
        editor.lockedOverlay = Obj("LockedOverlay", e);
        editor.gemCost = Label("GemCost", editor.lockedOverlay.transform);
        Button("BuyPart", editor.lockedOverlay.transform, editor.BuyPart);
        // BuyColor is made here, before Picker copies editor.buyColor into each colour picker.
        editor.buyColor = Button("BuyColor", e, editor.BuyColor);
        editor.buyDecal = Button("BuyDecal", e, editor.BuyDecal);
        Button("DecalClick", e, editor.DecalClick);
        editor.removeDecalsButton = Button("RemoveDecals", e, editor.RemoveDecals);
        Button("ShareVehicle", e, editor.ShareVehicle);
        editor.coinsMenu = Obj("CoinsMenu", e);
        editor.bodiesParent = Obj("Bodies", e, 0, -1.5f, 0).transform;
        editor.rimsParent = Obj("Rims", e, 0, -1.5f, 0).transform;
        editor.spoilersParent = Obj("Spoilers", e, 0, -1.5f, 0).transform;
        editor.decalsParent = Obj("Decals", e, 0, -1.5f, 0).transform;
        editor.decalListParent = Obj("DecalList", editor.decalsParent).transform;
        editor.groupsParent = Obj("Groups", editor.decalsParent).transform;
        editor.decalBG = Obj("DecalBG", e);
        Hide(editor.lockedOverlay, editor.buyColor, editor.buyDecal, editor.coinsMenu, editor.decalBG);

        // Prefabs holds the group and decal item templates. EditorScene looks up an object by this
        // same name for its grid cell.
        GameObject prefabs = Obj("Prefabs");
        editor.groupItem = Obj("GroupItem", prefabs.transform);
        editor.groupItem.AddComponent<RawImage>();
        Obj("GroupDecals", editor.groupItem.transform);
        editor.decalItem = Obj("DecalItem", prefabs.transform);
        editor.decalItem.AddComponent<RawImage>();
        Hide(Obj("Owned", editor.decalItem.transform));


        GameObject pickers = Obj("Pickers");
        // The two pickers sit at x 22.5, one at y 1 and one at y -1, beside the garage car at x
        // 20.
        editor.carColorPicker = Picker("CarPicker", pickers.transform, 22.5f, 1, editor, uiCam);
        editor.rimColorPicker = Picker("RimPicker", pickers.transform, 22.5f, -1, editor, uiCam);

        editor.share = Obj("Sharing").AddComponent<SharingSystem>();
        editor.screenShotCam = Cam("ScreenShotCam", null, new Vector3(20, 0, -10), Vector3.zero, false).gameObject;
        // Hiding editCam also hides every edit button, list and overlay made under it. The garage
        // controls and the screenshot camera start hidden as well.
        Hide(editor.screenShotCam, editCam, controls);

        GameObject namePanel = Obj("NamePanel");
        UserName userName = namePanel.AddComponent<UserName>();
        OnlineCode code = namePanel.AddComponent<OnlineCode>();
        userName.code = code;
        userName.textInput = Obj("NameInput", namePanel.transform).AddComponent<InputField>();
        userName.backButton = Button("NameBack", namePanel.transform, userName.Close);
        Button("NameOk", namePanel.transform, userName.OnClick);
        code.coins = editor.coins;
        code.gems = editor.gems;
        // The ButtonEnable gets namePanel as its target and enable set to true, the same pairing
        // Settings uses for its Options button.
        ButtonEnable openName = menuRoot.AddComponent<ButtonEnable>();
        openName.target = namePanel;
        openName.enable = true;
        Button("NameButton", menuRoot.transform, openName.Click);

        Ads ads = Obj("Ads").AddComponent<Ads>();
        ads.coinReward = 50;
        ads.coinText = editor.coins;
        Button("WatchAd", ads.transform, ads.ShowVideoAd);
        Button("PlainAd", ads.transform, ads.ShowAd);
        // code.source is assigned inside the call, so one AudioSource on NamePanel is both
        // OnlineCode's sound and the only source SoundSetting is given.
        Settings(menuRoot.transform, uiCam, code.source = namePanel.AddComponent<AudioSource>());
        Done();
    }

    /// <summary>The options menu with its music and sound toggles, the music that lives across
    /// scenes, and the small settings scripts of the main menu.</summary>
    static void Settings(Transform menu, Camera uiCam, AudioSource codeSound)
    {
        GameObject options = Obj("OptionsMenu");
        // Each toggle has an On button and an Off button, both calling toggle.Click. The Off
        // button starts inactive, so the On button shows first.
        SettingToggle Toggle(string name, string pref)
        {
            SettingToggle toggle = Obj(name, options.transform).AddComponent<SettingToggle>();
            toggle.playerPref = pref;
            toggle.onToggle = Button(name + "On", toggle.transform, toggle.Click);
            toggle.offToggle = Button(name + "Off", toggle.transform, toggle.Click);
            toggle.offToggle.SetActive(false);
            return toggle;
        }
        // The Music toggle keeps links to the options menu and the music object. The SoundFX
        // toggle is built the same way but not stored.
        SettingToggle musicToggle = Toggle("MusicSetting", "Music");
        musicToggle.optionsMenu = options;
        Toggle("SoundSetting", "SoundFX");
        GameObject musicObject = Obj("Music Source");
        Music music = musicObject.AddComponent<Music>();
        music.source = musicObject.AddComponent<AudioSource>();
        music.musicSet = musicToggle;
        musicToggle.extra = musicObject;
        // Two ButtonEnable components go on the menu object. The one with open true serves Options
        // under the menu; the one with false serves OptionsClose inside the options panel. Each
        // lambda uses the show from its own iteration.
        foreach (bool open in new[] { true, false })
        {
            ButtonEnable show = menu.gameObject.AddComponent<ButtonEnable>();
            show.target = options;
            show.enable = open;
            Button(open ? "Options" : "OptionsClose", open ? menu : options.transform, show.Click);
        }

        GameObject settings = Obj("Settings");
        settings.AddComponent<SoundSetting>().sources = new[] { codeSound };
        settings.AddComponent<SetFPS>().FPS = 60;
        settings.AddComponent<SetResolution>();
        Screenshots shots = settings.AddComponent<Screenshots>();
        shots.supersize = 1;
        shots.filePath = "Screenshots";
        // The screenshot folder is created under persistentDataPath at scene build.
        // CreateDirectory does nothing when the folder already exists.
        System.IO.Directory.CreateDirectory(System.IO.Path.Combine(Application.persistentDataPath, shots.filePath));
        OpenUrl url = settings.AddComponent<OpenUrl>();
        url.httpURL = "https://rcgame.example/about";
        Button("Website", settings.transform, url.OpenURL);
        ButtonClicks clicks = settings.AddComponent<ButtonClicks>();
        // The scene's EventSystem is made here on its own object, and Host.Press sets its selected
        // object when pressing a button.
        clicks.system = Obj("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
        clicks.source = settings.AddComponent<AudioSource>();
        ShowPrefInt coins = settings.AddComponent<ShowPrefInt>();
        coins.target = Label("CoinCounter", menu);
        coins.pref = "Coins";

        NGUIInput entry = Obj("TextEntry").AddComponent<NGUIInput>();
        entry.UIText = Label("EntryText", entry.transform);
        entry.textBox = Box("TextBox", menu, -6, 4, 0);
        entry.saveButton = Box("TextSave", menu, -4, 4, 0);
        entry.UICam = uiCam;
        entry.characterLimit = 10;
    }

    /// <summary>A colour picker: a square surface with a gradient texture, seen by the garage camera.</summary>
    static ColorPicker Picker(string name, Transform parent, float x, float y, CarEditor editor, Camera uiCam)
    {
        // pickerTex is 16x16. Pixel i takes red from its column i % 16 and green from its row i /
        // 16, each divided by 15, with blue 0.5. So pixel 255 is (1, 1, 0.5) and pixel 17 is
        // (1/15, 1/15, 0.5).
        GameObject surface = Box(name, parent, x, y, 0, 1);
        ColorPicker picker = surface.AddComponent<ColorPicker>();
        picker.pickerCollision = surface;
        picker.picker = Obj(name + "Dot", surface.transform).transform;
        picker.pickerSize = new Vector2(1, 1);
        picker.pickerTex = new Texture2D(16, 16) { name = name + "Texture" };
        picker.pickerTex.SetPixels(Many(256, i => new Color(i % 16 / 15f, i / 16 / 15f, 0.5f, 1)));
        picker.editor = editor;
        picker.buyColor = editor.buyColor;
        picker.UICam = uiCam;
        return picker;
    }

    /// <summary>
    /// Builds the slot machine scene: three discs and a handle under one root, a coins label shared
    /// with the ad rewards, and win and buy menus whose reward displays start hidden.
    /// </summary>
    static void SlotScene()
    {
        AnalyticsObject();
        CarParts parts = Parts("CarParts");
        GameObject root = Obj("SlotMachine");
        SlotMachine slots = root.AddComponent<SlotMachine>();
        slots.parts = parts;
        slots.handle = Obj("Handle", root.transform).transform;
        slots.disc1 = Obj("Disc1", root.transform).transform;
        slots.disc2 = Obj("Disc2", root.transform).transform;
        slots.disc3 = Obj("Disc3", root.transform).transform;
        slots.discSpinSpeed = 720; slots.winRatio = 5; slots.slotCost = 50; slots.adEarn = 50; slots.coinWin = 200;
        slots.jackPotTypes = new[] { 4, 1, 2, 3, 4, 2 };
        slots.coinText = Label("Coins", root.transform);
        slots.winMenu = Obj("WinMenu", root.transform);
        slots.winMenu.AddComponent<Animation>();
        slots.buyMenu = Obj("BuyMenu", root.transform);
        slots.rimReward = Obj("RimReward", Obj("RimRewardHolder", slots.winMenu.transform).transform).AddComponent<MeshFilter>();
        slots.bodyReward = Obj("BodyReward", slots.winMenu.transform).AddComponent<MeshFilter>();
        slots.spoilerReward = Obj("SpoilerReward", slots.winMenu.transform).AddComponent<MeshFilter>();
        slots.coinReward = Obj("CoinReward", slots.winMenu.transform);
        slots.audio = root.AddComponent<AudioSource>();
        // The rim reward is hidden through its RimRewardHolder parent; the other rewards and both
        // menus are hidden directly.
        Hide(slots.winMenu, slots.buyMenu, slots.rimReward.transform.parent.gameObject, slots.bodyReward.gameObject, slots.spoilerReward.gameObject, slots.coinReward);
        Button("Back", root.transform, slots.Back);
        Ads ads = Obj("Ads").AddComponent<Ads>();
        ads.coinReward = 50;
        // The ad reward and the slot machine update the same Coins label.
        ads.coinText = slots.coinText;
        Button("WatchAd", ads.transform, ads.ShowVideoAd);
        Done();
    }
}
