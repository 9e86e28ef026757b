/*
 * Runs a clean-up job for the game as a script: the player clocks in at a fixed marker to get a
 * van, then sources work from inside it, which picks a random crime scene read from an XML file,
 * spawns a victim and a shooter, and starts a deadline. Ticks, key presses and menu selections all
 * read and write one shared set of boolean flags, so each handler acts only once earlier steps
 * have set the flags it checks. Evidence props appear when the victim is found dead, and the
 * player takes tools from the van menu to mop blood, collect evidence and bag the body. Payment
 * comes when the scene is cleared and the van is driven away with no wanted level; death, a
 * destroyed van or clocking out resets the flags and deletes spawned entities.
 */
using GTA;
using GTA.Math;
using GTA.Native;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NativeUI;
using Xml = System.Xml;

namespace cleaner
{
    /// <summary>
    /// A single instance holds all job state in public fields; the game's script host drives it
    /// through the Tick, KeyDown and Aborted events wired up in the constructor.
    /// </summary>
    public class main : Script
    {
        /// <summary>
        /// Set by clocking in and cleared by clocking out or by the van or player dying; most of
        /// onTick, and the work-sourcing key, only run while it is true.
        /// </summary>
        public bool onJob = false;
        /// <summary>
        /// Tool modes. ItemSelectHandler sets at most one of these three at a time, and onTick
        /// shows the matching subtitle and proximity prompts for whichever is set.
        /// </summary>
        public bool mopping = false;
        public bool collecting = false;
        public bool bagging = false;

        /// <summary>
        /// Set once a tool action finishes (body bagged, evidence picked up, blood mopped). While
        /// true, onTick stores the tools when the player reaches the van's rear marker, and
        /// onKeyDown will not toggle the van menu.
        /// </summary>
        public bool interacting = false;
        /// <summary>
        /// True while the job deadline is armed; onTick compares initTime against Game.GameTime
        /// only while this is set.
        /// </summary>
        public bool counting = false;
        /// <summary>
        /// True from sourcing work until the job is paid out or abandoned; a new job can only be
        /// sourced while it is false.
        /// </summary>
        public bool onCall = false;
        /// <summary>
        /// Set by mopping at deadVictimPos; it blocks a second mop action on the same job and is
        /// one of the payout conditions in onTick.
        /// </summary>
        public bool cleanedBlood = false;
        /// <summary>
        /// Records that at least one clean-up step was done on the current job; when the player
        /// flees police far from the scene it decides between the reduced payment and none.
        /// </summary>
        public bool worked = false;

        /// <summary>
        /// Deadline as a Game.GameTime value in milliseconds, computed when work is sourced.
        /// </summary>
        public int initTime;

        public Blip cleanerJobBlip;
        public Blip crimeAreaBlip;

        /// <summary>
        /// Clock-in and clock-out spot; the job blip and the marker drawn every tick use it, and
        /// the E key acts within 1.75 units of it.
        /// </summary>
        public Vector3 cleanerJob = new Vector3(-621.439f, -1640.799f, 24.5f);
        public Ped victim;
        public Ped killer;

        public Vehicle companyCar;
        /// <summary>
        /// Captured in onTick when the victim is first seen dead; evidence spawns around it, the
        /// body bag appears at it, mopping is checked against it and the payout distance is
        /// measured from it.
        /// </summary>
        public Vector3 deadVictimPos;
        /// <summary>
        /// Chosen at random from crimeScenes when work is sourced; the victim and shooter spawn
        /// here and the wanted-level abandonment check measures from it.
        /// </summary>
        public Vector3 crimeAreaPos;

        public Prop bodybag;
        public Prop mop;

        /// <summary>
        /// The three props spawned once per job around the body; collecting deletes them one at a
        /// time and the payout check reads their IsDead state.
        /// </summary>
        public Prop evidence1;
        public Prop evidence2;
        public Prop evidence3;

        /// <summary>
        /// Filled from pos elements in the XML; it must hold at least one entry before work is
        /// sourced, as indexing an empty list at rand.Next(0) throws.
        /// </summary>
        List<Vector3> crimeScenes = new List<Vector3>();
        /// <summary>
        /// Prop model names from item elements; it must be non-empty before the victim dies,
        /// because evidence models are drawn from it by index.
        /// </summary>
        List<string> evidence = new List<string>();

