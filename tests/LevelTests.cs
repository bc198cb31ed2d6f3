/*
 * Xunit tests for the level list, online levels and the track editor, driven through Game.Run
 * commands. They check PlayerPrefs keys, the loaded scene number, shown objects and the level held
 * by LoadLevel. Saved levels live under Level0, Level1 and so on, and CurrentLevel holds the list
 * position. Uploads go to the server that Game.Start runs in-process, so upload titles come from
 * Game.Unique and stay distinct from test to test.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests
{
    [Fact]
    public void LevelListCreatesBuildsPlaysAndDeletesOwnLevels()
    {
        Game.Start();
        Game.Run("click Edit", "frames 2");
        Assert.True(Game.Shown("StartMenu"));
        Game.Run("click MyLevels");
        Assert.True(Game.Shown("CreateNew"));
        // With no levels yet, the list shows only the create slot and no arrows.
        Assert.False(Game.Shown("Left") || Game.Shown("Right"));
        Game.Run("click BuildLevel");
        Assert.Equal(1, Application.loadedLevel);
        // Building stores the new level under Level0 and loads scene 1.
        Assert.NotEqual("", Game.Str("Level0"));
        Game.Run("scene 3", "click MyLevels", "click Right");
        Assert.True(Game.Shown("CreateNew"));
        Game.Find<LoadLevel>("LevelLoader").thisLevel.title = "Second";
        Game.Run("click BuildLevel");
        Assert.Equal((1, 1), (Application.loadedLevel, Game.Int("CurrentLevel")));
        string second = Game.Str("Level1");
        Game.Run("scene 3", "click MyLevels");
        Assert.Equal("Second", Game.Text("LevelTitle"));
        Game.Run("click Right");
        Assert.True(Game.Shown("CreateNew"));
        // The create slot is the last entry, so no right arrow shows there.
        Assert.False(Game.Shown("Right"));
        Game.Run("click Left", "click Left");
        Assert.Equal(0, Game.Int("CurrentLevel"));
        Assert.False(Game.Shown("Left"));
        Game.Run("click Delete", "click DeleteYes", "frames 1");
        // Deleting level 0 moves Level1 down into Level0 and empties Level1.
        Assert.Equal((second, ""), (Game.Str("Level0"), Game.Str("Level1")));
        Assert.Equal("Second", Game.Text("LevelTitle"));
        Game.Run("click TestLevel");
        // TestLevel loads scene 2 and records 0 in PlayOrEdit.
        Assert.Equal((2, 0), (Application.loadedLevel, Game.Int("PlayOrEdit")));
        Game.Run("scene 3", "click LevelBack", "frames 2");
        Assert.Equal(0, Application.loadedLevel);
        // Going back from the level list lands in scene 0 with the garage controls shown.
        Assert.True(Game.Shown("GarageControls"));
    }

    [Fact]
    public void DeletingTheOnlyLevelLeavesANewOne()
    {
        Game.Start();
        Game.Run("click Edit", "click MyLevels", "click BuildLevel", "scene 3", "click MyLevels", "click Delete", "click DeleteYes");
        // Deleting the only level empties Level0 and returns to the create slot.
        Assert.Equal(("", 0), (Game.Str("Level0"), Game.Int("CurrentLevel")));
        Assert.True(Game.Shown("CreateNew"));
        Game.Run("click Delete");
        // Delete on the create slot opens no menu.
        Assert.False(Game.Shown("DeleteMenu"));
    }

    [Fact]
    public void UploadNeedsATitleAndACheckpointAndRefusesATitleAlreadySent()
    {
        Game.Start();
        Game.Run("click Edit", "click MyLevels", "click BuildLevel", "scene 3", "click MyLevels", "click Upload");
        // Upload checks for a title first and then for a checkpoint, each with its own menu.
        Assert.True(Game.Shown("NoTitleMenu"));
        Game.Run("click NoTitleClose");
        Game.Find<LoadLevel>("LevelLoader").thisLevel.title = "Flat";
        Game.Run("click Upload");
        Assert.True(Game.Shown("NoCheckpointMenu"));
        Game.Run("click NoCheckpointClose");

        string title = Game.Unique();
        Game.MakeTrack(title);
        Game.Run("click Upload");
        Assert.True(Game.Shown("UploadMenu"));
        Game.Run("click UploadYes", "frames 2");
        Assert.Equal("Upload Complete!", Game.Text("UploadText"));
        Assert.True(Game.Shown("ShareMenu"));
        // A successful upload stores 1 under the title in PlayerPrefs, and a later upload of the
        // same title shows the duplicate menu.
        Assert.Equal(1, Game.Int(title));
        Game.Run("press ShareLevel");
        Assert.Contains("Play my track '" + title + "'", Game.Output.ToString());
        Game.Run("frames 130");
        // After 130 frames the upload message is cleared.
        Assert.Equal("", Game.Text("UploadText"));
        Game.Run("click Upload");
        Assert.True(Game.Shown("DuplicateMenu"));
    }

    [Fact]
    public void OnlineLevelsAreListedSortedSearchedAndPlayed()
    {
        Game.Start();
        string first = Game.Unique(), second = Game.Unique();
        foreach (string title in new[] { first, second })
        {
            Game.MakeTrack(title);
            // After each upload a fresh level is built in the next slot, so the second track is
            // saved apart from the first.
            Game.Run("click Upload", "click UploadYes", "frames 2", "scene 3", "click MyLevels", "click Right", "click BuildLevel", "scene 3");
        }
        Game.Run("click OnlineLevels", "frames 15");
        DownloadLevels list = Game.Find<DownloadLevels>("Downloader");
        Assert.Equal(list.LevelNames[0], Game.Text("OnlineTitle"));
        // The default order puts the later upload first, and SortOldest reverses that.
        Assert.True(Array.IndexOf(list.LevelNames, second) < Array.IndexOf(list.LevelNames, first));
        Assert.Equal(list.LevelNames.Length, CountTiles());
        Game.Run("press SortOldest", "frames 15");
        Assert.True(Array.IndexOf(list.LevelNames, first) < Array.IndexOf(list.LevelNames, second));
        Game.Run("press SortSearch");
        Assert.True(Game.Shown("SearchMenu"));
        // Searching for the title without its first letter still finds only that level.
        Game.Run("type " + first.Substring(1), "press SearchGo", "frames 15");
        Assert.Equal(new[] { first }, list.LevelNames);
        Assert.Equal((first, "0"), (Game.Text("TileTitle"), Game.Text("TileRating")));
        Assert.Equal(first, Game.Text("OnlineTitle"));
        // Marking the level's UID as up-voted makes it the only favourite.
        PlayerPrefs.SetString("UpVotedLevels", "," + list.UIDs[0]);
        Game.Run("press SortMyFavorites", "frames 15");
        Assert.Equal(new[] { first }, list.LevelNames);
        Game.Run("press SortNewest", "frames 15", "click DownloadLevel");
        // Downloading sets UseTemp to 1 and CurrentID to the first listed UID.
        Assert.Equal((1, list.UIDs[0]), (Game.Int("UseTemp"), Game.Str("CurrentID")));
        Assert.Equal(list.LevelNames[0], Game.Text("OnlineTitle"));
        Game.Run("click PlayOnline");
        Assert.Equal(2, Application.loadedLevel);
        Assert.True(Game.Shown("RaceStartMenu"));
    }

    /// <summary>
    /// Counts only the level tiles whose objects are active in the hierarchy.
    /// </summary>
    static int CountTiles() => Engine.All<LevelTile>().Count(t => t.gameObject.activeInHierarchy);

    [Fact]
    public void EditorChangesTheSelectedPieceAndWritesItIntoTheLevel()
    {
        Game.Start();
        // Dragging at (1080, 696) selects piece 43 of the level.
        Game.Run("click Edit", "click MyLevels", "click BuildLevel", "frames 30", "drag 1080 696 0 0");
        LoadLevel loader = Game.Find<LoadLevel>("LevelLoader");
        LevelPiece piece = loader.thisLevel.levelPieces[43];
        Assert.False(Game.Shown("PieceLeft"));
        Game.Run("press ModRight", "press PieceCenter", "click 0");
        // After these presses, piece 43 carries a modifier object.
        Assert.NotNull(Engine.All<PieceInfo>().Single(i => i.number == 43).mod);
        // Each edit below selects another piece and then piece 43 again before pressing MoveUp.
        string reselect = "drag 1080 540 0 0", select = "drag 1080 696 0 0";
        Game.Run("press ModLeft", reselect, select, "press MoveUp");
        Assert.Equal(-1, piece.modifier);
        Game.Run("press PieceRight", reselect, select, "press MoveUp");
        Assert.Equal((1, -1), (piece.basePiece, piece.modifier));
        Assert.True(Game.Shown("PieceLeft"));
        Game.Run("press PieceRight 60");
        // Sixty presses run past the end of the list: the base piece stops at 6 and the right
        // arrow hides.
        Assert.Equal(6, piece.basePiece);
        Assert.False(Game.Shown("PieceRight"));
        Game.Run("press PieceCenter", "click 0");
        Assert.Equal(0, piece.basePiece);
        Game.Run("press ModCenter", "click 2");
        Assert.Equal(2, piece.modifier);
        Assert.False(Game.Shown("ModRight"));
        Game.Run("press ModLeft", "press Rotate");
        Assert.Equal((1, 90), (piece.modifier, piece.rotation));
        Game.Run("press MoveUp 200");
        // Height is clamped: 200 presses up stop at 5, three down from 5 give 4.5, and 300 down
        // stop at -2.
        Assert.Equal(5, piece.height);
        Game.Run("press MoveDown 3");
        Assert.Equal(4.5f, piece.height);
        Game.Run("press MoveDown 300");
        Assert.Equal(-2, piece.height);
        Game.Run("press ModRight", "press ScaleUp 100");
        Assert.Equal((2, 3f), (piece.modifier, piece.scale));
        Game.Run("press ScaleDown 100");
        // Scale is clamped at 3 going up and at 0.5 going down.
        Assert.Equal(0.5f, piece.scale);
        Game.Run("press CheckPointButton");
        Assert.True(piece.isCheckpoint);
        Game.Run("press CheckPointButton", "frames 1");
        Assert.False(piece.isCheckpoint);
        // Turning the checkpoint off removes its clone after one frame.
        Assert.True(GameObject.Find("CheckPoint(Clone)") == null);
        Game.Run("press ChangeWorld", "press ChangeWorld", "press ChangeWorld");
        // Three world changes bring worldType back to 0.
        Assert.Equal(0, loader.thisLevel.worldType);
        Assert.True(Game.Shown("World0"));
    }

    [Fact]
    public void SavingNeedsACheckpointAndAFinishAndTestDriveComesBackToTheSameView()
    {
        Game.Start();
        Game.Run("click Edit", "click MyLevels", "click BuildLevel", "frames 30", "press Save");
        Assert.True(Game.Shown("CheckpointWarning"));
        Game.Run("press CheckpointWarningClose", "press CheckPointButton", "press Save");
        Assert.True(Game.Shown("FinishWarning"));
        Game.Run("press FinishWarningClose", "press TestDrive");
        // Saving needs a checkpoint and then a finish, and a test drive also needs the finish.
        Assert.True(Game.Shown("FinishWarning"));
        Game.Run("press FinishWarningClose", "drag 1080 696 0 0", "press PieceCenter", "click 4", "press Save");
        Assert.True(Game.Shown("SaveMenu"));
        Game.Run("type My_Track.1", "press SaveTitle");
        LoadLevel loader = Game.Find<LoadLevel>("LevelLoader");
        // Underscore and dot are removed from the title: My_Track.1 becomes MyTrack1.
        Assert.Equal("MyTrack1", loader.thisLevel.title);
        Assert.False(Game.Shown("SaveMenu"));
        Game.Run("drag 1080 540 300 0", "press TestDrive", "frames 5");
        Vector3 view = Game.Find<Transform>("CameraMover").position;
        Assert.True(Game.Shown("RcCar"));
        Assert.False(Game.Shown("EditorUI"));
        Assert.Equal(new Vector3(-40, 1, -30), Game.Find<Transform>("RcCar").position);
        Game.Run("press PauseButton");
        Assert.Equal(0, Time.timeScale);
        Game.Run("press Resume", "frames 10", "press TestDrive", "frames 3");
        Assert.False(Game.Shown("RcCar"));
        // Leaving the test drive restores the camera position held before it and keeps the level's
        // title.
        Assert.Equal(view, Game.Find<Transform>("CameraMover").position);
        Assert.Equal("MyTrack1", Game.Find<LoadLevel>("LevelLoader").thisLevel.title);
        Game.Run("press TestDrive", "press PauseButton", "press Home", "frames 2");
        // Home from a paused test drive returns to the level list in scene 3.
        Assert.Equal(3, Application.loadedLevel);
    }
}
