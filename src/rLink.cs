/*
 * Copies one weighted value from input[inputi] into output[outputi], writing into whichever arrays
 * were assigned.
 */
using UnityEngine;


// R   L I N K
[System.Serializable]
public class rLink
{
	public float[] input;
	public int inputi;
	public float[] output;
	public int outputi;
	public float weight;
	public rLink() {
		weight = 1f;
	}
	
	public virtual void evaluate() {
		output[outputi] = input[inputi] * weight;
	}
}
