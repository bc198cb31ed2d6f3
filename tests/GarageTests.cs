/*
 * Xunit tests for the garage, the name panel, ads and the slot machine. Each test begins on a
 * fresh save with Game.Start and drives the UI with text commands, then reads PlayerPrefs, shown
 * objects, label text and console output. Game.Restart keeps the save, so values written straight
 * into PlayerPrefs are what the next start reads. Colours are compared with ColorNear, which
 * allows 0.05 per channel.
 */
using UnityEngine;
using Xunit;

public class GarageTests
{
    [Fact]
    public void FirstStartSeedsFourCarsAndMoneyAndPostsNewPlayerOnce()
    {
        Game.Start();
        // A fresh save gets 600 coins and 12 gems, and the keys of car slot 3 already exist while
        // OwnedVehicles reads 3.
        Assert.Equal((600, 12, 3), (Game.Int("Coins"), Game.Int("Gems"), Game.Int("OwnedVehicles")));
        Assert.Equal((3, 21, 1), (Game.Int("3chassisType"), Game.Int("3bodyType"), Game.Int("3rimType")));
        Assert.Equal((1, 1, 1), (Game.Int("body21"), Game.Int("rim16"), Game.Int("spoiler10")));
        Assert.Equal("0.85,0.42,0", Game.Str("0bodyColor"));
        Assert.Equal("600", Game.Text("Coins"));
        // Output is a new writer after each Restart, so a count of zero after the restart means no
        // second new-player post, and the 5 coins set by hand survive rather than being reseeded.
        Assert.Equal(1, Game.Count("newplayer success"));
        Game.Run("press NameButton");
        PlayerPrefs.SetInt("Coins", 5);
        Game.Restart();
        Assert.Equal(0, Game.Count("newplayer"));
        Assert.Equal(5, Game.Int("Coins"));
    }

    [Fact]
    public void MainMenuOpensTheGarageAfterHalfASecondAndEditOpensTheLevelList()
    {
        Game.Start();
        Game.Run("click Play", "frames 20");
        Assert.False(Game.Shown("GarageControls"));
        // Twenty frames keep the garage hidden and fifteen more show it, bracketing the
        // half-second delay.
        Game.Run("frames 15");
        Assert.True(Game.Shown("GarageControls"));
        Game.Run("press Back");
        Assert.False(Game.Shown("GarageControls"));
        Game.Run("frames 60", "click Edit");
        // Edit loads scene 3 and records 1 in PlayOrEdit.
        Assert.Equal((3, 1), (Application.loadedLevel, Game.Int("PlayOrEdit")));
    }

    [Fact]
    public void GarageBrowsesOwnedCarsThenSellsANewOneForTwelveGems()
    {
        Game.Start();
        // A level is built first and the test returns to scene 0 before entering the garage.
        Game.Run("click Edit", "click MyLevels", "click BuildLevel", "scene 0");
        Game.Run("click Play", "frames 40", "press TypeRight");
        Assert.Equal(("Truck", 1), (Game.Text("CarType"), Game.Int("currentCar")));
        Game.Run("press TypeRight", "press TypeRight");
        // Two more presses go past the last owned car: the buy slot shows, and the forward and
        // play buttons hide.
        Assert.True(Game.Shown("BuyVehicle"));
        Assert.False(Game.Shown("TypeRight"));
        Assert.False(Game.Shown("PlayCar"));
        Game.Run("press BuyVehicle", "press NewTypeLeft", "press NewTypeDone");
        // Buying the new car spends all 12 gems and raises OwnedVehicles to 4.
        Assert.Equal((0, 4, 2), (Game.Int("Gems"), Game.Int("OwnedVehicles"), Game.Int("3chassisType")));
        Assert.Equal("Racer", Game.Text("CarType"));
        Game.Run("press TypeLeft", "press TypeRight", "press TypeRight", "press BuyVehicle");
        // With no gems left, a second buy opens the coin shop and adds no car.
        Assert.True(Game.Shown("SelectCoinsMenu"));
        Assert.Equal(4, Game.Int("OwnedVehicles"));
        Game.Run("press Back", "press TypeLeft", "press PlayCar", "frames 5");
        Assert.True(Game.Shown("PlayMode"));
        Assert.False(Game.Shown("BuildMode"));
        Game.Run("click PlayLevel");
        // PlayLevel loads scene 2, and currentCar stays at the car chosen before playing.
        Assert.Equal((2, 3), (Application.loadedLevel, Game.Int("currentCar")));
    }

