/*
 * Plays a collision sound whose loudness and pitch depend on the impact and on the size of the
 * other body. Only impacts with a relative speed above 1 against a body that has a rigidbody make
 * a sound. The summed x, y and z scale of that body raises the volume and lowers the pitch.
 * Example: a unit cube (sum 3) hit at speed 2 gives a volume value of 12 and a pitch of (1 - 0.75)
 * / 2 = 0.125.
 */
using Boo.Lang.Runtime;
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class sound : UnityEngine.MonoBehaviour
{
	public virtual void OnCollisionEnter(object collision)
	{
		if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThan", UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(collision, "relativeVelocity"), "magnitude"), 1f)))
		{
			if (!RuntimeServices.EqualityOperator(UnityRuntimeServices.GetProperty(collision, "rigidbody"), null))
			{
				object scale = UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(collision, "rigidbody"), "gameObject"), "transform"), "localScale");
				object scaleSum = RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", UnityRuntimeServices.GetProperty(scale, "x"), UnityRuntimeServices.GetProperty(scale, "y")), UnityRuntimeServices.GetProperty(scale, "z"));
				object pitch = RuntimeServices.InvokeBinaryOperator("op_Subtraction", 1, RuntimeServices.InvokeBinaryOperator("op_Division", scaleSum, 4f));
				audio.volume = RuntimeServices.UnboxSingle(RuntimeServices.InvokeBinaryOperator("op_Multiply", RuntimeServices.InvokeBinaryOperator("op_Multiply", UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(collision, "relativeVelocity"), "magnitude"), scaleSum), 2f));
				audio.pitch = RuntimeServices.UnboxSingle(RuntimeServices.InvokeBinaryOperator("op_Division", pitch, 2f));
				audio.Play();
			}
		}
	}
}
