/*
 * Cancels the parent's scale and rotation on this object at start. Each local scale axis is
 * divided by the parent's, as in invertScale. Then the parent's matching Euler angle is subtracted
 * from each world Euler angle. Each axis is read back from the transform after the previous axis
 * is written.
 */
using System;
using UnityEngine;


[System.Serializable]
public class invertScaleRot : MonoBehaviour
{
public invertScaleRot(){}

public virtual  void  Start(){
	float x = transform.localScale.x*(1/this.transform.parent.localScale.x);
	Vector3 scale = transform.localScale;
	scale.x =x;
	transform.localScale = scale;
	float y = transform.localScale.y*(1/this.transform.parent.localScale.y);
	scale = transform.localScale;
	scale.y =y;
	transform.localScale = scale;
	float z = transform.localScale.z*(1/this.transform.parent.localScale.z);
	scale = transform.localScale;
	scale.z =z;
	transform.localScale = scale;

	x = transform.eulerAngles.x- this.transform.parent.eulerAngles.x;
	Vector3 angles = transform.eulerAngles;
	angles.x=x;
	transform.eulerAngles = angles;
	y = transform.eulerAngles.y-this.transform.parent.eulerAngles.y;
	angles = transform.eulerAngles;
	angles.y =y;
	transform.eulerAngles = angles;
	z = transform.eulerAngles.z- this.transform.parent.eulerAngles.z;
	angles = transform.eulerAngles;
	angles.z=z;
	transform.eulerAngles = angles;

}
}
