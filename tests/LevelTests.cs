/*
 * Plays whole levels through the GameTest harness and checks what the player sees and what the
 * game saves. Each test starts the game with Start or StartWith and enters a level with
 * StartLevel. It then steers play with Run script lines such as press, hold, wait, set and call,
 * and reads objects back by hierarchy path with Find and Get. Find throws when nothing is at a
 * path, so Assert.Throws around Find is how a test checks that an enemy or the player is gone. A
 * test that calls Start again begins a fresh run inside the same method.
 */
using System.IO;
using System.Linq;
using Pathfinding;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using Xunit;

public class LevelTests : GameTest
{
    /// <summary>
    /// Tests enable this collider directly, so a swing lands without any attack input.
    /// </summary>
    const string Held = "Player/Camera Holder/Main Camera/Gun Camera/Held Weapon";
    const string LevelOptions = "_Meta/Canvas/Pause Menu/Options";

    /// <summary>
    /// Picks the pooled corpse text by its clone suffix, so n counts from 1. A clone can be reused,
    /// as the hit test shows when #1 changes from the stun text to the kill count.
    /// </summary>
    static string CorpseText(int n) => Find($"Pool Master/Pool_CorpseText/Corpse Text(Clone)#{n}").GetComponent<TextMeshPro>().text;

    [Fact]
    public void SavedOptionsReachTheLevelAtItsStartAndPauseInsideTheOptionsSavesAndResumes()
    {
        // The lines are read by position: index 10 is the field of view the level shows as 75, and
        // index 12 is the music volume that the in-level save below rewrites.
        Start(folder => File.WriteAllLines(System.IO.Path.Combine(folder, "settings.avarice"),
            new[] { "False", "40", "40", "False", "False", "True", "True", "False", "True", "True", "75", "100", "40", "100", "False", "0", "0" }));
        StartLevel(1);
        Assert.Equal(75, Get<Camera>("Player/Camera Holder/Main Camera").fieldOfView);
        Assert.False(Find("_Meta/Canvas/Crosshair").activeSelf);
        Assert.False(Get<PostProcessingBehaviour>("Player/Camera Holder/Main Camera/Gun Camera").enabled);
        Assert.Equal(0.16f, Get<controls>("Player").sensitivityX);
        // The short wait lets the pause menu open; time stays frozen at a scale of 0 while it is
        // open.
        Run("press Pause", "wait 0.1");
        Assert.Equal(0, Time.timeScale);
        // Moving the FOV slider in the level's options applies at once, so the camera reads 100
        // before anything is saved.
        Run("call _Meta menuScript.GoOptions", $"call {LevelOptions} optionsMenu.GoGraphics", $"set {LevelOptions}/Graphics/FOV Slider.value 100");
        Assert.Equal(100, Get<Camera>("Player/Camera Holder/Main Camera").fieldOfView);
        // Pressing Pause while still in the sound options both writes the settings and resumes
        // play.
        Run($"call {LevelOptions} optionsMenu.Back", $"call {LevelOptions} optionsMenu.GoSound", $"set {LevelOptions}/Sound/Music Slider.value 10", "press Pause");
        Assert.Equal("10", File.ReadAllLines("settings.avarice")[12]);
        Assert.False(Find("_Meta/Canvas/Pause Menu").activeSelf);
        Assert.Equal(1, Time.timeScale);
        // GetFloat returns true only for a value the game has set on the mixer, so a true result
        // shows that the effects volume was written on resume.
        Assert.True(Get<menuScript>("_Meta").myMixer.GetFloat("Sound Effects Volume", out float sfx) && sfx > -1);
        // A later pause opens on the main pause screen, not on the options page it was closed
        // from.
        Run("press Pause");
        Assert.True(Find("_Meta/Canvas/Pause Menu/Main Pause Screen").activeSelf);
        Assert.False(Find(LevelOptions).activeSelf);
    }

    [Fact]
    public void BackToMenuLoadsTheTitle()
    {
        Start();
        StartLevel(1);
        Run("press Pause", "call _Meta menuScript.BackToMenu", "wait 0.5");
        // Scene 0 is the title; level n loads as scene n, as the elevator test shows.
        Assert.Equal(0, Scene);
        Assert.True(Find("Canvas/Main Menu").activeSelf);
    }

