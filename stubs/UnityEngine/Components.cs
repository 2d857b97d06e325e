// Stand-in for the engine (UnityEngine), which can't be had here: physics, camera, animator, audio
// and UI components with only the members the game's scripts and the example call. Nothing is
// drawn or heard: each keeps what it was last told, so a run can read it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints
    {
        FreezePositionY = 4,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezeRotation = FreezeRotationX | FreezeRotationY | FreezeRotationZ
    }

    public enum ForceMode
    {
        Impulse
    }

    public class Rigidbody : Component
    {
        private bool kinematic;

        public Vector3 velocity;
        public float mass = 1, drag;
        public bool useGravity = true;
        public RigidbodyConstraints constraints;

        /// <summary>A kinematic body is moved only by its transform and loses its velocity.</summary>
        public bool isKinematic
        {
            get => kinematic;
            set
            {
                kinematic = value;
                if (value)
                    velocity = Vector3.zero;
            }
        }

        public bool freezeRotation
        {
            set => constraints = value ? constraints | RigidbodyConstraints.FreezeRotation : constraints & ~RigidbodyConstraints.FreezeRotation;
        }

        /// <summary>An impulse adds force / mass to the velocity.</summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (!kinematic)
                velocity = velocity + force / mass;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true, isTrigger;

        /// <summary>Half the size of the world axis-aligned box it takes.</summary>
        internal virtual Vector3 Extents => Vector3.zero;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = new Vector3(1, 1, 1);

        internal override Vector3 Extents => size / 2;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal override Vector3 Extents => new Vector3(radius, radius, radius);
    }

    /// <summary>What a collision tells one side about the other.</summary>
    public class Collision
    {
        public Collision(Collider other) => collider = other;

        public Collider collider { get; }

        public GameObject gameObject => collider.gameObject;

        public Transform transform => collider.transform;
    }

    public class Camera : Behaviour
    {
        /// <summary>The enabled camera on an active object tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (var c in Engine.Components<Camera>())
                    if (c.CompareTag("MainCamera"))
                        return c;
                return null;
            }
        }

        /// <summary>A plain linear mapping, not a projection: 10 screen pixels are one world unit
        /// on x and on y; z is passed through.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 screen) => new Vector3(screen.x / 10, screen.y / 10, screen.z);
    }

    public enum AvatarIKGoal
    {
        LeftHand,
        RightHand
    }

    public class Animator : Behaviour
    {
        /// <summary>The last value of each parameter; a trigger counts how often it was set.</summary>
        public Dictionary<string, float> parameters = new Dictionary<string, float>();
        public Dictionary<int, float> layerWeights = new Dictionary<int, float>();
        public Dictionary<AvatarIKGoal, Vector3> ikPositions = new Dictionary<AvatarIKGoal, Vector3>();
        public Dictionary<AvatarIKGoal, float> ikWeights = new Dictionary<AvatarIKGoal, float>();
        public Vector3 lookAtPosition;
        public float lookAtWeight;

        /// <summary>Set by the scene, as the animator asset does: after this trigger, the clip's
        /// message is sent to the animator's object when its seconds have passed.</summary>
        public Dictionary<string, (string message, float seconds)> events = new Dictionary<string, (string, float)>();

        private List<(float at, string message)> due = new List<(float, string)>();

        public void SetFloat(string name, float value) => parameters[name] = value;

        public void SetInteger(string name, int value) => parameters[name] = value;

        public void SetTrigger(string name)
        {
            parameters[name] = parameters.GetValueOrDefault(name) + 1;
            if (events.TryGetValue(name, out var e))
                due.Add((Time.time + e.seconds, e.message));
        }

        public void SetLayerWeight(int layer, float weight) => layerWeights[layer] = weight;

        public void SetLookAtPosition(Vector3 position) => lookAtPosition = position;

        public void SetLookAtWeight(float weight, float bodyWeight, float headWeight, float eyesWeight, float clampWeight) =>
            lookAtWeight = weight;

        public void SetIKPositionWeight(AvatarIKGoal goal, float weight) => ikWeights[goal] = weight;

        public void SetIKPosition(AvatarIKGoal goal, Vector3 position) => ikPositions[goal] = position;

        internal void SendDueEvents()
        {
            foreach (var e in due.FindAll(e => e.at <= Time.time))
            {
                due.Remove(e);
                Engine.Send(gameObject, e.message, null);
            }
        }

        internal override Component Copy()
        {
            var copy = (Animator)MemberwiseClone();
            copy.parameters = new Dictionary<string, float>(parameters);
            copy.layerWeights = new Dictionary<int, float>(layerWeights);
            copy.ikPositions = new Dictionary<AvatarIKGoal, Vector3>(ikPositions);
            copy.ikWeights = new Dictionary<AvatarIKGoal, float>(ikWeights);
            copy.due = new List<(float, string)>();
            return copy;
        }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;

        /// <summary>The clip last played once.</summary>
        public AudioClip lastOneShot;

        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;

        public void Stop() => isPlaying = false;

        public void PlayOneShot(AudioClip oneShot) => lastOneShot = oneShot;
    }

    public static class AudioListener
    {
        public static bool pause;
    }

    public static class Handheld
    {
        /// <summary>How often the phone was told to vibrate.</summary>
        public static int vibrations;

        public static void Vibrate() => vibrations++;
    }

    public static class Debug
    {
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    public class Sprite : Object { }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }
}