        /// <summary>
        /// Set when the victim and shooter are spawned and cleared right after evidence is spawned,
        /// so evidence appears once per job.
        /// </summary>
        public bool escape;

        Random rand = new Random();

        /// <summary>
        /// Only processed while a menu is open; the menu is opened and closed by toggling
        /// carMenu.Visible.
        /// </summary>
        MenuPool mainPool;
        public UIMenu carMenu;
        /// <summary>
        /// ItemSelectHandler tells these items apart by reference, so each must be the same
        /// instance added to carMenu.
        /// </summary>
        public UIMenuItem mopButton = new UIMenuItem("Take the mop.", "Used to clean up fluids.");
        public UIMenuItem bagButton = new UIMenuItem("Take the evidence bag.", "Used to gather IDs, guns, etc.");
        public UIMenuItem bodyButton = new UIMenuItem("Take the body bags.", "Do I have to explain?");
        public UIMenuItem returnItems = new UIMenuItem("Return current equipment", "Stores the tools in the van.");
        /// <summary>
        /// Subscribes the handlers, places the job blip, builds the van menu and then reads the
        /// XML; an exception from reading or parsing the file leaves the script unconstructed.
        /// </summary>
        public main()
        {
            Tick += onTick;
            Aborted += OnShutdown;
            KeyDown += onKeyDown;

            SMS("CHAR_MP_FM_CONTACT", "Cleaner Job", "v1.0 by eltario", "Mod has been loaded ~g~successfully~w~.");
            cleanerJobBlip = World.CreateBlip(cleanerJob);
            cleanerJobBlip.Sprite = BlipSprite.GarbageTruck;
            cleanerJobBlip.Name = "Dirty Work";
            cleanerJobBlip.IsShortRange = true;

            mainPool = new MenuPool();

            carMenu = new UIMenu("Cleaning Supplies", "");
            mainPool.Add(carMenu);

            carMenu.AddItem(mopButton);
            carMenu.AddItem(bagButton);
            carMenu.AddItem(bodyButton);
            carMenu.AddItem(returnItems);

            carMenu.OnItemSelect += ItemSelectHandler;

            // parse cleaner.xml
            using (Xml.XmlReader reader = Xml.XmlReader.Create("scripts\\cleaner.xml"))
            {
                // Walks every element in document order regardless of nesting, so item and pos
                // elements may sit anywhere in the file.
                while (reader.Read())
                {
                    if (reader.NodeType == Xml.XmlNodeType.Element)
                    {
                        if (reader.Name == "item")
                        {
                            // Reads the element's text as a model name and moves the reader past
                            // its end tag.
                            evidence.Add(reader.ReadElementContentAsString());
                        }
                        else if (reader.Name == "pos")
                        {
                            // Coordinates are parsed with the invariant culture so a dot is the
                            // decimal separator on any system locale; a pos element that has
                            // attributes but lacks x, y or z makes float.Parse throw here.
                            if (reader.HasAttributes)
                            {
                                crimeScenes.Add(new Vector3(float.Parse(reader.GetAttribute("x"), System.Globalization.CultureInfo.InvariantCulture), float.Parse(reader.GetAttribute("y"), System.Globalization.CultureInfo.InvariantCulture), float.Parse(reader.GetAttribute("z"), System.Globalization.CultureInfo.InvariantCulture)));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs every frame. The job checks sit inside the onJob block and are evaluated in order,
        /// so a reset near the top clears flags that later checks in the same tick read.
        /// </summary>
        public void onTick(object sender, EventArgs e)
        {
            // vehicle and player checks
            if (onJob == true)
            {
                // rebuild truck
                if (companyCar.IsDead || Game.Player.Character.IsDead)
                {
                    // Losing the van or dying ends the whole shift: every flag is cleared and
                    // every spawned entity, the van included, is deleted, so the player must clock
                    // in again.
                    UI.Notify("Your equipment has been destroyed. To resume work, clock in again.");

                    onJob = false;

                    mopping = false;
                    collecting = false;
                    bagging = false;

                    interacting = false;
                    counting = false;
                    onCall = false;
                    cleanedBlood = false;
                    worked = false;

                    // clear mod items
                    clearModItems(blip: true, victimBool: true, killerBool: true, bodybagBool: true, companyCarBool: true, mopBool: true, allEvidence: true);
                }

                // checks if the player got a cop chasing them
                if (Game.Player.WantedLevel >= 1)
                {
                    // Any wanted level hides the crime blip. The job is only abandoned while on
                    // call and with the van at least 100 units from the scene; closer than that
                    // the job continues.
                    UI.ShowSubtitle("Escape the police.");

                    if (crimeAreaBlip != null)
                    {
                        crimeAreaBlip.Remove();
                    }

                    if (onCall == true)
                    {
                        // checks if the player is too far away from the van
                        if (companyCar != null && companyCar.Position.DistanceTo(crimeAreaPos) >= 100)
                        {
                            if (worked == true)
                            {
                                // Partial credit when some clean-up was done: 2500 instead of the
                                // full 5000. Clearing counting also disarms the deadline.
                                SMS("CHAR_BLANK_ENTRY", "2135550123", "RE: New Order", "This will take a hit on your paycheck.");

                                // reduced pay
                                Game.Player.Money += 2500;

                                onCall = false;
                                cleanedBlood = false;
                                counting = false;
                                worked = false;

                                // clear mod items
                                clearModItems(blip: false, victimBool: true, killerBool: true, bodybagBool: true, companyCarBool: false, mopBool: true, allEvidence: true);
                            }
                            else
                            {
                                // No clean-up done, so no money; the job ends the same way and the
                                // van stays for sourcing new work.
                                SMS("CHAR_BLANK_ENTRY", "2135550123", "RE: New Order", "We expected professionalism.");

                                onCall = false;
                                cleanedBlood = false;
                                counting = false;
                                worked = false;

                                // clear mod items
                                clearModItems(blip: false, victimBool: true, killerBool: true, bodybagBool: true, companyCarBool: false, mopBool: true, allEvidence: true);
                            }
                        }
                    }
                }

                // tells the player to evade from authorities
                if (onCall == true && (cleanedBlood == true) && !victim.IsInRangeOf(crimeAreaPos, 100) && evidence1.IsDead == true && evidence2.IsDead == true && evidence3.IsDead == true)
                {
                    // Payout stage: blood mopped, the victim not within 100 units of the scene and
                    // all three evidence props reporting IsDead.
                    UI.ShowSubtitle("Leave the area.");

                    if (crimeAreaBlip != null)
                    {
                        crimeAreaBlip.Remove();
                    }

                    // the necessary distance has to be reached to receive payment
                    if (companyCar != null && World.CalculateTravelDistance(companyCar.Position, deadVictimPos) >= 75 && Game.Player.WantedLevel == 0)
                    {
                        SMS("CHAR_BLANK_ENTRY", "2135550123", "RE: New Order", "Money transferred.");

                        // Full payment. Only the call state is cleared; the van and its blip
                        // remain for the next job.
                        Game.Player.Money += 5000;

                        onCall = false;
                        cleanedBlood = false;
                        counting = false;
                        worked = false;

                        UI.ShowSubtitle("");
                    }
                }

                // this checks if the van exists and the engine is off, then draws the marker at the back door.
                if (companyCar != null)
                {
                    if (companyCar.EngineRunning == false)
                    {
                        // The rear interaction point sits 3.5 units behind the van and 1.3 below
                        // its origin; the same offset is used by the menu toggle in onKeyDown and
                        // by the tool-return check below. The marker shows within 10 units and
                        // only while the engine is off.
                        DrawCustomMarker(companyCar.GetOffsetInWorldCoords(new Vector3(0.0f, -3.5f, -1.3f)), 10.0f, new Vector3(1.0f, 1.0f, 1.0f), Color.Yellow, "Press ~INPUT_CONTEXT~ to interact.");
                    }
                }

                // checks if the killer killed the ped, then makes them escape and leaves evidence for the player to clean up
                if (killer != null && victim != null)
                {
                    // Runs once per job because escape is cleared at the end. Each of the three
                    // props takes an independently random model, so the same model can appear more
                    // than once, spread within 2.5 units of the body.
                    if (victim.IsDead == true && escape == true)
                    {
                        deadVictimPos = victim.Position;

                        // spawning the objects the player can collect
                        Prop[] propArray = new Prop[3];

                        propArray[0] = evidence1 = World.CreateProp(evidence[rand.Next(evidence.Count)], deadVictimPos.Around(2.5f), Vector3.Zero, true, true);
                        propArray[1] = evidence2 = World.CreateProp(evidence[rand.Next(evidence.Count)], deadVictimPos.Around(2.5f), Vector3.Zero, true, true);
                        propArray[2] = evidence3 = World.CreateProp(evidence[rand.Next(evidence.Count)], deadVictimPos.Around(2.5f), Vector3.Zero, true, true);

                        foreach(Prop prop in propArray)
                        {
                            // A small push scatters each prop, and a half-size blip marks it for
                            // the collect step.
                            prop.ApplyForce(new Vector3(1.0f, 1.0f, 1.0f));
                            prop.AddBlip().Scale = 0.5f;
                        }

                        killer.Task.RunTo(crimeAreaPos.Around(100.0f));
                        killer.Delete();

                        escape = false;
                    }
                }

                // fixes bugged animation of the worker, sometimes they would carry the mop nowhere
                if ((mopping == true || collecting == true || bagging == true) && Game.Player.Character.IsInVehicle() == true)
                {
                    // Getting into any vehicle while holding a tool drops it: props deleted and
                    // all tool modes cleared, like returning the tools, but with no fade.
                    UI.ShowSubtitle("");

                    if (mop != null)
                    {
                        mop.Delete();
                    }

                    if (bodybag != null)
                    {
                        bodybag.Delete();
                    }

                    Function.Call(Hash.SET_PED_CURRENT_WEAPON_VISIBLE, Game.Player.Character, 9, 0, 0, 0);

                    mopping = false;
                    bagging = false;
                    collecting = false;
                    interacting = false;
                }

                // stepped out of screen interact marker.
                if (interacting == true)
                {
                    // Returning to the van's rear point after a tool action stores the tools. Each
                    // Script.Wait blocks this script for 300 ms, so nothing else in onTick runs
                    // during the fade.
                    if (Game.Player.Character.Position.DistanceTo(companyCar.GetOffsetInWorldCoords(new Vector3(0.0f, -3.5f, -1.3f))) <= 1.75f)
                    {
                        // fade out
                        Game.FadeScreenOut(300);
                        Script.Wait(300);

                        if (mop != null)
                        {
                            mop.Delete();
                        }

                        if (bodybag != null)
                        {
                            bodybag.Delete();
                        }

                        Function.Call(Hash.SET_PED_CURRENT_WEAPON_VISIBLE, Game.Player.Character, 9, 0, 0, 0);

                        mopping = false;
                        bagging = false;
                        collecting = false;
                        interacting = false;

                        //fade in
                        Script.Wait(300);
                        Game.FadeScreenIn(300);
                    }
                }

                if (carMenu.Visible == true && companyCar != null)
                {
                    // Re-evaluated every tick, so the rear right door stays open exactly while the
                    // supplies menu is showing.
                    companyCar.OpenDoor(VehicleDoor.BackRightDoor, true, true);
                }
                else if (carMenu.Visible == false && companyCar != null)
                {
                    companyCar.CloseDoor(VehicleDoor.BackRightDoor, true);
                }

                // checks for options from menu
                if (bagging == true)
                {
                    // The prompt appears within 1.5 units of the victim, while the key press in
                    // onKeyDown accepts up to 1.75.
                    UI.ShowSubtitle("Bag the ~r~body~w~ and place it in the van.");

                    // check if the player is near the victim
                    if (victim != null && Game.Player.Character.Position.DistanceTo(victim.Position) <= 1.5f)
                    {
                        UI.ShowHelpMessage("Press ~INPUT_CONTEXT~ to bag the ~r~body~w~.");
                    }
                }

                // checks if the player has the ability to call for work
                if (companyCar != null)
                {
                    if (onCall == false && Game.Player.Character.IsInVehicle(companyCar) && Game.Player.WantedLevel == 0)
                    {
                        // Shown only while sitting in the company van with no active call and no
                        // wanted level, the same conditions the E handler checks.
                        UI.ShowHelpMessage("Press ~INPUT_CONTEXT~ to source work.");
                    }
                }

                // checks if player has collection mode enabled
                if (collecting == true)
                {
                    // Each of the three proximity checks shows the same prompt; when two props are
                    // close, the later call replaces the earlier message in the same frame.
                    UI.ShowSubtitle("Pick up the ~g~evidence~w~ into your bag and drop it off in the van.");

                    if (evidence1 != null && Game.Player.Character.Position.DistanceTo(evidence1.Position) <= 1.5f)
                    {
                        UI.ShowHelpMessage("Press ~INPUT_CONTEXT~ to bag the ~g~evidence~w~.");
                    }
                    if (evidence2 != null && Game.Player.Character.Position.DistanceTo(evidence2.Position) <= 1.5f)
                    {
                        UI.ShowHelpMessage("Press ~INPUT_CONTEXT~ to bag the ~g~evidence~w~.");
                    }
                    if (evidence3 != null && Game.Player.Character.Position.DistanceTo(evidence3.Position) <= 1.5f)
                    {
                        UI.ShowHelpMessage("Press ~INPUT_CONTEXT~ to bag the ~g~evidence~w~.");
                    }

                }

                // checks if player has mopping mode enabled
                if (mopping == true)
                {
                    // The mop prompt disappears once cleanedBlood is set, matching the one-shot
                    // mop action in onKeyDown.
                    UI.ShowSubtitle("Clean the blood off the floor and place the mop in the van.");

                    // draws on ground with mop
                    if (cleanedBlood == false && victim != null && Game.Player.Character.Position.DistanceTo(deadVictimPos) <= 1.5f)
                    {
                        UI.ShowHelpMessage("Press ~INPUT_CONTEXT~ to clean up the ~r~blood~w~.");
                    }

                }


            }

            // this outputs when the time has run out on the cleaning company calling for a body to be removed.
            if (initTime <= Game.GameTime && counting == true)
            {
                // Checked outside the onJob block. Missing the deadline sets a one-star wanted
                // level, which in turn triggers the abandonment check above on later ticks.
                Game.Player.WantedLevel = 1;
                counting = false;
            }

            if (mainPool != null && mainPool.IsAnyMenuOpen() == true)
            {
                mainPool.ProcessMenus();
            }

            // this checks if the player has already clocked in or not, to decide what to break
            if (onJob == false)
            {
                // Both states draw the same marker at the job spot; only the prompt text depends
                // on onJob.
                DrawCustomMarker(cleanerJob, 50.0f, new Vector3(1.0f, 1.0f, 1.0f), Color.Yellow, "Press ~INPUT_CONTEXT~ to clock in.");
            }
            else
            {
                DrawCustomMarker(cleanerJob, 50.0f, new Vector3(1.0f, 1.0f, 1.0f), Color.Yellow, "Press ~INPUT_CONTEXT~ to clock out.");
            }
        }

        /// <summary>
        /// Only the E key does anything. The blocks are independent ifs run in order, and earlier
        /// blocks change flags that later blocks test within the same key press.
        /// </summary>
        public void onKeyDown(object sender, KeyEventArgs e)
        {
            // Clocking in and out share one key press within 1.75 units of the job spot and are
            // chosen by onJob.
            if (Game.Player.Character.Position.DistanceTo(cleanerJob) <= 1.75f && e.KeyCode == Keys.E)
            {
                if (onJob == false)
                {
                    Game.FadeScreenOut(300);
                    Script.Wait(300);

                    onJob = true;

                    // The van spawns at a fixed spot near the job marker with heading 60.44 and
                    // gets a vehicle blip.
                    companyCar = World.CreateVehicle(VehicleHash.Burrito2, new Vector3(-627.3f, -1645.6f, 25.825f), 60.44f);
                    companyCar.AddBlip().Sprite = BlipSprite.PersonalVehicleCar;
                    companyCar.NumberPlate = "KILLBUGS";

                    Script.Wait(300);
                    Game.FadeScreenIn(300);
                }
                else if (onJob == true)
                {
                    Game.FadeScreenOut(300);
                    Script.Wait(300);

                    onJob = false;

                    // Entities are deleted before the flags are cleared; the van is deleted too,
                    // so clocking in again spawns a new one.
                    clearModItems(blip: true, victimBool: true, killerBool: true, bodybagBool: true, companyCarBool: true, mopBool: true, allEvidence: true);

                    mopping = false;
                    collecting = false;
                    bagging = false;
                    interacting = false;
                    counting = false;
                    onCall = false;
                    cleanedBlood = false;
                    worked = false;

                    Script.Wait(300);
                    Game.FadeScreenIn(300);
                }
            }

            if (companyCar != null && Game.Player.Character.Position.DistanceTo(companyCar.GetOffsetInWorldCoords(new Vector3(0.0f, -3.5f, -1.3f))) <= 1.75f && interacting == false && e.KeyCode == Keys.E)
            {
                // Toggles the menu open or closed; locked while interacting so tools already in
                // use have to be returned at the rear point first.
                carMenu.Visible = !carMenu.Visible;
            }

            // Sourcing work requires being on the job, inside the company van, with no active call
            // and no wanted level.
            if (onJob == true && onCall == false && Game.Player.WantedLevel == 0 && Game.Player.Character.IsInVehicle(companyCar) && e.KeyCode == Keys.E)
            {
                onCall = true;

                crimeAreaPos = crimeScenes[rand.Next(crimeScenes.Count)];
                crimeAreaBlip = World.CreateBlip(crimeAreaPos);
                crimeAreaBlip.ShowRoute = true;
                crimeAreaBlip.Name = "Crime Scene";

                // The lead time is 50 ms per unit of road distance plus one minute. Example: 1200
                // units of travel gives 1200 * 50 = 60000 ms, plus 60000 = 120000 ms ahead of the
                // current game time.
                initTime = Game.GameTime + (Convert.ToInt32(World.CalculateTravelDistance(Game.Player.Character.Position, crimeAreaPos)) * 50) + 60000;
                counting = true;

                // Minutes use integer division, so 120000 ms shows as 2 and 119999 ms as 1.
                SMS("CHAR_BLANK_ENTRY", "2135550123", "New Order", World.GetStreetName(new Vector2(crimeAreaPos.X, crimeAreaPos.Y)) + ". You got a " + ((initTime - Game.GameTime) / 1000 / 60).ToString() + " minute lead.");

                // creates the killer and the victim
                victim = World.CreateRandomPed(crimeAreaPos);

                // The shooter spawns one unit off on each axis from the scene, armed with a pistol
                // and ordered to shoot the victim, who is also damaged directly. Setting escape
                // lets onTick spawn the evidence once the victim is found dead.
                killer = World.CreatePed(new Model(1650036788), crimeAreaPos + new Vector3(1.0f, 1.0f, 0.0f));
                killer.Weapons.Give(WeaponHash.Pistol, 50, true, true);
                killer.Task.ShootAt(victim);

                victim.ApplyDamage(100);

                // lets the killer escape so the evidence can be cleaned up afterwards
                escape = true;
            }

            // Bagging the body: after the crouch animation the victim is removed and a body-bag
            // prop is spawned at deadVictimPos and attached to the right hand; interacting then
            // makes the next visit to the van's rear point store it.
            if (bagging == true && victim != null && Game.Player.Character.Position.DistanceTo(victim.Position) <= 1.75f && e.KeyCode == Keys.E)
            {
                // play animation for picking up the body from the ground and lifting.
                Game.Player.Character.Task.PlayAnimation("anim@amb@business@weed@weed_inspecting_lo_med_hi@", "weed_crouch_checkingleaves_idle_02_inspector", 1, 5000, AnimationFlags.None);
                Script.Wait(4700);

                Game.FadeScreenOut(300);
                Script.Wait(300);

                victim.Delete();

                bodybag = World.CreateProp("xm_prop_body_bag", deadVictimPos, true, true);
                bodybag.AttachTo(Game.Player.Character, Game.Player.Character.GetBoneIndex(Bone.SKEL_R_Hand), new Vector3(0.4f, 0.3f, 0.3f), new Vector3(50.0f, 0.0f, 0.0f));

                Script.Wait(300);
                Game.FadeScreenIn(300);

                interacting = true;
                worked = true;
            }


            // Evidence is tried in order 1, 2, 3, and the first one within 1.5 units is collected
            // before returning, so each press picks up at most one prop.
            if (collecting == true && victim != null && e.KeyCode == Keys.E)
            {
                if (evidence1 != null && Game.Player.Character.Position.DistanceTo(evidence1.Position) <= 1.5f)
                {
                    interacting = true;
                    Game.Player.Character.Task.PlayAnimation("anim@heists@money_grab@duffel", "loop", 1f, 1200, AnimationFlags.None);
                    Script.Wait(1000);

                    Game.FadeScreenOut(300);
                    Script.Wait(300);

                    evidence1.Delete();

                    Script.Wait(300);
                    Game.FadeScreenIn(300);
                    worked = true;

                    return;
                }

                if (evidence2 != null && Game.Player.Character.Position.DistanceTo(evidence2.Position) <= 1.5f)
                {
                    interacting = true;
                    Game.Player.Character.Task.PlayAnimation("anim@heists@money_grab@duffel", "loop", 1f, 1200, AnimationFlags.None);
                    Script.Wait(1000);

                    Game.FadeScreenOut(300);
                    Script.Wait(300);

                    evidence2.Delete();

                    Script.Wait(300);
                    Game.FadeScreenIn(300);
                    worked = true;

                    return;
                }

                if (evidence3 != null && Game.Player.Character.Position.DistanceTo(evidence3.Position) <= 1.5f)
                {
                    interacting = true;
                    Game.Player.Character.Task.PlayAnimation("anim@heists@money_grab@duffel", "loop", 1f, 1200, AnimationFlags.None);
                    Script.Wait(1000);

                    Game.FadeScreenOut(300);
                    Script.Wait(300);

                    evidence3.Delete();

                    Script.Wait(300);
                    Game.FadeScreenIn(300);
                    worked = true;

                    return;
                }
            }

            // Mopping is a one-shot action per job: it needs the player within 1.75 units of
            // deadVictimPos, and setting cleanedBlood both blocks a repeat and meets one payout
            // condition.
            if (mopping == true && cleanedBlood == false && Game.Player.Character.Position.DistanceTo(deadVictimPos) <= 1.75f && victim != null && e.KeyCode == Keys.E)
            {
                Game.Player.Character.Task.PlayAnimation("missfbi_s4mop", "idle_scrub_small", 1f, 5000, AnimationFlags.None);
                Script.Wait(3000);

                // cleaning up the blood from the ground to finish the evidence removal
                Function.Call((Hash)0x9C30613D50A6ADEF, deadVictimPos.X, deadVictimPos.Y, deadVictimPos.Z, 5f, 1f);

                cleanedBlood = true;
                interacting = true;
                worked = true;
            }
        }

        /// <summary>
        /// Draws a vertical cylinder while the player is closer than invisibleAfter and adds the
        /// help text within 1.75 units, the same radius the E key uses for clocking in and opening
        /// the van menu.
        /// </summary>
        public void DrawCustomMarker(Vector3 pos, float invisibleAfter, Vector3 scale, Color color, string helpText)
        {
            if (World.GetDistance(Game.Player.Character.Position, pos) < invisibleAfter)
            {
                World.DrawMarker(MarkerType.VerticalCylinder, pos, Vector3.Zero, Vector3.Zero, scale, color);

                if (World.GetDistance(Game.Player.Character.Position, pos) < 1.75f)
                {
                    UI.ShowHelpMessage(helpText, true);
                }
            }
        }

        /// <summary>
        /// Plays a phone sound, then posts a feed notification built from the message text; picture
        /// is passed as both texture dictionary and texture name, with author as sender and title
        /// as subject.
        /// </summary>
        public void SMS(string picture, string author, string title, string message)
        {
            Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Menu_Accept", "Phone_SoundSet_Default");
            Function.Call(Hash._SET_NOTIFICATION_TEXT_ENTRY, "STRING");
            Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, message);
            Function.Call<int>(Hash._SET_NOTIFICATION_MESSAGE, picture, picture, true, 1, author, title);
        }

        public void ItemSelectHandler(UIMenu sender, UIMenuItem selectedItem, int index) // NativeUI automatically provides these values. Just assign them of the appropriate type.
        {
            if (selectedItem == mopButton)
            {
                mopping = true;
                bagging = false;
                collecting = false;

                if (mop != null)
                {
                    mop.Delete();
                }

                // sets the player's weapon state to unarmed so that the mop prop works where necessary
                Function.Call(Hash.SET_PED_CURRENT_WEAPON_VISIBLE, Game.Player.Character, 9, 0, 0, 0);
                // Any previous mop is deleted first so only one exists; the new one spawns a unit
                // in front of the player and is attached to the right hand with a fixed offset and
                // rotation.
                mop = World.CreateProp("prop_cs_mop_s", Game.Player.Character.GetOffsetInWorldCoords(new Vector3(0.0f, 1.0f, 0.0f)), new Vector3(270.0f, 0.0f, 0.0f), true, true);
                mop.AttachTo(Game.Player.Character, Game.Player.Character.GetBoneIndex(Bone.SKEL_R_Hand), new Vector3(0.12f, -0.9f, -0.35f), new Vector3(290.0f, 0.0f, 0.0f));

                // close menu
                carMenu.Visible = !carMenu.Visible;
            }

            // The evidence bag switches to collection mode and drops the mop; the menu closes by
            // toggling Visible, which is true while an item can be selected.
            if (selectedItem == bagButton) // as said above
            {
                mopping = false;
                bagging = false;
                collecting = true;

                Function.Call(Hash.SET_PED_CURRENT_WEAPON_VISIBLE, Game.Player.Character, 9, 1, 0, 0);

                if (mop != null)
                {
                    mop.Delete();
                }

                // close menu
                carMenu.Visible = !carMenu.Visible;
            }

            // Body-bag mode; the body-bag prop itself is only created when the player bags the
            // victim in onKeyDown.
            if (selectedItem == bodyButton) // as said above
            {
                mopping = false;
                bagging = true;
                collecting = false;

                Function.Call(Hash.SET_PED_CURRENT_WEAPON_VISIBLE, Game.Player.Character, 9, 0, 0, 0);

                if (mop != null)
                {
                    mop.Delete();
                }

                // close menu
                carMenu.Visible = !carMenu.Visible;
            }

            // Stores the tools at once without a fade; unlike the tool buttons it leaves the menu
            // open.
            if (selectedItem == returnItems) // as said above
            {
                UI.ShowSubtitle("");

                if (mop != null)
                {
                    mop.Delete();
                }

                if (bodybag != null)
                {
                    bodybag.Delete();
                }

                Function.Call(Hash.SET_PED_CURRENT_WEAPON_VISIBLE, Game.Player.Character, 9, 0, 0, 0);

                mopping = false;
                bagging = false;
                collecting = false;
                interacting = false;
            }
        }

        /// <summary>
        /// Each flag enables deletion of one entity group, so callers name what to keep; the
        /// job-marker blip is never touched here. Abandoning a job keeps the van and the crime blip
        /// argument off.
        /// </summary>
        public void clearModItems(bool blip, bool victimBool, bool killerBool, bool bodybagBool, bool companyCarBool, bool mopBool, bool allEvidence)
        {
            if (crimeAreaBlip != null && blip == true)
            {
                crimeAreaBlip.Remove();
            }
            if (victim != null && victimBool == true)
            {
                victim.Delete();
            }
            if (killer != null && killerBool == true)
            {
                killer.Delete();
            }
            if (bodybag != null && bodybagBool == true)
            {
                bodybag.Delete();
            }
            if (companyCar != null && companyCarBool == true)
            {
                companyCar.Delete();
            }
            if (mop != null && mopBool == true)
            {
                mop.Delete();
            }
            if (evidence1 != null && allEvidence == true)
            {
                evidence1.Delete();
            }
            if (evidence2 != null && allEvidence == true)
            {
                evidence2.Delete();
            }
            if (evidence3 != null && allEvidence == true)
            {
                evidence3.Delete();
            }
        }

        /// <summary>
        /// Runs when the script is aborted and deletes every spawned entity and both blips,
        /// including the job-marker blip that clearModItems leaves in place.
        /// </summary>
        private void OnShutdown(object sender, EventArgs e) // remove leftover entities on shutdown
        {
            if (crimeAreaBlip != null)
            {
                crimeAreaBlip.Remove();
            }

            if (victim != null)
            {
                victim.Delete();
            }

            if (killer != null)
            {
                killer.Delete();
            }

            if (bodybag != null)
            {
                bodybag.Delete();
            }

            if (cleanerJobBlip != null)
            {
                cleanerJobBlip.Remove();
            }

            if (companyCar != null)
            {
                companyCar.Delete();
            }

            if (mop != null)
            {
                mop.Delete();
            }

            if (evidence1 != null)
            {
                evidence1.Delete();
            }

            if (evidence2 != null)
            {
                evidence2.Delete();
            }

            if (evidence3 != null)
            {
                evidence3.Delete();
            }
        }
    }
}
