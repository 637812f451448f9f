// Stand-in for the NGUI toolkit: checkboxes (with radio groups), tables, draggable panels and the
// spring that moves a panel to a position.
using UnityEngine;

public class UICheckbox : MonoBehaviour
{
    public GameObject eventReceiver;
    public string functionName = "OnActivate";
    public Transform radioButtonRoot;
    bool started;
    bool mChecked;

    // Set before the checkbox wakes, the state is only stored (the initial state); afterwards a change
    // unchecks the other checkboxes of its radio group and sends functionName(state) to eventReceiver.
    public bool isChecked
    {
        get { return mChecked; }
        set
        {
            if (mChecked == value)
            {
                return;
            }
            if (value && radioButtonRoot != null)
            {
                foreach (UICheckbox other in radioButtonRoot.GetComponentsInChildren<UICheckbox>(true))
                {
                    if (other != this)
                    {
                        other.isChecked = false;
                    }
                }
            }
            mChecked = value;
            if (started && eventReceiver != null && !string.IsNullOrEmpty(functionName))
            {
                eventReceiver.SendMessage(functionName, value, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    void Awake()
    {
        started = true;
    }
}

public class UITable : MonoBehaviour
{
    public Vector2 step = new Vector2(0f, -100f); // from one active child to the next

    public void Reposition()
    {
        int i = 0;
        foreach (Transform child in transform)
        {
            if (child.gameObject.activeSelf)
            {
                child.localPosition = new Vector3(step.x * i, step.y * i, child.localPosition.z);
                i++;
            }
        }
    }
}

public class UIDraggablePanel : MonoBehaviour
{
    public delegate void OnDragFinished();
    public OnDragFinished onDragFinished;
    bool dragged;

    // absolute: an offset in world space
    public void MoveAbsolute(Vector3 absolute)
    {
        Transform p = transform.parent;
        MoveRelative(gameObject, p == null ? absolute : p.InverseTransformPoint(absolute) - p.InverseTransformPoint(Vector3.zero));
    }

    // For the host: the finger goes down on the panel (true) or lifts (false).
    public void Press(bool pressed)
    {
        if (pressed)
        {
            dragged = false;
            SpringPanel spring = GetComponent<SpringPanel>();
            if (spring != null)
            {
                spring.enabled = false;
            }
        }
        else if (dragged)
        {
            dragged = false;
            if (onDragFinished != null)
            {
                onDragFinished();
            }
        }
    }

    // For the host: the finger drags the panel by delta in local units.
    public void Drag(Vector2 delta)
    {
        dragged = true;
        MoveRelative(gameObject, delta);
    }

    // Moves the panel; its clip area moves back so the same part of the screen stays visible.
    internal static void MoveRelative(GameObject go, Vector3 relative)
    {
        go.transform.localPosition += relative;
        UIPanel panel = go.GetComponent<UIPanel>();
        if (panel != null)
        {
            panel.clipRange.x -= relative.x;
            panel.clipRange.y -= relative.y;
        }
    }
}

public class SpringPanel : MonoBehaviour
{
    public Vector3 target;
    public float strength = 10f;

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel spring = go.GetComponent<SpringPanel>();
        if (spring == null)
        {
            spring = go.AddComponent<SpringPanel>();
        }
        spring.target = pos;
        spring.strength = strength;
        spring.enabled = true;
        return spring;
    }

    void Update()
    {
        Vector3 pos = transform.localPosition;
        Vector3 next = Vector3.Lerp(pos, target, strength * Time.deltaTime);
        if ((next - target).sqrMagnitude < 0.01f)
        {
            next = target;
            enabled = false;
        }
        UIDraggablePanel.MoveRelative(gameObject, next - pos);
    }
}
