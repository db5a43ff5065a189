/*
 * Holds one creature's genome, limbs, neural network, brain and target transforms, timing, fitness
 * and counters. Construction gives an empty limb array and a new network.
 */
using UnityEngine;


// C R E A T U R E
[System.Serializable]
public class Creature
{
	public Genome genome;
	public UnityScript.Lang.Array limbs;
	public NeuralNetwork nn;
	public Transform brain;
	public Transform targetpos;
	public float evaltime;
	public float starttime;
	public float fitness;
	public float bodypress;
	public int intersects;
	public int show;
	public Creature() {
		limbs = new UnityScript.Lang.Array();
		nn = new NeuralNetwork();
	}
}
