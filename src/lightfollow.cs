/*
 * Each frame places this object 20 units above its target's position; nothing moves while the
 * target is null.
 */
using System;
using UnityEngine;


[System.Serializable]
public class lightfollow : MonoBehaviour
{
    public Transform targetob;
    public Vector3 pos;
        


    public virtual  void  Update(){
		if (targetob != null){
        pos = targetob.position;
        pos.y = pos.y + 20;
        transform.position = pos;
        }
    }
}
