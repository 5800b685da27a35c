// Stand-in for Unity's assets and small components: TextAsset, Texture, AudioClip, Mesh, AssetBundle, AnimationCurve, Material, Renderer, AudioSource, Animator, colliders, joints and bodies.
using System.Collections.Generic;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        internal byte[] data = new byte[0];

        public byte[] bytes { get { return data; } }
    }

    public class Texture : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class Mesh : Object
    {
    }

    public class AssetBundle : Object
    {
        public Object mainAsset { get { return null; } }

        public void Unload(bool unloadAllLoadedObjects) { }
    }

    // Only carried from one tween to another (UITweener.animationCurve).
    public class AnimationCurve
    {
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Color GetColor(string n) { return colors.TryGetValue(n, out Color c) ? c : Color.white; }

        public void SetColor(string n, Color c) { colors[n] = c; }
    }

    public class Renderer : Component
    {
        Material own;

        public Material material { get { return own ?? (own = new Material { name = gameObject.name }); } }
    }

    public class SpriteRenderer : Renderer
    {
        public int sortingOrder;
    }

    // Playing reports the clip to the host (EngineHost.SoundPlayed) when the source is active and enabled.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;

        public void Play() { EngineHost.PlaySound(clip, volume, this); }

        public void Stop() { }
    }

    public class Animator : Behaviour
    {
        public void Play(string stateName) { }
    }

    public class BoxCollider : Component
    {
        public Vector3 size = Vector3.one;
    }

    public class Collider2D : Behaviour
    {
    }

    public class HingeJoint2D : Behaviour
    {
        public Vector2 connectedAnchor;
    }

    public class Rigidbody2D : Component
    {
        public bool isKinematic;
    }
}
