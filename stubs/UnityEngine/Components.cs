// Part of the plain stand-in for the game engine, written from the calls in src/: the engine's own
// components. Physics is not simulated: bodies stay where the scripts put them, and no collisions
// are made; a box collider is its transform's box.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public bool useGravity = true;
        public Vector3 velocity;
        public Vector3 angularVelocity;

        /// <summary>
        /// The velocity changes at once here, whereas Unity applies added forces during its next
        /// physics step.
        /// </summary>
        public void AddForce(Vector3 force)
        {
            velocity += force / mass * Time.fixedDeltaTime;
        }

        public void Sleep()
        {
            velocity = Vector3.zero;
            angularVelocity = Vector3.zero;
        }
    }

    public class Collider : Component
    {
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class BoxCollider : Collider
    {
        public override Bounds bounds
        {
            get
            {
                Bounds box = new Bounds(transform.position, Vector3.zero);
                Vector3 half = transform.lossyScale / 2f;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z);
                    box.Encapsulate(transform.position + transform.rotation * corner);
                }
                return box;
            }
        }

        internal bool Touches(Vector3 point, float radius)
        {
            Vector3 half = transform.lossyScale / 2f;
            Vector3 local = Quaternion.Inverse(transform.rotation) * (point - transform.position);
            Vector3 nearest = new Vector3(Mathf.Clamp(local.x, -Math.Abs(half.x), Math.Abs(half.x)), Mathf.Clamp(local.y, -Math.Abs(half.y), Math.Abs(half.y)), Mathf.Clamp(local.z, -Math.Abs(half.z), Math.Abs(half.z)));
            return (local - nearest).magnitude <= radius;
        }
    }

    public static class Physics
    {
        /// <summary>
        /// Only box colliders of live objects count here, unlike Unity, whose CheckSphere tests
        /// colliders of every shape.
        /// </summary>
        public static bool CheckSphere(Vector3 position, float radius)
        {
            return Engine.Objects().Select(g => g.GetComponent(typeof(BoxCollider))).OfType<BoxCollider>().Any(b => b.Touches(position, radius));
        }
    }

    // What a collision message hands over; the stand-in itself makes no collisions.
    public class Collision
    {
        public Vector3 relativeVelocity;
        public Rigidbody rigidbody;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        public float pitch = 1f;
        public bool isPlaying;

        /// <summary>
        /// isPlaying stays true for good here, whereas in Unity it turns false when the clip ends.
        /// </summary>
        public void Play()
        {
            isPlaying = true;
        }
    }

    public struct SoftJointLimit
    {
        public float limit;
    }

    public struct JointDrive
    {
        public float positionSpring;
        public float maximumForce;
    }

    public class ConfigurableJoint : Component
    {
        public Rigidbody connectedBody;
        public SoftJointLimit lowAngularXLimit;
        public SoftJointLimit highAngularXLimit;
        public SoftJointLimit angularYLimit;
        public SoftJointLimit angularZLimit;
        public JointDrive slerpDrive;
        public Quaternion targetRotation = Quaternion.identity;
    }

    public class Texture : Object
    {
    }

    // Blank: there is no renderer. It has a name, which the text GUI shows.
    public class Texture2D : Texture
    {
        /// <summary>
        /// Unity's Texture2D is made from a width and a height, while this one takes only a name.
        /// </summary>
        public Texture2D(string name)
        {
            this.name = name;
        }
    }

    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }
}
