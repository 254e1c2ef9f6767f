/*
 * Exercises the hook through collision and trigger messages sent by Play.Touch to loads, climbers,
 * boxes and position markers built by Play.Thing on a crane of a chosen level. Engine.Run advances
 * time so that timed placements can finish. Each test then checks parenting, positions, which
 * objects are active, which vehicle is controlled, and Play.Won. PickAndClimb covers the usual
 * sequence of picking a rodded load and then meeting a climber with as many slots.
 */
using System.Linq;
using UnityEngine;
using UnityStandardAssets.Cameras;
using Xunit;
using Object = UnityEngine.Object;

public class HookTests
{
    /// <summary>Hangs a load with rods on the hook and enters a climber with as many positions.</summary>
    static GameObject PickAndClimb(Hook hook, int rods = 3)
    {
        var load = Play.Thing("PickObjects", "PickAble", rods);
        // The collision comes before the trigger, so the hook already holds its rods when the
        // climber enters.
        Play.Touch(hook, "OnCollisionEnter", load);
        var climber = Play.Thing("Climber", children: rods);
        // With the climber at x 10, the level 2 test expects the rods to end at x 10, 11 and 12.
        climber.transform.position = new Vector3(10, 0, 0);
        Play.Touch(hook, "OnTriggerEnter", climber);
        return load;
    }

    [Fact]
    public void TheHookPicksALoadAndIgnoresASecondWhileOneHangs()
    {
        var hook = Play.Crane(2);
        var load = Play.Thing("PickObjects", "PickAble", 3);
        var second = Play.Thing("PickObjects", "PickAble", 2);
        Play.Touch(hook, "OnCollisionEnter", load);
        // The hook already holds a load, so this collision must leave the second load unparented.
        Play.Touch(hook, "OnCollisionEnter", second);
        Assert.Same(hook.transform, load.transform.parent);
        Assert.False(load.GetComponent<BoxCollider>().enabled);
        Assert.True(load.GetComponent<Rigidbody>() == null);
        // placingRods lists the load's children in child order, so the first rod placed is child
        // 0.
        Assert.Equal(Enumerable.Range(0, 3).Select(i => load.transform.GetChild(i).gameObject), hook.placingRods);
        Assert.Null(second.transform.parent);
    }

    [Fact]
    public void OnlyPickAbleLoadsHangAndTheLevelDecidesOnRodsOrStoppingTheCrane()
    {
        // Each pair is a level and the rod count expected from a two-child crate. The children
        // become rods only on level 10, and only level 14 sets stopMove.
        foreach (var (level, rods) in new[] { (2, 0), (10, 2), (14, 0) })
        {
            var hook = Play.Crane(level);
            // A crate without the PickAble tag is ignored, so isPick stays false.
            Play.Touch(hook, "OnCollisionEnter", Play.Thing("Crate", children: 2));
            Assert.False(hook.isPick);
            Play.Touch(hook, "OnCollisionEnter", Play.Thing("Crate", "PickAble", 2));
            Assert.True(hook.isPick);
            Assert.Equal(rods, hook.placingRods.Count);
            Assert.Equal(level == 14, Object.FindObjectOfType<CranController>().stopMove);
        }
    }

    [Fact]
    public void ATriggerNamedDestroyObjIsDestroyed()
    {
        var hook = Play.Crane(2);
        var target = Play.Thing("DestroyObj");
        Play.Touch(hook, "OnTriggerEnter", target);
        // Unity's overloaded == makes a destroyed object compare equal to null.
        Assert.True(target == null);
    }

    [Fact]
    public void OnLevel8TwoLoadsGoOntoTheLoaderThenItTakesOver()
    {
        var hook = Play.Crane(8);
        // Slot 0 stays at the origin and slot 1 is moved, so each placement lands on a distinct
        // position.
        hook.level8Positions = new[] { new GameObject("Slot 0").transform, new GameObject("Slot 1").transform };
        hook.level8Positions[1].position = new Vector3(4, 1, 0);
        // The loader is marked static so that the final checks can see the takeover clear that
        // flag.
        hook.loaderRCC.gameObject.isStatic = true;
        var box = Play.Thing("Box");
        // A box trigger while the hook is empty must not hand control to the loader.
        Play.Touch(hook, "OnTriggerEnter", box);
        foreach (var slot in hook.level8Positions)
        {
            Assert.False(hook.loaderRCC.canControl);
            var load = Play.Thing("Crate", "PickAble");
            Play.Touch(hook, "OnCollisionEnter", load);
            Play.Touch(hook, "OnTriggerEnter", box);
            // Two seconds of engine time let the set-down onto the loader finish before its parent
            // and position are checked.
            Engine.Run(2);
            Assert.Same(hook.parentLoader.transform, load.transform.parent);
            Assert.Equal(slot.position, load.transform.position);
            Assert.False(hook.isPick);
        }
        // Only after the second load does control pass from the mobile crane to the loader, with
        // arrows shown and the camera retargeted.
        Assert.True(hook.loaderRCC.canControl && hook.arrows.activeSelf);
        Assert.False(hook.mobileCranRcc.canControl || hook.loaderRCC.gameObject.isStatic);
        Assert.Same(hook.camTargetNew.transform, Object.FindObjectOfType<FreeLookCam>().Target);
        Assert.False(hook.mCranFreak.activeSelf || hook.animatedObj.activeSelf);
    }

