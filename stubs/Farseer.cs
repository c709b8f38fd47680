// Stand-in for the Farseer Physics Engine, which no registry serves: only what the game page uses,
// handing the simulation to Jitter2, with each circle a sphere that moves only in the XY plane.
using System;
using System.Collections.Generic;
using FarseerPhysics.Dynamics.Contacts;
using Jitter2.Collision.Shapes;
using Jitter2.Dynamics;
using Jitter2.LinearMath;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics
{
    public enum BodyType { Static = MotionType.Static, Kinematic = MotionType.Kinematic, Dynamic = MotionType.Dynamic }

    [Flags]
    public enum Category { None = 0, All = int.MaxValue }

    public delegate bool OnCollisionEventHandler(Fixture fixtureA, Fixture fixtureB, Contact contact);

    public delegate void OnSeparationEventHandler(Fixture fixtureA, Fixture fixtureB);

    public class World
    {
        internal readonly Jitter2.World Physics = new Jitter2.World();

        public World(Vector2 gravity)
        {
            Physics.Gravity = new JVector(gravity.X, gravity.Y, 0);
        }

        /// <summary>One single-threaded step, so that a run repeats.</summary>
        public void Step(float dt)
        {
            foreach (RigidBody rigid in Physics.RigidBodies)
                (rigid.Tag as Body)?.BeforeStep(dt);
            Physics.Step(dt, false);
        }

        public void Clear() => Physics.Clear();
    }

    public class Body
    {
        internal readonly RigidBody Rigid;
        JVector force;

        public OnCollisionEventHandler OnCollision;
        public OnSeparationEventHandler OnSeparation;

        internal Body(World world)
        {
            Rigid = world.Physics.CreateRigidBody();
            Rigid.Tag = this;
            Rigid.MotionType = MotionType.Static;
            Rigid.AllowedMotion = MotionAxes.PlaneXY;
            Rigid.EnableCcd = true;
            // Farseer's sleep rule: slower than 0.01 units/s and 2 degrees/s for half a second.
            Rigid.DeactivationTime = TimeSpan.FromSeconds(0.5);
            Rigid.DeactivationThreshold = (MathF.PI / 90, 0.01f);
            Rigid.BeginCollide += arbiter => OnCollision?.Invoke(FixtureList[0], Other(arbiter).FixtureList[0], new Contact());
            Rigid.EndCollide += arbiter => OnSeparation?.Invoke(FixtureList[0], Other(arbiter).FixtureList[0]);
        }

        public List<Fixture> FixtureList { get; } = new List<Fixture>();
        public object UserData { get; set; }
        /// <summary>Kept only: the page sets Category.All, with which every pair collides.</summary>
        public Category CollidesWith { get; set; } = Category.All;

        /// <summary>Velocity lost per second: each step keeps 1 - dt * LinearDamping of it.</summary>
        public float LinearDamping { get; set; }

        public Vector2 Position
        {
            get => new Vector2(Rigid.Position.X, Rigid.Position.Y);
            set => Rigid.Position = new JVector(value.X, value.Y, 0);
        }

        public BodyType BodyType
        {
            get => (BodyType)Rigid.MotionType;
            set => Rigid.MotionType = (MotionType)value;
        }

        public bool IsStatic
        {
            get => BodyType == BodyType.Static;
            set => BodyType = value ? BodyType.Static : BodyType.Dynamic;
        }

        public bool FixedRotation
        {
            get => Rigid.AllowedMotion == (MotionAxes.LinearX | MotionAxes.LinearY);
            set => Rigid.AllowedMotion = value ? MotionAxes.LinearX | MotionAxes.LinearY : MotionAxes.PlaneXY;
        }

        /// <summary>The angle about the Z axis, in radians.</summary>
        public float Rotation
        {
            get => 2 * MathF.Atan2(Rigid.Orientation.Z, Rigid.Orientation.W);
            set => Rigid.Orientation = JQuaternion.CreateRotationZ(value);
        }

        /// <summary>True while the body is simulated, or has a force to apply in the next step.</summary>
        public bool Awake => Rigid.IsActive || force != JVector.Zero;

        /// <summary>The force acts over the next step, and wakes the body.</summary>
        public void ApplyForce(Vector2 force) => this.force += new JVector(force.X, force.Y, 0);

        internal void BeforeStep(float dt)
        {
            Rigid.Damping = (Math.Min(dt * LinearDamping, 1), Rigid.Damping.angular);
            if (force != JVector.Zero)
                Rigid.ApplyImpulse(force * dt);
            force = JVector.Zero;
        }

        Body Other(Arbiter arbiter) => (Body)(arbiter.Body1 == Rigid ? arbiter.Body2 : arbiter.Body1).Tag;
    }

    public class Fixture : IDisposable
    {
        readonly RigidBodyShape shape;

        internal Fixture(Body body, RigidBodyShape shape)
        {
            Body = body;
            this.shape = shape;
        }

        public Body Body { get; }

        // Jitter2 keeps these per body; the page gives each body one fixture.
        public float Restitution
        {
            get => Body.Rigid.Restitution;
            set => Body.Rigid.Restitution = value;
        }

        public float Friction
        {
            get => Body.Rigid.Friction;
            set => Body.Rigid.Friction = value;
        }

        /// <summary>The fixture leaves its body and collides no more.</summary>
        public void Dispose()
        {
            Body.Rigid.RemoveShape(shape);
            Body.FixtureList.Remove(this);
        }
    }
}

namespace FarseerPhysics.Dynamics.Contacts
{
    public class Contact
    {
    }
}

namespace FarseerPhysics.Factories
{
    using FarseerPhysics.Dynamics;

    public static class BodyFactory
    {
        public static Body CreateBody(World world) => new Body(world);
    }

    public static class FixtureFactory
    {
        /// <summary>A circle as a sphere of that radius, whose mass is the density times the circle's area.</summary>
        public static Fixture AttachCircle(float radius, float density, Body body)
        {
            var shape = new SphereShape(radius);
            body.Rigid.AddShape(shape);
            body.Rigid.SetMassInertia(density * MathF.PI * radius * radius);
            var fixture = new Fixture(body, shape);
            body.FixtureList.Add(fixture);
            return fixture;
        }
    }
}
