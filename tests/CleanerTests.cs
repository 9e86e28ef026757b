using System;
using System.Linq;
using cleaner;
using GTA;
using GTA.Math;
using Xunit;

namespace Tests
{
    public class CleanerTests
    {
        readonly Play play = new Play();
        main Job => play.Script<main>();
        /// <summary>
        /// The point 3.5 m behind the van's centre and 1.3 m lower, where the rear door is; it is
        /// worked out again on each read, so it follows the van.
        /// </summary>
        Vector3 Door => Job.companyCar.GetOffsetInWorldCoords(new Vector3(0.0f, -3.5f, -1.3f));

        /// <summary>
        /// The depot point is where the first test finds the depot blip, and E there clocks in.
        /// </summary>
        string ClockIn() => play.Run("goto -621.439 -1640.799 24.5", "key E");

        /// <summary>Clocks in, sources a call from the van and drives the van to the scene.</summary>
        string TakeCall()
        {
            ClockIn();
            play.Goto(Job.companyCar.Position);
            // Entering the van and pressing E sources the work, so the returned output holds the
            // order notification.
            string call = play.Run("enter", "key E");
            play.Goto(Job.crimeAreaPos + new Vector3(5, -5, 0));
            play.Run("leave");
            return call;
        }

        /// <summary>
        /// Mirrors the supplies menu's selection; it starts at 0 with the menu and stays in step
        /// only while every menu key goes through Take.
        /// </summary>
        int selection;

        /// <summary>Picks the supplies menu's item at the van's rear door; the menu keeps its selection.</summary>
        void Take(int item)
        {
            play.Goto(Door);
            play.Run("key E");
            // Down wraps over the four items, so going from selection 3 to item 1 presses Down
            // twice (3 to 0, then 0 to 1).
            for (; selection != item; selection = (selection + 1) % 4)
                play.Run("key Down");
            play.Run("key Return");
        }

        /// <summary>
        /// Mop on the blood, evidence bag on each of the three props, body bag on the victim; the
        /// last press's output is returned for the final subtitle check.
        /// </summary>
        string CleanAll()
        {
            Take(0);
            play.Goto(Job.deadVictimPos);
            play.Run("key E");
            Take(1);
            foreach (Prop evidence in new[] { Job.evidence1, Job.evidence2, Job.evidence3 })
            {
                play.Goto(evidence.Position);
                play.Run("key E");
            }
            Take(2);
            play.Goto(Job.victim.Position);
            return play.Run("key E");
        }

        /// <summary>The next call starts with no work done: when it times out, escaping pays nothing.</summary>
        void NextCallWithNoWorkPaysNothing()
        {
            int money = Game.Player.Money;
            // The player is still in the van, so E sources the next call, and 200000 ms of waiting
            // lets that call time out.
            play.Run("key E", "wait 200000");
            // At 101 m from the new scene the job counts as escaped; in the time-out test, 90 m is
            // not yet enough.
            Assert.Contains("We expected professionalism.", play.Goto(Job.crimeAreaPos + new Vector3(101, 0, 0)));
            Assert.Equal(money, Game.Player.Money);
        }

        [Fact]
        public void LoadNotifiesAndPutsTheDepotBlip()
        {
            Assert.Contains("notification: Cleaner Job | v1.0 by eltario | Mod has been loaded", play.Run());
            Assert.Contains("blip GarbageTruck \"Dirty Work\" at (-621.44, -1640.8, 24.5)", play.Run("look"));
        }

        [Fact]
        public void ClockInMakesTheVanAndClockOutRemovesIt()
        {
            Assert.Contains("help: Press ~INPUT_CONTEXT~ to clock out.", ClockIn());
            string world = play.Run("look");
            Assert.Contains("Vehicle Burrito2 at (-627.3, -1645.6, 25.83) plate KILLBUGS", world);
            Assert.Contains("blip PersonalVehicleCar", world);
            play.Goto(Job.companyCar.Position);
            play.Run("enter", "key E", "leave", "goto -621.439 -1640.799 24.5", "key E");
            // Only the player line, the player ped and the depot blip are left; the van and its
            // blip are gone.
            Assert.Equal(3, play.Run("look").Trim().Split('\n').Length);
        }

