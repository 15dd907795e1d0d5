/*
 * Drives the title scene, menus, options, level select, unlocks, credits and the saved progress
 * file through the GameTest harness. Each test first boots the game with Start or StartWith,
 * sometimes writing a settings or progress file into the fresh folder before boot. It then feeds
 * Run a script of timed waits, key presses, method calls and field sets, and checks the scene
 * objects it looks up by path. The files settings.avarice and gameprogress.avarice are read back
 * line by line to confirm what was saved, and the Steam stats calls confirm which achievements
 * were reported.
 */
using System.IO;
using System.Linq;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

public class TitleTests : GameTest
{
    [Fact]
    public void SplashPlaysItsVideoOnceAndFadesOutAtSixSeconds()
    {
        // The splash video starts at once; by 5.5 seconds its image is about half faded, and the
        // menu music has not begun yet.
        Start();
        Run("wait 0.1");
        Assert.True(Get<VideoPlayer>("Canvas/Splash").isPlaying);
        Run("wait 5.4");
        Assert.InRange(Get<RawImage>("Canvas/Splash").color.a, 0.45f, 0.55f);
        Assert.False(Get<AudioSource>(Fader).isPlaying);
        Run("wait 0.6");
        // Find throws once the splash object has been removed, here by 6.1 seconds.
        Assert.Throws<System.Exception>(() => Find("Canvas/Splash"));
        Run("wait 0.1");
        // The menu song only starts after the splash is gone.
        Assert.Equal("Menu Song", Get<AudioSource>(Fader).clip.name);

        // Going to a level and back reloads the title scene, so the splash exists again but its
        // video must not replay; Space then dismisses it.
        Run("call Canvas/Level Select levelSelect.LoadLevel 1", "wait 1", "call _Meta menuScript.BackToMenu", "wait 1");
        Assert.False(Get<VideoPlayer>("Canvas/Splash").isPlaying);
        Run("press Space", "wait 0.1");
        Assert.Throws<System.Exception>(() => Find("Canvas/Splash"));
    }

    [Fact]
    public void MainMenuKeepsOneFaderAndSwapsPanels()
    {
        Start();
        // The loading screen is shown at once, and the panels only swap a frame or so later, so
        // each check is taken 0.02 seconds after the last.
        Run("press Space", "wait 0.5", "call Canvas/Main Menu mainMenu.GoLevelSelect");
        Assert.True(Find("Canvas/Loading Screen").activeSelf);
        Run("wait 0.02");
        Assert.False(Find("Canvas/Main Menu").activeSelf);
        Assert.True(Find("Canvas/Level Select").activeSelf);
        Run("wait 0.02");
        Assert.False(Find("Canvas/Loading Screen").activeSelf);

        // A second copy that wakes beside it goes, and leaves the first one fading.
        Object.Instantiate(Get<mainMenu>("Canvas/Main Menu").faderPlayer);
        // The level fade must still be running here, a tenth of a second in, which shows the
        // surviving fader is the one that acts.
        Run("wait 0.02", "call Canvas/Level Select levelSelect.LoadLevel 1", "wait 0.1");
        Assert.True(Get<Image>(Fader + "/Blackness").color.a > 0.3f);
        Run("wait 1", "call _Meta menuScript.BackToMenu", "wait 1",
            "call Canvas/Level Select levelSelect.LoadLevel 2", "wait 1", "call _Meta menuScript.BackToMenu", "wait 1");
        // After two round trips to levels, exactly one fader root must remain, so neither scene
        // reloads nor the extra copy leave duplicates.
        Assert.Single(Engine.Roots, r => r.name == Fader);
        Run("call Canvas/Main Menu mainMenu.GoOptions");
        Assert.False(Find("Canvas/Main Menu").activeSelf);
        Assert.True(Find(Options).activeSelf);
    }