    [Fact]
    public void GameOverShowsTheKillsAndOneRestartPressOrAHeldRestartReloads()
    {
        Start();
        StartLevel(1);
        Kill("Dog");
        // The one-second wait makes the clock in the popup read like 01.10. The regex needs a time
        // of the form 0d.dd and counts 1 kill out of the level's 3 enemies.
        Run("wait 1", "call Player healthMessenger.takeDamage true 0,0,-1", "wait 0.1");
        Assert.True(Find("_Meta/Canvas/Game Over Popup").activeSelf);
        Assert.Matches(@"^<color=#FFFFFF>1</color>/<color=#FFFFFF>3</color><b> ENEMIES SLEIGHN IN </b><color=#FFFFFF>0\d\.\d\d</color>$", Get<Text>("_Meta/Canvas/Game Over Popup/Kills").text);
        // After game over a single press of Restart reloads the level, bringing the Dog back.
        Run("press Restart", "wait 0.5");
        Assert.True(Find("Dog").activeSelf);
        Assert.False(Find("_Meta/Canvas/Game Over Popup").activeSelf);

        Kill("Dog");
        // With the player alive, a 0.9-second hold does not reload, so the Dog is still gone; it
        // only returns after the further 0.2-second hold.
        Run("hold Restart 0.9");
        Assert.Throws<System.Exception>(() => Find("Dog"));
        Run("hold Restart 0.2", "wait 0.5");
        Assert.True(Find("Dog").activeSelf);
    }

    [Fact]
    public void VictoryMakesThePlayerSafeOpensTheExitsAndSavesTheBadges()
    {
        Start();
        StartLevel(1);
        Kill("Suitman"); Kill("Dog"); Kill("Melee Suitman");
        // Clearing the level gives the player god mode, so nothing can kill it on the victory
        // screens.
        Assert.True(Get<health>("Player").god);
        Assert.True(Find("_Meta/Canvas/Level Complete").activeSelf);
        Assert.True(Find("Exit Elevator/Doorway").activeSelf);
        Assert.Equal("elevator open", Get<Animation>("Exit Elevator").lastPlayed);
        // The first four lines are level one's badges in the order complete, time, melee-only and
        // guns-only, the same fields as FlakeData[0] below. Kill uses no weapon, so this quick run
        // earns all four.
        Assert.Equal(new[] { "True", "True", "True", "True", "False" }, File.ReadAllLines("gameprogress.avarice").Take(5));
        Run("wait 5");
        // The orange tag marks a time under par; the theory below ties it to the time badge.
        Assert.StartsWith("TIME:  <color=#E59300FF>", Get<Text>("_Meta/Canvas/Level Complete/Time/Text").text);
        Assert.Equal("Snowflake", Get<Image>("_Meta/Canvas/Level Complete/Guns/Snowflake").sprite.name);
        Run("press Pause");
        // Multiplying by 0.9 scales alpha too, giving (0.9, 0.9, 0.9, 0.9). Earned badges show in
        // this tint and unearned ones at 0.5.
        Assert.Equal(Color.white * 0.9f, Get<Image>("_Meta/Canvas/Pause Menu/Stats/GUNS ONLY/Snowflake").color);
    }

    [Theory]
    [InlineData("cheat", false, false, false, false)]
    [InlineData("slow", true, false, true, true)]
    [InlineData("bullet", true, true, false, true)]
    [InlineData("melee", true, true, true, false)]
    public void VictoryAwardsOnlyTheBadgesThatWereEarned(string how, bool complete, bool time, bool melee, bool guns)
    {
        Start();
        // Changing the game speed before the level voids every badge, even completion.
        if (how == "cheat") ChangeOption("Game", "Game Speed Dropdown.value", "1");
        StartLevel(1);
        // Thirty-one seconds is past the 30.00 par that the pause screen shows, so only the time
        // badge is lost.
        if (how == "slow") Run("wait 31");
        // A player bullet at 0,1,30 kills the Suitman, which costs the melee-only badge; the melee
        // row's swing at z 28.8 costs guns-only.
        if (how == "bullet") Run("call Pool Master/Pool_PlayerBullets objectPooler.Spawn 0,1,30");
        if (how == "melee") Run("set Player health.god true", "set Player Transform.position 0,0,28.8", $"set {Held} BoxCollider.enabled true", "wait 0.1");
        // Only enemies still in the scene are killed, because the bullet or swing may already have
        // removed one.
        foreach (var enemy in new[] { "Suitman", "Dog", "Melee Suitman" }) if (Engine.Roots.Any(r => r && r.name == enemy)) Kill(enemy);
        Run("wait 5");
        var level = snowflakeManager.FlakeData[0];
        Assert.Equal(new[] { complete, time, melee, guns }, new[] { level.complete, level.time, level.melee, level.guns });
        Assert.Equal(time, Get<Text>("_Meta/Canvas/Level Complete/Time/Text").text.Contains("#E59300FF"));
        Assert.Equal(time, Get<Animation>("_Meta/Canvas/Level Complete/Time/Snowflake").lastPlayed != null);
    }

