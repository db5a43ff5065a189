/*
 * Every 0.2 seconds, turns the object toward ttarget and sets its local z scale to half the
 * horizontal distance, so a target 8 units away gives a z scale of 4. LookAt aims in full 3D,
 * while the length ignores height.
 */
using System;
using UnityEngine;

[Serializable]
public class targettrack : UnityEngine.MonoBehaviour
{
	public UnityEngine.Transform ttarget;
	public UnityEngine.Transform myTransform;
	public float smooth = 2f;
	public Vector3 relativePos = Vector3.zero;


	public virtual void Awake()
	{
		myTransform = transform;
		InvokeRepeating("ReTrack", 0, 0.2f);
	}

	public virtual void ReTrack()
	{
		if (ttarget != null)
		{
			relativePos = ttarget.position - myTransform.position;
			relativePos.y = 0;
			myTransform.LookAt(ttarget);
			float length = relativePos.magnitude / 2;
			Vector3 vector = myTransform.localScale;
			vector.z = length;
			myTransform.localScale = vector;
		}
	}
}
