/*
 * Collision handlers named after pairs of Chipmunk collision types, with water first. Each one
 * turns a contact into a Unity message sent to the second shape's object and carrying the water's
 * object, so sensor scripts on balloons, lasers, portals, spikes and boosters react without
 * depending on Chipmunk.
 */
using UnityEngine;

public class ChipmunkEventListener : ChipmunkCollisionManager
{

	/*
	 * Callbacks to specific shape types. These methods are called when particular types
	 * of shapes collide; you can build a table of objects and call the appropriate
	 * one when a chipmunk callback happens for those types.
	 */
	
	protected bool ChipmunkBegin_water_baloon(ChipmunkArbiter arbiter) {
		// Shapes come back in the order of the handler's name, so aShape is the water particle and
		// bShape the balloon; returning true lets Chipmunk go on processing the contact.
		ChipmunkShape aShape, bShape;
		arbiter.GetShapes(out aShape, out bShape);
		
		// DontRequireReceiver lets objects without OnSensor ignore the message instead of raising
		// an error.
		bShape.body.gameObject.SendMessage("OnSensor", aShape.body.gameObject, SendMessageOptions.DontRequireReceiver);

		return true;
	}

	protected bool ChipmunkBegin_water_laser(ChipmunkArbiter arbiter) {
		ChipmunkShape aShape, bShape;
		arbiter.GetShapes(out aShape, out bShape);
		
		// call OnSensor
		bShape.body.gameObject.SendMessage("OnSensor", aShape.body.gameObject, SendMessageOptions.DontRequireReceiver);

		return true;
	}

	protected bool ChipmunkBegin_water_portal(ChipmunkArbiter arbiter) {
		ChipmunkShape aShape, bShape;
		arbiter.GetShapes(out aShape, out bShape);
		
		// call OnSensor
		bShape.body.gameObject.SendMessage("OnSensor", aShape.body.gameObject, SendMessageOptions.DontRequireReceiver);

		return true;
	}

	/// <summary>
	/// Separation is forwarded only for portals and boosters, which receive OnSensorEnd when water
	/// leaves them.
	/// </summary>
	protected void ChipmunkSeparate_water_portal(ChipmunkArbiter arbiter) {
		ChipmunkShape aShape, bShape;
		arbiter.GetShapes(out aShape, out bShape);
		
		// call OnSensorEnd
		bShape.body.gameObject.SendMessage("OnSensorEnd", aShape.body.gameObject, SendMessageOptions.DontRequireReceiver);
	}
	
	protected bool ChipmunkBegin_water_spike(ChipmunkArbiter arbiter) {
		ChipmunkShape aShape, bShape;
		arbiter.GetShapes(out aShape, out bShape);
		
		// call OnSensor
		bShape.body.gameObject.SendMessage("OnSensor", aShape.body.gameObject, SendMessageOptions.DontRequireReceiver);

		return true;
	}
	
	protected bool ChipmunkBegin_water_booster(ChipmunkArbiter arbiter) {
		ChipmunkShape aShape, bShape;
		arbiter.GetShapes(out aShape, out bShape);

		// call OnSensor
		bShape.body.gameObject.SendMessage("OnSensor", aShape.body.gameObject, SendMessageOptions.DontRequireReceiver);

		return true;
	}
	
	protected void ChipmunkSeparate_water_booster(ChipmunkArbiter arbiter) {
		ChipmunkShape aShape, bShape;
		arbiter.GetShapes(out aShape, out bShape);
		
		// call OnSensorEnd
		bShape.body.gameObject.SendMessage("OnSensorEnd", aShape.body.gameObject, SendMessageOptions.DontRequireReceiver);
	}
}
