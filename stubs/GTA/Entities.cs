// Stand-in of the game's entities as the script host shows them (the game is not here): only what
// the mods call, with no physics, animation or AI.
using System.Collections.Generic;
using GTA.Math;

namespace GTA
{
    public enum BlipSprite { GarbageTruck = 1, PersonalVehicleCar }
    public enum VehicleDoor { BackRightDoor }
    public enum VehicleHash { Burrito2 }
    public enum WeaponHash { Pistol }
    public enum Bone { SKEL_R_Hand }
    public enum AnimationFlags { None }
    public enum MarkerType { VerticalCylinder }
    public enum IntersectOptions { Map }

    public struct Model
    {
        readonly string name;

        public Model(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// The hash is kept only as decimal text, unlike the script host's Model, which holds the
        /// hash itself.
        /// </summary>
        public Model(int hash) : this(hash.ToString())
        {
        }

        public static implicit operator Model(string name) => new Model(name);
        public static implicit operator Model(VehicleHash hash) => new Model(hash.ToString());

        public override string ToString() => name;
    }

    public class Entity
    {
        Vector3 position;
        Entity attachedTo;
        internal Blip blip;
        internal int Health = 100;
        internal readonly Model Model;

        internal Entity(Model model, Vector3 position, float heading)
        {
            Model = model;
            this.position = position;
            Heading = heading;
            Handle = ++World.LastHandle;
            World.Entities.Add(this);
        }

        public int Handle { get; }
        public float Heading { get; set; }
        internal bool Exists => World.Entities.Contains(this);

        public virtual Vector3 Position
        {
            get => attachedTo != null ? attachedTo.Position : position;
            set => position = value;
        }

        public Vector3 ForwardVector
        {
            get
            {
                double heading = Heading * System.Math.PI / 180;
                return new Vector3((float)-System.Math.Sin(heading), (float)System.Math.Cos(heading), 0);
            }
        }

        public bool IsDead => !Exists || Health <= 0;
        /// <summary>
        /// Every existing entity counts as on screen here, unlike the game, which checks the view.
        /// </summary>
        public bool IsOnScreen => Exists;

        public Vector3 GetOffsetInWorldCoords(Vector3 offset)
        {
            Vector3 forward = ForwardVector, right = new Vector3(forward.Y, -forward.X, 0);
            return Position + right * offset.X + forward * offset.Y + new Vector3(0, 0, offset.Z);
        }

        public bool IsInRangeOf(Vector3 position, float range) => Position.DistanceTo(position) < range;

        public Blip AddBlip()
        {
            blip = World.CreateBlip(Vector3.Zero);
            blip.entity = this;
            return blip;
        }

        /// <summary>
        /// An empty body: the force is ignored, where the game pushes the entity.
        /// </summary>
        public void ApplyForce(Vector3 direction)
        {
        }

        /// <summary>
        /// Only the parent is kept: bone, offset and rotation are ignored, so the entity takes the
        /// parent's position, while the game places it at the offset from that bone.
        /// </summary>
        public void AttachTo(Entity entity, int boneIndex, Vector3 position, Vector3 rotation)
        {
            attachedTo = entity;
        }

        /// <summary>A deleted entity no longer exists, reads as dead, sits at the origin and takes its blip.</summary>
        public void Delete()
        {
            Ped player = Game.Player.Character;
            if (player.vehicle == this)
            {
                player.Position = Position;
                player.vehicle = null;
            }
            World.Entities.Remove(this);
            position = Vector3.Zero;
            attachedTo = null;
            blip?.Remove();
        }

        public override string ToString() =>
            "#" + Handle + " " + GetType().Name + " " + Model + " at " + Position + (IsDead ? " dead" : "") + (attachedTo != null ? " attached to #" + attachedTo.Handle : "");
    }

    public class Ped : Entity
    {
        internal Vehicle vehicle;

        internal Ped(Model model, Vector3 position) : base(model, position, 0)
        {
        }

        public Tasks Task { get; } = new Tasks();
        public WeaponCollection Weapons { get; } = new WeaponCollection();

        public override Vector3 Position
        {
            get => vehicle != null ? vehicle.Position : base.Position;
            set => base.Position = value;
        }

        public bool IsInVehicle() => vehicle != null;
        public bool IsInVehicle(Vehicle vehicle) => vehicle != null && this.vehicle == vehicle;
        public void ApplyDamage(int damageAmount) => Health -= damageAmount;
        /// <summary>
        /// Returns the enum value itself, unlike the game, which looks up the ped's bone index.
        /// </summary>
        public int GetBoneIndex(Bone boneId) => (int)boneId;
    }

    public class Vehicle : Entity
    {
        internal readonly HashSet<VehicleDoor> OpenDoors = new HashSet<VehicleDoor>();

        internal Vehicle(Model model, Vector3 position, float heading) : base(model, position, heading)
        {
        }

        public float Speed { get; set; }
        public bool EngineRunning { get; set; }
        public string NumberPlate { get; set; }

        public void OpenDoor(VehicleDoor door, bool loose, bool instantly) => OpenDoors.Add(door);
        public void CloseDoor(VehicleDoor door, bool instantly) => OpenDoors.Remove(door);

        public override string ToString() =>
            base.ToString() + " plate " + NumberPlate + " speed " + Speed + " engine " + (EngineRunning ? "on" : "off") + " open doors [" + string.Join(", ", OpenDoors) + "]";
    }

    public class Prop : Entity
    {
        internal Prop(Model model, Vector3 position, float heading) : base(model, position, heading)
        {
        }
    }

    public class Blip
    {
        internal Vector3 position;
        internal Entity entity;

        public BlipSprite Sprite { get; set; }
        public string Name { get; set; }
        public bool IsShortRange { get; set; }
        public bool ShowRoute { get; set; }
        public float Scale { get; set; } = 1;

        public void Remove() => World.Blips.Remove(this);

        public override string ToString() =>
            "blip " + Sprite + " \"" + Name + "\" at " + (entity != null ? "#" + entity.Handle + " " + entity.Position : position.ToString()) + (ShowRoute ? " route" : "");
    }

    /// <summary>
    /// Every task is empty: peds never run, shoot or animate here.
    /// </summary>
    public class Tasks
    {
        public void RunTo(Vector3 position)
        {
        }

        public void ShootAt(Ped target)
        {
        }

        public void PlayAnimation(string animDict, string animName, float speed, int duration, AnimationFlags flags)
        {
        }
    }

    public class WeaponCollection
    {
        public void Give(WeaponHash weapon, int ammoCount, bool equipNow, bool isAmmoLoaded)
        {
        }
    }

    public struct RaycastResult
    {
        /// <summary>There is no map here, so nothing blocks a ray.</summary>
        public bool DitHitAnything => false;
    }
}