    [Fact]
    public void OptionsAreSavedOnCloseAndLoadedAtTheNextStart()
    {
        Start();
        Assert.Equal("False 25 25 True False True True True True True 90 100 40 100 False 0 0", string.Join(" ", File.ReadAllLines("settings.avarice")));
        Run("press Space", "call Canvas/Main Menu mainMenu.GoOptions", $"call {Options} optionsMenu.GoGraphics",
            $"set {Options}/Graphics/FOV Slider.value 110", $"set {Options}/Graphics/Shadows Toggle.isOn false", $"call {Options} optionsMenu.Back");
        Assert.True(Find($"{Options}/HUB").activeSelf);
        Assert.False(Find($"{Options}/Graphics").activeSelf);
        // The first Pause backs out of Sound to the hub, and the second closes the options, which
        // is the point where they are saved.
        Run($"call {Options} optionsMenu.GoSound", $"set {Options}/Sound/Music Slider.value 10", "press Pause", "press Pause");
        Assert.False(Find(Options).activeSelf);
        Assert.True(Find("Canvas/Main Menu").activeSelf);
        Assert.Equal("FOV: 110", Get<Text>($"{Options}/Graphics/FOV/Label").text);

        var saved = File.ReadAllLines("settings.avarice");
        Assert.Equal(new[] { "False", "110", "100", "10" }, new[] { saved[5], saved[10], saved[11], saved[12] });
        // Restarting with the saved lines copied into the new folder proves that the values are
        // read back at boot.
        Start(folder => File.WriteAllLines(Path.Combine(folder, "settings.avarice"), saved));
        Assert.Equal(110, Get<Slider>($"{Options}/Graphics/FOV").value);
        Assert.False(Get<Toggle>($"{Options}/Graphics/Shadows").isOn);
        Assert.Equal(10, optionsMenu.musicVol);
    }

    [Fact]
    public void ASettingsFileWithMissingOrGarbledLinesLoadsTheRestAsZero()
    {
        // With only three lines, the test expects the Y sensitivity to come out as 40 alongside X,
        // while every setting past the file's end reads as false or zero.
        Start(folder => File.WriteAllLines(Path.Combine(folder, "settings.avarice"), new[] { "True", "40", "oops" }));
        Assert.True(optionsMenu.gamepad);
        Assert.Equal(40, optionsMenu.mouseSensitivityX);
        Assert.Equal(40, optionsMenu.mouseSensitivityY);
        Assert.False(optionsMenu.showCrosshair);
        Assert.Equal(0, optionsMenu.FOV);
    }

    [Theory]
    [InlineData(11, "DEFAULT", "DEFAULT", false)]
    [InlineData(18, "DEFAULT SLOWMO", "DEFAULT ALL MELEE", false)]
    [InlineData(84, "DEFAULT SLOWMO FAST...MO MARK PAN UBERCOLD", "DEFAULT ALL MELEE ALL GUNS TOTAL RANDOM REVERSED", true)]
    public void CheatListsHoldOnlyWhatProgressHasUnlocked(int snowflakes, string speeds, string weapons, bool mirror)
    {
        // Speed and weapon cheats grow with the snowflake count: 11 shows only DEFAULT, 18 adds
        // one of each, and only the full 84 shows mirror mode.
        StartWith(snowflakes);
        Assert.Equal(speeds, string.Join(" ", Get<Dropdown>($"{Options}/Game/Game Speed").options.Select(o => o.text)));
        Assert.Equal(weapons, string.Join(" ", Get<Dropdown>($"{Options}/Game/Weapon Mode").options.Select(o => o.text)));
        Assert.Equal(mirror, Find($"{Options}/Game/Mirror Mode").activeSelf);
    }

    [Fact]
    public void DeleteSaveAsksAndOnlyConfirmClearsProgress()
    {
        StartWith(20);
        // DeleteSave only opens a confirmation panel; nothing is cleared until ConfirmDeleteSave.
        Run("press Space", "call Canvas/Main Menu mainMenu.GoOptions", $"call {Options} optionsMenu.GoGame", $"call {Options} optionsMenu.DeleteSave");
        Assert.True(Find($"{Options}/Game/DeleteSaveConfirmation").activeSelf);
        Run($"call {Options} optionsMenu.CancelDeleteSave");
        Assert.False(Find($"{Options}/Game/DeleteSaveConfirmation").activeSelf);
        // After cancelling, all 20 earned flags are still in the file.
        Assert.Equal(20, File.ReadAllLines("gameprogress.avarice").Count(l => l == "True"));
        Run($"call {Options} optionsMenu.DeleteSave", $"call {Options} optionsMenu.ConfirmDeleteSave");
        Assert.False(Find($"{Options}/Game/DeleteSaveConfirmation").activeSelf);
        // Confirming rewrites the whole 103-line file with every flag false, rather than emptying
        // it.
        Assert.Equal(103, File.ReadAllLines("gameprogress.avarice").Length);
        Assert.DoesNotContain("True", File.ReadAllLines("gameprogress.avarice"));
        Assert.Equal(0, snowflakeManager.totalSnowflakes);
        Run($"call {Options} optionsMenu.Quit");
        Assert.True(Engine.quit);
    }

