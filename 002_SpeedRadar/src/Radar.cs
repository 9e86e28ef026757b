using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GTA;
using GTA.Math;
using GTA.Native;

namespace SpeedRadar
{
    class Radar
    {
        Prop camProp;
        public enum MeasurementSystem {
            Metric,
            Imperial
        };
        public MeasurementSystem System { get; set; }
        public int speedWarn { get; set; }  // The speed threshold
        public bool State { get; set; } // The current state of the speed camera (active / deactive)
        public Vector3 Position { get; set; }

        private List<int> knownCars = new List<int>(); // Handles of speeding cars that were already flashed
        public Radar(Vector3 PlayerPosition, Vector3 PlayerForwardVector, float Heading)
        {
            // Creates the camera pole in front of the player
            camProp = World.CreateProp(new Model("prop_cctv_pole_01a"), PlayerPosition + PlayerForwardVector - new Vector3(0,0,7), new Vector3(0, 0, Heading - 110) , false, false);
            Position = PlayerPosition + PlayerForwardVector;
            State = true;
            speedWarn = 60;
            System = MeasurementSystem.Metric;
        }
        public void Delete() // Delete the camera
        {
            if (camProp == null)
                return;
            camProp.Delete();
        }

        public void Tick()
        {
            // An inactive radar does no work and draws nothing.
            if (!State) return;
            Vehicle[] allCars = World.GetNearbyVehicles(Game.Player.Character, 200);
            foreach (Vehicle car in allCars)
            {
                // The player's own vehicle is skipped, so a radar placed while driving never
                // measures the player.
                if (car.IsInRangeOf(Position, 60) && (!Game.Player.Character.IsInVehicle(car)))
                {
                    // Raycast between the camera position and the car to check if there is any obstacle between them
                    RaycastResult r = World.Raycast(Position, car.Position, IntersectOptions.Map);
                    // Only map geometry blocks the line of sight; other vehicles do not hide a
                    // car.
                    if (!r.DitHitAnything)
                    {
                        float SpeedMpS = car.Speed, SpeedConverted;
                        // Conversion from m/s, e.g. 20 m/s gives 72 km/h or about 44.7 mph. Every
                        // comparison with speedWarn uses this converted value, so the threshold is
                        // read in the current unit.
                        if (System == MeasurementSystem.Metric)
                            SpeedConverted = SpeedMpS * 3.6f; // Convert into Km/h
                        else
                            SpeedConverted = SpeedMpS * 2.23694f; // Convert into MPH
                        if (car.IsOnScreen) // Only cars visible on screen get a marker
                        {
                            OutputArgument outX = new OutputArgument(), outY = new OutputArgument();
                            // The marker sits half a unit behind the car's centre along its
                            // facing.
                            Vector3 markerPos = car.Position - car.ForwardVector * 0.5f;
                            // Convert the world position of the car into 2D screen position (needed for sprites in UI)
                            Function.Call<bool>(Hash.GET_SCREEN_COORD_FROM_WORLD_COORD, markerPos.X, markerPos.Y, markerPos.Z, outX, outY);
                            float x = outX.GetResult<float>(), y = outY.GetResult<float>();
                            // The native returns screen coordinates from 0 to 1, scaled here to UI
                            // pixels. Subtracting 16 centres the 32x32 sprite on the marker.
                            Sprite speedo = new Sprite("trafficcam", "cursor", new Point(Convert.ToInt32(x * UI.WIDTH) - 16, Convert.ToInt32(y * UI.HEIGHT) - 16), new Size(32, 32));
                            speedo.Color = Color.Green;
                            // The check is strictly greater, so a car at exactly the limit stays
                            // green. The same test repeats for the text colour below and must stay
                            // in step with it.
                            if (SpeedConverted > speedWarn)
                            {
                                speedo.Color = Color.Red; // Speeding car
                                speedo.Heading = 45;
                                // knownCars only grows and is never cleared, so a car is flashed
                                // once for the radar's whole life even if it slows and speeds
                                // again. A reused handle would also never flash.
                                if (knownCars.Contains(car.Handle) == false)
                                {
                                    // Play the camera flash effect the first time we see that car speeding
                                    Function.Call(Hash.REQUEST_NAMED_PTFX_ASSET, "scr_rcpaparazzo1");
                                    Function.Call(Hash.USE_PARTICLE_FX_ASSET, "scr_rcpaparazzo1");

                                    // Fires once at the camera position, not at the car, rotated
                                    // from the pole's heading; the call starts a one-off effect
                                    // and nothing needs stopping later.
                                    Function.Call(Hash.START_PARTICLE_FX_NON_LOOPED_AT_COORD, "scr_rcpap1_camera", Position.X, Position.Y, Position.Z, 0.0f, 0.0f, camProp.Heading - 65, 1.0f, false, false, false);
                                    knownCars.Add(car.Handle);
                                
                                }
                            }
                            speedo.Draw(); 
                            string speedText = Convert.ToInt32(SpeedConverted).ToString();
                            if (System == MeasurementSystem.Metric)
                                speedText += "Km/h";
                            else
                                speedText += "MPH";
                            UIText text = new UIText(speedText, new Point(Convert.ToInt32(x * UI.WIDTH) + 18, Convert.ToInt32(y * UI.HEIGHT) - 13), 0.4f);
                            if (SpeedConverted > speedWarn)
                            {
                                text.Color = Color.Red;
                            }
                            text.Draw();


                        }

                    }
                }

            }
                
        }
        
     
    }
}
