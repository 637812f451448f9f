/*
 * At Start, scales this object to twice the screen's pixel size and adds a widget collider that
 * covers it.
 */
using UnityEngine;

public class ScreenSpaceSprite : MonoBehaviour {

	public void Start() 
    { 
        transform.localScale = new Vector3(Screen.width * 2, 
                                           Screen.height * 2, 1); 
		
		NGUITools.AddWidgetCollider(gameObject);
    }
	
	private void Update () {		
	}
}