    [Fact]
    public void ThePauseScreenShowsTheBadgesEarnedAndTheParTimeAndTheCrosshairTakesItsSize()
    {
        // With a snowflake count of 2, the pause screen shows level one's time badge as earned
        // (0.9) and its melee badge as not earned (0.5).
        StartWith(2);
        StartLevel(1);
        Run("press Pause");
        Assert.Equal(Color.white * 0.9f, Get<Text>("_Meta/Canvas/Pause Menu/Stats/TIME/Text").color);
        Assert.Equal(Color.white * 0.5f, Get<Text>("_Meta/Canvas/Pause Menu/Stats/MELEE ONLY/Text").color);
        Assert.Equal("TIME:  30.00", Get<Text>("_Meta/Canvas/Pause Menu/Stats/TIME/Text").text);
        // Traced through the asserts: the vertical arms sit 6 from the centre at 3 by 12, and the
        // horizontal arms sit 5 from it with the size swapped to 12 by 3.
        Run("call _Meta menuScript.SetCrosshairSize 5 6 3 12");
        var down = (RectTransform)Find("_Meta/Canvas/Crosshair/Down").transform;
        var right = (RectTransform)Find("_Meta/Canvas/Crosshair/Right").transform;
        Assert.Equal(new Vector3(0, -6), (Vector3)down.anchoredPosition);
        Assert.Equal(new Vector3(3, 12), (Vector3)down.sizeDelta);
        Assert.Equal(new Vector3(5, 0), (Vector3)right.anchoredPosition);
        Assert.Equal(new Vector3(12, 3), (Vector3)right.sizeDelta);
    }

    [Fact]
    public void TheHudShowsHealthAndSpreadAndTheTrailingBarFollowsDownLate()
    {
        Start();
        StartLevel(1);
        // At 100 of 100 health both bars are full at 344 wide; a spread of 2 puts the top arm at y
        // 100 and the left arm at x -100.
        Run("set _Meta/HUD hudManager.maxHealth 100", "set _Meta/HUD hudManager.currentHealth 100", "set _Meta/HUD hudManager.currentSpread 2", "wait 0.2");
        var bar = (RectTransform)Find("_Meta/HUD/Health Bar Filling").transform;
        var trail = (RectTransform)Find("_Meta/HUD/Health Trail").transform;
        Assert.Equal(344, bar.sizeDelta.x);
        Assert.Equal(344, trail.sizeDelta.x);
        Assert.Equal("100<size=30> / 100</size>", Get<Text>("_Meta/HUD/Health Text").text);
        Assert.Equal(100, ((RectTransform)Find("_Meta/HUD/Top CH").transform).anchoredPosition.y);
        Assert.Equal(-100, ((RectTransform)Find("_Meta/HUD/Left CH").transform).anchoredPosition.x);
        Run("set _Meta/HUD hudManager.currentHealth 50", "wait 0.25");
        // Half health halves the bar at once, 344 × 50 / 100 = 172, while the trail stays full
        // until it catches up about a second later.
        Assert.Equal(172, bar.sizeDelta.x);
        Assert.Equal(344, trail.sizeDelta.x);
        Run("wait 1");
        Assert.InRange(trail.sizeDelta.x, 168, 172);
        Run("set _Meta/HUD hudManager.currentHealth 90", "wait 0.2");
        // Going up, the trail does not lag; it matches the bar within 0.2 seconds.
        Assert.Equal(bar.sizeDelta.x, trail.sizeDelta.x);
    }

