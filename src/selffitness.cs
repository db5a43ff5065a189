/*
 * Scores one creature during a timed trial and hands its genome to the breeding pool or drops it.
 * Start puts the limbs to sleep, schedules wakeup half a second later to switch on actuators and
 * gather the sensor arrays, and starts calling fitness every fitstep seconds once waitStartTime
 * has passed. The first scoring call stills the body, records the start position, turns on the
 * neural controller, which FixedUpdate then runs, and places the first target through reTarget.
 * Later calls update the running measures and compute Subject.fitness by rs.fitnesstype. The call
 * after the trial ends records the result on the genome and kills the creature.
 */
using Boo.Lang.Runtime;
using System;
using System.Collections;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class selffitness : UnityEngine.MonoBehaviour
{
	public Creature Subject;

	private rootscript rs;

	private creaturecare cc;

	private Vector3 startpos = Vector3.zero;

	private Vector3 lastpos = Vector3.zero;

	/// <summary>
	/// Period in seconds between fitness calls, and the time unit the scores are divided by:
	/// evalsteps * fitstep is the elapsed scoring time.
	/// </summary>
	private float fitstep = 0.5f;

	private int evalsteps;

	private float distanceFitness;

	private float distanceSubFitness;

	private float distanceFitnessAccum;

	private float maxHeightFitness;

	private float maxHeightDifference;

	private float heightFitness;

	private float heightFitnessAccum;

	private float noTouchGroundFitness;

	private float noTouchGroundFitnessAccum;

	private float targetFollowFitness;

	private float stableVelocityFitness;

	private float targetFitness;

	private float targetFitnessAccum;

	private float jumpFitness;

	private float minbound;

	private int df;

	private int tf;

	private float d;

	private Vector3 d1;

	private Vector3 d2;

	private float[] sensoutputs;

	private float lastdir;

	private float dir;

	private float dirstab;

	private int targetrotation;

	private int targetOrder;

	/// <summary>
	/// Target headings in degrees, used by reTarget in row order. Each row is an ordering of three
	/// headings 120 degrees apart; the last six rows are the same orderings shifted by 60 degrees.
	/// </summary>
	private int[][] targetOrderArray = new int[][]{
		new int[]{0, 120, 240}, 
		new int[]{0, 240, 120}, 
		new int[]{120, 0, 240}, 
		new int[]{120, 240, 0}, 
		new int[]{240, 0, 120}, 
		new int[]{240, 120, 0}, 
		new int[]{60, 180, 300}, 
		new int[]{60, 300, 180}, 
		new int[]{180, 60, 300}, 
		new int[]{180, 300, 60}, 
		new int[]{300, 60, 180}, 
		new int[]{300, 180, 60}};

	/// <summary>
	/// Settling delay in seconds after Subject.starttime before scoring starts. It also shifts
	/// every target-switch time and the end of the trial.
	/// </summary>
	public int waitStartTime = 5;

	private float m;

	private float hf;

	private float mhf;

	private float ntgf;

	private Transform l;

	public bool evaluate;

	public UnityScript.Lang.Array sensInputs;


	/// <summary>
	/// Runs once, half a second after Start. The actuators' en flag is set to 1 to switch on the
	/// joints. Each sensors outputs array is stored as the array itself, so fitness reads live
	/// contact values through sensInputs rather than copies.
	/// </summary>
	public virtual void wakeup()
	{
		sensInputs = new UnityScript.Lang.Array();
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(Subject.limbs);

		while (enumerator.MoveNext())
		{
			object current = enumerator.Current;
			object act = UnityRuntimeServices.Invoke(current, "GetComponent", new object[1]
			{
				typeof(actuators)
			}, typeof(MonoBehaviour));
			UnityRuntimeServices.Update(enumerator, current);

			if (!RuntimeServices.EqualityOperator(act, null))
			{
				RuntimeServices.SetProperty(act, "en", 1);
			}

			object sens = UnityRuntimeServices.Invoke(current, "GetComponent", new object[1]
			{
				typeof(sensors)
			}, typeof(MonoBehaviour));
			UnityRuntimeServices.Update(enumerator, current);

			if (!RuntimeServices.EqualityOperator(sens, null))
			{
				sensInputs.Add(UnityRuntimeServices.GetProperty(sens, "outputs"));
			}
		}
		// Chooses which row of targetOrderArray this trial follows.
		targetOrder = UnityEngine.Random.Range(0, 12);
	}

	/// <summary>
	/// Scores the leg just ended, then moves the target to the heading step (in degrees) at
	/// creaturecare.targetdistance from the first limb. Example: the old target was 10 units from
	/// the leg start and is now 4 away, so targetFitnessAccum is 6 and targetFitness gains 3.
	/// </summary>
	public virtual void reTarget(int step)
	{
		UnityScript.Lang.Array limbs = Subject.limbs;
		Vector3 vector = Vector3.forward;
		// Turns the forward unit vector about the vertical axis; a step of 90 puts the target
		// along +x. The vector's y stays 0.
		Quaternion turn = Quaternion.AngleAxis(step, Vector3.up);
		vector = turn * vector;
		vector *= creaturecare.targetdistance;
		vector.x = RuntimeServices.UnboxSingle(RuntimeServices.InvokeBinaryOperator("op_Addition", vector.x, UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(limbs[0], "position"), "x")));
		vector.z = RuntimeServices.UnboxSingle(RuntimeServices.InvokeBinaryOperator("op_Addition", vector.z, UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(limbs[0], "position"), "z")));
		// Both distances leave out height, so only ground progress toward the old target counts.
		d1 = Subject.targetpos.position - startpos;
		d1.y = 0;
		d2 = Subject.targetpos.position - transform.position;
		d2.y = 0;
		targetFitnessAccum = d1.magnitude - d2.magnitude;
		targetFitness += targetFitnessAccum / 2f;
		// A new leg starts here: distance covered so far is moved into distanceFitnessAccum, and
		// fitness measures d from this new start.
		startpos = transform.position;
		distanceFitnessAccum += distanceSubFitness;
		distanceSubFitness = 0;
		Subject.targetpos.position = vector;
	}

	[Boo.Lang.DuckTyped]
	public virtual object ScaleByElapsed(object stime, object dur, object fit)
	{
		float value = 0;
		if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThan", UnityEngine.Time.time, stime)))
		{
			value = Mathf.Clamp(RuntimeServices.UnboxSingle(RuntimeServices.InvokeBinaryOperator("op_Division", RuntimeServices.InvokeBinaryOperator("op_Subtraction", UnityEngine.Time.time, stime), dur)), 0, 1f);
		}
		return RuntimeServices.InvokeBinaryOperator("op_Multiply", fit, value);
	}

	public virtual void fitness()
	{
		int num = 0;
		float pressRate = Subject.bodypress / (25 * (UnityEngine.Time.time - Subject.starttime));

		if (!(pressRate <= 0.01f))
		{
			if (num > 150)
			{
				UnityEngine.Debug.Log(pressRate);
			}
		}

		if (!(Subject.bodypress / (25 * (UnityEngine.Time.time - Subject.starttime)) <= 0.9f))
		{
			if (num > 150)
			{
				Subject.genome = null;
				cc.killCreature(Subject);
			}
		}

		// A show of zero means a scored trial. Any other value only runs the controller and
		// removes the creature when time is up.
		if (Subject.show == 0)
		{
			if (!(UnityEngine.Time.time <= Subject.starttime + waitStartTime))
			{
				// A zero startpos.z is taken as the first scoring call.
				if (startpos.z == 0)
				{
					IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(Subject.limbs);

					// Clears the linear and angular velocity of every limb, so that motion left
					// over from settling does not count toward the score.
					while (enumerator.MoveNext())
					{
						object current = enumerator.Current;
						object body = UnityRuntimeServices.GetProperty(current, "rigidbody");
						RuntimeServices.SetProperty(body, "angularVelocity", Vector3.zero);
						UnityRuntimeServices.PropagateValueTypeChanges(new UnityScript.Lang.UnityRuntimeServices.ValueTypeChange[]
						{
							new UnityScript.Lang.UnityRuntimeServices.MemberValueTypeChange(current, "rigidbody", body)
						});
						UnityRuntimeServices.Update(enumerator, current);
						body = UnityRuntimeServices.GetProperty(current, "rigidbody");
						RuntimeServices.SetProperty(body, "velocity", Vector3.zero);
						UnityRuntimeServices.PropagateValueTypeChanges(new UnityScript.Lang.UnityRuntimeServices.ValueTypeChange[]
						{
							new UnityScript.Lang.UnityRuntimeServices.MemberValueTypeChange(current, "rigidbody", body)
						});
						UnityRuntimeServices.Update(enumerator, current);
					}
					startpos = transform.position;
					lastpos = transform.position;
					evaluate = true;
					// Reads element 4 of the creature's own sensor outputs, the signed angle to
					// the target.
					lastdir = sensoutputs[4];
					reTarget(targetOrderArray[targetOrder][0]);
				}
				evalsteps++;
				// Horizontal distance from the current leg start. distanceFitness adds the legs
				// already finished.
				d = Vector2.Distance(new Vector2(startpos.x, startpos.z), new Vector2(transform.position.x, transform.position.z));
				lastpos.x = transform.position.x;
				lastpos.z = transform.position.z;
				distanceSubFitness = d;
				distanceFitness = distanceFitnessAccum + distanceSubFitness;
				// Height of the root above half the first limb's y scale. The running sum divided
				// by evalsteps gives the mean height, and maxHeightFitness keeps the peak.
				heightFitnessAccum = RuntimeServices.UnboxSingle(RuntimeServices.InvokeBinaryOperator("op_Addition", heightFitnessAccum, RuntimeServices.InvokeBinaryOperator("op_Subtraction", transform.position.y, RuntimeServices.InvokeBinaryOperator("op_Division", UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(Subject.limbs[0], "localScale"), "y"), 2f))));
				heightFitness = heightFitnessAccum / evalsteps;
				maxHeightFitness = Mathf.Max(maxHeightFitness, RuntimeServices.UnboxSingle(RuntimeServices.InvokeBinaryOperator("op_Subtraction", transform.position.y, RuntimeServices.InvokeBinaryOperator("op_Division", UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(Subject.limbs[0], "localScale"), "y"), 2f))));
				maxHeightDifference = Mathf.Max(maxHeightDifference, transform.position.y - startpos.y);
				// Turns the mean of the steps before back into their sum, so that the division
				// below gives the mean over all steps and limbs.
				noTouchGroundFitness *= (evalsteps - 1) * sensInputs.length;
				num = 0;
				while (num < sensInputs.length)
				{
					// Element 0 of each sensor array is its contact flag, so 1 minus it counts
					// limbs off the ground.
					noTouchGroundFitness = RuntimeServices.UnboxSingle(RuntimeServices.InvokeBinaryOperator("op_Addition", noTouchGroundFitness, RuntimeServices.InvokeBinaryOperator("op_Subtraction", 1, RuntimeServices.GetSlice(sensInputs[num], string.Empty, new object[]
					{
						0
					}))));
					num++;
				}
				noTouchGroundFitnessAccum = RuntimeServices.UnboxSingle(RuntimeServices.InvokeBinaryOperator("op_Addition", noTouchGroundFitnessAccum, RuntimeServices.InvokeBinaryOperator("op_Multiply", RuntimeServices.InvokeBinaryOperator("op_Subtraction", 1, RuntimeServices.GetSlice(sensInputs[0], string.Empty, new object[]
				{
					0
				})), 3)));
				noTouchGroundFitness /= evalsteps * sensInputs.length;
				// Finds the lowest collider bottom over all limbs. jumpFitness keeps the highest
				// such value, so it rises only when the whole body is clear of the ground.
				minbound = 10000f;
				IEnumerator enumerator2 = UnityRuntimeServices.GetEnumerator(Subject.limbs);
				while (enumerator2.MoveNext())
				{
					object current2 = enumerator2.Current;
					minbound = Mathf.Min(minbound, RuntimeServices.UnboxSingle(UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(current2, "rigidbody"), "collider"), "bounds"), "min"), "y")));
					UnityRuntimeServices.Update(enumerator2, current2);
				}
				jumpFitness = Mathf.Max(jumpFitness, minbound);

				// Target types switch heading at one third and two thirds of evaltime, then score
				// the last leg at the end. With waitStartTime 5 and evaltime 30, switches happen
				// 15, 25 and 35 seconds after starttime.
				if (rs.fitnesstype >= 4)
				{
					if (!(UnityEngine.Time.time <= Subject.starttime + waitStartTime + Subject.evaltime / 3f) && targetrotation == 0)
					{
						reTarget(targetOrderArray[targetOrder][1]);
						targetrotation = 1;
					}
					if (!(UnityEngine.Time.time <= Subject.starttime + waitStartTime + 2f * Subject.evaltime / 3f) && targetrotation == 1)
					{
						reTarget(targetOrderArray[targetOrder][2]);
						targetrotation = 2;
					}
					if (!(UnityEngine.Time.time <= Subject.starttime + waitStartTime + Subject.evaltime))
					{
						reTarget(0);
						targetrotation = 3;
					}
				}

				// m is 1 only once the creature has moved more than 0.01, so the height and jump
				// terms are worth nothing for a creature that stands still.
				m = 0;
				if (!(distanceFitness <= 0.01f))
				{
					m = 1f;
				}
				hf = heightFitness;
				mhf = maxHeightFitness;
				ntgf = noTouchGroundFitness;
				df = checked((int)distanceFitness);
				tf = checked((int)targetFitness);
				if (rs.fitnesstype == 0)
				{
					// Mean speed scaled by 40: 5 units covered in 20 steps (10 seconds) gives 40 *
					// 5 / 10 = 20, which becomes 0.2 after the division by 100 below.
					Subject.fitness = 40f * distanceFitness / (evalsteps * fitstep);
				}
				if (rs.fitnesstype == 1)
				{
					Subject.fitness = 100f * m * maxHeightDifference;
				}
				if (rs.fitnesstype == 2)
				{
					Subject.fitness = 100f * m * jumpFitness + 0.05f * distanceFitness;
				}
				if (rs.fitnesstype == 3)
				{
					// If rs.cont is false, the distance and target terms are weighted by
					// ScaleByElapsed, so they count for less early in the session.
					if (!rs.cont)
					{
						df = RuntimeServices.UnboxInt32(ScaleByElapsed(-500f, 1000f, distanceFitness));
					}
					Subject.fitness = (10f * m * hf + 10f * m * mhf + 10f * m * ntgf + checked(100 * df) * hf + df) / (evalsteps * fitstep);
				}
				if (rs.fitnesstype == 4)
				{
					Subject.fitness = ((float)checked(df + 10 * tf + 100 * df * tf) + 10f * targetFitness) / (evalsteps * fitstep);
				}
				if (rs.fitnesstype == 5)
				{
					if (!rs.cont)
					{
						df = RuntimeServices.UnboxInt32(ScaleByElapsed(-500f, 1000f, distanceFitness));
						tf = RuntimeServices.UnboxInt32(ScaleByElapsed(1000f, 10000f, targetFitness));
					}
					Subject.fitness = (checked(10f * m * hf + 10f * m * mhf + 10f * m * ntgf + 10 * df * hf + df + 10 * tf + 100 * df * tf) + 10f * targetFitness) / (evalsteps * fitstep);
				}
				Subject.fitness /= 100f;
				// A root below y = 0 has fallen through the ground; the creature is removed
				// without its result being recorded.
				if (!(transform.position.y >= 0))
				{
					cc.killCreature(Subject);
					return;
				}
				// Trial over. A genome tested more than once keeps its lowest score, so its worst
				// run decides.
				if (!(UnityEngine.Time.time <= Subject.starttime + waitStartTime + Subject.evaltime))
				{
					if (Subject.genome.tests > 0)
					{
						Subject.genome.fitness = Mathf.Min(Subject.genome.fitness, Subject.fitness);
					}
					else
					{
						Subject.genome.fitness = Subject.fitness;
					}
					Subject.genome.tests++;
					// A zero fitness is replaced by a tiny positive value so that it is never
					// exactly zero.
					if (Subject.genome.fitness == 0)
					{
						Subject.genome.fitness = 1E-09f;
					}
					// Only genomes above 65 percent of rs.minfitness can enter the pool. Without
					// genapproach, a genome already in the pool is not added again, and the
					// duplicate is set to null.
					if (!(Subject.genome.fitness <= rs.minfitness * 0.65f))
					{
						if (!rootscript.genapproach)
						{
							bool isNew = true;
							num = 0;
							while (num < rs.genopool.length)
							{
								if (RuntimeServices.EqualityOperator(rs.genopool[num], Subject.genome))
								{
									isNew = false;
									break;
								}
								num++;
							}
							if (isNew)
							{
								rs.genopool.Add(Subject.genome);
							}
							else
							{
								Subject.genome = null;
							}
						}
					}
					if (rootscript.genapproach && !(Subject.genome.fitness <= rs.minfitness * 0.65f))
					{
						rs.genopool.Add(Subject.genome);
					}
					cc.killCreature(Subject);
				}
			}
		}

		else
		{
			// Shown creatures are not scored. The controller starts after 2 seconds, and the
			// creature is removed at the same end time as a scored trial.
			pressRate = Subject.bodypress / (25 * (UnityEngine.Time.time - Subject.starttime));

			if (!(pressRate <= 0.01f))
			{
				if (num > 150)
				{
					UnityEngine.Debug.Log(pressRate);
				}
			}

			if (!(Subject.bodypress / (25 * (UnityEngine.Time.time - Subject.starttime)) <= 0.9f))
			{
				if (num > 150)
				{
					Subject.genome = null;
					cc.killCreature(Subject);
				}
			}
			if (!(UnityEngine.Time.time <= Subject.starttime + 2f))
			{
				evaluate = true;
			}
			if (!(UnityEngine.Time.time <= Subject.starttime + waitStartTime + Subject.evaltime))
			{
				cc.killCreature(Subject);
			}
		}
	}

	public virtual void Start()
	{
		// rootscript and creaturecare are both fetched from the object named aroot.
		GameObject gameObject = UnityEngine.GameObject.Find("aroot");
		rs = (rootscript)gameObject.GetComponent(typeof(rootscript));
		cc = (creaturecare)gameObject.GetComponent(typeof(creaturecare));
		sensors sens = (sensors)transform.GetComponent(typeof(sensors));
		// Keeps the array itself, so later reads see the current sensor values.
		sensoutputs = sens.outputs;
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(Subject.limbs);
		while (enumerator.MoveNext())
		{
			object current = enumerator.Current;
			UnityRuntimeServices.Invoke(UnityRuntimeServices.GetProperty(current, "rigidbody"), "Sleep", new object[0], typeof(MonoBehaviour));
			UnityRuntimeServices.Update(enumerator, current);
		}
		// wakeup fills sensInputs at 0.5 seconds, well before the first fitness call at
		// waitStartTime needs it.
		Invoke("wakeup", 0.5f);
		InvokeRepeating("fitness", waitStartTime, fitstep);
	}

	/// <summary>
	/// Steps the neural controller once per physics step, but only after fitness or the shown
	/// branch has set evaluate.
	/// </summary>
	public virtual void FixedUpdate()
	{
		if (evaluate)
		{
			Subject.nn.evaluate();
		}
	}
}
