/*
 * Component whose per-frame update does nothing.
 */
using UnityEngine;
using Boo;
using System;
using UnityScript.Lang;
using Boo.Lang;

[System.Serializable]
public class defaultlibrary : MonoBehaviour {
	public virtual void Update (  ) {
	}
}
