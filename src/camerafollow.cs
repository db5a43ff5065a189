/*
 * Each frame the camera moves to target plus offset, 8 up and 16 back along z, and aims at the
 * target.
 */
using System;
using UnityEngine;


[System.Serializable]
public class camerafollow : MonoBehaviour
{
    public Transform target;
    public Vector3 offset = new Vector3(0, 8, -16);

    public virtual  void  Update(){
		if (target != null){
        transform.position = target.position + offset;
        transform.LookAt(target);
        }
    }
}