    [Fact]
    public void APositionTriggerSetsTheLoadDownThereAndTwoWin()
    {
        var hook = Play.Crane(4);
        for (var i = 0; i < 2; i++)
        {
            Assert.False(Play.Won);
            var load = Play.Thing("Crate", "PickAble");
            // A scale of 2 shows that setting the load down resets its scale to 1.
            load.transform.localScale = new Vector3(2, 2, 2);
            var position = Play.Thing("Position");
            position.transform.position = new Vector3(3, 0, i);
            // Touching the position before any load is picked must leave the marker in place.
            Play.Touch(hook, "OnTriggerEnter", position);
            Assert.True(position != null);
            Play.Touch(hook, "OnCollisionEnter", load);
            Play.Touch(hook, "OnTriggerEnter", position);
            Engine.Run(2);
            Assert.Null(load.transform.parent);
            Assert.Equal(new Vector3(3, 0, i), load.transform.position);
            Assert.Equal(1, load.transform.localScale.x);
            // Each set-down destroys its position marker, and the second one counts as the win.
            Assert.True(position == null);
        }
        Assert.True(Play.Won);
    }

    [Fact]
    public void OnLevel2TheRodsGoOneByOneOntoTheClimberThenTheHookIsFreeAndWins()
    {
        var hook = Play.Crane(2);
        var climber = Play.Thing("Climber", children: 3);
        Play.Touch(hook, "OnTriggerEnter", climber);
        // A climber entering with no load keeps its collider enabled.
        Assert.True(climber.GetComponent<BoxCollider>().enabled);
        var load = PickAndClimb(hook);
        var rods = hook.placingRods.Select(r => r.transform).ToArray();
        // After 0.6 seconds only the first rod has reached its slot; the later 1.4 seconds bring
        // the total to 2.
        Engine.Run(0.6f);
        Assert.Equal(new Vector3(10, 0, 0), rods[0].position);
        Assert.NotEqual(new Vector3(11, 0, 0), rods[1].position);
        Engine.Run(1.4f);
        Assert.Equal(new[] { new Vector3(10, 0, 0), new Vector3(11, 0, 0), new Vector3(12, 0, 0) }, rods.Select(r => r.position));
        Assert.True(load == null);
        Assert.False(hook.isPick);
        Assert.True(Play.Won);
    }

    [Fact]
    public void Level10PlacesItsRodsQuicklyAndWinsWithOneRodToo()
    {
        foreach (var rods in new[] { 3, 1 })
        {
            // On level 10, 0.3 seconds is enough to win, whether with three rods or one.
            PickAndClimb(Play.Crane(10), rods);
            Engine.Run(0.3f);
            Assert.True(Play.Won);
        }
    }

    [Fact]
    public void Level9ShowsTheWallsAfterTheFirstLoadAndWinsOnTheSecond()
    {
        var hook = Play.Crane(9);
        PickAndClimb(hook);
        // The first climb on level 9 shows the walls and the window but does not win.
        Engine.Run(2);
        Assert.True(hook.walls.activeSelf && hook.animateWindwo.activeSelf);
        Assert.False(Play.Won);
        PickAndClimb(hook);
        // The second climb switches the climber objects at once, before any time passes.
        Assert.True(hook.climberToActive.activeSelf && hook.platClimber.activeSelf && hook.gatClimber.activeSelf);
        Assert.False(hook.climberToDeactive.activeSelf || hook.pillerClimber.activeSelf);
        Engine.Run(2);
        Assert.True(Play.Won);
    }

    [Fact]
    public void Level16ShowsThePlatesThenTheTowerCraneWhoseHookPlacesTheGateAndWins()
    {
        var hook = Play.Crane(16);
        // The tower crane is expected to appear at this marker's position.
        hook.towerMobileCranPosition.transform.position = new Vector3(0, 0, 20);
        Play.Touch(hook, "OnTriggerEnter", Play.Thing("Climber", children: 3));
        PickAndClimb(hook);
        Engine.Run(2);
        Assert.True(hook.plates.activeSelf);
        Assert.False(hook.pillerClimber.activeSelf);
        PickAndClimb(hook);
        Engine.Run(2);
        Assert.True(hook.gate.activeSelf && hook.toweMobileCrane.activeSelf && hook.towerMobileCreaFreak.activeSelf);
        Assert.Equal(new Vector3(0, 0, 20), hook.toweMobileCrane.transform.position);
        Assert.False(hook.mobileCrane.activeSelf || hook.mCranFreak.activeSelf || hook.mCranControlls.activeSelf || Play.Won);

        // A separate hook plays the tower crane's hook for the gate step.
        var towerHook = Play.CraneHook();
        // With placingGate set, picking up a gate activates gatClimber and enables its collider.
        towerHook.placingGate = true;
        towerHook.gatClimber = Play.Thing("Climber", children: 2);
        towerHook.gatClimber.SetActive(false);
        towerHook.gatClimber.GetComponent<BoxCollider>().enabled = false;
        Play.Touch(towerHook, "OnCollisionEnter", Play.Thing("Gate", "PickAble", 2));
        Assert.True(towerHook.gatClimber.activeSelf && towerHook.gatClimber.GetComponent<BoxCollider>().enabled);
        // The climber trigger then places the gate's rods, and two seconds later the level is won.
        Play.Touch(towerHook, "OnTriggerEnter", towerHook.gatClimber);
        Engine.Run(2);
        Assert.True(Play.Won);
    }
}
