/*
 * Sets up a two-point portal. Start runs the base Start first, finds the child points named Point1
 * and Point2, and tints both with the colour that visualStyle selects. Reset clears both points'
 * pending teleports and entry blocks. Start needs both children to exist, with a PortalPointScript
 * on each.
 */
using UnityEngine;

public class PortalScript : LevelObject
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
		
		// Reading renderer.material gives each point its own material instance, so the tint does
		// not spread to other objects that share the material.
		if(visualStyle == VisualStyle.One)
		{
			point1Script.renderer.material.SetColor("_TintColor", styleOneColor);
			point2Script.renderer.material.SetColor("_TintColor", styleOneColor);
		}
		else if(visualStyle == VisualStyle.Two)
		{
			point1Script.renderer.material.SetColor("_TintColor", styleTwoColor);
			point2Script.renderer.material.SetColor("_TintColor", styleTwoColor);
		}
		else if(visualStyle == VisualStyle.Three)
		{
			point1Script.renderer.material.SetColor("_TintColor", styleThreeColor);
			point2Script.renderer.material.SetColor("_TintColor", styleThreeColor);
		}
		else if(visualStyle == VisualStyle.Four)
		{
			point1Script.renderer.material.SetColor("_TintColor", styleFourColor);
			point2Script.renderer.material.SetColor("_TintColor", styleFourColor);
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
