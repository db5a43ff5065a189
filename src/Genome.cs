/*
 * Holds a tree of GenomeLimb nodes plus lists of GenomeNeuron and GenomeLink entries, with fitness
 * and lineage counters, and converts it to and from one flat float array. ToArray writes a header,
 * then every limb, neuron, genome link and limb link in that order, and FromArray reads the same
 * layout back, rebuilding the limb tree from parent indices. Copy makes a deep copy through each
 * part's own Copy.
 */
using UnityEngine;
using System.Collections;


// G E N O M E
[System.Serializable]
public class Genome
{
	public float fitness;
	public float likeFitness;
	public int tests;
	
	public int mutations;
	public int crossovers;
	public int generations;
	/// <summary>
	/// Top-level limbs only; child limbs live in their parent's limbs array.
	/// </summary>
	public UnityScript.Lang.Array limbs;
	public UnityScript.Lang.Array neurons;
	public UnityScript.Lang.Array links;
	public int environment;
	public Genome() {
		limbs = new UnityScript.Lang.Array();
		neurons = new UnityScript.Lang.Array();
		links = new UnityScript.Lang.Array();
	}
	
	/// <summary>
	/// Scalar fields are copied directly, then every limb, neuron and link is rebuilt through its
	/// own Copy, so the clone shares none of these objects with this genome.
	/// </summary>
	public virtual Genome Copy() {
		Genome genome = new Genome();
		genome.fitness = fitness;
		genome.likeFitness = likeFitness;
		genome.tests = tests;
		genome.mutations = mutations;
		genome.crossovers = crossovers;
		genome.generations = generations;
		genome.environment = environment;
		foreach(GenomeLimb limb in limbs){
			// The one-element argument array holds a null, so each top-level copy gets no Parent;
			// GenomeLimb.Copy passes the new limb as parent when it recurses into children.
			genome.limbs.Add(Boo.Lang.Runtime.RuntimeServices.Invoke(limb, "Copy", new object[1]));
		}
		foreach(GenomeNeuron neuron in neurons){
			genome.neurons.Add(Boo.Lang.Runtime.RuntimeServices.Invoke(neuron, "Copy", new object[0]));
		}
		foreach(GenomeLink link in links){
			genome.links.Add(Boo.Lang.Runtime.RuntimeServices.Invoke(link, "Copy", new object[0]));
		}
		return genome;
	}
	
	/// <summary>
	/// Layout: a 10-float header (seven scalar fields, then limb, neuron and link counts), 32
	/// floats per limb, 7 per neuron, 7 per genome link, then 7 per limb link grouped by limb. For
	/// example 2 limbs, 3 neurons, 1 link and limb link counts 2 and 0 need 10 + 64 + 21 + 7 + 14 =
	/// 116 floats. Entries are appended without clearing, so call this on a fresh Genome.
	/// </summary>
	public virtual void FromArray(float[] ar) {
		fitness = ar[0];
		likeFitness = ar[1];
		tests = (int) ar[2];
		mutations = (int) ar[3];
		crossovers = (int) ar[4];
		generations = (int) ar[5];
		environment = (int) ar[6];
		float limbscount = ar[7];
		float neuronscount = ar[8];
		float linkscount = ar[9];
		int posindex = 10;
		UnityScript.Lang.Array limbsarray = new UnityScript.Lang.Array();
		// Slot 31 of each limb record, its link count, kept until the limb links at the end of the
		// array are read.
		UnityScript.Lang.Array linksCountArray = new UnityScript.Lang.Array();
		GenomeLimb newlimb = null;
		int i = default(int);
		int o = default(int);
		float[] arl = null;
		for (i = 0; (i < limbscount); ++i) {
			newlimb = new GenomeLimb();
			arl = (float[]) Boo.Lang.Runtime.RuntimeServices.GetRange2((System.Array) ar, posindex, posindex + 32);
			newlimb.FromArray(arl);
			limbsarray.Add(newlimb);
			// Slot 0 is the parent's index in limbsarray, or -1 for a top-level limb; the parent
			// must appear earlier, since only limbs already read are in limbsarray.
			if (((arl[0]) == -1)) {
				limbs.Add(newlimb);
			}
			else {
				((GenomeLimb)limbsarray[((int) (arl[0]))]).limbs.Add(newlimb);
				newlimb.Parent = ((GenomeLimb) Boo.Lang.Runtime.RuntimeServices.Coerce(limbsarray[((int) (arl[0]))], typeof(GenomeLimb)));
			}
			linksCountArray.Add(arl[31]);
			posindex += 32;
		}
		GenomeNeuron neuronptr = null;
		GenomeLink linkptr = null;
		for (i = 0; (i < neuronscount); ++i) {
			neuronptr = new GenomeNeuron();
			neuronptr.FromArray(Boo.Lang.Runtime.RuntimeServices.GetRange2((System.Array) ar, posindex, posindex + 7));
			neurons.Add(neuronptr);
			posindex += 7;
		}
		for (i = 0; (i < linkscount); ++i) {
			linkptr = new GenomeLink();
			linkptr.FromArray((float[]) Boo.Lang.Runtime.RuntimeServices.GetRange2((System.Array) ar, posindex, posindex + 7));
			links.Add(linkptr);
			posindex += 7;
		}
		for (i = 0; (i < limbscount); ++i) {
			// The counts are boxed floats, so the comparison goes through the dynamic operator.
			for (o = 0; Boo.Lang.Runtime.RuntimeServices.ToBool(Boo.Lang.Runtime.RuntimeServices.InvokeBinaryOperator("op_LessThan", o, linksCountArray[i])); ++o) {
				linkptr = new GenomeLink();
				linkptr.FromArray((float[]) Boo.Lang.Runtime.RuntimeServices.GetRange2((System.Array) ar, posindex, posindex + 7));
				((GenomeLimb)limbsarray[i]).links.Add(linkptr);
				posindex += 7;
			}
		}
	}
	
