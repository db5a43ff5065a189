/*
 * Spawns one creature for each actorprops marker in the scene, using stored genomes, and records
 * every limb's transform on each physics step while recording is on. Start loads the genome list,
 * then for each marker sets cspect to the marker's Index and calls addC, appending that creature's
 * limbs to all. Each left mouse click toggles recording. While it is on, FixedUpdate calls record,
 * which appends one frame of nine numbers per limb. The click that stops recording turns every
 * stored frame into an "a.append([...])" text line and logs the lines.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
using Array = UnityScript.Lang.Array;
[Serializable]
public class playstage : MonoBehaviour
{
	public bool reconstart;

	public float playspeed;

	public Texture2D trashicon;

	public Texture2D evolicon;

	public Texture2D larrowicon;

	public Texture2D rarrowicon;

	public Texture2D saveicon;

	public Texture2D loadicon;

	public Texture2D recordicon;

	public Texture2D stopicon;

	public Texture2D infoicon;

	public Texture2D backicon;

	private GameObject[] actors;

	private int tool;

	public object[] toolbarContent;

	/// <summary>
	/// Index into genopool of the genome addC spawns.
	/// </summary>
	public int cspect;

	public Array genopool;

	public creaturecare CreatureCare;

	public videorecorder VideoRecorder;

	public bool dinfo;

	private Creature activeCreature;

	private string infoText;

	private bool recording;

	private string rec;

	/// <summary>
	/// Every limb of every spawned creature, in spawn order; record and Update both walk it in that
	/// order, so each limb's numbers sit at the same position in every frame.
	/// </summary>
	private Array all;

	/// <summary>
	/// Set when recording starts and cleared after the first frame is formatted, so limb names
	/// appear only in the first output line.
	/// </summary>
	private bool start;

	/// <summary>
	/// One entry per recorded physics step, each a list of nine-value arrays, one per limb in all;
	/// it is not cleared, so each stop formats every frame recorded so far.
	/// </summary>
	private Array recordarr;

	private Array rActors;

	private Creature c;

	public playstage()
	{
		reconstart = true;
		playspeed = 1f;
		tool = -1;
		toolbarContent = (new object[0]);
		genopool = new Array();
		infoText = string.Empty;
		rec = string.Empty;
		all = new Array();
		recordarr = new Array();
		rActors = new Array();
	}

	public virtual void Start()
	{
		// The genome list must be loaded before any addC call, since addC indexes it by cspect.
		genopool = GenomeStorage.loadGenome();
		foreach (actorprops props in FindObjectsOfType(typeof(actorprops)))
		{
			cspect = props.Index;
			all = all.Concat(addC(props.transform, props.atarget).limbs);
		}
	}

	
	public virtual void retarget()
	{
	}

	
	public virtual Creature addC(object a, object atarget)
	{
		// The creature is placed 150 units above the marker's position, using the genome at
		// cspect.
		c = CreatureCare.addCreature(new Vector3(Boo.Lang.Runtime.RuntimeServices.UnboxSingle(UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(a, "position"), "x")), Boo.Lang.Runtime.RuntimeServices.UnboxSingle(Boo.Lang.Runtime.RuntimeServices.InvokeBinaryOperator("op_Addition", UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(a, "position"), "y"), 150)), Boo.Lang.Runtime.RuntimeServices.UnboxSingle(UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(a, "position"), "z"))), Quaternion.identity, (Genome)Boo.Lang.Runtime.RuntimeServices.Coerce(genopool[cspect], typeof(Genome)), 1000);
		// A creature with no limbs has its genome removed and addC retries at the same index; the
		// index wraps to 0 when cspect > length − 2. For example, with 5 genomes left, cspect 4
		// wraps to 0 but cspect 3 stays.
		if (c.limbs.length == 0)
		{
			((System.Collections.CollectionBase)genopool).RemoveAt(cspect);
			if (cspect > genopool.length - 2)
			{
				cspect = 0;
			}
			return addC(a, atarget);
		}
		c.show = 1;
		activeCreature = c;
		// The target transform is assigned only when the marker supplied one.
		if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(atarget, null))
		{
			c.targetpos = (Transform)Boo.Lang.Runtime.RuntimeServices.Coerce(atarget, typeof(Transform));
		}
		// Each limb is rotated about the vertical axis through the marker's position by the
		// marker's yaw, so the whole creature takes the marker's heading.
		System.Collections.IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(c.limbs);
		while (enumerator.MoveNext())
		{
			object current = enumerator.Current;
			UnityRuntimeServices.Invoke(current, "RotateAround", new object[3]
			{
				UnityRuntimeServices.GetProperty(a, "position"),
				Vector3.up,
				UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(a, "eulerAngles"), "y")
			}, typeof(MonoBehaviour));
			UnityRuntimeServices.Update(enumerator, current);
		}
		return c;
	}

	
	public virtual void OnGUI()
	{
	}

	
	public virtual void Update()
	{
		// Only the frame the left button goes down counts; each press flips recording on or off.
		if (!Input.GetMouseButtonDown(0))
		{
			return;
		}
		recording = !recording;
		if (recording)
		{
			start = true;
			return;
		}
		Debug.Log(UnityRuntimeServices.GetProperty(recordarr, "length"));
		rec = string.Empty;
		Array lines = new Array();
		System.Collections.IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(recordarr);
		while (enumerator.MoveNext())
		{
			object current = enumerator.Current;
			rec = "a.append([";
			int index = 0;
			// Each limb becomes "[x,y,z,rx,ry,rz,sx,sy,sz]", with ,"name" added before the bracket
			// in the first frame only, and limbs are separated by commas, giving for instance
			// a.append([[…],[…]]) followed by a newline.
			while (index < all.length)
			{
				object limb = all[index];
				// The nine numbers recorded for the limb at this index in the current frame.
				object values = Boo.Lang.Runtime.RuntimeServices.GetSlice(current, string.Empty, new object[] { index });
				UnityRuntimeServices.Update(enumerator, current);
				rec = Boo.Lang.Runtime.RuntimeServices.op_Addition(rec, string.Format("[{0},{1},{2},{3},{4},{5},{6},{7},{8}", Boo.Lang.Runtime.RuntimeServices.GetSlice(values, string.Empty, new object[] { 0 }), Boo.Lang.Runtime.RuntimeServices.GetSlice(values, string.Empty, new object[] { 1 }), Boo.Lang.Runtime.RuntimeServices.GetSlice(values, string.Empty, new object[] { 2 }), Boo.Lang.Runtime.RuntimeServices.GetSlice(values, string.Empty, new object[] { 3 }), Boo.Lang.Runtime.RuntimeServices.GetSlice(values, string.Empty, new object[] { 4 }), Boo.Lang.Runtime.RuntimeServices.GetSlice(values, string.Empty, new object[] { 5 }), Boo.Lang.Runtime.RuntimeServices.GetSlice(values, string.Empty, new object[] { 6 }), Boo.Lang.Runtime.RuntimeServices.GetSlice(values, string.Empty, new object[] { 7 }), Boo.Lang.Runtime.RuntimeServices.GetSlice(values, string.Empty, new object[] { 8 })));
				if (start)
				{
					rec = (string)Boo.Lang.Runtime.RuntimeServices.Coerce(Boo.Lang.Runtime.RuntimeServices.InvokeBinaryOperator("op_Addition", rec, Boo.Lang.Runtime.RuntimeServices.InvokeBinaryOperator("op_Addition", Boo.Lang.Runtime.RuntimeServices.InvokeBinaryOperator("op_Addition", ",\"", UnityRuntimeServices.GetProperty(limb, "name")), "\"")), typeof(string));
				}
				rec = Boo.Lang.Runtime.RuntimeServices.op_Addition(rec, "]");
				if (index < all.length - 1)
				{
					rec = Boo.Lang.Runtime.RuntimeServices.op_Addition(rec, ",");
				}
				index++;
			}
			if (start)
			{
				start = !start;
			}
			rec = Boo.Lang.Runtime.RuntimeServices.op_Addition(rec, "])\n");
			lines.Add(rec);
		}
		rec = Boo.Lang.Runtime.RuntimeServices.op_Addition(rec, string.Empty);
		Debug.Log(lines);
	}

	
	public virtual void record()
	{
		if (!recording)
		{
			return;
		}
		recordarr.Add(new Array());
		// Values are stored in a fixed order: position x, y, z, then Euler angles x, y, z, then
		// local scale x, y, z; Update's format string relies on this order.
		for (int i = 0; i < all.length; i++)
		{
			object obj = all[i];
			UnityRuntimeServices.Invoke(recordarr[recordarr.length - 1], "Add", new object[1] { new object[9]
			{
				UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(obj, "position"), "x"),
				UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(obj, "position"), "y"),
				UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(obj, "position"), "z"),
				UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(obj, "eulerAngles"), "x"),
				UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(obj, "eulerAngles"), "y"),
				UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(obj, "eulerAngles"), "z"),
				UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(obj, "localScale"), "x"),
				UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(obj, "localScale"), "y"),
				UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(obj, "localScale"), "z")
			} }, typeof(MonoBehaviour));
		}
	}

	
	public virtual void FixedUpdate()
	{
		// Recording runs on the fixed timestep, so frames are evenly spaced in simulated time
		// whatever the rendering frame rate.
		record();
	}

	public virtual void Main()
	{
	}
}
