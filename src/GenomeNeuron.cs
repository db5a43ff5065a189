/*
 * Describes one neuron: a type code, three input values and three inputsocc integers, stored as a
 * 7-float record of type, inputs, then inputsocc. Copy duplicates every field into new arrays.
 */
using UnityEngine;


// G E N O M E   N E U R O N
[System.Serializable]
public class GenomeNeuron
{
	public int ntype;
	public int inputscount;
	public int outputscount;
	public float[] inputs;
	public int[] inputsocc;
	public GenomeNeuron() {
		ntype = 3;
		inputscount = 3;
		outputscount = 1;
		inputs = new float[] {5f, 5f, 5.0001f};
		inputsocc = new int[3];
	}
	
	public virtual UnityScript.Lang.Array ToArray() {
		UnityScript.Lang.Array arr = new UnityScript.Lang.Array(new float[] {ntype, inputs[0], inputs[1], inputs[2], inputsocc[0], inputsocc[1], inputsocc[2]});
		return arr;
	}
	
	/// <summary>
	/// Reads by dynamic indexing, so ar can be any indexable value. inputscount is not in the
	/// record; it comes from column 1 of the GenomeEvolver.neurontypes row for ntype, so ntype must
	/// be a valid row. inputs and inputsocc are filled in place and must already hold three
	/// entries.
	/// </summary>
	public virtual void FromArray(object ar) {
		ntype = Boo.Lang.Runtime.RuntimeServices.UnboxInt32(Boo.Lang.Runtime.RuntimeServices.GetSlice(ar, string.Empty, new object[] {0}));
		inputscount = Boo.Lang.Runtime.RuntimeServices.UnboxInt32(GenomeEvolver.neurontypes[ntype][1]);
		inputs[0] = Boo.Lang.Runtime.RuntimeServices.UnboxSingle(Boo.Lang.Runtime.RuntimeServices.GetSlice(ar, string.Empty, new object[] {1}));
		inputs[1] = Boo.Lang.Runtime.RuntimeServices.UnboxSingle(Boo.Lang.Runtime.RuntimeServices.GetSlice(ar, string.Empty, new object[] {2}));
		inputs[2] = Boo.Lang.Runtime.RuntimeServices.UnboxSingle(Boo.Lang.Runtime.RuntimeServices.GetSlice(ar, string.Empty, new object[] {3}));
		inputsocc[0] = Boo.Lang.Runtime.RuntimeServices.UnboxInt32(Boo.Lang.Runtime.RuntimeServices.GetSlice(ar, string.Empty, new object[] {4}));
		inputsocc[1] = Boo.Lang.Runtime.RuntimeServices.UnboxInt32(Boo.Lang.Runtime.RuntimeServices.GetSlice(ar, string.Empty, new object[] {5}));
		inputsocc[2] = Boo.Lang.Runtime.RuntimeServices.UnboxInt32(Boo.Lang.Runtime.RuntimeServices.GetSlice(ar, string.Empty, new object[] {6}));
	}
	
	public virtual GenomeNeuron Copy() {
		GenomeNeuron n = new GenomeNeuron();
		n.ntype = ntype;
		n.inputscount = inputscount;
		n.outputscount = outputscount;
		n.inputs = new float[] {inputs[0], inputs[1], inputs[2]};
		n.inputsocc = new int[] {inputsocc[0], inputsocc[1], inputsocc[2]};
		return n;
	}
}