        [Fact]
        public void SourceWorkSendsAnOrderAndStagesTheScene()
        {
            ClockIn();
            play.Goto(Job.companyCar.Position);
            // With a wanted level the van gives no order; the order comes once the level is back
            // at 0.
            Game.Player.WantedLevel = 1;
            Assert.DoesNotContain("New Order", play.Run("enter", "key E"));
            Game.Player.WantedLevel = 0;
            string call = play.Run("key E");
            // The scene is one of three fixed spots, told apart by X alone.
            Assert.Contains(new[] { -1100.5f, 250.3f, -300f }, x => x == Job.crimeAreaPos.X);
            Assert.Matches(@"New Order \| Street at -?\d+, -?\d+\. You got a 1 minute lead\.", call);
            Assert.True(Job.victim.IsDead);
            Assert.True(Job.killer.IsDead);
            string world = play.Run("look");
            Assert.Contains("\"Crime Scene\" at " + Job.crimeAreaPos + " route", world);
            // Exactly three evidence props are listed: a wallet, a phone and a pistol.
            Assert.Equal(3, world.Split('\n').Count(l => l.Contains(" Prop prop_ld_wallet_01 ") || l.Contains(" Prop prop_npc_phone ") || l.Contains(" Prop w_pi_pistol ")));
            // The third evidence prop carries a blip with the default sprite and no name.
            Assert.Contains("blip 0 \"\" at #" + Job.evidence3.Handle, world);
        }

        [Fact]
        public void SuppliesMenuOpensAtTheRearDoorAndHandsOutTools()
        {
            TakeCall();
            Assert.Contains("help: Press ~INPUT_CONTEXT~ to interact.", play.Goto(Door));
            Assert.Contains("text \"> Take the mop.\"", play.Run("key E"));
            // The first E opened the back right door, and the second E closes it again.
            Assert.Contains("open doors [BackRightDoor]", play.Run("tick", "look"));
            Assert.Contains("open doors []", play.Run("key E", "tick", "look"));
            Take(0);
            Assert.True(Job.mopping);
            // The mop is attached to the player, entity #1, and attachment ignores offsets in the
            // stub, so the mop reads the player's spot at the door.
            Assert.Contains("prop_cs_mop_s at " + Door + " attached to #1", play.Run("look"));
            Take(1);
            // Taking a new tool ends the previous one: the mop is deleted, so it reads as dead.
            Assert.True(Job.collecting && !Job.mopping && Job.mop.IsDead);
            Take(2);
            Assert.True(Job.bagging && !Job.collecting);
            Take(3);
            // Item 3 hands out no tool and clears every tool flag.
            Assert.False(Job.mopping || Job.collecting || Job.bagging || Job.interacting);
        }

        [Fact]
        public void MopClearsTheBloodOnceACall()
        {
            TakeCall();
            Take(0);
            // The blood can still be reached from 1.5 m away.
            play.Goto(Job.deadVictimPos + new Vector3(1.5f, 0, 0));
            Vector3 spot = Job.deadVictimPos;
            // The blood native is not in the stub's Hash enum, so the call is printed with its
            // hash in hex, followed by the spot's coordinates.
            string blood = FormattableString.Invariant($"native 0x9C30613D50A6ADEF({spot.X}, {spot.Y}, {spot.Z}, 5, 1)");
            Assert.Contains(blood, play.Run("key E"));
            // A second press at the same spot calls nothing, because the blood is cleared only
            // once a call.
            Assert.DoesNotContain("0x9C30613D50A6ADEF", play.Run("key E"));
        }

        [Fact]
        public void EvidenceBagTakesOnePropAPress()
        {
            TakeCall();
            Take(1);
            // Both props lie on one spot, so one press must take only the first.
            Job.evidence2.Position = Job.evidence1.Position;
            play.Goto(Job.evidence1.Position);
            play.Run("key E");
            Assert.True(Job.evidence1.IsDead);
            Assert.False(Job.evidence2.IsDead);
        }

