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
				object property = UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(collision, "rigidbody"), "gameObject"), "transform"), "localScale");
				object rhs = RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", UnityRuntimeServices.GetProperty(property, "x"), UnityRuntimeServices.GetProperty(property, "y")), UnityRuntimeServices.GetProperty(property, "z"));
				object value = RuntimeServices.InvokeBinaryOperator("op_Subtraction", 1, RuntimeServices.InvokeBinaryOperator("op_Division", rhs, 4f));
				((UnityEngine.Component)this).audio.volume = (float)RuntimeServices.UnboxSingle(RuntimeServices.InvokeBinaryOperator("op_Multiply", RuntimeServices.InvokeBinaryOperator("op_Multiply", UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(collision, "relativeVelocity"), "magnitude"), rhs), 2f));
				((UnityEngine.Component)this).audio.pitch = (float)RuntimeServices.UnboxSingle(RuntimeServices.InvokeBinaryOperator("op_Division", value, 2f));
				((UnityEngine.Component)this).audio.Play();
			}
		}
	}
}
