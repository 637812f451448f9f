/*
 * Uses the same pairing and Reset as the mesh portal, but tints the points through their NGUI
 * UISprite colour instead of a material, so both points need a UISprite. Start finds Point1 and
 * Point2 after base Start, then picks one of four inspector colours by visualStyle.
 */
using UnityEngine;

public class Portal_G_Script : LevelObject
{
	#region Public Fields
	
	public VisualStyle visualStyle = VisualStyle.One;
	
	public Color styleOneColor = Color.white;
	public Color styleTwoColor = Color.white;
	public Color styleThreeColor = Color.white;
	public Color styleFourColor = Color.white;
	
	#endregion Public Fields
	
	#region Private Fields
	
	private PortalPointScript point1Script;
	private PortalPointScript point2Script;
	
	#endregion Private Fields
	
	#region Public Enums
	
	public enum VisualStyle
	{
		One,
		Two,
		Three,
		Four
	}
	
	#endregion Public Enums
	
	#region HelperMethods
	
	#endregion HelperMethods


	// Use this for initialization
	public override void Start () {
		
		base.Start();
		
		point1Script = transform.FindChild("Point1").GetComponent<PortalPointScript>();
		point2Script = transform.FindChild("Point2").GetComponent<PortalPointScript>();
		
		// Only the four listed styles set a colour; each case colours both points alike, so the
		// pair always matches.
		if(visualStyle == VisualStyle.One)
		{
			point1Script.GetComponent<UISprite>().color = styleOneColor;
			point2Script.GetComponent<UISprite>().color = styleOneColor;
		}
		else if(visualStyle == VisualStyle.Two)
		{
			point1Script.GetComponent<UISprite>().color = styleTwoColor;
			point2Script.GetComponent<UISprite>().color = styleTwoColor;
		}
		else if(visualStyle == VisualStyle.Three)
		{
			point1Script.GetComponent<UISprite>().color = styleThreeColor;
			point2Script.GetComponent<UISprite>().color = styleThreeColor;
		}
		else if(visualStyle == VisualStyle.Four)
		{
			point1Script.GetComponent<UISprite>().color = styleFourColor;
			point2Script.GetComponent<UISprite>().color = styleFourColor;
		}
	}

	// Update is called once per frame
	void Update () {
	
	}
	
	public override void Reset ()
	{
		point1Script.Reset();
		point2Script.Reset();
	}
}
