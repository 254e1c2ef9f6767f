using System.Linq;
using ControlFreak2;
using UnityEngine;
using UnityStandardAssets.Cameras;
using Xunit;
using Object = UnityEngine.Object;

// The scene, Preferences and the touch axes are static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ExcavatorTests
{
    /// <summary>
    /// Only active objects are searched; the rig Load adds stays active, so this finds the rig the
    /// script retargets.
    /// </summary>
    static FreeLookCam Camera => Object.FindObjectOfType<FreeLookCam>();

    /// <summary>
    /// localEulerAngles reads back in 0..360, so angles past 180 turn negative for comparing with
    /// the joints' limits: 338 gives −22.
    /// </summary>
    static float Signed(float angle) => angle > 180 ? angle - 360 : angle;

    static void HoldAll(float value, float seconds)
    {
        foreach (var axis in new[] { "StateBody", "StateLBow", "StateArm", "StateHand" })
        {
            CF2Input.Axes[axis] = value;
        }
        Engine.Run(seconds);
    }

    static ExcavatorControl1 Started(int level)
    {
        var excavator = Play.Excavator(level);
        Engine.Run(0.02f);
        return excavator;
    }

    [Fact]
    public void StartShowsTheBarAtZeroOnItsLevelsAndRainOnAboutOneStartInFour()
    {
        var rain = 0;
        // Ten starts of each level 0 to 19; rain comes up at random, so only a wide band around a
        // quarter, 50 of 200, is asserted.
        for (var start = 0; start < 200; start++)
        {
            var excavator = Started(start % 20);
            Assert.Equal(new[] { 3, 6, 15, 17 }.Contains(start % 20), excavator.progressBar.activeSelf);
            Assert.Equal("0%", excavator.progressCount.text);
            Assert.Equal(0, excavator.fillImage.fillAmount);
            rain += excavator.rainParitcles.activeSelf ? 1 : 0;
        }
        Assert.InRange(rain, 25, 80);
    }

    [Fact]
    public void EachAxisTurnsItsJointByItsStepEachTick()
    {
        var excavator = Play.Excavator(3);
        // The first frame's Update reads the axes; nine ticks follow.
        HoldAll(1, 0.2f);
        // Nine ticks times each joint's step per tick: 9 × 0.4 = 3.6 for the body, 9 × 0.3 = 2.7
        // for lBow and arm, 9 × 1 = 9 for the hand.
        Assert.Equal(3.6f, excavator.body.localEulerAngles.y, 3);
        Assert.Equal(2.7f, excavator.lBow.localEulerAngles.z, 3);
        Assert.Equal(2.7f, excavator.arm.localEulerAngles.y, 3);
        Assert.Equal(9f, excavator.hand.localEulerAngles.z, 3);
    }

    [Fact]
    public void JointsStopAtTheirMaxAndMin()
    {
        var excavator = Play.Excavator(3);
        foreach (var direction in new[] { 1, -1 })
        {
            // 500 frames reach every limit from anywhere: the widest run, body from +90 to −90,
            // takes 180 / 0.4 = 450 ticks.
            HoldAll(direction, 10);
            var joints = new[]
            {
                (Signed(excavator.body.localEulerAngles.y), excavator.minBody, excavator.maxBody, 0.4f),
                (Signed(excavator.lBow.localEulerAngles.z), excavator.minLBow, excavator.maxLBow, 0.3f),
                (Signed(excavator.arm.localEulerAngles.y), excavator.minArm, excavator.maxArm, 0.3f),
                (Signed(excavator.hand.localEulerAngles.z), excavator.minHand, excavator.maxHand, 1f),
            };
            foreach (var (angle, min, max, step) in joints)
            {
                var limit = direction > 0 ? max : min;
                // A joint may pass its limit by at most one step in the held direction;
                // multiplying by direction turns the min case into the same check, so the hand at
                // −60 gives 60, within 59.99..61.01.
                Assert.InRange(angle * direction, limit * direction - 0.01f, limit * direction + step + 0.01f);
            }
        }
    }

    [Fact]
    public void TheBucketPicksFromMinus20DropsFromMinus50AndDoesNeitherBetween()
    {
        var excavator = Play.Excavator(3);
        Play.Hold("StateHand", 1, 0.1f);
        Assert.True(excavator.pickNow);
        // Each hold begins with one more tick of the previous direction.
        Play.Hold("StateHand", -1, 0.56f);
        // The first hold's five frames gave four ticks, hand at 4; here a leftover +1 gives 5,
        // then 27 ticks of −1 give 5 − 27 = −22, past −20 but short of −50.
        Assert.Equal(-22, Signed(excavator.hand.localEulerAngles.z), 3);
        Assert.False(excavator.pickNow || excavator.dropNow);
        Play.Hold("StateHand", 1, 0.04f);
        // Two frames: a leftover −1 to −23, then +1 back to −22; moving up below −20 does not set
        // pickNow.
        Assert.False(excavator.pickNow);
        Play.Hold("StateHand", -1, 0.56f);
        // −22 + 1 − 27 = −48, two short of −50.
        Assert.Equal(-48, Signed(excavator.hand.localEulerAngles.z), 3);
        Assert.False(excavator.dropNow);
        Play.Hold("StateHand", -1, 0.1f);
        // Five ticks of −1, the leftover included: −48 − 5 = −53, past −50.
        Assert.True(excavator.dropNow);
        Play.Hold("StateHand", 1, 1.6f);
        // One more −1 to −54, then 79 ticks up, held at the hand's max of 10.
        Assert.True(excavator.pickNow);
        Assert.False(excavator.dropNow);
    }

    [Fact]
    public void AReadyBucketFillsFromThePileWhichShrinksOrDownGoingSinks()
    {
        foreach (var level in new[] { 3, 15 })
        {
            var excavator = Play.Excavator(level);
            var pile = Play.Thing("Sand", "PickAble");
            Play.Touch(excavator, "OnTriggerStay", pile);
            Assert.False(excavator.sandInhand.activeSelf);
            foreach (var (attempt, scale, depth) in new[] { (0, 3.3f, -2.22f), (1, 2.5f, -4.22f) })
            {
                excavator.attempt = attempt;
                Play.Hold("StateHand", 1, 0.1f);
                Play.Touch(excavator, "OnTriggerStay", pile);
                // After 30 frames, level 3 has set the pile's x scale to 3.3 then 2.5 and level 15
                // has sunk DownGoing to −2.22 then −4.22; the other level leaves Thing's scale of
                // 1 and Wire's depth of 0.
                Engine.Run(0.6f);
                Assert.True(excavator.sandInhand.activeSelf);
                Assert.Equal(level == 3 ? scale : 1, pile.transform.localScale.x, 3);
                Assert.Equal(level == 15 ? depth : 0, excavator.DownGoing.transform.localPosition.y, 3);
            }
        }
    }

    [Fact]
    public void TheBoxTurnsGreenOnEnteringAndRedOnLeaving()
    {
        var excavator = Play.Excavator(3);
        var box = Play.Thing("Box");
        Play.Touch(excavator, "OnTriggerStay", box);
        // Same compares references: Wire made greenTran and redTrans as Material objects, and the
        // stub renderer keeps the one assigned.
        Assert.Same(excavator.greenTran, box.GetComponent<MeshRenderer>().material);
        Assert.True(excavator.throwSand);
        Play.Touch(excavator, "OnTriggerExit", box);
        Assert.Same(excavator.redTrans, box.GetComponent<MeshRenderer>().material);
        Assert.False(excavator.throwSand);
    }

    [Fact]
    public void ADropOverTheBoxRaisesOrGrowsTheUpcomingObjectsAndMovesTheBar()
    {
        foreach (var level in new[] { 3, 6 })
        {
            var excavator = Play.Excavator(level);
            var pile = Play.Thing("Sand", "PickAble");
            var box = Play.Thing("Box");
            foreach (var (label, rise, growth) in new[] { ("50%", 2.02f, 1.123588f), ("100%", 2.56f, 1.929012f) })
            {
                Play.DigAndTip(excavator, pile, box);
                Assert.False(excavator.sandInhand.activeSelf);
                Assert.True(excavator.sandParticles.activeSelf);
                // Read right after the tip, before the two seconds the label needs; only level 3
                // raises level3UpcomingObjects and only level 6 grows level6UpcomingObj, the other
                // staying at 0 or 1.
                Assert.Equal(level == 3 ? rise : 0, excavator.level3UpcomingObjects.transform.localPosition.y, 3);
                Assert.Equal(level == 6 ? growth : 1, excavator.level6UpcomingObj.transform.localScale.y, 3);
                Engine.Run(2);
                Assert.Equal(label, excavator.progressCount.text);
                Assert.False(excavator.sandParticles.activeSelf || excavator.picked);
            }
        }
    }

    [Fact]
    public void TippingOutsideTheBoxOrWithAnEmptyBucketDropsNothing()
    {
        foreach (var withSand in new[] { true, false })
        {
            var excavator = Play.Excavator(3);
            // With sand the box is missing, and with the box the bucket was never filled; either
            // way the tip starts no falling sand and the bar stays at 0%.
            Play.DigAndTip(excavator, withSand ? Play.Thing("Sand", "PickAble") : null, withSand ? null : Play.Thing("Box"));
            Assert.Equal(withSand, excavator.sandInhand.activeSelf);
            Assert.False(excavator.sandParticles.activeSelf);
            Engine.Run(2);
            Assert.Equal("0%", excavator.progressCount.text);
        }
    }

    [Fact]
    public void Level3WinsOnceTheBarIsFull()
    {
        var excavator = Started(3);
        // Each direct call stands for one drop; the win shows only after the second, with the fill
        // at 1.
        excavator.ProgressBar();
        Engine.Run(2);
        Assert.False(Play.Won);
        excavator.ProgressBar();
        Engine.Run(2);
        Assert.True(Play.Won);
        Assert.Equal(1, excavator.fillImage.fillAmount);
    }

    [Fact]
    public void Level6FillsTheFillerThenTheMixerOnFillMixtureThenWins()
    {
        var excavator = Started(6);
        var box = Play.Thing("Box");
        Play.Touch(excavator, "OnTriggerStay", box);
        excavator.ProgressBar();
        Engine.Run(2);
        excavator.ProgressBar();
        Engine.Run(4.1f);
        // == is UnityEngine.Object's, which counts a destroyed object as null although the box
        // reference itself is still set.
        Assert.True(box == null);
        Assert.Same(excavator.newCamTarget.transform, Camera.Target);
        Assert.True(excavator.uperFillerParticles.activeSelf);
        Assert.False(excavator.btnLoadMixture.activeSelf);
        Engine.Run(9.5f);
        Assert.Same(excavator.newCatTargetMixture.transform, Camera.Target);
        Assert.Equal(334.127f, Camera.m_LookAngle);
        Assert.True(excavator.btnLoadMixture.activeSelf);
        Assert.False(excavator.uperFillerParticles.activeSelf || excavator.excvatorFreak.activeSelf);
        Assert.False(Play.Won);
        excavator.FillMixture();
        Engine.Run(8.1f);
        Assert.True(Play.Won);
        Assert.False(excavator.mixturFillingParticles.activeSelf);
    }

    [Fact]
    public void Level15HandsTheCameraToTheWaterTankAndSwitchesTheExcavatorOff()
    {
        var excavator = Started(15);
        excavator.tankPosition.transform.position = new Vector3(5, 0, 5);
        excavator.ProgressBar();
        Engine.Run(2);
        excavator.ProgressBar();
        Engine.Run(2);
        Assert.True(excavator.waterTank.activeSelf && excavator.arrows.activeSelf);
        Assert.Equal(new Vector3(5, 0, 5), excavator.waterTank.transform.position);
        Assert.Same(excavator.waterTank.transform, Camera.Target);
        // The excavator's own object is deactivated, which keeps the engine from calling its Start
        // and Update.
        Assert.False(excavator.extraExcvators.activeSelf || excavator.gameObject.activeSelf);
        Assert.False(Play.Won);
    }

    [Fact]
    public void Level17HandsOverToTheLoaderFrom70Percent()
    {
        var excavator = Started(17);
        var loader = excavator.loader.GetComponent<RCC_CarControllerV3>();
        excavator.ProgressBar();
        Engine.Run(2);
        // One call gives 50%, short of the 70% hand-over, so the loader stays off.
        Assert.False(loader.canControl);
        // print writes to the console, so it is captured for the second call's 100 frames and
        // restored before any assert, so a failing check cannot leave later tests writing to the
        // StringWriter.
        var output = System.Console.Out;
        var printed = new System.IO.StringWriter();
        System.Console.SetOut(printed);
        excavator.ProgressBar();
        Engine.Run(2);
        System.Console.SetOut(output);
        Assert.Single(printed.ToString().Split('\n'), line => line.Trim() == "Switch to Loader");
        Assert.True(loader.canControl);
        Assert.False(excavator.GetComponent<RCC_CarControllerV3>().canControl);
        Assert.Same(excavator.loader.transform, Camera.Target);
        Assert.True(excavator.laoderControlls.activeSelf && excavator.level17Objects.activeSelf && excavator.level17Arrows.activeSelf);
        Assert.False(excavator.excvatorFreak.activeSelf || excavator.animatObject.activeSelf || Play.Won);
    }

    [Fact]
    public void OnLevel17AReadyBucketCarriesAnObjectAndDropsItBackIntoPhysics()
    {
        var excavator = Play.Excavator(17);
        excavator.objPosition.position = new Vector3(1, 2, 3);
        var rock = Play.Thing("Rock", "PickAble");
        Play.Touch(excavator, "OnCollisionEnter", rock);
        Assert.Null(rock.transform.parent);
        Play.Hold("StateHand", 1, 0.1f);
        Play.Touch(excavator, "OnCollisionEnter", rock);
        Assert.Same(excavator.handObject.transform, rock.transform.parent);
        Assert.Equal(new Vector3(1, 2, 3), rock.transform.position);
        // The stub's Destroy removes a component at once, so GetComponent gives null right away.
        Assert.True(rock.GetComponent<Rigidbody>() == null);
        Assert.False(rock.GetComponent<BoxCollider>().enabled);
        Play.Hold("StateHand", -1, 1.6f);
        Engine.Run(2);
        Assert.Same(excavator.parentOfDrop.transform, rock.transform.parent);
        // The picked rigidbody left the component list, so this one was added back on the drop.
        Assert.NotNull(rock.GetComponent<Rigidbody>());
        Assert.True(rock.GetComponent<BoxCollider>().enabled);
        Assert.Equal("Untagged", rock.tag);
        Assert.Equal("50%", excavator.progressCount.text);
    }
}