    [Fact]
    public void AnIdleEnemyNoticesAPlayerInRangeInFrontAndFromBehindOnlyAFastOne()
    {
        Start();
        StartLevel(1);
        // God mode keeps the player alive. At z 15.4 the Suitman ignores it for a full second,
        // while at z 16 it is alerted within half a second, shows its alert text and plays Hey.
        Run("set Player health.god true", "set Player Transform.position 0,0,15.4", "wait 1");
        Assert.False(Get<coreAI>("Suitman").alerted);
        Run("set Player Transform.position 0,0,16", "wait 0.5");
        Assert.True(Get<coreAI>("Suitman").alerted);
        Assert.True(Find("Suitman/Alert Text").activeSelf);
        Assert.Equal("Hey", Get<AudioSource>("Suitman").lastOneShot.name);

        Start();
        StartLevel(1);
        Kill("Suitman"); Kill("Dog");
        // Standing still at 4,0,38 for a second leaves the Melee Suitman idle; only moving at 12
        // units a second alerts it.
        Run("set Player health.god true", "set Player Transform.position 4,0,38", "wait 1");
        Assert.False(Get<coreAI>("Melee Suitman").alerted);
        Run("set Player Rigidbody.velocity 0,0,12", "wait 0.7");
        Assert.True(Get<coreAI>("Melee Suitman").alerted);
    }

    [Fact]
    public void AGunnerTurnsAndFiresWhileItHasAmmo()
    {
        Start();
        StartLevel(1);
        Kill("Dog"); Kill("Melee Suitman");
        Run("set Player Transform.position 6,0,20", "wait 2");
        Assert.Throws<System.Exception>(() => Find("Player"));
        // (6,0,-10) points from (0,0,30) to where the player stood at (6,0,20), and the Suitman
        // must face within 20 degrees of it.
        Assert.True(Vector3.Angle(Find("Suitman").transform.forward, new Vector3(6, 0, -10)) < 20);

        Start();
        StartLevel(1);
        Kill("Dog"); Kill("Melee Suitman");
        Run("set Player health.god true", "set Player Transform.position 0,0,20", "wait 4");
        // After four seconds exactly one muzzle flash is playing; once it is stopped it stays off,
        // so no further shot was fired.
        var flash = Find("Suitman/Flashes").GetComponentsInChildren<ParticleSystem>().Single(p => p.isPlaying);
        flash.Stop();
        Run("wait 3");
        Assert.False(flash.isPlaying);
    }

    [Fact]
    public void AMeleeEnemyChasesStraightOrAlongThePathAndSwingsWhenClose()
    {
        Start();
        StartLevel(1);
        Kill("Suitman"); Kill("Dog");
        // The Melee Suitman chases this player straight, so it has no path, and it swings and
        // kills.
        Run("set Player Transform.position 4,0,22", "wait 3");
        Assert.Null(Get<Seeker>("Melee Suitman").GetCurrentPath());
        Assert.True(Get<Animator>("Melee Suitman").GetBool("attacking"));
        Assert.Throws<System.Exception>(() => Find("Player"));

        Start();
        StartLevel(1);
        Kill("Suitman"); Kill("Melee Suitman");
        // Once alerted, the Dog follows a Seeker path to the player's new spot at 8,0,7 and ends
        // within 15 units of it.
        Run("set Player health.god true", "set Player Transform.position -4,0,16", "wait 0.6", "set Player Transform.position 8,0,7", "wait 3");
        Assert.NotNull(Get<Seeker>("Dog").GetCurrentPath());
        Assert.True((Find("Dog").transform.position - new Vector3(8, 0, 7)).magnitude < 15);
    }

