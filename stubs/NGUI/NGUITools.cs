// Stand-in for the NGUI toolkit: NGUITools, the helpers the game calls.
using UnityEngine;

public static class NGUITools
{
    // Switching off sets go inactive. Switching on also switches on the subtree below go where
    // none of go's children is active yet (children first, so the subtree wakes at once).
    public static void SetActive(GameObject go, bool state)
    {
        if (go == null)
        {
            return;
        }
        if (state)
        {
            bool anyChildActive = false;
            foreach (Transform child in go.transform)
            {
                anyChildActive |= child.gameObject.activeSelf;
            }
            if (!anyChildActive)
            {
                foreach (Transform child in go.transform)
                {
                    SetActive(child.gameObject, true);
                }
            }
        }
        go.SetActive(state);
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
