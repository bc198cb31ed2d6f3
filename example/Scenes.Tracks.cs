/*
 * Builds the objects of the level-list scene in code. TrackKit makes the track pieces, add-ons and
 * checkpoint, and a LevelEditor that holds them. Loader makes a LoadLevel linked both ways to that
 * editor. LevelListScene calls both, then lays out the LevelSelection UI: its popups, the online
 * tile list with its downloader, the sort and search controls, and the uploader and share menu.
 * One track Material instance is shared by the editor's mainMaterial and most renderers built
 * here.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Build;

public static partial class Scenes
{
    /// <summary>
    /// The six names match the cases the server's List switch accepts. An entry's position is the
    /// Dropdown value that its Sort button sets, so reordering changes which caption each value
    /// maps to.
    /// </summary>
    public static readonly string[] Sorts = { "Top Rated", "A-Z", "Oldest", "Search", "Newest", "My Favorites" };

    /// <summary>A track piece: a 10 x 10 tile whose local z is up, with a renderer on it and on every child.</summary>
    static GameObject Piece(string name, Transform prefabs, Material material, float top = 0)
    {
        GameObject piece = Obj(name, prefabs);
        // Unity throws when a tag is missing from the project's tag list, so "TrackPieces" must be
        // defined there.
        piece.tag = "TrackPieces";
        piece.AddComponent<PieceInfo>();
        piece.AddComponent<MeshRenderer>().sharedMaterial = material;
        BoxCollider box = piece.AddComponent<BoxCollider>();
        // The collider runs from z = -1 up to z = top. With top 0 it is 1 deep with its center at
        // -0.5. For the ramp (top 2) it is 3 deep with its center at 0.5, so it spans -1 to 2.
        box.size = new Vector3(10, 10, 1 + top);
        box.center = new Vector3(0, 0, (top - 1) / 2);
        return piece;
    }

    static GameObject Part(string name, Transform parent, Material material, float x = 0, float y = 0, float z = 0)
    {
        GameObject part = Obj(name, parent, x, y, z);
        part.AddComponent<MeshRenderer>().sharedMaterial = material;
        return part;
    }

    /// <summary>The lists that LoadLevel reads from the editor: pieces, add-ons, worlds, the height
    /// piece and the checkpoint. The editor runs only in scene 1.</summary>
    static LevelEditor TrackKit(bool running, Timer timer)
    {
        var material = new Material((Shader)null) { name = "Track" };
        Transform prefabs = Obj("Prefabs").transform;
        LevelEditor editor = Obj("LevelEditor").AddComponent<LevelEditor>();
        // LevelListScene passes false, so the editor component stays disabled and Unity calls none
        // of its per-frame callbacks. Its lists still serve LoadLevel.
        editor.enabled = running;
        editor.mainMaterial = material;
        editor.highlightedMaterial = new Material((Shader)null) { name = "Highlighted" };

        GameObject finish = Piece("Finish", prefabs, material);
        // With the gate raised 1.5 and its 3-deep trigger centered on it, the trigger spans z 0 to
        // 3 above the finish tile. It is 8 wide, inside the 10-unit tile.
        GameObject gate = Part("FinishGate", finish.transform, material, 0, 0, 1.5f);
        BoxCollider gateBox = gate.AddComponent<BoxCollider>();
        gateBox.isTrigger = true;
        gateBox.size = new Vector3(8, 8, 3);
        // LevelListScene passes a null timer here; FinishLine checks raceTimer before each use.
        gate.AddComponent<FinishLine>().raceTimer = timer;
        GameObject bridge = Piece("Bridge", prefabs, material);
        GameObject lowered = Piece("Lowered", prefabs, material);
        // The ramp and wall get tops of 2 and 3, so their colliders reach higher than the flat
        // pieces'.
        editor.basePieces = new[] { Piece("1x1Flat", prefabs, material), Piece("1x1Ramp", prefabs, material, 2), Piece("1x1CornerNoWalls", prefabs, material), Piece("1x1Wall", prefabs, material, 3), finish, bridge, lowered };

        // One extension object is shared by both replacement rules below.
        GameObject extension = Part("Extension", prefabs, material);
        ReplaceHeightPiece bridgeRule = bridge.AddComponent<ReplaceHeightPiece>();
        bridgeRule.bridge = true;
        ReplaceHeightPiece loweredRule = lowered.AddComponent<ReplaceHeightPiece>();
        loweredRule.bridge = true;
        // Only the lowered piece keeps its base, and it gets its own FlatTop child as the flat
        // piece.
        loweredRule.keepBase = true;
        loweredRule.flatPiece = Part("FlatTop", lowered.transform, material);
        // Fields common to both rules are set here. GetComponent finds the PieceInfo that Piece
        // added.
        foreach (ReplaceHeightPiece rule in new[] { bridgeRule, loweredRule })
        {
            rule.replacementExtension = extension;
            rule.editor = editor;
            rule.info = rule.GetComponent<PieceInfo>();
        }

        GameObject booster = Part("Booster", prefabs, material);
        BoosterTrack boost = booster.AddComponent<BoosterTrack>();
        boost.boostForce = 500;
        boost.wheel1 = Part("BoostWheel1", booster.transform, material).transform;
        boost.wheel2 = Part("BoostWheel2", booster.transform, material).transform;
        BoxCollider boostBox = booster.AddComponent<BoxCollider>();
        boostBox.isTrigger = true;
        boostBox.size = new Vector3(8, 8, 2);
        boostBox.center = new Vector3(0, 0, 1);
        GameObject jump = Part("Jump", prefabs, material);
        jump.AddComponent<BoxCollider>().size = new Vector3(10, 4, 2);
        Part("JumpTop", jump.transform, material, 0, 0, 1).AddComponent<ScaleOverride>();
        GameObject wall = Part("WallAddOn", prefabs, material);
        // x = 5 is half the 10-unit tile width, so the edge sits at one side of the tile rather
        // than its center.
        GameObject edge = Part("WallEdge", wall.transform, material, 5, 0, 1);
        RelativeScale relative = edge.AddComponent<RelativeScale>();
        relative.scale = 0.5f;
        relative.render = edge.GetComponent<MeshRenderer>();
        relative.col = edge.AddComponent<MeshCollider>();
        relative.col.sharedMesh = Mesh("WallEdge", 1, 10, 2);
        // Seven entries, lined up by position with the seven basePieces. The flat piece offers
        // booster, jump and wall; the ramp only jump; the corner only wall. Wall, finish, bridge
        // and lowered offer none.
        editor.modifierPieces = new[]
        {
            new Modifier { modifiers = new[] { booster, jump, wall } },
            new Modifier { modifiers = new[] { jump } },
            new Modifier { modifiers = new[] { wall } },
            new Modifier { modifiers = new GameObject[0] },
            new Modifier { modifiers = new GameObject[0] },
            new Modifier { modifiers = new GameObject[0] },
            new Modifier { modifiers = new GameObject[0] },
        };
        editor.worldTypes = Many(3, i => Obj("World" + i));
        editor.heightPiece = Part("HeightPiece", prefabs, material);

        GameObject checkpoint = Part("CheckPoint", prefabs, material);
        CheckPoint check = checkpoint.AddComponent<CheckPoint>();
        check.mat = checkpoint.GetComponent<MeshRenderer>();
        // This replaces the single track material with two slots: the track material, then a
        // separate Flag material.
        check.mat.materials = new[] { material, new Material((Shader)null) { name = "Flag" } };
        check.mapMat = Part("MapIcon", checkpoint.transform, material).GetComponent<MeshRenderer>();
        check.ding = checkpoint.AddComponent<AudioSource>();
        check.raceTimer = timer;
        BoxCollider checkBox = checkpoint.AddComponent<BoxCollider>();
        checkBox.isTrigger = true;
        checkBox.size = new Vector3(8, 8, 3);
        // Like the finish gate, this trigger spans z 0 to 3 over an 8 x 8 area.
        checkBox.center = new Vector3(0, 0, 1.5f);
        editor.checkpointObject = checkpoint;
        return editor;
    }

    static LoadLevel Loader(LevelEditor editor)
    {
        GameObject go = Obj("LevelLoader");
        go.tag = "LevelHandler";
        LoadLevel loader = go.AddComponent<LoadLevel>();
        loader.editor = editor;
        // Grid and tile sizes of 10 match the 10 x 10 footprint that Piece gives every tile
        // collider.
        loader.gridSize = 10;
        loader.tileSize = 10;
        // LoadLevel is given the editor above, and the editor gets the loader here, so each can
        // reach the other.
        editor.levelLoader = loader;
        return loader;
    }

    static void LevelListScene()
    {
        // The list scene only needs the kit's lists for loading, so the editor is disabled and no
        // timer is given.
        LevelEditor kit = TrackKit(false, null);
        LoadLevel loader = Loader(kit);
        Camera uiCam = Cam("UICam", null, new Vector3(0, 50, -10), Vector3.zero, true, 5);
        // The UI root sits at the same height, y = 50, as the camera position passed to Cam.
        GameObject ui = Obj("LevelSelection", null, 0, 50, 0);
        LevelSelection list = ui.AddComponent<LevelSelection>();
        Transform u = ui.transform;
        list.UICam = uiCam;
        list.levelLoader = loader;
        list.left = Box("Left", u, -7, 0, 0);
        list.right = Box("Right", u, 7, 0, 0);
        list.playButton = Obj("PlayMode", u);
        list.play = Box("PlayLevel", list.playButton.transform, 0, -3, 0);
        list.buildButton = Obj("BuildMode", u);
        list.build = Box("BuildLevel", list.buildButton.transform, 0, -3, 0);
        list.play2 = Box("TestLevel", Obj("TestPanel", u).transform, 2, -3, 0);
        list.uploadButton = Box("Upload", Obj("UploadPanel", u).transform, 4, -3, 0);
        list.deleteButton = Box("Delete", u, -4, -3, 0);
        list.back = Box("LevelBack", u, -7, 4, 0);
        list.createNew = Obj("CreateNew", u);
        list.levelTitle = Label("LevelTitle", u);
        list.sceneTitle = Label("SceneTitle", u);
        // The start menu sits at z = -1 and the popups at z = -2. Both are closer than the list at
        // z = 0 to the camera's z of -10.
        list.startMenu = Obj("StartMenu", u, 0, 0, -1);
        list.createButton = Box("MyLevels", list.startMenu.transform, -2, 1, 0);
        list.downloadButton = Box("OnlineLevels", list.startMenu.transform, 2, 1, 0);
        // A null yesName builds a message popup with only a close button. The yes output is then
        // null and is discarded with out _.
        GameObject Popup(string name, out GameObject yes, out GameObject no, string yesName, string noName)
        {
            GameObject menu = Obj(name, u, 0, 0, -2);
            yes = yesName == null ? null : Box(yesName, menu.transform, -1, 3, 0);
            no = Box(noName, menu.transform, 1, 3, 0);
            return menu;
        }
        list.deleteMenu = Popup("DeleteMenu", out list.deleteYes, out list.deleteNo, "DeleteYes", "DeleteNo");
        list.uploadMenu = Popup("UploadMenu", out list.uploadYes, out list.uploadNo, "UploadYes", "UploadNo");
        list.warningMenu = Popup("NoCheckpointMenu", out _, out list.warningClose, null, "NoCheckpointClose");
        list.duplicateMenu = Popup("DuplicateMenu", out _, out list.dupClose, null, "DuplicateClose");
        list.noTitleMenu = Popup("NoTitleMenu", out _, out list.noTitleClose, null, "NoTitleClose");

        list.onlineLevels = Obj("Online", u);
        list.onlinePlayButton = Box("PlayOnline", list.onlineLevels.transform, 0, -4.2f, 0);
        list.onlineTitle = Label("OnlineTitle", list.onlineLevels.transform);
        DownloadLevels downloader = Obj("Downloader").AddComponent<DownloadLevels>();
        list.downloader = downloader;
        downloader.selection = list;
        downloader.seperationDistance = 1;
        // The template gets its own "Tiles" parent because CreateTiles destroys every active child
        // of that parent. A separate parent keeps the rest of the online UI out of that sweep.
        // With a separation of 1, tile i is placed 1 * i units below the template's position.
        downloader.baseTile = Obj("LevelTile", Obj("Tiles", list.onlineLevels.transform).transform, 6, 3.5f, 0);
        LevelTile tile = downloader.baseTile.AddComponent<LevelTile>();
        tile.Name = Label("TileName", tile.transform);
        tile.Title = Label("TileTitle", tile.transform);
        tile.Rating = Label("TileRating", tile.transform);
        tile.downloadButton = Box("DownloadLevel", tile.transform, 0, 0, 0, 0.8f);

        list.sortType = Obj("Sort", list.onlineLevels.transform).AddComponent<Dropdown>();
        list.sortType.options = Sorts.Select(s => new Dropdown.OptionData(s)).ToList();
        list.sortType.captionText = Label("SortCaption", list.sortType.transform);
        Button("SortButton", list.sortType.transform, () => { list.SortClicked(); list.EnableSearch(); });
        for (int i = 0; i < Sorts.Length; i++)
        {
            // A C# for-loop variable is shared across iterations. Capturing i would give every
            // button Sorts.Length (6), which is out of range. The copy gives each lambda its own
            // index.
            int option = i;
            // Spaces and hyphens are stripped from the name, so "Top Rated" gives "SortTopRated"
            // and "A-Z" gives "SortAZ".
            Button("Sort" + Sorts[i].Replace(" ", "").Replace("-", ""), list.sortType.transform, () =>
            {
                list.sortType.value = option;
                // The caption text is set here explicitly, next to the value, before
                // SortValueChanged is called.
                list.sortType.captionText.text = Sorts[option];
                list.SortValueChanged();
            });
        }
        list.searchMenu = Obj("SearchMenu", list.onlineLevels.transform);
        InputField search = Obj("SearchInput", list.searchMenu.transform).AddComponent<InputField>();
        Text searchText = Label("SearchText", search.transform);
        // The typed text is copied into searchText first, because Search is handed the Text, not
        // the string.
        Button("SearchGo", list.searchMenu.transform, () => { searchText.text = search.text; list.Search(searchText); });

        UploadLevel uploader = Obj("Uploader").AddComponent<UploadLevel>();
        uploader.text = Label("UploadText", uploader.transform);
        list.levelUploader = uploader;
        LevelShareMenu shareMenu = Obj("ShareMenu").AddComponent<LevelShareMenu>();
        shareMenu.share = Obj("Sharing").AddComponent<SharingSystem>();
        shareMenu.levelLoader = loader;
        Button("ShareLevel", shareMenu.transform, shareMenu.Click);
        // The same share-menu object is given to both the uploader and the level list.
        uploader.shareMenu = list.shareMenu = shareMenu.gameObject;
        // Hiding runs last, after every reference has been wired. The template tile is hidden here
        // too, and since CreateTiles only destroys active children, the inactive template survives
        // each rebuild.
        Hide(list.deleteMenu, list.uploadMenu, list.warningMenu, list.duplicateMenu, list.noTitleMenu, list.onlineLevels, list.searchMenu, list.createNew, shareMenu.gameObject, downloader.baseTile);
        Done();
    }
}
