// Stand-in for the Unity engine: the asset types Sprite, Texture, Texture2D, Material and ScriptableObject (names only, nothing drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>An image region; here only a named placeholder.</summary>
    public sealed class Sprite : Object
    {
    }

    /// <summary>A texture; here only a named placeholder.</summary>
    public class Texture : Object
    {
    }

    /// <summary>A 2D texture; here only a named placeholder.</summary>
    public class Texture2D : Texture
    {
        public Texture2D() { }

        public Texture2D(int width, int height) { }
    }

    /// <summary>A material: holds the textures and colour set on it.</summary>
    public class Material : Object
    {
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Color color { get; set; } = Color.white;

        /// <summary>The renderer whose own copy this is (Renderer.material), or null for a shared material.</summary>
        internal Renderer owner;

        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            textures = new Dictionary<string, Texture>(source.textures);
        }

        public void SetTexture(string name, Texture value) { textures[name] = value; }

        public Texture GetTexture(string name) { return textures.TryGetValue(name, out Texture t) ? t : null; }
    }

    /// <summary>A data asset not attached to a GameObject.</summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
    }
}