    [Fact]
    public void LevelSelectShowsBadgesHintFillAndOpenLevels()
    {
        StartWith(10);
        Run("press Space", "call Canvas/Main Menu mainMenu.GoLevelSelect", "wait 0.1");
        // Badge colours on level 3 show an earned time badge at full strength and a missing melee
        // badge dimmed.
        Assert.Equal(Color.green * 0.8f, Get<Image>("Canvas/Level Select/Level 3/Time").color);
        Assert.Equal(Color.red * 0.4f, Get<Image>("Canvas/Level Select/Level 3/Melee").color);
        // At 10 snowflakes, levels up to 9 are open and the next set opens at 15, so the hint
        // reads 5 more.
        Assert.Equal("5 MORE UNTIL NEXT\nLEVEL SET UNLOCKS", Get<Text>("Canvas/Level Select/Hint/Text").text);
        Assert.Equal(Color.white, Get<Text>("Canvas/Level Select/Hint/Text").color);
        Assert.Equal(0.43f, Get<Image>("Canvas/Level Select/Fill").fillAmount);
        Assert.True(Get<Button>("Canvas/Level Select/Level 9").interactable);
        Assert.False(Get<Button>("Canvas/Level Select/Level 10").interactable);
        Run("call Canvas/Level Select levelSelect.HoverLevel 9");
        Assert.Equal("Map 9", Get<Image>("Canvas/Level Select/Map").sprite.name);
        Run("call Canvas/Level Select levelSelect.HoverLevel 10");
        // Hovering a locked level keeps the last open level's map.
        Assert.Equal("Map 9", Get<Image>("Canvas/Level Select/Map").sprite.name);
        Run("press Pause");
        Assert.True(Find("Canvas/Main Menu").activeSelf);
        Assert.False(Find("Canvas/Level Select").activeSelf);
    }

    [Theory]
    [InlineData(6, 0, true, 0.52f)]
    [InlineData(5, 1, false, 0.52f)]
    [InlineData(21, 21, null, 0f)]
    public void TheHintTurnsRedWhenEveryOpenLevelIsCompleteAndHidesWhenAllAreOpen(int complete, int timeAndMelee, bool? red, float fill)
    {
        // Writes 84 lines, four per level for 21 levels: slot 0 is complete for the first complete
        // levels, slots 1 and 2 are time and melee for the first timeAndMelee levels, and slot 3
        // is always false. Example: (5, 1) gives 5 + 2 = 7 snowflakes, so levels 1 to 6 are open
        // but level 6 is unfinished and the hint stays white; (6, 0) finishes every open level and
        // turns it red.
        Start(folder => File.WriteAllLines(Path.Combine(folder, "gameprogress.avarice"), Enumerable.Range(0, 84)
            .Select(i => (i % 4 == 0 ? i / 4 < complete : i % 4 < 3 && i / 4 < timeAndMelee).ToString())));
        Run("press Space", "call Canvas/Main Menu mainMenu.GoLevelSelect", "wait 0.1");
        // With 21 and 21 there are 63 snowflakes, every level is open and the hint is hidden.
        Assert.Equal(red == null, !Find("Canvas/Level Select/Hint").activeSelf);
        if (red != null) Assert.Equal(red.Value ? Color.red : Color.white, Get<Text>("Canvas/Level Select/Hint/Text").color);
        Assert.Equal(fill, Get<Image>("Canvas/Level Select/Fill").fillAmount);
    }