    [Fact]
    public void PartsAreBoughtWithGemsAndPaintWithCoins()
    {
        Game.Start();
        Game.Run("click Play", "frames 40", "press EditCar", "frames 5", "drag 900 100 120 0", "frames 40");
        // The swipe moves the part carousel to the next body, which starts locked at a gem cost of
        // 5.
        Assert.True(Game.Shown("LockedOverlay"));
        Assert.Equal("5", Game.Text("GemCost"));
        Assert.Equal(0, Game.Int("0bodyType"));
        Game.Run("press BuyPart");
        // Buying takes 5 of the 12 gems, leaving 7, marks body1 as owned and fits it to car 0.
        Assert.Equal((7, 1, 1), (Game.Int("Gems"), Game.Int("body1"), Game.Int("0bodyType")));
        Assert.False(Game.Shown("LockedOverlay"));

        Game.Run("click CarPicker");
        Material paint = Game.Find<CarEditor>("Garage").carColor;
        // The picker click sets mid-grey paint, and the buy button appears.
        Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1), paint.color, new ColorNear());
        Assert.True(Game.Shown("BuyColor"));
        Game.Run("press BuyColor");
        // Paint costs 100 coins: 600 becomes 500.
        Assert.Equal(500, Game.Int("Coins"));
        // The saved colour is r, g and b joined by commas, written in the invariant culture that
        // Start sets.
        Assert.Equal(paint.color.r + "," + paint.color.g + "," + paint.color.b, Game.Str("0bodyColor"));

        PlayerPrefs.SetInt("Coins", 99);
        Game.Run("click CarPicker", "press BuyColor");
        // With 99 coins the same purchase opens the coin shop instead.
        Assert.True(Game.Shown("CoinsMenu"));
        Game.Run("press EditBack", "press SpoilerButton", "drag 900 100 120 0", "frames 40");
        Assert.Equal("2", Game.Text("GemCost"));
        Game.Run("press BuyPart");
        // The next spoiler costs 2 gems, so 7 becomes 5, and spoiler2 is owned and fitted.
        Assert.Equal((5, 1, 2), (Game.Int("Gems"), Game.Int("spoiler2"), Game.Int("0spoilerType")));
        PlayerPrefs.SetInt("Gems", 1);
        Game.Run("drag 900 100 120 0", "frames 40", "press BuyPart");
        // With 1 gem the next spoiler is refused: gems stay at 1, spoiler3 stays unowned and the
        // coin shop opens.
        Assert.Equal((1, 0), (Game.Int("Gems"), Game.Int("spoiler3")));
        Assert.True(Game.Shown("CoinsMenu"));
    }

    [Fact]
    public void DecalIsPreviewedBoughtRecolouredAndRemovedWithTwoPresses()
    {
        Game.Start();
        // Comma decimals are switched on after Start and last through Restart, so the saved
        // strings below must still use dots.
        Game.UseCommaDecimals();
        Game.Run("click Play", "frames 40", "press EditCar", "frames 5", "press DecalButton", "press DecalClick");
        Assert.True(Game.Shown("BuyDecal"));
        CombineTextures combiner = Game.Find<CombineTextures>("Textures");
        Texture2D car = (Texture2D)Game.Find<CarEditor>("Garage").carColor.mainTexture;
        // The decal preview sits on the car texture: alpha is 0.5 at pixel (0, 0) and 0 at (7, 0).
        Assert.Equal((0.5f, 0f), (car.GetPixel(0, 0).a, car.GetPixel(7, 0).a));
        Game.Run("press BuyDecal");
        // The decal costs 100 coins.
        Assert.Equal(500, Game.Int("Coins"));
        Assert.Equal("0,0,1;1;1", Game.Str("0decalType"));
        Assert.True(Game.Shown("Owned"));
        Game.Run("click CarPicker");
        // Recolouring rewrites both the stored decal string and the texture's red channel to the
        // picked 0.5333, with dot decimals despite the comma culture.
        Assert.Equal("0,0,0.53333336;0.53333336;0.5", Game.Str("0decalType"));
        Assert.Equal(0.5333f, car.GetPixel(0, 0).r, 3);
        Assert.False(Game.Shown("RemoveDecals"));
        Game.Restart();
        Game.Run("click Play", "frames 40", "press EditCar", "frames 5", "press DecalButton", "press RemoveDecals");
        // After a restart the first RemoveDecals press leaves the string in place, and only the
        // second one clears it.
        Assert.NotEqual("", Game.Str("0decalType"));
        Game.Run("press RemoveDecals");
        Assert.Equal("", Game.Str("0decalType"));
        car = (Texture2D)Game.Find<CarEditor>("Garage").carColor.mainTexture;
        // With the decals cleared, pixel (0, 0) is transparent again.
        Assert.Equal(0, car.GetPixel(0, 0).a, 3);
    }

    [Fact]
    public void SharingTheCarWritesAPngAndSendsTheTextWithTheImage()
    {
        Game.Start();
        Game.Run("click Play", "frames 40", "press EditCar", "press ShareVehicle", "frames 5");
        byte[] png = System.IO.File.ReadAllBytes(System.IO.Path.Combine(Application.persistentDataPath, "ShareImage.png"));
        // The written file must begin with the PNG signature.
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, png[..4]);
        string output = Game.Output.ToString();
        // The share text, its type and the image name all appear in console output.
        Assert.Contains("setType(*/*)", output);
        Assert.Contains("Check out my custom vehicle", output);
        Assert.Contains("ShareImage.png", output);
        // Once the shot is taken, the edit camera is back and the screenshot camera is off.
        Assert.True(Game.Shown("EditCam"));
        Assert.False(Game.Shown("ScreenShotCam"));
    }

    [Fact]
    public void NameIsStoredTheReservedNameNeedsItsPassphraseAndACodePaysOnce()
    {
        Game.Start();
        // On a fresh save the name panel offers no way back, and OK with no name keeps it open.
        Assert.False(Game.Shown("NameBack"));
        Game.Run("press NameOk");
        Assert.True(Game.Shown("NamePanel"));
        Game.Run("type BELVONO", "press NameOk", "type gu_e.ss", "press NameOk");
        // BELVONO is not stored, and punctuation is removed from the next name: gu_e.ss becomes
        // guess.
        Assert.Equal("guess", Game.Str("UserName"));
        Assert.Equal(1, Game.Count("New Player success"));
        Game.Run("press NameButton", "type Belvono", "press NameOk", "type Nova123", "press NameOk");
        // The reserved name is accepted only after its passphrase is typed.
        Assert.Equal("Belvono", Game.Str("UserName"));
        Game.Run("press NameButton", "type #WELCOME", "press NameOk");
        // A name starting with # is taken as a code: this one adds 500 coins and closes the panel.
        Assert.Equal(1100, Game.Int("Coins"));
        Assert.False(Game.Shown("NamePanel"));
        Game.Run("press NameButton", "type #WELCOME", "press NameOk", "press NameButton", "type #SHINY", "press NameOk");
        // The same code gives nothing a second time, another code adds 5 gems to the 12, and the
        // name is kept.
        Assert.Equal((1100, 17), (Game.Int("Coins"), Game.Int("Gems")));
        Assert.Equal("Belvono", Game.Str("UserName"));
    }

    [Fact]
    public void SavedDecalsAndColoursAreReadBackAndColourlessDecalsAreDropped()
    {
        Game.Start();
        Game.UseCommaDecimals();
        PlayerPrefs.SetString("0decalType", "0,1,1;0;0,2,3,0;1;0");
        PlayerPrefs.SetString("0rimColor", "0.25,0.5,1");
        Game.Restart();
        // With comma decimals active, the dot-decimal strings are still read back and saved
        // unchanged.
        Assert.Equal("0,1,1;0;0,2,3,0;1;0", Game.Str("0decalType"));
        CarEditor editor = Game.Find<CarEditor>("Garage");
        Assert.Equal(new Color(0.25f, 0.5f, 1), editor.rimColor.color);
        Assert.Equal(new Color(0.85f, 0.42f, 0), editor.carColor.color);
        Texture2D car = (Texture2D)editor.carColor.mainTexture;
        // Pixels show the saved decals drawn over the body colour.
        Assert.Equal(new Color(0, 1, 0, 0.8f), car.GetPixel(5, 0), new ColorNear());
        Assert.Equal(new Color(0.2f, 0.8f, 0, 1), car.GetPixel(0, 0), new ColorNear());
        PlayerPrefs.SetString("0decalType", "1,2");
        Game.Restart();
        // A decal string without colour parts is dropped on load, and the key is emptied.
        Assert.Equal("", Game.Str("0decalType"));
    }

    [Fact]
    public void OnlyTheRewardedAdPays()
    {
        Game.Start();
        Game.Run("press WatchAd");
        // The rewarded ad adds 50 coins to the 600, updating both the save and the label, while
        // the plain ad adds nothing.
        Assert.Equal(650, Game.Int("Coins"));
        Assert.Equal("650", Game.Text("Coins"));
        Assert.Equal(1, Game.Count("Watched Add success"));
        Game.Run("press PlainAd");
        Assert.Equal(650, Game.Int("Coins"));
    }

    [Fact]
    public void FirstSlotPullPaysJackpotZeroAndPoorPlayersSeeTheBuyMenu()
    {
        Game.Start();
        Game.Run("scene 4", "drag 960 900 0 -600");
        // Entering scene 4 and dragging down pulls the lever, which costs 50 coins.
        Assert.Equal(550, Game.Int("Coins"));
        Game.Run("frames 200");
        Assert.True(Game.Shown("WinMenu"));
        Assert.True(Game.Shown("CoinReward"));
        // The first pull wins 200 coins and sets FirstSlot, with the third disc stopped at 30
        // degrees.
        Assert.Equal((750, 1), (Game.Int("Coins"), Game.Int("FirstSlot")));
        Assert.Equal(30, Game.Find<Transform>("Disc3").localEulerAngles.x, 1);
        Game.Run("drag 960 900 0 -300", "frames 200");
        Assert.False(Game.Shown("WinMenu"));
        // A drag of 300 does not pull: no win menu and no change in coins.
        Assert.Equal(750, Game.Int("Coins"));
        PlayerPrefs.SetInt("Coins", 10);
        Game.Run("drag 960 900 0 -600");
        // With only 10 coins the pull opens the buy menu instead.
        Assert.True(Game.Shown("BuyMenu"));
        Game.Run("press Back");
        Assert.False(Game.Shown("BuyMenu"));
        Game.Run("press Back", "frames 2");
        Assert.Equal(0, Application.loadedLevel);
        // A second Back goes to scene 0 without the splash screen.
        Assert.False(Game.Shown("Splash"));
    }
}

/// <summary>
/// Compares r, g and b within 0.05 and ignores alpha; the hash code is constant, so only Equals
/// decides.
/// </summary>
class ColorNear : System.Collections.Generic.IEqualityComparer<Color>
{
    public bool Equals(Color a, Color b) => Mathf.Abs(a.r - b.r) < 0.05f && Mathf.Abs(a.g - b.g) < 0.05f && Mathf.Abs(a.b - b.b) < 0.05f;
    public int GetHashCode(Color c) => 0;
}
