// Stand-in for UnityEngine's rendering (Unity engine not rebuilt): Shader, Material, RenderSettings, Camera, Renderer, MeshRenderer, SpriteRenderer, Sprite, ParticleSystem, Animator; values kept, nothing drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        // One Shader per name
        public static Shader Find(string name)
        {
            // Unlike Unity's Shader.Find, which gives null for a name it cannot find, this stub
            // makes and caches a Shader for any name, so every lookup succeeds.
            Shader s;
            if (!shaders.TryGetValue(name, out s) || s == null)
            {
                s = new Shader();
                s.name = name;
                shaders[name] = s;
            }
            return s;
        }
    }

    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        internal Renderer owner; // the Renderer this instance was made for (Renderer.material)

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            color = source.color;
            floats = new Dictionary<string, float>(source.floats);
            vectors = new Dictionary<string, Vector4>(source.vectors);
        }

        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { float v; floats.TryGetValue(name, out v); return v; }
        public void SetVector(string name, Vector4 value) { vectors[name] = value; }
        public Vector4 GetVector(string name) { Vector4 v; vectors.TryGetValue(name, out v); return v; }
    }

    public static class RenderSettings
    {
        public static Material skybox;
    }

    public class Camera : Behaviour
    {
        // The first enabled camera tagged "MainCamera" (Unity's rule)
        public static Camera main
        {
            get
            {
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                    if (c.enabled && c.gameObject.tag == "MainCamera")
                        return c;
                return null;
            }
        }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;

        // As Unity: the first read makes this renderer its own copy of the shared material
        public Material material
        {
            get
            {
                if (sharedMaterial != null && sharedMaterial.owner != this)
                {
                    sharedMaterial = new Material(sharedMaterial);
                    sharedMaterial.name += " (Instance)";
                    sharedMaterial.owner = this;
                }
                return sharedMaterial;
            }
            set { sharedMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Sprite : Object
    {
    }

    public class ParticleSystem : Component
    {
        public bool loop = true;
    }

    public struct AnimatorStateInfo
    {
        string stateName;

        internal AnimatorStateInfo(string stateName) { this.stateName = stateName; }

        public bool IsName(string name) { return name == stateName; }
    }

    // No animation runs: parameters are kept, the current state is what stateName says
    public class Animator : Behaviour
    {
        public string stateName = "";
        Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { bool v; bools.TryGetValue(name, out v); return v; }

        /// <summary>
        /// Unlike Unity, which reports the state of the given layer, this stub ignores layerIndex
        /// and always answers with the one stateName field.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(stateName);
        }
    }
}
