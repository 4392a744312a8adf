/*
 * The rules the jobs rest on: steering, the ghosts' choices and the fright.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts a game with Play, then advances it with Run commands or single Engine frames
/// and checks positions, sprites, music and ghost fields read through Private.
/// </summary>
public class RuleTests : GameTest
{
    [Fact]
    public void Steering_TurnWaitsForAJunction_ReverseIsAtOnce_BlockedHeadingStopsOnIdle()
    {
        Play();
        Run("up", "wait 0.5");
        // Half a second after asking for up, the player is still on row 2, so the turn is held
        // until a junction is reached.
        Assert.Equal(2, Position(Player).y);
        Run("wait 0.2");
        // Within another 0.2 seconds it has reached column 6 and turned up, which shows as a
        // rotation of -90 degrees about z.
        Assert.Equal(6, Position(Player).x);
        Assert.True(Position(Player).y > 2);
        Assert.Equal(Quaternion.Euler(0, 0, -90), Player.transform.localRotation);

        // The current y is kept so that the reversal can be seen on the very next step, with no
        // junction in between.
        float y = Position(Player).y;
        Run("down");
        Assert.True(Position(Player).y < y);
        Run("wait 0.5");
        // Going down, the player stops at (6, 2) and stays there, with its animation off and the
        // sprite named c shown.
        Assert.Equal(new Vector2(6, 2), Position(Player));
        Assert.False(Player.GetComponent<Animator>().enabled);
        Assert.Equal("c", Player.GetComponent<SpriteRenderer>().sprite.name);
    }

    [Fact]
    public void Steering_OnlyASwipeLongerThanTheThresholdCounts()
    {
        Play();
        Run("wait 0.1");
        // This hand-made drag runs 150 along x, from Began to Ended, and should fall under the
        // swipe threshold.
        Engine.PutTouches(new Touch { phase = TouchPhase.Began });
        Engine.Frame();
        Engine.PutTouches(new Touch { phase = TouchPhase.Ended, position = new Vector2(150, 0) });
        Engine.Frame();
        // The short drag leaves the course unchanged, so x reads 9.2.
        Assert.Equal(9.2f, Position(Player).x, 3);
        Run("swipe right");
        Assert.Equal(9f, Position(Player).x, 3);
        Run("wait 0.1");
        // After the counted swipe, x rises by 0.6 in 0.1 seconds, so the player now heads right.
        Assert.Equal(9.6f, Position(Player).x, 3);
    }

    [Fact]
    public void Steering_TeleporterCarriesThePlayerToTheOtherEnd()
    {
        Play();
        Run("up");
        // Each Until waits for a junction before the next turn, which traces a path to row 6 at
        // the left edge.
        Until(new Vector2(6, 2));
        Run("left");
        Until(new Vector2(6, 4));
        Run("up");
        Until(new Vector2(4, 4));
        Run("left");
        Until(new Vector2(4, 6));
        Run("wait 0.6");
        Assert.Equal(6, Position(Player).y);
        // After 0.6 seconds of heading left, the player is still on row 6 but at x 13 to 15, on
        // the far side.
        Assert.InRange(Position(Player).x, 13, 15);
    }

    [Fact]
    public void Ghosts_ChaseTargetsDependOnTheirType()
    {
        Play();
        Park(new Vector2(11, 6));
        Assert.Equal(new Vector2(11, 6), Private(Ghost("Red"), "GetTargetPath"));
        // Yellow aims four cells left of the player at (11, 6), not at the player itself.
        Assert.Equal(new Vector2(7, 6), Private(Ghost("Yellow"), "GetTargetPath"));
        // Red's cell (8, 8) and the pivot (9, 6) are 2.24 apart: twice that on both axes.
        Assert.Equal(new Vector2(12.472136f, 12.472136f), Private(Ghost("Purple"), "GetTargetPath"));
        // Green's target changes with where the player is: (1, 1) here, but the player's own cell
        // once it is parked at (20, 20).
        Assert.Equal(new Vector2(1, 1), Private(Ghost("Green"), "GetTargetPath"));
        Park(new Vector2(20, 20));
        Assert.Equal(new Vector2(20, 20), Private(Ghost("Green"), "GetTargetPath"));
    }

    [Fact]
    public void Ghosts_FrightSlowsAndBlinksThenTheEarlierModeAndSpeedReturn()
    {
        Play();
        Park(new Vector2(27, 35));
        EnemyController red = Ghost("Red");
        Animator look = red.GetComponent<Animator>();
        Run("wait 1");
        red.StartAfraidMode();
        Assert.Equal(red.afraidSpeed, red.moveSpeed);
        Run("wait 6.9");
        // Blinking starts near the end: the ghost looks Frightened at 7.9 seconds, White at 8.1
        // and Frightened again at 8.2.
        Assert.Equal("Frightened", look.runtimeAnimatorController.name);
        Run("wait 0.2");
        Assert.Equal("White", look.runtimeAnimatorController.name);
        Run("wait 0.1");
        Assert.Equal("Frightened", look.runtimeAnimatorController.name);
        Run("wait 2.8");
        // Ten seconds after the fright began, the earlier mode, speed and music are all back.
        Assert.Equal(EnemyController.Mode.Running, Private(red, "currentMode"));
        Assert.Equal(red.normalSpeed, red.moveSpeed);
        Assert.Equal("Gameplay", Music.clip.name);
        // The fright held the schedule: Running still has a second of its seven to go.
        Run("wait 5.9");
        Assert.Equal(EnemyController.Mode.Running, Private(red, "currentMode"));
        Run("wait 0.2");
        // After 6.1 seconds the held Running time is used up and Chase follows.
        Assert.Equal(EnemyController.Mode.Chase, Private(red, "currentMode"));
    }

    [Fact]
    public void Ghosts_EatenEyesGoHomeFastAndComeOutChasing()
    {
        Play();
        EnemyController red = Ghost("Red");
        red.StartAfraidMode();
        Run("wait 1");
        Meet(red);
        Run("wait 0.75");
        Park(new Vector2(27, 35));
        Assert.Equal(red.eatenSpeed, red.moveSpeed);
        // Eaten eyes have no animator controller and move at eatenSpeed.
        Assert.Null(red.GetComponent<Animator>().runtimeAnimatorController);
        // The 600-frame bound keeps the wait finite if the ghost never leaves Eaten.
        for (int frame = 0; frame < 600 && EnemyController.Mode.Eaten.Equals(Private(red, "currentMode")); frame++)
        {
            Engine.Frame();
        }
        // The eyes end at the house cell (8, 7), then come out in Chase at normal speed and rise
        // above row 8.
        Assert.Equal(new Vector2(8, 7), new Vector2(Mathf.RoundToInt(Position(red.gameObject).x), Mathf.RoundToInt(Position(red.gameObject).y)));
        Assert.Equal(EnemyController.Mode.Chase, Private(red, "currentMode"));
        Assert.Equal(red.normalSpeed, red.moveSpeed);
        Run("wait 0.5");
        Assert.True(Position(red.gameObject).y > 8);
    }

    [Fact]
    public void Ghosts_NeverTurnBackAndOnlyEatenEyesGoDownIntoTheHouse()
    {
        Play();
        // Below the house, so that going down at the entrance would be the shortest way.
        Park(new Vector2(8, 4));
        string[] colors = { "Red", "Yellow", "Purple", "Green" };
        Dictionary<string, Vector2> heading = new Dictionary<string, Vector2>();
        bool leftHouse = false;
        for (int frame = 0; frame < 3000; frame++)
        {
            Engine.Frame();
            foreach (string color in colors)
            {
                Vector2 position = Position(Ghost(color).gameObject);
                Vector2 direction = (Vector2)Private(Ghost(color), "direction");
                // On the first frame there is no stored heading for a ghost, so the check is
                // skipped.
                Assert.False(heading.ContainsKey(color) && heading[color] == direction * -1, color + " turned back");
                heading[color] = direction;
                bool inHouse = Mathf.RoundToInt(position.x) == 8 && position.y < 7.9f && position.y > 4.5f;
                // No ghost is eaten here, so heading down in column 8 between y 4.5 and 7.9 counts
                // as entering the house.
                Assert.False(inHouse && direction == Vector2.down, color + " went down into the house");
                leftHouse |= color != "Red" && position.y > 8;
            }
        }
        // At least one ghost other than Red must have gone above row 8, out of the house.
        Assert.True(leftHouse);
    }
}
