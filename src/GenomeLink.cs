/*
 * Describes one weighted connection between two endpoints of three integers each, stored as a
 * 7-float record in field order; Copy duplicates all seven values.
 */
using UnityEngine;
using System.Collections;


// G E N O M E   L I N K
[System.Serializable]
public class GenomeLink
{
	public int inputdomain;
	public int inputn;
	public int inputi;
	public int outputdomain;
	public int outputn;
	public int outputi;
	public float weight;
	public GenomeLink() {
		weight = 1f;
	}
	
	public virtual UnityScript.Lang.Array ToArray() {
		float[] g = new float[] {inputdomain, inputn, inputi, outputdomain, outputn, outputi, weight};
		return new UnityScript.Lang.Array(g);
	}
	
	/// <summary>
	/// Integer fields are truncated from the floats, so 2.9 reads as 2.
	/// </summary>
	public virtual void FromArray(float[] ar) {
		inputdomain = (int) ar[0];
		inputn = (int) ar[1];
		inputi = (int) ar[2];
		outputdomain = (int) ar[3];
		outputn = (int) ar[4];
		outputi = (int) ar[5];
		weight = ar[6];
	}
	
	public virtual GenomeLink Copy() {
		GenomeLink g = new GenomeLink();
		g.inputdomain = inputdomain;
		g.inputn = inputn;
		g.inputi = inputi;
		g.outputdomain = outputdomain;
		g.outputn = outputn;
		g.outputi = outputi;
		g.weight = weight;
		return g;
	}
}