	/// <summary>
	/// Limbs come from GenomeEvolver.getLimbsAll on the argument, while neurons and links come from
	/// this instance.
	/// </summary>
	public virtual System.Array ToArray(object genome) {
		UnityScript.Lang.Array g = null;
		float[] k = null;
		UnityScript.Lang.Array totallimbs = null;
		UnityScript.Lang.Array limbspars = null;
		int r = default(int);
		totallimbs = GenomeEvolver.getLimbsAll(genome);
		g = new UnityScript.Lang.Array(new float[] {fitness, likeFitness, tests, mutations, crossovers, generations, environment, totallimbs.length, neurons.length, links.length});
		limbspars = new UnityScript.Lang.Array();
		// Parent indices aligned with totallimbs: the leading -1 stands for the first limb as
		// root, and each limb with a Parent adds that parent's position. Limbs [A, B, C] with B
		// and C under A give [-1, 0, 0].
		limbspars.Add(-1);
		foreach(object limb in totallimbs){
			r = 0;
			foreach(object other in totallimbs){
				if ((!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(UnityScript.Lang.UnityRuntimeServices.GetProperty(limb, "Parent"), null) && Boo.Lang.Runtime.RuntimeServices.EqualityOperator(UnityScript.Lang.UnityRuntimeServices.GetProperty(limb, "Parent"), other))) {
					limbspars.Add(r);
				}
				r++;
			}
		}
		r = 0;
		foreach(object limb in totallimbs){
			k = (float[]) Boo.Lang.Runtime.RuntimeServices.Coerce(UnityScript.Lang.UnityRuntimeServices.Invoke(limb, "ToArray", new object[0], typeof(UnityEngine.MonoBehaviour)), typeof(float[]));
			// Replaces the -1 placeholder in slot 0 of the limb record.
			k[0] = Boo.Lang.Runtime.RuntimeServices.UnboxSingle(limbspars[r]);
			g = (UnityScript.Lang.Array) g.Concat(k);
			r++;
		}
		foreach(object j in neurons){
			k = (float[]) Boo.Lang.Runtime.RuntimeServices.Coerce(UnityScript.Lang.UnityRuntimeServices.Invoke(j, "ToArray", new object[0], typeof(UnityEngine.MonoBehaviour)), typeof(float[]));
			g = (UnityScript.Lang.Array) g.Concat(k);
		}
		foreach(object j in links){
			k = (float[]) Boo.Lang.Runtime.RuntimeServices.Coerce(UnityScript.Lang.UnityRuntimeServices.Invoke(j, "ToArray", new object[0], typeof(UnityEngine.MonoBehaviour)), typeof(float[]));
			g = (UnityScript.Lang.Array) g.Concat(k);
		}
		// Limb links go last, in totallimbs order, matching the counts in each limb's slot 31.
		foreach(object i in totallimbs){
			foreach(object j in (IEnumerable) UnityScript.Lang.UnityRuntimeServices.GetProperty(i, "links")){
				k = (float[]) Boo.Lang.Runtime.RuntimeServices.Coerce(UnityScript.Lang.UnityRuntimeServices.Invoke(j, "ToArray", new object[0], typeof(UnityEngine.MonoBehaviour)), typeof(float[]));
				g = (UnityScript.Lang.Array) g.Concat(k);
			}
		}
		return g.ToBuiltin(typeof(float));
	}
}
