// Shortcuts for the host's scene and prefab builders.
using UnityEngine;

static class Make
{
    // A new object under parent (at its origin, unit local scale) with the given components.
    public static GameObject Obj(string name, Transform parent, params System.Type[] components)
    {
        GameObject gameObject = new GameObject(name, components);
        if (parent != null)
        {
            gameObject.transform.parent = parent;
            gameObject.transform.localPosition = Vector3.zero;
            gameObject.transform.localScale = Vector3.one;
        }
        return gameObject;
    }

    public static T Add<T>(string name, Transform parent) where T : Component
    {
        return Obj(name, parent).AddComponent<T>();
    }

    // A checkbox that sends function to receiver, one of the radio group under radio.
    public static UICheckbox Checkbox(string name, Transform parent, GameObject receiver, string function, Transform radio)
    {
        UICheckbox box = Add<UICheckbox>(name, parent);
        box.eventReceiver = receiver;
        box.functionName = function;
        box.radioButtonRoot = radio;
        return box;
    }
}