    [Fact]
    public void EnemiesPatrolWanderFromWallsFreezeWhenStunnedLoseThePlayerAndDieFarOut()
    {
        Start();
        StartLevel(1);
        Get<coreAI>("Melee Suitman").pathPoints = new[] { new Vector3(4, 0, 26), new Vector3(4, 0, 30) };
        var dog = Get<coreAI>("Dog");
        dog.wander = true;
        Run("set Dog Transform.position 10.6,0,30", "wait 0.1");
        // Facing +x near x 10.6, the wandering Dog must turn away from the wall, so its x velocity
        // ends up negative while the Walk footsteps play.
        Find("Dog").transform.rotation = Quaternion.LookRotation(Vector3.right);
        Run("wait 0.3");
        Assert.True(Get<Rigidbody>("Dog").velocity.x < 0);
        Assert.Equal("Walk", Get<AudioSource>("Dog/Footsteps").clip.name);
        Run("wait 1");
        Assert.True(Find("Melee Suitman").transform.position.z < 29.5f);

        Run("call Suitman healthMessenger.takeDamage false 0,0,1");
        // A hit with false as its first argument stuns the Suitman. While stunned it keeps this
        // rotation and zero velocity, even with the player close.
        var frozen = Find("Suitman").transform.rotation;
        Run("set Player Transform.position 3,0,20", "wait 0.3");
        Assert.True(Get<coreAI>("Suitman").stunTime > 0);
        Assert.Equal(frozen, Find("Suitman").transform.rotation);
        Assert.Equal(Vector3.zero, Get<Rigidbody>("Suitman").velocity);

        // A gunner stunned while it winds up a shot still goes after the player it then loses.
        Start();
        StartLevel(1);
        Kill("Dog"); Kill("Melee Suitman");
        Run("set Player health.god true", "set Player Transform.position 0,0,20");
        // Steps frame by frame, up to 300 frames or about five seconds, until a muzzle flash
        // plays, which marks the first shot.
        for (int i = 0; i < 300 && !Find("Suitman/Flashes").GetComponentsInChildren<ParticleSystem>().Any(p => p.isPlaying); i++) Run("wait 0.0167");
        // 1.1 s after its first wind-up began, it is winding up another shot, with either gun.
        Run("wait 0.77", "call Suitman coreAI.stun 0,0,1", "set Player Transform.position -14,0,30", "wait 3");
        // An x below -1 shows that the Suitman moved toward where the player went after the stun.
        Assert.True(Find("Suitman").transform.position.x < -1);

        Start();
        StartLevel(1);
        Kill("Suitman"); Kill("Dog");
        // The player is seen and then jumps far to each side in turn. Five seconds later the Melee
        // Suitman has lost it and is wandering again.
        Run("set Player health.god true", "set Player Transform.position 4,0,20", "wait 0.5", "set Player Transform.position -14,0,30", "wait 1", "set Player Transform.position 14,0,30", "wait 5");
        Assert.True(Get<coreAI>("Melee Suitman").wander);
        Assert.False(Get<coreAI>("Melee Suitman").alerted);

        Start();
        StartLevel(1);
        // A Suitman moved 600 units out dies and leaves the scene.
        Run("set Player health.god true", "set Player Transform.position 0,0,17", "wait 0.5", "set Suitman Transform.position 600,0,0", "wait 0.1");
        Assert.Throws<System.Exception>(() => Find("Suitman"));
    }

    [Theory]
    [InlineData(0, 0, new[] { 0, 2 }, new[] { 1, 3 })]
    [InlineData(70, 0, new[] { 0, 2, 4, 5 }, new[] { 1, 3, 6, 7 })]
    [InlineData(0, 1, new[] { 1, 3 }, new[] { 1, 3 })]
    [InlineData(0, 2, new[] { 0, 2 }, new[] { 0, 2 })]
    [InlineData(0, 4, new[] { 1, 3 }, new[] { 0, 2 })]
    public void EnemyAndSpawnedWeaponsFollowProgressAndTheWeaponCheat(int snowflakes, int cheat, int[] gunner, int[] melee)
    {
        // Rows: no snowflakes give gunners weapon 0 or 2 and melee enemies 1 or 3, and 70
        // snowflakes add 4, 5 and 6, 7. Cheat 1 gives everyone 1 or 3, cheat 2 gives 0 or 2, and
        // cheat 4 swaps the two sets.
        StartWith(snowflakes);
        ChangeOption("Game", "Weapon Mode Dropdown.value", cheat.ToString());
        StartLevel(1);
        Assert.Contains(Get<coreAI>("Suitman").weapon, gunner);
        Assert.Contains(Get<coreAI>("Melee Suitman").weapon, melee);
        Assert.True(Find("Suitman/Weapons").transform.GetChild(Get<coreAI>("Suitman").weapon).gameObject.activeSelf);
        var spawned = Find("Pool Master").GetComponentsInChildren<grabbableWeapon>().Select(w => w.weaponID).ToList();
        // Two pickups are spawned, each from the allowed weapons, and the Melee Spawn marker is
        // gone afterwards.
        Assert.Equal(2, spawned.Count);
        Assert.All(spawned, id => Assert.Contains(id, gunner.Concat(melee)));
        Assert.Throws<System.Exception>(() => Find("Melee Spawn"));
    }

