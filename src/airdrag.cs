/*
 * Each physics step pushes the body against its velocity, scaled by multiplier.
 */
using System;
using UnityEngine;


[System.Serializable]
public class airdrag : MonoBehaviour
{
    public float multiplier;

    public virtual  void  FixedUpdate(){
        rigidbody.AddForce(-rigidbody.velocity * multiplier);
    }
}
