// Stand-in for the NGUI toolkit: NGUITools, the helpers the game calls.
using UnityEngine;

public static class NGUITools
{
    // Sets go and its whole subtree active or inactive (children first when activating, so the
    // subtree wakes at once when go becomes active).
    public static void SetActive(GameObject go, bool state)
    {
        if (go == null)
        {
            return;
        }
        if (!state)
        {
            go.SetActive(false);
        }
        for (int i = 0; i < go.transform.childCount; i++)
        {
            SetActive(go.transform.GetChild(i).gameObject, state);
        }
        if (state)
        {
            go.SetActive(true);
        }
    }

    public static BoxCollider AddWidgetCollider(GameObject go)
    {
        BoxCollider box = go.GetComponent<BoxCollider>();
        if (box == null)
        {
            box = go.AddComponent<BoxCollider>();
        }
        return box;
    }
}