    [Fact]
    public void HitsStunOrKillEnemiesLeavingRagdollsTextsAndWeaponsAndGodModeIgnoresThem()
    {
        Start();
        StartLevel(1);
        // A non-lethal hit shows DECK THE HALLS and stuns the Suitman.
        Run("call Suitman healthMessenger.takeDamage false 0,0,1");
        Assert.Equal("DECK THE HALLS", CorpseText(1));
        Assert.True(Get<coreAI>("Suitman").stunTime > 0);
        var gun = Get<coreAI>("Suitman").weapon;
        Kill("Suitman");
        var body = Find("Pool Master/Pool_DeadSuitmen/Dead Suitman(Clone)#1");
        Assert.True(body.activeSelf);
        Assert.InRange(body.transform.Find("Hips").position.y, 0.5f, 1.5f);
        // The ragdoll's hips sit between 0.5 and 1.5 high, and its root body moves at 80 to 90
        // units a second.
        Assert.InRange(body.GetComponent<ragdoll>().rootBody.velocity.magnitude, 80, 90);
        // The same pooled text now carries the kill count, with two enemies left.
        Assert.Equal("2 LEFT", CorpseText(1));
        // Pool Master child 8 + gun holds the pickups of that weapon. The last one is the
        // Suitman's drop: it has 4 shots for weapon 0 and 2 otherwise, and its damage trigger is
        // off.
        var dropped = Find("Pool Master").transform.GetChild(8 + gun).GetComponentsInChildren<grabbableWeapon>().Last();
        Assert.Equal(gun == 0 ? 4 : 2, dropped.ammo);
        Assert.False(dropped.GetComponent<damageOnTriggerEnter>().active);
        Kill("Dog");
        Assert.True(Find("Pool Master/Pool_DeadDoggies/Dead Dog(Clone)#1").activeSelf);
        Kill("Melee Suitman");
        Assert.Equal("ENEMIES SLEIGHN", CorpseText(3));
        Assert.True(Find("_Meta/Canvas/Level Complete").activeSelf);

        Start();
        StartLevel(1);
        // God mode ignores the hit. Without god mode the player dies, and its camera leaves the
        // Player as a loose head on layer 13 with a 0.25 sphere, some velocity and a
        // post-processing profile.
        Run("set Player health.god true", "call Player healthMessenger.takeDamage true 0,0,1", "wait 0.1");
        Assert.True(Find("Player").activeSelf);
        Run("set Player health.god false", "call Player healthMessenger.takeDamage true 0,0,1", "wait 0.1");
        var head = Find("Main Camera");
        Assert.Equal(13, head.layer);
        Assert.Equal(0.25f, head.GetComponent<SphereCollider>().radius);
        Assert.True(head.GetComponent<Rigidbody>().velocity.magnitude > 0);
        Assert.NotNull(head.GetComponent<PostProcessingBehaviour>().profile);
        Assert.False(Get<damageOnTriggerEnter>("Main Camera/Gun Camera/Held Weapon").enabled);
        Assert.True(Find("_Meta/Canvas/Game Over Popup").activeSelf);
    }

