// Stand-in for the Unity engine's objects, components and math: only the members that are called.
// UnityEngine.Engine runs them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class SerializeField : Attribute { }

public enum KeyCode { None, Space }

public class Object
{
    internal bool destroyed;
    internal virtual bool Dead => destroyed;
    public virtual string name { get; set; }

    // As in Unity, a destroyed object equals null.
    public static bool operator ==(Object a, Object b) => a is null || a.Dead ? b is null || b.Dead : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static void Destroy(Object obj, float t = 0f) => Engine.Destroy((GameObject)obj, t);
    public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;
}

public class GameObject : Object
{
    internal readonly List<Component> components = new();
    internal bool kept;
    public bool activeSelf { get; private set; } = true;
    public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
    public Transform transform { get; }

    public GameObject(string name)
    {
        this.name = name;
        transform = new Transform { gameObject = this };
        components.Add(transform);
        Engine.Objects.Add(this);
    }

    public T AddComponent<T>() where T : Component, new()
    {
        T component = new T { gameObject = this };
        components.Add(component);
        if(activeInHierarchy)
        {
            Engine.Awake(component);
        }
        return component;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public T GetComponentInChildren<T>() => Tree().Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().FirstOrDefault();
    private IEnumerable<GameObject> Tree() => transform.children.SelectMany(c => c.gameObject.Tree()).Prepend(this);

    // Activating wakes each component below that is active now and not awake yet.
    public void SetActive(bool value)
    {
        activeSelf = value;
        foreach(GameObject o in Tree().ToList())
        {
            if(o.activeInHierarchy)
            {
                o.components.ToList().ForEach(Engine.Awake);
            }
        }
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    internal override bool Dead => gameObject.destroyed;
    public override string name => gameObject.name;
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
}

public class Behaviour : Component
{
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour
{
    internal bool awoken, started;
    public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
}

// A child's position is its parent's plus its localPosition; rotations are not inherited.
public class Transform : Component, IEnumerable
{
    internal readonly List<Transform> children = new();
    public Transform parent { get; private set; }
    public Vector3 localPosition;
    public Quaternion rotation = Quaternion.identity;
    public Vector3 forward => rotation * new Vector3(0, 0, 1);

    public Vector3 position
    {
        get => parent == null ? localPosition : parent.position + localPosition;
        set => localPosition = parent == null ? value : value - parent.position;
    }

    public void SetParent(Transform newParent, bool worldPositionStays)
    {
        Vector3 world = position;
        parent?.children.Remove(this);
        parent = newParent;
        newParent?.children.Add(this);
        if(worldPositionStays)
        {
            position = world;
        }
    }

    public Transform Find(string childName) => children.Find(c => c.name == childName);
    public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
}

public class Rigidbody : Component
{
    public Vector3 velocity;
    public float mass = 1f;
}

public class Joint : Component
{
    public Rigidbody connectedBody;
}

// A box of the given size around its transform.
public class Collider : Component
{
    public Vector3 size = new Vector3(1, 1, 1);
    public bool isTrigger;
}

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

    public static Vector3 zero => new Vector3(0, 0, 0);
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => a + b * -1f;
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
}

public struct Quaternion
{
    public float x, y, z, w;

    public Quaternion(float x, float y, float z, float w) => (this.x, this.y, this.z, this.w) = (x, y, z, w);

    public static Quaternion identity => new Quaternion(0, 0, 0, 1);

    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
        a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        Quaternion p = q * new Quaternion(v.x, v.y, v.z, 0) * new Quaternion(-q.x, -q.y, -q.z, q.w);
        return new Vector3(p.x, p.y, p.z);
    }

    // Degrees, applied as Unity does: z first, then x, then y.
    public static Quaternion Euler(float x, float y, float z) => Axis(y, 0, 1, 0) * Axis(x, 1, 0, 0) * Axis(z, 0, 0, 1);

    private static Quaternion Axis(float degrees, float x, float y, float z)
    {
        float sin = MathF.Sin(degrees * MathF.PI / 360f);
        return new Quaternion(x * sin, y * sin, z * sin, MathF.Cos(degrees * MathF.PI / 360f));
    }

    public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
    {
        t = Mathf.Clamp01(t);
        Quaternion q = new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t);
        float length = MathF.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
        return new Quaternion(q.x / length, q.y / length, q.z / length, q.w / length);
    }
}
