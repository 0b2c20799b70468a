// Stand-in for the Unity engine: nothing is drawn. Particle systems, renderers, materials,
// cameras, UI widgets and post-processing volumes only keep the values the scripts write.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    public class ParticleSystem : Component
    {
        bool playing;
        float rateOverTime = 10f;
        float simulationSpeed = 1f;

        public bool isPlaying => playing;
        public EmissionModule emission => new EmissionModule(this);
        public MainModule main => new MainModule(this);

        public void Play() { playing = true; }
        public void Stop() { playing = false; }
        /// <summary>
        /// Both arguments are ignored and child systems are untouched here; in Unity, withChildren
        /// set to true also stops the child systems.
        /// </summary>
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) { playing = false; }

        /// <summary>Writes through to its system, as the engine's module does.</summary>
        public struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system) { this.system = system; }

            public float rateOverTime
            {
                get => system.rateOverTime;
                set => system.rateOverTime = value;
            }
        }

        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system) { this.system = system; }

            public float simulationSpeed
            {
                get => system.simulationSpeed;
                set => system.simulationSpeed = value;
            }
        }
    }

    public class Material : Object
    {
        public Color color = new Color(1, 1, 1, 1);
        readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();

        public void SetVector(string propertyName, Vector4 value) { vectors[propertyName] = value; }
        public Vector4 GetVector(string propertyName) => vectors.TryGetValue(propertyName, out Vector4 v) ? v : default;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
    }

    /// <summary>A blank placeholder for the art.</summary>
    public class Sprite : Object
    {
    }

    /// <summary>A blank placeholder for the art.</summary>
    public class Texture2D : Object
    {
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    public class Slider : Behaviour
    {
        public float value;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.Rendering
{
    public class VolumeComponent : ScriptableObject
    {
    }

    public class ClampedFloatParameter
    {
        public float value;
    }

    public class VolumeProfile : ScriptableObject
    {
        readonly List<VolumeComponent> components = new List<VolumeComponent>();

        public T Add<T>() where T : VolumeComponent, new()
        {
            var component = new T();
            components.Add(component);
            return component;
        }

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            foreach (VolumeComponent c in components)
            {
                if (c is T match) { component = match; return true; }
            }
            component = null;
            return false;
        }
    }

    public class Volume : Behaviour
    {
        public float weight = 1f;
        public VolumeProfile profile;
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class LensDistortion : VolumeComponent
    {
        public ClampedFloatParameter intensity = new ClampedFloatParameter();
    }
}