    [Fact]
    public void BulletsKillThePlayerSparkOnWallsAndBreakGlassAndDoorsAndPushBodies()
    {
        Start();
        StartLevel(1);
        var piece = Get<Rigidbody>("Door/Broken Forward/Piece");
        var spark = Find("Pool Master/Pool_Sparks/Sparks(Clone)#1");
        // With the Melee Suitman's weapon collider on, the first backward bullet hits it and
        // leaves no spark.
        Find("Melee Suitman/Weapons").GetComponentsInChildren<BoxCollider>().Single().enabled = true;
        poolMaster.enemyBullets.Spawn(new Vector3(3.6f, 1.2f, 35)).GetComponent<Rigidbody>().velocity = Vector3.back * 100;
        Run("wait 0.2");
        Assert.False(spark.activeSelf);
        // Between them, these three forward bullets must make a spark, shatter the glass and break
        // the door.
        foreach (var from in new[] { new Vector3(0, 1, 45), new Vector3(-8, 1, 4), new Vector3(8.5f, 1, 4) })
            poolMaster.enemyBullets.Spawn(from).GetComponent<Rigidbody>().velocity = Vector3.forward * 100;
        Run("wait 0.2");
        Assert.True(spark.activeSelf);
        Assert.Equal(5000, Get<ParticleSystem>("Decal Pools/Bullet Decals").particles.Length);
        Assert.True(Find("Glass/Shards Forward").activeSelf);
        Assert.True(Find("Door/Broken Forward").activeSelf);
        // Pushed sideways, the broken door only turns, staying at 8,0,8, while its loose piece
        // leaves its parent and flies forward.
        Run("set Door Rigidbody.velocity 50,0,0", "wait 0.2");
        Assert.Equal(new Vector3(8, 0, 8), Find("Door").transform.position);
        Assert.NotEqual(Quaternion.identity, Find("Door").transform.rotation);
        Assert.Null(piece.transform.parent);
        Assert.True(piece.velocity.z > 0);
        poolMaster.enemyBullets.Spawn(new Vector3(0, 1, 0)).GetComponent<Rigidbody>().velocity = Vector3.back * 100;
        Run("wait 0.2");
        Assert.Throws<System.Exception>(() => Find("Player"));
        Assert.True(Find("Pool Master/Pool_Blood/Blood(Clone)#1").activeSelf);
    }

    [Fact]
    public void PlayerBulletsHitAnEnemyTheySpawnInOrFlyPastClosely()
    {
        Start();
        StartLevel(1);
        // A bullet spawned inside the Suitman kills it within 0.02 seconds and clears the
        // melee-only flag.
        Run("call Pool Master/Pool_PlayerBullets objectPooler.Spawn 0,1,30", "wait 0.02");
        Assert.Throws<System.Exception>(() => Find("Suitman"));
        Assert.False(Get<menuScript>("_Meta").meleeOnly);
        // Bullet #2 is sent forward from -4.6,0.5,20, and flying close past the Dog is enough to
        // kill it.
        Run("call Pool Master/Pool_PlayerBullets objectPooler.Spawn -4.6,0.5,20", "set Pool Master/Pool_PlayerBullets/Player Bullet(Clone)#2 Rigidbody.velocity 0,0,100", "wait 0.3");
        Assert.Throws<System.Exception>(() => Find("Dog"));
        // One that already flies when it is enabled, with a target in reach of that first check.
        Run("set Pool Master/Pool_PlayerBullets/Player Bullet(Clone)#3 Rigidbody.velocity 0,0,100", "call Pool Master/Pool_PlayerBullets objectPooler.Spawn 4,1,27.5", "wait 0.3");
        Assert.Throws<System.Exception>(() => Find("Melee Suitman"));
    }

    [Fact]
    public void TheHeldWeaponKillsAndBouncesAThrownOneStunsAndSpringsBackAndADiveStunsOncePerWindow()
    {
        Start();
        StartLevel(1);
        // The swing kills the Suitman and knocks the held weapon back below z 0.8. Within a second
        // it returns to 0.8 to three decimals, and the kill clears the guns-only flag.
        Run("set Player health.god true", "set Player Transform.position 0,0,28.8", $"set {Held} BoxCollider.enabled true", "wait 0.05");
        Assert.Throws<System.Exception>(() => Find("Suitman"));
        Assert.True(Find("Pool Master/Pool_Blood/Blood(Clone)#1").activeSelf);
        Assert.True(Find(Held).transform.localPosition.z < 0.8f);
        Run("wait 1");
        Assert.Equal(0.8f, Find(Held).transform.localPosition.z, 3);
        Assert.False(Get<menuScript>("_Meta").gunsOnly);
        // The pickup at x 2 is knocked forward, faster than 1 unit a second, when the player moves
        // into it.
        var pickup = Find("Pool Master").GetComponentsInChildren<grabbableWeapon>().First(w => w.transform.position.x == 2).GetComponent<Rigidbody>();
        Run("set Player Transform.position 1.8,-1.3,0.9", "wait 0.05");
        Assert.True(pickup.velocity.z > 1);

        Start();
        StartLevel(1);
        // A bat from weapon pool 1 thrown at 8 units a second stuns the Suitman and bounces back
        // and up.
        var bat = poolMaster.weapons[1].Spawn(new Vector3(-4, 1, 27)).GetComponent<Rigidbody>();
        bat.velocity = Vector3.forward * 8;
        Run("set Player health.god true", "wait 0.3");
        Assert.Equal("DECK THE HALLS", CorpseText(1));
        Assert.True(bat.velocity.z < 0 && bat.velocity.y > 0);

        Start();
        StartLevel(1);
        Kill("Suitman"); Kill("Melee Suitman");
        // The dive stuns the Dog with JOY TO THE FLOOR, which is the third text because two kills
        // came first.
        Run("set Player health.god true", "set Player controls.diving true", "set Player Transform.position -4,0,28.5", "wait 0.05");
        Assert.Equal("JOY TO THE FLOOR", CorpseText(3));
        var dog = Get<coreAI>("Dog");
        // Counts a stun on each 1/60-second step where stunTime rose more than 0.01 above the step
        // before, so a timer that only runs down counts nothing. Run sits inside the condition, so
        // each step waits one frame before comparing.
        int Stuns(float seconds)
        {
            int count = 0;
            for (float last = dog.stunTime, t = 0; t < seconds; t += 1f / 60, last = dog.stunTime)
                if (Run("wait 0.0167") != null && dog.stunTime > last + 0.01f) count++;
            return count;
        }
        // Staying in the dive stuns the Dog at most once per window, which gives 1 to 5 stuns in
        // three seconds. With bleed off, no stuns come in two seconds.
        Assert.InRange(Stuns(3), 1, 5);
        Find("Dog").GetComponent<healthMessenger>().bleed = false;
        Assert.Equal(0, Stuns(2));
    }