        [Fact]
        public void BodyBagTakesTheBody()
        {
            TakeCall();
            Take(2);
            Assert.Contains("help: Press ~INPUT_CONTEXT~ to bag the ~r~body~w~.", play.Goto(Job.victim.Position));
            play.Run("key E");
            // The body was deleted, so it reads as dead and sits at the origin.
            Assert.True(Job.victim.IsDead && Job.victim.Position.DistanceTo(Vector3.Zero) == 0);
            // The bag hangs on the player, who stands where the victim lay.
            Assert.Contains("xm_prop_body_bag at " + Job.deadVictimPos + " attached to #1", play.Run("look"));
        }

        [Fact]
        public void UsedToolsAreStowedAtTheDoorOrInAVehicle()
        {
            TakeCall();
            Take(0);
            play.Goto(Job.deadVictimPos);
            play.Run("key E");
            play.Goto(Door);
            // Walking back to the door is enough to stow the used mop.
            Assert.True(Job.mop.IsDead);
            Assert.False(Job.mopping || Job.interacting);
            Take(1);
            play.Goto(Job.companyCar.Position);
            // Getting into the van stows the evidence bag as well.
            play.Run("enter");
            Assert.False(Job.collecting);
        }

        [Fact]
        public void CleanSceneAndDriveAwayPays5000()
        {
            TakeCall();
            Assert.Contains("subtitle: Leave the area.", CleanAll());
            play.Goto(Job.companyCar.Position);
            play.Run("enter");
            // At 70 m from the body no pay has come yet; at 76 m it has.
            play.Goto(Job.deadVictimPos + new Vector3(70, 0, 0));
            Assert.Equal(0, Game.Player.Money);
            Assert.Contains("RE: New Order | Money transferred.", play.Goto(Job.deadVictimPos + new Vector3(76, 0, 0)));
            Assert.Equal(5000, Game.Player.Money);
            NextCallWithNoWorkPaysNothing();
        }

        [Fact]
        public void TimeOutBringsThePoliceAndEscapingPaysForWorkDone()
        {
            TakeCall();
            Take(0);
            play.Goto(Job.deadVictimPos);
            // Waiting out the lead brings one wanted star.
            play.Run("key E", "wait 200000");
            Assert.Equal(1, Game.Player.WantedLevel);
            play.Goto(Job.companyCar.Position);
            play.Run("enter");
            play.Goto(Job.crimeAreaPos + new Vector3(90, 0, 0));
            // A call that timed out with only the blood cleaned pays half, 2500.
            Assert.Contains("This will take a hit on your paycheck.", play.Goto(Job.crimeAreaPos + new Vector3(101, 0, 0)));
            Assert.Equal(2500, Game.Player.Money);
            Assert.False(Job.onCall);

            // The wanted level is cleared because, as the sourcing test shows, no order comes
            // while it is set.
            Game.Player.WantedLevel = 0;
            NextCallWithNoWorkPaysNothing();
        }

        [Fact]
        public void WreckedVanEndsTheJob()
        {
            TakeCall();
            // wreck sets the nearest vehicle, the van, to zero health and stops its engine.
            Assert.Contains("notify: Your equipment has been destroyed.", play.Run("wreck"));
            Assert.False(Job.onJob);
            // Only the player line, the player ped and the depot blip remain.
            Assert.Equal(3, play.Run("look").Trim().Split('\n').Length);
        }

        [Fact]
        public void ShutdownRemovesAllTheJobMade()
        {
            TakeCall();
            Take(0);
            // quit raises Aborted and then lists the world: the heading line, the player line and
            // the player ped, with no blips and no tools left.
            string[] left = play.Run("quit").Trim().Split('\n');
            Assert.Equal(new[] { "left in the world:", "#1 Ped player" }, new[] { left[0], left[2].Substring(0, 13) });
            Assert.Equal(3, left.Length);
        }
    }
}
