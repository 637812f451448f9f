// Shortcuts for the host's scene and prefab builders.
using UnityEngine;

static class Make
{
    // A new object under parent (at its origin) with the given components.
    public static GameObject Obj(string name, Transform parent, params System.Type[] components)
    {
        GameObject gameObject = new GameObject(name, components);
        if (parent != null)
        {
            gameObject.transform.parent = parent;
            gameObject.transform.localPosition = Vector3.zero;
        }
        return gameObject;
    }

    public static T Add<T>(string name, Transform parent) where T : Component
    {
        return Obj(name, parent).AddComponent<T>();
    }
}