    [Theory]
    [InlineData(5, "Broken Forward")]
    [InlineData(-5, "Broken Back")]
    public void ADoorBreaksToTheSideItWasHitFromOnlyByADivingPlayerAndCreaksWhenSwung(float speed, string side)
    {
        Start();
        StartLevel(1);
        // Swinging the door makes it creak, and walking into it leaves it intact.
        Run("set Door Rigidbody.angularVelocity 0,3,0", "wait 0.1");
        Assert.True(Get<AudioSource>("Door").isPlaying);
        Run("set Door Rigidbody.angularVelocity 0,0,0", "set Player Transform.position 8,0,7.6", "wait 0.1");
        Assert.True(Find("Door/Intact").activeSelf);
        // Only a diving player at 5 units a second breaks the door, toward the side it was hit
        // from: +z gives Broken Forward and -z gives Broken Back. The creak is then disabled.
        Run("set Player Transform.position 8,0,5", "wait 0.1", "set Player controls.diving true", $"set Player Rigidbody.velocity 0,0,{speed}", "set Player Transform.position 8,0,7.6", "wait 0.05");
        Assert.False(Find("Door/Intact").activeSelf);
        Assert.True(Find("Door/" + side).activeSelf);
        Assert.False(Get<doorSound>("Door").enabled);
    }

    [Fact]
    public void ElevatorsShowTheFloorAndTheOpenExitTakesThePlayerToTheNextLevel()
    {
        Start();
        StartLevel(1);
        Assert.Equal("1", Find("Spawn Elevator").GetComponentsInChildren<TextMesh>()[1].text);
        Assert.Equal("elevator open", Get<Animation>("Spawn Elevator").lastPlayed);
        // Walking into the exit while enemies are alive keeps the game at scene 1.
        Run("set Player Transform.position 0,0,40", "wait 0.5");
        Assert.Equal(1, Scene);
        Kill("Suitman"); Kill("Dog"); Kill("Melee Suitman");
        Run("wait 0.1");
        // Once the last enemy dies, the exit closes with the player inside, and 1.5 seconds later
        // scene 2 loads with floor 2 shown.
        Assert.Equal("elevator close", Get<Animation>("Exit Elevator").lastPlayed);
        Assert.False(Find("Exit Elevator/Doorway").activeSelf);
        Run("wait 1.5");
        Assert.Equal(2, Scene);
        Assert.Equal("2", Get<TextMesh>("Exit Elevator/Floor Number").text);

        StartWith(54);
        // Leaving level 21 loads scene 22, which shows the credits.
        StartLevel(21);
        Run("set Player Transform.position 0,0,40");
        Kill("Suitman"); Kill("Dog"); Kill("Melee Suitman");
        Run("wait 1.5");
        Assert.Equal(22, Scene);
        Assert.True(Find("Credits").activeSelf);
    }
}