    [Fact]
    public void LoadingALockedLevelLeadsBackToLevelSelect()
    {
        Start();
        // Level 7 is locked at zero snowflakes, so the load must leave the title scene active with
        // level select still showing.
        Run("press Space", "wait 0.5", "call Canvas/Main Menu mainMenu.GoLevelSelect", "wait 0.1", "call Canvas/Level Select levelSelect.LoadLevel 7", "wait 1");
        Assert.Equal(0, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        Assert.True(Find("Canvas/Level Select").activeSelf);
        Assert.False(Find("Canvas/Main Menu").activeSelf);
        Run("call Canvas/Level Select levelSelect.LoadLevel 3", "wait 1");
        Assert.Equal(3, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void UnlocksShowTheCountAndShrinkTheBlockerARowPerUnlock()
    {
        StartWith(42);
        Run("press Space", "call Canvas/Main Menu GameObject.SetActive false", "call Canvas/Unlocks GameObject.SetActive true");
        // 42 of 84 snowflakes gives the 50% shown.
        Assert.Equal("42<size=45>/84 SNOWFLAKES (50%)</size>", Get<Text>("Canvas/Unlocks/Count").text);
        // The blocker and scrollbar are expected as fractions of 19 unlock rows.
        Assert.Equal(1 - 11f / 19, Get<Image>("Canvas/Unlocks/Blocker").fillAmount, 4);
        Assert.Equal(1 - 9 * 1.5f / 19, Get<Scrollbar>("Canvas/Unlocks/Scrollbar").value, 4);
    }

    [Fact]
    public void ProgressIsSavedReadBackAndOpensLevelSets()
    {
        Start();
        StartLevel(1);
        // Saving writes 84 snowflake lines followed by 19 unlock lines, which gives 103.
        Assert.Equal(103, File.ReadAllLines("gameprogress.avarice").Length);
        Assert.True(snowflakeManager.IsLevelUnlocked(3));
        Assert.False(snowflakeManager.IsLevelUnlocked(4));
        for (int i = 0; i < 3; i++) snowflakeManager.FlakeData[i].complete = true;
        snowflakeManager.SaveSnowflakeData();
        // Clearing a flag in memory and then loading again shows that LoadSnowflakeData restores
        // it from the file.
        snowflakeManager.FlakeData[0].complete = false;
        snowflakeManager.LoadSnowflakeData();
        Assert.True(snowflakeManager.FlakeData[0].complete);
        Assert.Equal(3, snowflakeManager.totalSnowflakes);
        Assert.True(snowflakeManager.unlocks[0].unlocked);
        Assert.Equal("True", File.ReadAllLines("gameprogress.avarice")[84]);
        Assert.True(snowflakeManager.IsLevelUnlocked(6));
        Assert.False(snowflakeManager.IsLevelUnlocked(7));
        // With 3 snowflakes, levels 1 to 6 are open and the next set needs 9, so 6 more are
        // needed.
        Assert.Equal(6, snowflakeManager.HowManyTillNextLevel());
    }

    [Theory]
    [InlineData(2, 3, 1)]
    [InlineData(8, 6, 1)]
    [InlineData(9, 9, 6)]
    [InlineData(34, 15, 1)]
    [InlineData(35, 18, 19)]
    [InlineData(54, 99, -1)]
    public void LevelSetsOpenAtTheirCosts(int snowflakes, int lastOpen, int stillNeeded)
    {
        // The cases set out the thresholds: 3 snowflakes open through level 6, 9 through 9, 15
        // through 12 and 35 through 18. At 54, every level counts as open and -1 is returned.
        StartWith(snowflakes);
        Assert.True(snowflakeManager.IsLevelUnlocked(lastOpen));
        Assert.False(snowflakeManager.IsLevelUnlocked(lastOpen + 1));
        Assert.Equal(stillNeeded, snowflakeManager.HowManyTillNextLevel());
    }

    [Fact]
    public void AShortOrGarbledProgressFileLoadsAsPartlyEmpty()
    {
        // The unparsable second line loads as false, and only the two readable true flags count,
        // so the total is 2.
        Start(folder => File.WriteAllLines(Path.Combine(folder, "gameprogress.avarice"), new[] { "True", "yes", "True" }));
        Assert.True(snowflakeManager.FlakeData[0].complete);
        Assert.False(snowflakeManager.FlakeData[0].time);
        Assert.True(snowflakeManager.FlakeData[0].melee);
        Assert.Equal(2, snowflakeManager.totalSnowflakes);
    }

    [Fact]
    public void EachUnlockShowsItsNoticeAndReportsItsAchievementOnceAndDeleteSaveResetsAll()
    {
        Start();
        StartLevel(1);
        // Run returns the text logged during the script, so exactly one line means the achievement
        // was reported once.
        var won = Run("set Player Transform.position 0,0,40", "call Suitman healthMessenger.takeDamage true 0,0,1", "call Dog healthMessenger.takeDamage true 0,0,1",
            "call Melee Suitman healthMessenger.takeDamage true 0,0,1", "wait 0.5");
        Assert.Equal("Steam: achievement 0 unlocked\n", won);
        Assert.Equal("LEVELS UNLOCKED!\n4, 5, 6", Get<Text>(Fader + "/Unlock/Text").text);
        // The unlock notice alpha rises above 1, which holds it fully visible for a while before
        // it fades.
        Assert.True(Get<Image>(Fader + "/Unlock").color.a > 1);
        Assert.True(SteamUserStats.GetAchievement("0", out bool levels) && levels);
        Assert.True(SteamUserStats.GetAchievement("1", out bool wrench) && !wrench);

        // Resetting the stats lets the second win prove that achievement 0 is not reported again
        // when only the wrench unlocks.
        SteamUserStats.ResetAllStats(true);
        Run("wait 5");
        // After the notice and the level's end, the next scene, build index 2, is loaded.
        Assert.Equal(2, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        Run("set Player Transform.position 0,0,40", "call Suitman healthMessenger.takeDamage true 0,0,1", "call Dog healthMessenger.takeDamage true 0,0,1",
            "call Melee Suitman healthMessenger.takeDamage true 0,0,1", "wait 0.5");
        Assert.Equal("NEW WEAPON!\nWRENCH", Get<Text>(Fader + "/Unlock/Text").text);
        Assert.True(SteamUserStats.GetAchievement("1", out wrench) && wrench);
        Assert.True(SteamUserStats.GetAchievement("0", out levels) && !levels);

        snowflakeManager.ResetAll();
        Assert.Equal(0, snowflakeManager.totalSnowflakes);
        Assert.DoesNotContain(snowflakeManager.unlocks, u => u.unlocked);
    }

    [Fact]
    public void MusicFadesTipsLoadsAndWakesThePlayerOnALevelChange()
    {
        Start();
        Run("press Space", "wait 0.5");
        Assert.Equal("Menu Song", Get<AudioSource>(Fader).clip.name);
        // The second load is issued while the first is already fading, and build index 2 below
        // shows the first request wins.
        Run("call Canvas/Level Select levelSelect.LoadLevel 2", "call Canvas/Level Select levelSelect.LoadLevel 3");
        Assert.StartsWith("TIP: ", Get<Text>(Fader + "/Tip").text);
        Run("wait 0.1");
        Assert.True(Get<Image>(Fader + "/Blackness").color.a > 0.4f);
        Run("wait 0.2");
        Assert.Equal(2, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        // The player is held asleep until the fade back in has finished.
        Assert.True(Get<controls>("Player").sleeping);
        Run("wait 0.2");
        Assert.False(Get<controls>("Player").sleeping);
        Assert.Equal(0, Get<Image>(Fader + "/Blackness").color.a);
        var song = Get<AudioSource>(Fader).clip;
        Assert.NotEqual("Menu Song", song.name);
        // Once the current track has run its length, a different clip must be playing.
        Run($"wait {song.length}");
        Assert.NotEqual(song, Get<AudioSource>(Fader).clip);
        Assert.True(Get<AudioSource>(Fader).isPlaying);

        // A notice stays fully shown for about 4 seconds and is gone by 4.3.
        Run("call _LEVEL FADER AND MUSIC PLAYER_(Clone) musicPlayer.ShowUnlock TEST", "wait 3.9");
        Assert.True(Get<Image>(Fader + "/Unlock").color.a >= 1);
        Run("wait 0.4");
        Assert.Equal(0, Get<Image>(Fader + "/Unlock").color.a);
    }

    [Fact]
    public void CreditsHoldThenScrollAndFadeToTheTitle()
    {
        StartWith(54);
        // FadeOut with 22 loads the credits scene.
        Run("press Space", "wait 0.5", "call _LEVEL FADER AND MUSIC PLAYER_(Clone) musicPlayer.FadeOut 22", "wait 0.5");
        Assert.Equal(22, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        var roll = Find("Credits").transform;
        Run("wait 1.5");
        // The roll holds still for the first couple of seconds, then moves between 40 and 80 units
        // within the next second.
        Assert.Equal(0, roll.position.y);
        Run("wait 1");
        Assert.InRange(roll.position.y, 40, 80);
        Run("wait 60");
        // When the roll ends, the game fades back to the title scene.
        Assert.Equal(0, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        // Paused, it holds and scrolls all the same.
        Run("call _LEVEL FADER AND MUSIC PLAYER_(Clone) musicPlayer.FadeOut 22", "wait 0.5", "press Pause", "wait 3");
        Assert.True(Find("Credits").transform.position.y > 0);
    }
}
