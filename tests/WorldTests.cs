/*
 * Drives a running game through the GameTest helpers and checks world behaviour in level 1: object
 * pools and their per-frame spawn caps, particle decals, weapon spawn points, reliable triggers,
 * light switching, pooled effect lifetimes, bone following, mesh merging, end-of-level screens,
 * mirror mode and game speed. Each test starts the game and loads level 1. It then scripts the
 * level with Run commands such as set, call, press and wait, and reads scene objects back by path.
 * Steps must stay in their written order, because each wait advances frames and later assertions
 * depend on what earlier spawns left in the pools. Where Start is called a second time, the checks
 * after it apply to the level started afterwards.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WorldTests : GameTest
{
    [Fact]
    public void PoolsReuseInRingOrderHideTheOldestOnOverflowAndCapSpawnsPerFrame()
    {
        Start();
        StartLevel(1);
        var holes = poolMaster.bulletHoles;
        // Three spawns take the pool's children in sibling order, which the next line checks
        // against child indices 0 to 2.
        var first = Enumerable.Range(0, 3).Select(i => holes.Spawn(Vector3.up * i)).ToList();
        Assert.Equal(Enumerable.Range(0, 3).Select(i => holes.transform.GetChild(i).gameObject), first);
        // The fourth spawn is run as a command so its output can be compared: it reports an
        // overflow for this pool of three and names the object it spawned.
        Assert.Equal("OVERFLOW! (Pool_BulletHoles)\nBullet Hole(Clone)\n", Run("call Pool Master/Pool_BulletHoles objectPooler.Spawn 0,0,0"));
        // After the overflow the oldest object, first[0], is hidden, and the next Spawn hands that
        // same object back.
        Assert.False(first[0].activeSelf);
        Assert.Equal(first[0], holes.Spawn(Vector3.zero));
        // A pool of one hands its object back shown each time.
        var one = new GameObject("Pool_One");
        // The object stays inactive while the pooler is added, so poolSize and pooledObj are set
        // before the component first wakes on activation.
        one.SetActive(false);
        var pool = one.AddComponent<objectPooler>();
        pool.poolSize = 1;
        pool.pooledObj = holes.pooledObj;
        one.SetActive(true);
        // With a single slot, every Spawn returns the same object, and it comes back active each
        // time rather than hidden by the overflow.
        Assert.True(pool.Spawn(Vector3.zero).activeSelf);
        Assert.True(pool.Spawn(Vector3.zero).activeSelf);
        // A second pool master that wakes goes, and the pools stay the first one's.
        Object.Instantiate(Find("Pool Master"));
        Run("wait 0.02");
        Assert.Same(holes, poolMaster.bulletHoles);

        // Sparks allow four spawns in one frame: the fifth returns null, and after a 0.02 wait the
        // count starts over.
        Assert.All(Enumerable.Range(0, 4), _ => Assert.NotNull(poolMaster.sparks.Spawn(Vector3.zero)));
        Assert.Null(poolMaster.sparks.Spawn(Vector3.zero));
        Run("wait 0.02");
        Assert.NotNull(poolMaster.sparks.Spawn(Vector3.zero));

        Start();
        ChangeOption("Graphics", "Particles Toggle.isOn", "false");
        StartLevel(1);
        // With particles switched off in the graphics options, sparks and blood refuse to spawn,
        // while bullet holes still do.
        Assert.Null(poolMaster.sparks.Spawn(Vector3.zero));
        Assert.Null(poolMaster.bloodParticle.Spawn(Vector3.zero));
        Assert.NotNull(poolMaster.bulletHoles.Spawn(Vector3.zero));
    }

    [Fact]
    public void DecalsAreHandedToTheirSystemAtMostEveryTenthOfASecondInRingsThatWrap()
    {
        Start();
        StartLevel(1);
        var decals = Get<ParticleSystem>("Decal Pools/Bullet Decals");
        // The first add lands in slot 1, not 0, and appears only after the hand-off that the 0.12
        // wait allows.
        Run("call Decal Pools ParticleDecalPools.ManualParticleAdd 1,2,3 0,0,1", "wait 0.12");
        Assert.Equal(new Vector3(1, 2, 3), decals.particles[1].position);
        Run("call Decal Pools ParticleDecalPools.ManualParticleAdd 4,5,6 0,0,1", "wait 0.0167");
        // Only 0.0167 has passed since the last hand-off, so the second decal is still queued and
        // slot 2 reads zero until another 0.1 goes by.
        Assert.Equal(Vector3.zero, decals.particles[2].position);
        Run("wait 0.1");
        Assert.Equal(new Vector3(4, 5, 6), decals.particles[2].position);
        // Adds for slots 3 to 4999 fill the ring of 5000, so the next add wraps to slot 0, where
        // 7,8,9 is found while slot 2 still holds 4,5,6.
        for (int i = 3; i < 5000; i++) ParticleDecalPools.ManualParticleAdd(Vector3.one, Vector3.up);
        ParticleDecalPools.ManualParticleAdd(new Vector3(7, 8, 9), Vector3.up);
        Run("wait 0.12");
        Assert.Equal(5000, decals.particles.Length);
        Assert.Equal(new Vector3(7, 8, 9), decals.particles[0].position);
        Assert.Equal(new Vector3(4, 5, 6), decals.particles[2].position);
        // A second pool object that starts leaves the decals with the first one's systems.
        Object.Instantiate(Find("Decal Pools"));
        Run("wait 0.02");
        // After the copy starts, the ring carries on from slot 0 to slot 1 of the original system,
        // so the copy neither reset the index nor took the decals.
        ParticleDecalPools.ManualParticleAdd(Vector3.one * 2, Vector3.up);
        Run("wait 0.12");
        Assert.Equal(Vector3.one * 2, decals.particles[1].position);
        Assert.Equal(new Vector3(4, 5, 6), decals.particles[2].position);

        // Blood splats on a wall within 5 units ahead of it, not on the character it starts on.
        var splats = Get<ParticleSystem>("Decal Pools/Splat Decals");
        Run("set Melee Suitman Transform.position 4,0,48", "set Melee Suitman health.god true");
        poolMaster.bloodParticle.Spawn(new Vector3(4, 1.2f, 47.5f), Quaternion.identity);
        poolMaster.bloodParticle.Spawn(new Vector3(-8, 1.2f, 46), Quaternion.identity);
        Run("wait 0.15");
        // Both blood spawns leave a splat. The one started inside the suitman at z 47.5 faces +z,
        // so it passes the character and lands at z 51.5, four units on.
        Assert.Equal(2, splats.particles.Count(p => p.startSize > 0));
        Assert.True((splats.particles[1].position - new Vector3(4, 1.2f, 51.5f)).magnitude < 1e-3f);
    }

    [Fact]
    public void SpawnPointsLeaveOneWeaponEachAndAHighlightedPickupShowsItsAmmo()
    {
        Start();
        StartLevel(1);
        // No object named Gun Spawn remains once the level has started.
        Assert.Throws<System.Exception>(() => Find("Gun Spawn"));
        var pickups = Find("Pool Master").GetComponentsInChildren<grabbableWeapon>();
        Assert.Equal(2, pickups.Length);
        // Of the two pickups placed under the pool master, exactly one has ammo capacity, and it
        // sits at the spawn point's position.
        var gun = pickups.Single(p => p.maxAmmo > 0);
        Assert.Equal(new Vector3(-2, 0, 2), gun.transform.position);
        var model = gun.transform.GetChild(0).GetComponent<MeshRenderer>();
        // Sets the ammo, marks the pickup highlighted for one frame, and reads the model's
        // material name.
        string Shown(int ammo) { gun.ammo = ammo; gun.hilighted = true; Run("wait 0.0167"); return model.material.name; }
        Assert.Equal("Full", Shown(gun.maxAmmo));
        Assert.Equal("Partly Full", Shown(1));
        Assert.Equal("Empty", Shown(0));
        // The highlight is not renewed this frame, so the model goes back to a material named
        // after the pickup, without "(Clone)".
        Run("wait 0.0167");
        Assert.Equal(gun.gameObject.name.Replace("(Clone)", ""), model.material.name);
    }

    [Fact]
    public void AReliableTriggerEntersOnceStaysWhileInsideAndLeavesWhenGoneOrDisabled()
    {
        Start();
        StartLevel(1);
        var sensor = Get<ReliableTrigger>("Door Sensor");
        int enters = 0, stays = 0, exits = 0;
        sensor.OnTriggerEnter.AddListener(_ => enters++);
        sensor.OnTriggerStay.AddListener(_ => stays++);
        sensor.OnTriggerExit.AddListener(_ => exits++);
        // Standing inside for half a second gives one enter and 50 to 60 stays, and the sensor
        // reports itself blocked.
        Run("set Player Transform.position 0,0,36", "wait 0.5");
        Assert.Equal((1, 0), (enters, exits));
        Assert.InRange(stays, 50, 60);
        Assert.True(sensor.IsBlocked());
        Run("set Player Transform.position 0,0,30", "wait 0.1");
        Assert.Equal((1, 1), (enters, exits));
        Assert.False(sensor.IsBlocked());
        // Disabling the sensor while the player is inside fires an exit, so enters and exits
        // balance at two each.
        Run("set Player Transform.position 0,0,36", "wait 0.1", "set Door Sensor ReliableTrigger.enabled false");
        Assert.Equal((2, 2), (enters, exits));
        Assert.False(sensor.IsBlocked());
        // A moving box covers the way it came since the last frame, and from where it is enabled.
        Run("set Player Transform.position 0,0,39", "set Door Sensor ReliableTrigger.enabled true", "wait 0.1", "set Door Sensor Transform.position 0,1,42", "wait 0.0167");
        Assert.Equal((3, 2), (enters, exits));
        // Disabling gives the third exit. Once re-enabled at z 30, the box sweeps from there
        // rather than from z 42, so it never passes back over the player and no fourth enter
        // fires.
        Run("set Door Sensor ReliableTrigger.enabled false", "set Door Sensor Transform.position 0,1,30", "set Door Sensor ReliableTrigger.enabled true", "wait 0.0167");
        Assert.Equal((3, 3), (enters, exits));
    }

    [Fact]
    public void FarLightsSwitchOffNearOnesOnAndAnOffLightShowsItsOffMaterial()
    {
        Start();
        StartLevel(1);
        Assert.True(Get<Light>("Lamp/Bulb").enabled);
        Assert.False(Get<Light>("Far Lamp/Bulb").enabled);
        // The broken lamp's bulb object is hidden and the lamp itself shows its off material.
        Assert.False(Find("Broken Lamp/Bulb").activeSelf);
        Assert.Equal("Lamp Off", Get<MeshRenderer>("Broken Lamp").material.name);
        // At z 44 the player is near the far lamp and away from the first one, so the two swap.
        Run("set Player health.god true", "set Player Transform.position 0,0,44", "wait 0.5");
        Assert.False(Get<Light>("Lamp/Bulb").enabled);
        Assert.True(Get<Light>("Far Lamp/Bulb").enabled);
    }

    [Fact]
    public void APickupBobsAndSpins()
    {
        Start();
        StartLevel(1);
        var glint = Find("Pool Master").GetComponentsInChildren<sinBob>().First().transform;
        // Sixty samples 0.05 apart cover three seconds of bobbing, long enough for both the low
        // and high points to show up in the ranges below.
        var heights = Enumerable.Range(0, 60).Select(_ => { Run("wait 0.05"); return glint.localPosition.y; }).ToList();
        Assert.InRange(heights.Min(), 0.19f, 0.25f);
        Assert.InRange(heights.Max(), 0.35f, 0.41f);
        var turn = glint.localRotation;
        Run("wait 0.5");
        // Half a second of spin turns the pickup between 30 and 60 degrees.
        Assert.InRange(Quaternion.Angle(turn, glint.localRotation), 30, 60);
    }

    [Fact]
    public void PooledEffectsStartFreshOnEachSpawnAndEndOnTime()
    {
        Start();
        StartLevel(1);
        var sparks = poolMaster.sparks.Spawn(Vector3.zero);
        Assert.True(sparks.transform.GetChild(0).GetComponent<ParticleSystem>().isPlaying);
        Assert.True(sparks.GetComponent<AudioSource>().isPlaying);
        Run("wait 0.55");
        Assert.False(sparks.activeSelf);
        // The particles are stopped by hand so the respawn below must start them playing again.
        sparks.transform.GetChild(0).GetComponent<ParticleSystem>().Stop();
        for (int i = 0; i < 6; i++)
        {
            // The wait at the fifth spawn keeps these six spawns under the four-per-frame cap, and
            // they are enough to bring this sparks object back around.
            if (i == 4) Run("wait 0.0167");
            poolMaster.sparks.Spawn(Vector3.one);
        }
        Assert.True(sparks.activeSelf);
        // Every transform in the reused effect has moved to the new spawn point.
        Assert.All(sparks.GetComponentsInChildren<Transform>(), t => Assert.Equal(Vector3.one, t.position));
        Assert.True(sparks.transform.GetChild(0).GetComponent<ParticleSystem>().isPlaying);
        Run("wait 0.4");
        // The lifetime restarted on respawn: 0.4 seconds on, the effect is still shown, although
        // the first one ended by 0.55.
        Assert.True(sparks.activeSelf);

        var hole = poolMaster.bulletHoles.Spawn(Vector3.zero);
        var mark = hole.transform.GetChild(0);
        Run("wait 1");
        // After one second the mark has drawn in toward the surface and shrunk below 0.55 scale.
        Assert.True(mark.localPosition.z < 0.01f && mark.localScale.x < 0.55f);
        hole.SetActive(false);
        // Four spawns bring the hidden hole back out of its pool of three, and its mark is reset
        // to offset 0.1 and full scale.
        for (int i = 0; i < 4; i++) poolMaster.bulletHoles.Spawn(Vector3.zero);
        Assert.Equal(new Vector3(0, 0, 0.1f), mark.localPosition);
        Assert.Equal(Vector3.one, mark.localScale);
        Run("wait 5.1");
        // The hole ends on its own within 5.1 seconds of that spawn.
        Assert.False(hole.activeSelf);
    }

    [Fact]
    public void AnObjectSetOnABoneKeepsItsPoseAsTheBoneMovesAndTurns()
    {
        Start();
        StartLevel(1);
        var hat = Find("Santa Hat").transform;
        var head = Find("Suitman/Head").transform;
        // setBone keeps the hat's world position at the moment it is attached.
        Run("set Santa Hat Transform.position 0.5,2.5,30", "call Santa Hat followBone.setBone Suitman/Head", "wait 0.05");
        Assert.Equal(new Vector3(0.5f, 2.5f, 30), hat.position);
        var local = head.InverseTransformPoint(hat.position);
        Run("set Suitman Transform.position 1,0,31", "wait 0.05");
        Assert.Equal(new Vector3(1.5f, 2.5f, 31), hat.position);
        Find("Suitman").transform.rotation = Quaternion.LookRotation(Vector3.right);
        Run("wait 0.05");
        // After the suitman turns, the hat keeps the same point relative to the head, so its world
        // position changes.
        Assert.True(local == head.InverseTransformPoint(hat.position));
        Assert.NotEqual(new Vector3(1.5f, 2.5f, 31), hat.position);
    }

    [Fact]
    public void TheAlertTextHidesItselfAfterItShowsFacingTheCamera()
    {
        Start();
        StartLevel(1);
        var alert = Find("Suitman/Alert Text");
        Run("wait 0.1");
        Assert.False(alert.activeSelf);
        // Moving the god-mode player to 3,0,17 makes the alert show within 0.6 seconds.
        Run("set Player health.god true", "set Player Transform.position 3,0,17", "wait 0.6");
        Assert.True(alert.activeSelf);
        var toCamera = Find("Player/Camera Holder/Main Camera").transform.position - alert.transform.position;
        toCamera.y = 0;
        // The check ignores height, so the text only has to face the camera across the ground
        // plane, within one degree.
        Assert.True(Vector3.Angle(alert.transform.forward, toCamera) < 1);
        Run("wait 0.6");
        Assert.False(alert.activeSelf);
    }

    [Fact]
    public void AThrownWeaponClattersLouderForHarderHitsAndSilentlyOnCharacters()
    {
        Start();
        StartLevel(1);
        AudioSource Throw(Vector3 from, Vector3 velocity, bool hitbox = true)
        {
            var pickup = poolMaster.weapons[6].Spawn(from);
            Run("wait 0.02");
            // The hitbox flag and velocity are set one step after spawning, and the clatter is
            // read 0.3 seconds later.
            pickup.GetComponent<damageOnTriggerEnter>().active = hitbox;
            pickup.GetComponent<Rigidbody>().velocity = velocity;
            Run("wait 0.3");
            return pickup.GetComponent<AudioSource>();
        }
        // At 12 units per second the clatter plays at full volume, and at 7 at half volume, to two
        // decimals.
        Assert.Equal(1, Throw(new Vector3(10, 1, 20), Vector3.right * 12).lastOneShotVolume, 2);
        Assert.Equal(0.5f, Throw(new Vector3(10, 1, 16), Vector3.right * 7).lastOneShotVolume, 2);
        // With its hitbox off, as a dropped weapon's, it flies into the melee suitman.
        Assert.Null(Throw(new Vector3(4, 1, 27.5f), Vector3.forward * 7, false).lastOneShot);
    }

    [Fact]
    public void TheWallsMeshesMergeIntoOneAndStopDrawingThemselves()
    {
        Start();
        StartLevel(1);
        var merged = Get<MeshFilter>("Walls").mesh.vertices;
        // The merged walls hold 24 vertices, while the Far Wall mesh alone gives 8 below.
        Assert.Equal(24, merged.Length);
        Assert.Equal(new Vector3(-12.5f, 0, -10), merged[0]);
        // Every wall child stops drawing, and the parent draws the merged mesh instead.
        Assert.All(Find("Walls").transform.Cast<Transform>(), wall => Assert.False(wall.GetComponent<MeshRenderer>().enabled));
        Assert.True(Get<MeshRenderer>("Walls").enabled);

        // A parent that has a filter of its own merges into it and keeps drawing.
        var parent = new GameObject("Merged");
        parent.AddComponent<MeshFilter>();
        parent.AddComponent<MeshRenderer>();
        var part = new GameObject("Part");
        part.transform.parent = parent.transform;
        part.AddComponent<MeshFilter>().sharedMesh = Get<MeshFilter>("Walls/Far Wall").sharedMesh;
        part.AddComponent<MeshRenderer>();
        parent.AddComponent<combineChildren>();
        Run("wait 0.02");
        // No second filter is added: the parent's own filter receives the part's 8 vertices.
        Assert.Equal(8, parent.GetComponents<MeshFilter>().Single().mesh.vertices.Length);
        Assert.True(parent.GetComponent<MeshRenderer>().enabled);
        Assert.False(part.GetComponent<MeshRenderer>().enabled);
    }

    [Fact]
    public void TheGameOverFadeTakesTwoSecondsEvenPausedAndTheResultsCardGrowsAndSettles()
    {
        Start();
        StartLevel(1);
        var fadeImage = Get<Image>("_Meta/Canvas/Game Over Popup/Fade");
        Run("call Player healthMessenger.takeDamage true 0,0,1", "wait 1");
        // One second into the game-over fade the alpha is about half, so the full fade takes two
        // seconds.
        Assert.InRange(fadeImage.color.a, 0.45f, 0.55f);
        Run("press Pause", "wait 1");
        // The fade keeps going while paused and is complete after the second second.
        Assert.True(fadeImage.color.a >= 1);

        Start();
        StartLevel(1);
        Kill("Suitman"); Kill("Dog"); Kill("Melee Suitman");
        var card = Find("_Meta/Canvas/Level Complete/Card").transform;
        // Over 60 frames the card overshoots to between 1.24 and 1.3 scale, then settles at 1
        // within two more seconds.
        var biggest = Enumerable.Range(0, 60).Max(_ => { Run("wait 0.0167"); return card.localScale.y; });
        Assert.InRange(biggest, 1.24f, 1.3f);
        Run("wait 2");
        Assert.Equal(1, card.localScale.y, 2);
    }

    [Fact]
    public void MirrorModeFromTheLevelOptionsSavesRestartsAndFlipsTheCamera()
    {
        StartWith(84);
        StartLevel(1);
        Assert.Equal(1, Get<Camera>("Player/Camera Holder/Main Camera").projectionMatrix[0, 0]);
        Run("press Pause", "wait 0.1", "call _Meta menuScript.GoOptions", "call _Meta/Canvas/Pause Menu/Options optionsMenu.GoGame",
            "set _Meta/Canvas/Pause Menu/Options/Game/Mirror Mode Toggle.isOn true", "wait 1");
        // The saved settings file holds the mirror flag as its fifteenth line.
        Assert.Equal("True", File.ReadAllLines("settings.avarice")[14]);
        Assert.False(Find("_Meta/Canvas/Pause Menu").activeSelf);
        // A negative horizontal projection term mirrors the view, and the audio listener is turned
        // half a circle.
        Assert.Equal(-1, Get<Camera>("Player/Camera Holder/Main Camera").projectionMatrix[0, 0]);
        Assert.Equal(180, Quaternion.Angle(Quaternion.identity, Find("Player/Camera Holder/Main Camera/Audio Listener").transform.localRotation), 1);
        Run("set Player Transform.position 4,0,28.5", "set Player/Camera Holder/Main Camera/Gun Camera/Held Weapon BoxCollider.enabled true", "wait 0.1");
        // With the held weapon's box collider switched on beside the melee suitman, the suitman is
        // gone within 0.1 seconds.
        Assert.Throws<System.Exception>(() => Find("Melee Suitman"));
    }

    [Theory]
    [InlineData(1, 0.5f)]
    [InlineData(2, 1.5f)]
    public void TheSpeedCheatsRunTheLevelSlowerOrFasterWithPhysicsKeepingPace(int cheat, float speed)
    {
        Start();
        // Dropdown values 1 and 2 select speeds 0.5 and 1.5, which the next lines read back after
        // a pause and unpause.
        ChangeOption("Game", "Game Speed Dropdown.value", cheat.ToString());
        StartLevel(1);
        Run("press Pause", "press Pause");
        Assert.Equal(speed, Time.timeScale);
        // The physics step scales with the game speed: at 0.5 it is 0.5/60, about 0.00833.
        Assert.Equal(speed / 60, Time.fixedDeltaTime, 5);
        var pickup = poolMaster.weapons[6].Spawn(new Vector3(0, 5, 10));
        pickup.GetComponent<Rigidbody>().velocity = Vector3.up * 2;
        Run("wait 1");
        // The expected height treats the one-second wait as speed seconds of game time: at 0.5 the
        // pickup rises from 5 to 6, and at 1.5 to 8.
        Assert.Equal(5 + 2 * speed, pickup.transform.position.y, 1);
    }
}
