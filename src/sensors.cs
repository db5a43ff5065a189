/*
 * Fills a limb's outputs array with sensor readings for the controller and the scorer. Element 0
 * is a contact flag kept up to date by collision callbacks. Elements 1 to 3 hold Euler angles, 4
 * and 5 the signed angle to the target and its sign, and 6 the horizontal distance to ttarget.
 * Type 0 sensors measure the target angle themselves; type 1 sensors use angles relative to
 * tparent and copy the angle values from head. FixedUpdate counts physics steps and, after the
 * first 150, adds up changes in angular velocity, which Update turns into averages.
 */
using Boo.Lang.Runtime;
using System;
using System.Collections;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class sensors : UnityEngine.MonoBehaviour
{
	public float[] outputs = new float[9];
	public int sensortype;
	public UnityEngine.Transform ttarget;
	public UnityEngine.Transform tparent;
	public sensors head;
	public UnityEngine.Transform myTransform;
	private Vector3 dir;
	private float velsmooth = 100f;
	private Vector3 vel = Vector3.zero;
	private Vector3 u = Vector3.forward;
	private Vector3 f = Vector3.right;
	private Vector2 dir2 = new Vector2(0, 1);
	private Vector2 vel2 = new Vector2(0, 1);
	private float targetAngle;
	public ConfigurableJoint cj;
	private float maxvel;
	private Vector3 lastAvel = Vector3.zero;
	private float velChangeAccum;
	public float velChangeNorm;
	private float cjvelChangeAccum;
	private float cjvelChangeNorm;
	public float bodypress;
	public float bodypressNorm;
	public Vector3 avel = Vector3.zero;
	public Transform CachedTransform;
	private float steps;
	private bool doshakecheck = true;
	public Creature Subject;
	private creaturecare cc;
	private float maxmotorvelocity = 20f;
	private selffitness sf;


	public virtual void Awake()
	{
		myTransform = transform;
		// Transforms whose name begins with body skip the joint check, and only the others fetch
		// their ConfigurableJoint.
		doshakecheck = !Boo.Lang.Runtime.RuntimeServices.Mid(transform.name, 0, 4).Equals("body");
		cjvelChangeNorm = 1f;
		if (doshakecheck)
		{
			cj = (ConfigurableJoint)GetComponent(typeof(ConfigurableJoint));
		}
	}

	public virtual void OnCollisionEnter()
	{
		// Set on any contact and cleared on any exit. With several contacts at once, the first
		// exit already clears it.
		outputs[0] = 1;
	}

	public virtual void OnCollisionExit()
	{
		outputs[0] = 0;
	}

	public virtual void Update()
	{
		if (sensortype == 1)
		{
			dir = ttarget.position - myTransform.position;
			dir2.x = dir.x;
			dir2.y = dir.z;
			// Rotation relative to tparent, taken as a plain difference of Euler angles.
			dir = myTransform.rotation.eulerAngles - tparent.rotation.eulerAngles;
			outputs[1] = dir.x;
			outputs[2] = dir.y;
			outputs[3] = dir.z;
			outputs[4] = head.outputs[4];
			outputs[5] = head.outputs[5];
			outputs[6] = dir2.magnitude;
		}
		if (sensortype == 0)
		{
			outputs[1] = myTransform.rotation.eulerAngles.x;
			outputs[2] = myTransform.rotation.eulerAngles.y;
			outputs[3] = myTransform.rotation.eulerAngles.z;
			dir = ttarget.position - myTransform.position;
			dir2.x = dir.x;
			dir2.y = dir.z;
			outputs[6] = dir2.magnitude;
			dir2.Normalize();
			vel2.x = transform.forward.x;
			vel2.y = transform.forward.z;
			vel2.Normalize();
			// Angle from the limb's horizontal facing to the target in radians, wrapped into
			// -pi..pi. A raw difference of 1.5 pi becomes -0.5 pi, so the sign tells which way to
			// turn.
			targetAngle = Mathf.Atan2(dir2.y, dir2.x) - Mathf.Atan2(vel2.y, vel2.x);
			if (!(targetAngle >= -Mathf.PI))
			{
				targetAngle += 2 * Mathf.PI;
			}
			if (!(targetAngle <= Mathf.PI))
			{
				targetAngle -= 2 * Mathf.PI;
			}
			outputs[4] = targetAngle;
			outputs[5] = Mathf.Sign(targetAngle);
		}

		if (!(steps <= 150))
		{
			// Averages only over the steps after 150, the same steps FixedUpdate has added up.
			velChangeNorm = velChangeAccum / (steps - 150);
			bodypressNorm = bodypress / steps;
		}

		avel = Vector3.zero;
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(Subject.limbs);
		while (enumerator.MoveNext())
		{
			object current = enumerator.Current;
			avel += ((Transform)current).rigidbody.angularVelocity;
		}
		avel /= Subject.limbs.length;
	}

	/// <summary>
	/// Marks the genome with fitness -10, then detaches it before removing the creature.
	/// </summary>
	public virtual void killNow()
	{
		GameObject gameObject = UnityEngine.GameObject.Find("aroot");
		cc = (creaturecare)gameObject.GetComponent(typeof(creaturecare));
		Subject.genome.fitness = -10;
		Subject.genome = null;
		cc.killCreature(Subject);
	}

	public virtual void FixedUpdate()
	{
		steps += 1;
		if (!(steps <= 150))
		{
			velChangeAccum += (transform.rigidbody.angularVelocity - lastAvel).magnitude;
			lastAvel = transform.rigidbody.angularVelocity;
		}
	}
}
