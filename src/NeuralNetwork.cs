/*
 * Runs a built network once per evaluate call: every link first, then every neuron, each through a
 * dynamic call.
 */
using UnityEngine;

[System.Serializable]
public class NeuralNetwork
{
	public object[] neurons;
	public object[] links;
	public rLink CurrentLink;
	public rNeuron CurrentNeuron;
	public int LoopIndex;
	public int LinkCount;
	public int NeuronCount;
	public NeuralNetwork() {
		neurons = new object[0];
		links = new object[0];
	}
	
	public virtual void evaluate() {
		// Only the first LinkCount and NeuronCount entries run; a link reading a neuron's outputs
		// sees that neuron's value from the previous call.
		for (LoopIndex = 0; (LoopIndex < LinkCount); ++LoopIndex) {
			UnityScript.Lang.UnityRuntimeServices.Invoke(links[LoopIndex], "evaluate", new object[0], typeof(UnityEngine.MonoBehaviour));
		}
		for (LoopIndex = 0; (LoopIndex < NeuronCount); ++LoopIndex) {
			UnityScript.Lang.UnityRuntimeServices.Invoke(neurons[LoopIndex], "evaluate", new object[0], typeof(UnityEngine.MonoBehaviour));
		}
	}
}
