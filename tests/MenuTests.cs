/*
 * Drives the menu scene through the scripted commands passed to Run (send a message, wait, touch,
 * drag, check a box) and checks object activity, label text, saved preferences and the printed
 * log. Save seeds UserDataManager with level progress before a test opens the menu. Obj, Active
 * and Text read the scene hierarchy by path. Button turns a package and level into the path of a
 * level button, and Open uses that path to decide whether the button is locked and to cross-check
 * it. ToPackage expects the start panel to be showing, so OpenPackage first calls Menu and then
 * walks to a package's levels. The theories at the end pin the unlocking rules: progress per
 * level, levels 22 to 24, star thresholds for packages and the paid unlock.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The menu and loading screen, and the unlocking rules they rest on.
public class MenuTests : GameTest
{
    const string Packages = "MenuGUI/PackageSelectionPanel/Packages";
    /// <summary>
    /// The whole level selection panel; each package's grid sits beneath it as Package_N, which
    /// Button builds on.
    /// </summary>
    const string Levels = "MenuGUI/LevelSelectionPanel";

    // Saved progress as the game writes it: "P/L:S" or "P/A-B:S" (package, level or levels, stars);
    // each level's high score is 100 per star.
    static void Save(string spec)
    {
        // LoadData runs first so userData is loaded before entries are appended to it. SaveData at
        // the end writes them out for whatever loads them next.
        UserDataManager.LoadData();
        // RemoveEmptyEntries makes the empty spec "" add nothing and lets extra spaces pass.
        foreach (string entry in spec.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            // Splitting on all three separators gives "1/1:3" as [1, 1, 3] and "1/1-4:2" as [1, 1,
            // 4, 2]. The last element is the stars, the one before it is the last level, and p[1]
            // is the first level.
            string[] p = entry.Split('/', ':', '-');
            int stars = int.Parse(p[p.Length - 1]);
            // A single level such as "1/6:1" has p[1] equal to p[p.Length - 2], so the loop adds
            // one entry. A range such as "1/1-4:2" adds four.
            for (int l = int.Parse(p[1]); l <= int.Parse(p[p.Length - 2]); l++)
            {
                // With 100 per star, "1/1:3 1/2:1" stores 300 + 100, which is the 400 that
                // PackagesShowStarsLocksAndLeadToLevels expects on the score label.
                UserDataManager.userData.levelUserDatas.Add(new LevelUserData { packageIndex = int.Parse(p[0]), levelIndex = l, starCount = stars, highScore = 100 * stars });
            }
        }
        UserDataManager.SaveData();
    }

    // Any object by path, inactive ones included.
    static GameObject Obj(string path)
    {
        // GameObject.Find skips inactive objects, so a path with a slash finds only the root that
        // way; Transform.Find then walks the rest and also reaches inactive children. The root
        // itself must be active for this to work.
        int i = path.IndexOf('/');
        return i < 0 ? GameObject.Find(path) : GameObject.Find(path.Substring(0, i)).transform.Find(path.Substring(i + 1)).gameObject;
    }

    static bool Active(string path)
    {
        // activeInHierarchy is false when any parent panel is inactive, even if the object's own
        // flag is set.
        return Obj(path).activeInHierarchy;
    }

    static string Text(string path)
    {
        return Obj(path).GetComponent<UILabel>().text;
    }

    static string Button(int package, int level)
    {
        // Levels 1 to 21 sit on page 1 and higher levels on page 2. For example, Button(1, 23) is
        // Levels/Package_1/Page_2/Level_23.
        return Levels + "/Package_" + package + "/Page_" + (level <= 21 ? 1 : 2) + "/Level_" + level;
    }

    // Open (no lock, number and stars shown) or locked (lock only), and nothing in between.
    static bool Open(int package, int level)
    {
        // The lock decides the result. The label and the first and last stars must agree with it,
        // so a half-drawn button (a lock together with a label, or stars without a label) fails an
        // assertion instead of returning.
        string b = Button(package, level);
        bool open = !Active(b + "/Lock");
        Assert.Equal(open, Active(b + "/Label"));
        Assert.Equal(open, Active(b + "/Star0") && Active(b + "/Star2"));
        return open;
    }

    string ToPackage(int package)
    {
        // Each 0.5 s wait lets a panel transition finish. StartFadesToPackageSelection shows the
        // fade still running at 0.15 s and done by 0.55 s. The method returns the log printed
        // during these commands.
        return Run("send MenuGUI StartOnClick", "wait 0.5", "send " + Packages + "/PackageButton_" + package + " OnClick", "wait 0.5");
    }

    string OpenPackage(int package)
    {
        // Menu comes first because ToPackage begins by clicking Start on the start panel.
        Menu();
        return ToPackage(package);
    }

    [Fact]
    public void StartFadesToPackageSelection()
    {
        Menu();
        // At 0.15 s the start panel is still active while the fader's alpha is already above 0.3.
        // By 0.55 s the package selection panel has replaced it.
        Run("send MenuGUI StartOnClick", "wait 0.15");
        Assert.Equal("Play", Text("MenuGUI/StartPanel/StartLabel"));
        Assert.True(Active("MenuGUI/StartPanel"));
        Assert.True(Get<UISprite>("Fader/Sprite").color.a > 0.3f);
        Run("wait 0.4");
        Assert.False(Active("MenuGUI/StartPanel"));
        Assert.True(Active("MenuGUI/PackageSelectionPanel"));
    }

    [Fact]
    public void AboutAndWarningOpenAndClose()
    {
        Menu();
        Run("send MenuGUI AboutOnClick");
        Assert.True(Active("MenuGUI/AboutPanel"));
        Assert.Equal("About", Text("MenuGUI/AboutPanel/TitleLabel"));
        Run("send MenuGUI AboutCloseOnClick");
        Assert.False(Active("MenuGUI/AboutPanel"));
        // With no stars saved, package 2 is locked, so clicking it opens the warning panel instead
        // of the level panel.
        ToPackage(2);
        Assert.True(Active("MenuGUI/WarningPanel"));
        Run("send MenuGUI WarningCloseOnClick");
        Assert.False(Active("MenuGUI/WarningPanel"));
    }

    [Theory] // Each language has its own handler and its own box checked on reopening
    [InlineData(Languages.ActiveLanguage.English, "Play")]
    [InlineData(Languages.ActiveLanguage.Turkish, "Oyna")]
    [InlineData(Languages.ActiveLanguage.French, "Jouer")]
    [InlineData(Languages.ActiveLanguage.Spanish, "Jugar")]
    [InlineData(Languages.ActiveLanguage.Italian, "Gioca")]
    [InlineData(Languages.ActiveLanguage.German, "Spielen")]
    public void SettingsPickLanguage(Languages.ActiveLanguage language, string start)
    {
        // Starts one enum value past the language under test, wrapping after the sixth, so that
        // checking its box must actually change the active language.
        Languages.activeLanguage = (Languages.ActiveLanguage)(((int)language + 1) % 6);
        Menu();
        Run("send MenuGUI SettingsOnClick", "check MenuGUI/SettingsPanel/LanguageBoxes/" + language + " true");
        Assert.Equal(start, Text("MenuGUI/StartPanel/StartLabel"));
        Assert.Equal((int)language, PlayerPrefs.GetInt("PopMyBubbles_Language"));
        // Closing and reopening the panel makes the boxes reflect the stored language again. The
        // loop then requires exactly one of them, the chosen one, to be checked.
        Run("send MenuGUI SettingsCloseOnClick", "send MenuGUI SettingsOnClick");
        foreach (Languages.ActiveLanguage other in Enum.GetValues(typeof(Languages.ActiveLanguage)))
        {
            Assert.Equal(other == language, Get<UICheckbox>("MenuGUI/SettingsPanel/LanguageBoxes/" + other).isChecked);
        }
    }

    [Fact]
    public void SettingsSoundAndMusicKept()
    {
        Menu();
        // Unchecking Sound logs a stop on the sound manager's AudioSource. The default of 1 passed
        // to GetInt means a key that was never written would fail the check.
        string log = Run("send MenuGUI SettingsOnClick", "check MenuGUI/SettingsPanel/Sound false", "check MenuGUI/SettingsPanel/Music false");
        Assert.Contains("AudioSource SoundManager: stop", log);
        Assert.Equal(0, PlayerPrefs.GetInt("PopMyBubbles_SoundEnabled", 1));
        Assert.Equal(0, PlayerPrefs.GetInt("PopMyBubbles_MusicEnabled", 1));
        Assert.Contains("AudioSource SoundManager: play MenuMusic", Run("check MenuGUI/SettingsPanel/Music true"));
        // Music is switched back off so that the saved state before the restart is off.
        Run("check MenuGUI/SettingsPanel/Music false");
        EngineHost.Reset();
        // Printed's length is taken before Menu so that only output printed after the restart is
        // searched for the music starting.
        int restart = Printed.Length;
        Menu();
        Run("send MenuGUI SettingsOnClick");
        Assert.DoesNotContain("play MenuMusic", Printed.Substring(restart));
        Assert.False(Get<UICheckbox>("MenuGUI/SettingsPanel/Sound").isChecked);
        Assert.False(Get<UICheckbox>("MenuGUI/SettingsPanel/Music").isChecked);
    }

    [Fact]
    public void ShopBuyAndRestoreLeaveLevelsLocked()
    {
        Menu();
        // The buy and restore show up only as logged Store calls. The description reading
        // "Loading..." until the panel closes, and the unlock flags staying off afterwards, show
        // that no purchase takes effect.
        string log = Run("send MenuGUI ShopOnClick", "send MenuGUI BuyUnlockAllLevels", "send MenuGUI RestoreUnlockAllLevels");
        Assert.True(Active("MenuGUI/ShopPanel"));
        Assert.Contains("Store: buyItem", log);
        Assert.Contains("Store: restorePurchases", log);
        Assert.Equal("Loading...", Text("MenuGUI/ShopPanel/DescriptionLabel"));
        Run("send MenuGUI ShopCloseOnClick");
        Assert.False(Active("MenuGUI/ShopPanel"));
        Assert.Equal("Unlock all levels of every package.", Text("MenuGUI/ShopPanel/DescriptionLabel"));
        ToPackage(1);
        Assert.False(UserDataManager.unlockAllLevels);
        Assert.Equal(0, PlayerPrefs.GetInt("PopToSave_UnlockAllLevels"));
        Assert.False(Open(1, 2));
    }

    [Fact]
    public void GameCenterShowsLeaderboard()
    {
        Menu();
        Assert.Contains("GameCenter: ShowLeaderboard", Run("send MenuGUI GameCenterOnClick"));
    }

    [Fact]
    public void PackagesShowStarsLocksAndLeadToLevels()
    {
        // Package 1 holds 3 + 1 = 4 stars, shown as 4 of 72 (24 levels of three stars each).
        // Package 2 needs 3 and opens. Package 3 needs 6, so its lock reads 6 - 4 = 2. The score
        // is 300 + 100 = 400.
        Save("1/1:3 1/2:1");
        Menu();
        Run("send MenuGUI StartOnClick", "wait 0.5");
        Assert.Equal("4 / 72", Text(Packages + "/PackageButton_1/StarLabel"));
        Assert.False(Active(Packages + "/PackageButton_2/LockedSprite"));
        Assert.True(Active(Packages + "/PackageButton_3/LockedSprite"));
        Assert.Equal("2", Text(Packages + "/PackageButton_3/LockedLabel"));
        Run("send " + Packages + "/PackageButton_3 OnClick", "wait 0.5");
        Assert.Equal("You need 2 more stars to open this package.", Text("MenuGUI/WarningPanel/WarningLabel"));
        // A locked package leaves the level panel inactive; only the warning appears.
        Assert.False(Active(Levels));
        string log = Run("send MenuGUI WarningCloseOnClick", "send " + Packages + "/PackageButton_1 OnClick", "wait 0.5");
        Assert.True(Active(Levels + "/Package_1"));
        Assert.False(Active(Levels + "/Package_2"));
        // On a package's first opening its story shows over the levels, and the ad is hidden at
        // the same time.
        Assert.True(Active(Levels + "/Story_1"));
        Assert.Equal("400", Text(Levels + "/ScoreLabel"));
        Assert.Contains("AdMob: hide", log);
    }

    [Fact]
    public void LevelButtonsShowProgressAndLeadToLoading()
    {
        // Two stars on level 1 light Star0 and Star1 white (red 1) and leave Star2 dimmed (red
        // 0.3). Level 2, the next level, is open with no stars, and level 3 stays locked.
        Save("1/1:2");
        OpenPackage(1);
        Assert.True(Open(1, 1));
        Assert.Equal(1f, Get<UISprite>(Button(1, 1) + "/Star1").color.r);
        Assert.Equal(0.3f, Get<UISprite>(Button(1, 1) + "/Star2").color.r);
        Assert.True(Open(1, 2));
        Assert.Equal(0.3f, Get<UISprite>(Button(1, 2) + "/Star0").color.r);
        Assert.False(Open(1, 3));
        string[] warnings = { "Rate the game", "Share the game on Facebook", "Get three stars" };
        // Clicking levels 22, 23 and 24 shows each level's own condition, in the order of
        // warnings, indexed by level - 22.
        for (int level = 22; level <= 24; level++)
        {
            Run("send " + Button(1, level) + " OnClick");
            Assert.StartsWith(warnings[level - 22], Text("MenuGUI/WarningPanel/WarningLabel"));
            Run("send MenuGUI WarningCloseOnClick");
        }
        // After the 0.4 s fade the loading scene is active, and the static levelIndexToLoad
        // carries level 2 over to it.
        Run("send " + Button(1, 2) + " OnClick", "wait 0.4");
        Assert.Equal("LoadingScene", Application.loadedLevelName);
        Assert.Equal(2, GameManagerScript.levelIndexToLoad);
    }

    [Fact]
    public void StoryScrollsStopsClosesAndReopens()
    {
        OpenPackage(1);
        Transform story = Get<Transform>(Levels + "/Story_1");
        // During the first second the story holds at y 0. Later it scrolls upward.
        Run("wait 1");
        Assert.Equal(0f, story.localPosition.y);
        Run("wait 1.5");
        Assert.True(story.localPosition.y > 0f);
        // A touch halts the scroll, and it stays halted after release: the position is unchanged a
        // second later.
        Run("touch 0 0");
        float stopped = story.localPosition.y;
        Run("wait 0.5", "release", "wait 1");
        Assert.Equal(stopped, story.localPosition.y);
        // Two taps 0.1 s apart close the story. Reopening it with StoryButton hides the ad, and
        // its close button shows the ad again.
        Run("touch 0 0", "release", "wait 0.1", "touch 0 0", "release");
        Assert.False(Active(Levels + "/Story_1"));
        Assert.Contains("AdMob: hide", Run("send " + Levels + "/Buttons/StoryButton OnClick"));
        Assert.True(Active(Levels + "/Story_1"));
        Assert.Contains("AdMob: show", Run("send " + Levels + "/Story_1/CloseButton OnClick"));
        Assert.False(Active(Levels + "/Story_1"));
    }

    [Fact]
    public void BackButtons()
    {
        OpenPackage(1);
        // Each back button returns one panel and needs 0.5 s for its transition.
        Run("send MenuGUI LevelBackOnClick", "wait 0.5");
        Assert.False(Active(Levels));
        Assert.True(Active("MenuGUI/PackageSelectionPanel"));
        Run("send MenuGUI PackageBackOnClick", "wait 0.5");
        Assert.False(Active("MenuGUI/PackageSelectionPanel"));
        Assert.True(Active("MenuGUI/StartPanel"));
    }

    [Fact]
    public void ReturnFromGameOpensItsPackageWithScore()
    {
        Level(1, 1);
        // The entries are added after the level has loaded and are saved before returning, so the
        // menu reads them. Only package 1's 1500 reaches the score label; package 2's 900 is left
        // out.
        UserDataManager.userData.levelUserDatas.Add(new LevelUserData { packageIndex = 1, levelIndex = 1, starCount = 2, highScore = 1500 });
        UserDataManager.userData.levelUserDatas.Add(new LevelUserData { packageIndex = 2, levelIndex = 1, starCount = 3, highScore = 900 });
        UserDataManager.SaveData();
        // Coming back from a game skips the start panel and opens the package of the level just
        // played, with the story closed and the ad shown.
        string log = Run("send GameManager BackToMenuInGameButtonClick", "wait 0.5");
        Assert.Equal("MenuScene", Application.loadedLevelName);
        Assert.Contains("AdMob: show", log);
        Assert.False(Active("MenuGUI/StartPanel"));
        Assert.True(Active(Levels + "/Package_1"));
        Assert.False(Active(Levels + "/Package_2"));
        Assert.False(Active(Levels + "/Story_1"));
        Assert.Equal("1500", Text(Levels + "/ScoreLabel"));
        Assert.True(Open(1, 2));
    }

    [Fact]
    public void DraggedPanelsSnap()
    {
        Menu();
        // A drag of -300 snaps the package strip to -400, the next page. A drag of +8 is too small
        // and it snaps back to -400, while +50 returns it to 0. The level pages are 1024 wide:
        // -600 moves one page, +300 is not enough and +600 goes back.
        Run("send MenuGUI StartOnClick", "wait 0.5", "drag " + Packages + " -300 0", "wait 1");
        Assert.Equal(-400f, Get<Transform>(Packages).localPosition.x, 2);
        Run("drag " + Packages + " 8 0", "wait 1");
        Assert.Equal(-400f, Get<Transform>(Packages).localPosition.x, 2);
        Run("drag " + Packages + " 50 0", "wait 1");
        Assert.Equal(0f, Get<Transform>(Packages).localPosition.x, 2);
        string package = Levels + "/Package_1";
        Run("send " + Packages + "/PackageButton_1 OnClick", "wait 0.5", "drag " + package + " -600 0", "wait 1");
        Assert.Equal(-1024f, Get<Transform>(package).localPosition.x, 2);
        Run("drag " + package + " 300 0", "wait 1");
        Assert.Equal(-1024f, Get<Transform>(package).localPosition.x, 2);
        Run("drag " + package + " 600 0", "wait 1");
        Assert.Equal(0f, Get<Transform>(package).localPosition.x, 2);
    }

    [Fact]
    public void LoadingShowsBackgroundAndDotsThenGame()
    {
        // Three stars in package 1 meet package 2's threshold of 3, so its level 1 can be started.
        Save("1/1:3");
        OpenPackage(2);
        Run("send " + Button(2, 1) + " OnClick", "wait 0.35");
        Assert.Equal("LoadingScene", Application.loadedLevelName);
        // The loading background is chosen by package: LoadingBackground_2 for package 2.
        Assert.Equal("LoadingBackground_2", Get<UITexture>("Loading/Background").mainTexture.name);
        var dots = new HashSet<string>();
        // Sampling the label 20 times at 0.05 s apart covers a second. The dots must cycle through
        // exactly the four states from empty to three dots.
        for (int i = 0; i < 20; i++)
        {
            Run("wait 0.05");
            dots.Add(Get<UILabel>("Loading/LoadingLabel").text);
        }
        Assert.True(dots.SetEquals(new[] { "", ".", "..", "..." }), string.Join("|", dots));
        Run("wait 1");
        Assert.Equal("EmptyGameScene", Application.loadedLevelName);
        Assert.NotNull(GameObject.Find("GameManager"));
    }

    // Unlocking: the package's progress (UserData.GetPackageUserData) and the level buttons showing it.
    [Theory]
    [InlineData("", 1, false, false, false)]
    [InlineData("1/1-4:2 1/6:1 2/1-9:3", 7, false, false, false)]
    [InlineData("1/1-21:2", 21, true, true, false)]
    [InlineData("1/1-20:3 1/21:1", 21, true, false, false)]
    [InlineData("1/1-21:3", 21, true, true, true)]
    [InlineData("1/1-20:3 1/22:3", 21, false, false, false)]
    public void Unlocking_ProgressOpensLevelsAndSpecialLevels(string progress, int last, bool one, bool two, bool three)
    {
        // In these rows, last is one past the highest completed level, capped at 21; a gap at
        // level 5 still gives 7. Package 2's progress is ignored. Level 22, 23 or 24 opens when
        // every level from 1 to 21 holds at least one, two or three stars. For example, 1-20 at
        // three stars with 21 at one star opens only level 22.
        Save(progress);
        PackageUserData data = UserDataManager.userData.GetPackageUserData(1);
        Assert.Equal(last, data.lastAvailableLevelIndex);
        Assert.Equal(one, data.oneStarSpecialLevelUnlocked);
        Assert.Equal(two, data.twoStarSpecialLevelUnlocked);
        Assert.Equal(three, data.threeStarSpecialLevelUnlocked);
        OpenPackage(1);
        for (int level = 1; level <= 21; level++)
        {
            // Every level up to last is open and every one after it is locked, with no gaps.
            Assert.Equal(level <= last, Open(1, level));
        }
        Assert.Equal(one, Open(1, 22));
        Assert.Equal(two, Open(1, 23));
        Assert.Equal(three, Open(1, 24));
    }

    // Unlocking: an open level shows as many white stars as it has collected.
    [Fact]
    public void Unlocking_LevelButtonsShowCollectedStars()
    {
        // Level 1 with zero stars still counts as played. Level 5, the one after level 4, is
        // therefore open with no stars, and level 6 is locked.
        Save("1/1:0 1/2:1 1/3:2 1/4:3");
        OpenPackage(1);
        for (int level = 1; level <= 5; level++)
        {
            int white = 0;
            for (int s = 0; s < 3; s++)
            {
                // Only a red value of exactly 1 counts as white; the dimmed stars have 0.3.
                white += Get<UISprite>(Button(1, level) + "/Star" + s).color.r == 1f ? 1 : 0;
            }
            // Levels 1 to 4 hold 0 to 3 stars, so each shows level - 1 white stars. Level 5 has
            // none.
            Assert.Equal(level == 5 ? 0 : level - 1, white);
        }
        Assert.False(Open(1, 6));
    }

    // Unlocking: a package needs starCountToUnlock stars collected in it and the packages before it;
    // the lock shows the stars still needed ("-": open). A paid unlock (PlayerPrefs) opens all.
    [Theory]
    [InlineData("", 0, "3 6 9")]
    [InlineData("1/1-3:1", 0, "- 3 6")]
    [InlineData("1/1-2:2 3/1:2", 0, "- - 3")]
    [InlineData("1/1:1", 1, "- - -")]
    public void Unlocking_PackagesNeedStars(string progress, int paid, string needed)
    {
        // The rows give thresholds of 3, 6 and 9 for packages 2 to 4, with stars in the package
        // itself counted. For example, "1/1-2:2 3/1:2" gives 4 + 2 = 6, which opens package 3 and
        // leaves package 4 needing 9 - 6 = 3. The paid row opens all packages with a single star.
        Save(progress);
        // The preference is written before Menu loads the scene. A paid value of 0 is set
        // explicitly, so every row starts from a known value.
        PlayerPrefs.SetInt("PopToSave_UnlockAllLevels", paid);
        Menu();
        Run("send MenuGUI StartOnClick", "wait 0.5");
        Assert.True(Active(Packages + "/PackageButton_1/NameLabel"));
        string[] need = needed.Split(' ');
        for (int p = 2; p <= 4; p++)
        {
            string button = Packages + "/PackageButton_" + p;
            bool open = need[p - 2] == "-";
            Assert.Equal(!open, Active(button + "/LockedSprite"));
            Assert.Equal(open, Active(button + "/NameLabel"));
            Assert.Equal(open, Active(button + "/StarLabel"));
            if (!open)
            {
                Assert.Equal(need[p - 2], Text(button + "/LockedLabel"));
            }
        }
    }

    // Unlocking: the paid state set by code (UserDataManager.unlockAllLevels) opens every level and
    // package, special levels give no warning and closing the story shows no ad.
    [Fact]
    public void Unlocking_PaidStateOpensEverything()
    {
        // The flag is static, so the finally block clears it even when an assertion fails. This
        // keeps it from carrying into later tests.
        UserDataManager.unlockAllLevels = true;
        try
        {
            OpenPackage(4);
            // With the paid state on, package 4 reports level 21 as its last available level
            // without any saved progress.
            Assert.Equal(21, UserDataManager.userData.GetPackageUserData(4).lastAvailableLevelIndex);
            Assert.True(Active(Levels + "/Package_4"));
            Assert.True(Open(4, 21));
            Assert.True(Open(4, 22) && Open(4, 23) && Open(4, 24));
            string log = Run("send " + Button(4, 22) + " OnClick", "send " + Levels + "/Story_4/CloseButton OnClick");
            Assert.False(Active("MenuGUI/WarningPanel"));
            Assert.DoesNotContain("AdMob: show", log);
        }
        finally
        {
            UserDataManager.unlockAllLevels = false;
        }
    }

    // Level selection: a locked level and an open level without a level file stay in the menu.
    [Fact]
    public void LevelSelection_LockedOrMissingLevelStaysInMenu()
    {
        // Three stars in package 1 open package 2. Its level 1 is played, so level 2 is open and
        // level 3 is locked.
        Save("1/1-3:1 2/1:1");
        OpenPackage(2);
        Assert.False(Open(2, 3));
        Run("send " + Button(2, 3) + " OnClick", "wait 0.5");
        Assert.True(Open(2, 2));
        // Level 2-2 is open but has no level file, so the click leaves the menu scene and
        // levelIndexToLoad at -1.
        Run("send " + Button(2, 2) + " OnClick", "wait 0.5");
        Assert.Equal("MenuScene", Application.loadedLevelName);
        Assert.Equal(-1, GameManagerScript.levelIndexToLoad);
    }

    // Story: shown only the first time a package opens.
    [Fact]
    public void Story_ShownOnlyTheFirstTime()
    {
        OpenPackage(1);
        // The key is spelled as the game writes it, and it is set to 1 on the first opening.
        Assert.Equal(1, PlayerPrefs.GetInt("PopMyBubbles_StoryWached_1"));
        Run("send " + Levels + "/Story_1/CloseButton OnClick", "send MenuGUI LevelBackOnClick", "wait 0.5");
        string log = Run("send " + Packages + "/PackageButton_1 OnClick", "wait 0.5");
        Assert.True(Active(Levels + "/Package_1"));
        Assert.False(Active(Levels + "/Story_1"));
        // On the second opening no story shows and the ad is left alone.
        Assert.DoesNotContain("AdMob: hide", log);
    }

    // Story: the autoscroll stops at the end of the picture (2048 high, 768 shown, softness 8).
    [Fact]
    public void Story_ScrollStopsAtItsEnd()
    {
        OpenPackage(1);
        Transform story = Get<Transform>(Levels + "/Story_1");
        // Twenty seconds is long enough for the scroll to reach its end. The extra second confirms
        // that it has stopped.
        Run("wait 20");
        float end = story.localPosition.y;
        // Rising 2048 - 768 = 1280 plus 2 x 8 for the softness gives 1296, the lower bound of the
        // range.
        Assert.InRange(end, 1296f, 1298f);
        Run("wait 1");
        Assert.Equal(end, story.localPosition.y);
    }
}
