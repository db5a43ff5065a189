/*
 * Cancels the parent's scale on this object at start. Each local scale axis is divided by the
 * parent's, so a child of scale 1 under a parent of scale 2 gets 0.5.
 */
using System;
using UnityEngine;


[System.Serializable]
public class invertScale : MonoBehaviour
{
public invertScale(){}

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

	
}
}
