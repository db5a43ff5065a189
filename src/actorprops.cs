/*
 * Holds three public fields and no behaviour; evalstart starts at 10.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class actorprops : MonoBehaviour
{
    public int Index;
    public float evalstart;
    public Transform atarget;

    public actorprops() => evalstart = 10f;

    public virtual void Update()
    {
    }
}
