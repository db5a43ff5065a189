/*
 * Describes one limb node: placement, recursion, symmetry, scale and joint settings, plus child
 * limbs and its own links. ToArray and FromArray map the settings to a 32-float record whose slot
 * 0 (parent index) and slot 31 (link count) belong to Genome's serialization, and Copy clones the
 * whole subtree.
 */
using UnityEngine;

[System.Serializable]
public class GenomeLimb
{
	/// <summary>
	/// Null for a top-level limb; not in the record, since Genome rebuilds it from slot 0.
	/// </summary>
	public GenomeLimb Parent;
	public int limbtype;
	public UnityScript.Lang.Array limbs;
	public UnityScript.Lang.Array links;
	public int outputscount;
	public int inputscount;
	public float[] inputs;
	public int[] inputsocc;
	public Vector3 parentpos;
	public int recursion;
	public Vector3 recupos;
	public float recuscale;
	public bool symm;
	public bool fromsym;
	public bool terminal;
	public float rot;
	public Vector3 scale;
	public float jointmin;
	public float jointmax;
	public float jointy;
	public float jointz;
	public bool ssym;
	public float force;
	public int scolor;
	public int iscolor;
	public int isemission;
	public GenomeLimb() {
		limbtype = 1;
		limbs = new UnityScript.Lang.Array();
		links = new UnityScript.Lang.Array();
		outputscount = 7;
		inputs = new float[] {5f, 5f, 5.0f, 5.00001f};
		inputsocc = new int[4];
		parentpos = new Vector3(0f, -0.5f, 0f);
		recupos = new Vector3(0f, -0.5f, 0f);
		recuscale = 1f;
		terminal = true;
		scale = new Vector3(1f, 1f, 1f);
	}
	
	public virtual UnityScript.Lang.Array vtoar(Vector3 v) {
		return new UnityScript.Lang.Array(new float[] {v.x, v.y, v.z});
	}
	
	public virtual UnityScript.Lang.Array ToArray() {
		// Slot 0 is a placeholder Genome.ToArray overwrites; bools become 1 or 0. Child limbs are
		// not included, and scolor, iscolor, isemission, ssym and force are not part of the
		// record.
		UnityScript.Lang.Array r = new UnityScript.Lang.Array(new float[] {-1f, limbtype, outputscount, inputscount, inputs[0], inputs[1], inputs[2], inputs[3], inputsocc[0], inputsocc[1], inputsocc[2], inputsocc[3], parentpos.x, parentpos.y, parentpos.z, recursion, recuscale, recupos.x, recupos.y, recupos.z, !(symm) ? 0 : 1, !(fromsym) ? 0 : 1, !(terminal) ? 0 : 1, rot, scale.x, scale.y, scale.z, jointmin, jointmax, jointy, jointz, links.length});
		return r;
	}
	
	/// <summary>
	/// Reads slots 1 to 30 only. A flag is true only when its slot is exactly 1. inputsocc is
	/// written in place, so it must already hold four entries, as the constructor provides.
	/// </summary>
	public virtual void FromArray(float[] ar) {
		limbtype = (int) ar[1];
		outputscount = (int) ar[2];
		inputscount = (int) ar[3];
		inputs = new float[] {ar[4], ar[5], ar[6], ar[7]};
		inputsocc[0] = (int) ar[8];
		inputsocc[1] = (int) ar[9];
		inputsocc[2] = (int) ar[10];
		inputsocc[3] = (int) ar[11];
		parentpos = new Vector3(ar[12], ar[13], ar[14]);
		recursion = (int) ar[15];
		recuscale = ar[16];
		recupos = new Vector3(ar[17], ar[18], ar[19]);
		symm = ar[20] == 1;
		fromsym = ar[21] == 1;
		terminal = ar[22] == 1;
		rot = ar[23];
		scale = new Vector3(ar[24], ar[25], ar[26]);
		jointmin = ar[27];
		jointmax = ar[28];
		jointy = ar[29];
		jointz = ar[30];
	}
	
	/// <summary>
	/// Clones this limb under newpar, then clones each child with the new limb as parent, so every
	/// Parent in the copy points into the new tree.
	/// </summary>
	public virtual GenomeLimb Copy(object newpar
			) {
		GenomeLimb newlimb = new GenomeLimb();
		newlimb.Parent = (GenomeLimb) Boo.Lang.Runtime.RuntimeServices.Coerce(newpar, typeof(GenomeLimb));
		newlimb.limbtype = limbtype;
		newlimb.outputscount = outputscount;
		newlimb.inputscount = inputscount;
		newlimb.inputs = new float[] {inputs[0], inputs[1], inputs[2], inputs[3]};
		newlimb.inputsocc = new int[] {inputsocc[0], inputsocc[1], inputsocc[2], inputsocc[3]};
		newlimb.parentpos = new Vector3(parentpos.x, parentpos.y, parentpos.z);
		newlimb.recursion = recursion;
		newlimb.recuscale = recuscale;
		newlimb.recupos = new Vector3(recupos.x, recupos.y, recupos.z);
		newlimb.symm = symm;
		newlimb.fromsym = fromsym;
		newlimb.terminal = terminal;
		newlimb.rot = rot;
		newlimb.scale = new Vector3(scale.x, scale.y, scale.z);
		newlimb.jointmin = jointmin;
		newlimb.jointmax = jointmax;
		newlimb.jointy = jointy;
		newlimb.jointz = jointz;
		foreach(GenomeLimb limb in limbs){
			newlimb.limbs.Add(Boo.Lang.Runtime.RuntimeServices.Invoke(limb, "Copy", new object[1] {newlimb
			}));
		}
		foreach(GenomeLink link in links){
			newlimb.links.Add(Boo.Lang.Runtime.RuntimeServices.Invoke(link, "Copy", new object[0]));
		}
		return newlimb;
	}
}
