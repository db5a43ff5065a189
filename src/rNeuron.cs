/*
 * Computes outputs[0] from inputs with one of 18 functions picked by ntype; transcribe loads the
 * type and input values from a GenomeNeuron, and evaluate dispatches through the functions table.
 */
using System;
using UnityEngine;


// R   N E U R O N
[System.Serializable]
public class rNeuron
{
	public int ntype;
	public float[] inputs;
	public float[] outputs;
	public UnityScript.Lang.Array memory;
	public Action[] functions;
	public rNeuron() {
		ntype = 3;
		inputs = new float[3];
		outputs = new float[1];
		memory = new UnityScript.Lang.Array();
		// Order defines ntype: 0 is Add and 17 is PingPongWave, so the default 3 selects
		// IsBelowSum and any ntype outside 0 to 17 throws in evaluate.
		functions = new Action[] {
			Add, Multiply, Divide,
			IsBelowSum, IsAbove, Sign,
			Max, Min, AbsoluteValue,
			Average3, Sin, Cos,
			Atan, Sigmoid, SteepSigmoid,
			Delay, SineOscillator, PingPongWave
		};
	}
	
	public virtual void transcribe(GenomeNeuron gn) {
		ntype = gn.ntype;
		int i = 0;
		// inputs has length 3, so an inputscount above 3 throws.
		for (i = 0; (i < gn.inputscount); ++i) {
			inputs[i] = gn.inputs[i];
		}
	}
	
	public virtual void Add() {
		outputs[0] = inputs[0] + inputs[1];
	}
	
	public virtual void Multiply() {
		outputs[0] = inputs[0] * inputs[1];
	}
	
	public virtual void Divide() {
		// A zero divisor leaves the previous output unchanged.
		if (inputs[1] != 0) {
			outputs[0] = inputs[0] / inputs[1];
		}
	}
	
	public virtual void IsBelowSum() {
		outputs[0] = (inputs[0] < inputs[1] + inputs[2]) ? 1 : 0;
	}
	
	public virtual void IsAbove() {
		outputs[0] = (inputs[0] > inputs[1]) ? 1 : 0;
	}
	
	public virtual void Sign() {
		outputs[0] = Mathf.Sign(inputs[0]);
	}
	
	public virtual void Max() {
		outputs[0] = Mathf.Max(inputs[0], inputs[1]);
	}
	
	public virtual void Min() {
		outputs[0] = Mathf.Min(inputs[0], inputs[1]);
	}
	
	public virtual void AbsoluteValue() {
		outputs[0] = Mathf.Abs(inputs[0]);
	}
	
	public virtual void Average3() {
		outputs[0] = (inputs[0] + inputs[1] + inputs[2]) / 3f;
	}
	
	public virtual void Sin() {
		outputs[0] = Mathf.Sin(inputs[0]);
	}
	
	public virtual void Cos() {
		outputs[0] = Mathf.Cos(inputs[0]);
	}
	
	public virtual void Atan() {
		outputs[0] = Mathf.Atan(inputs[0]);
	}
	
	public virtual void Sigmoid() {
		// Logistic of inputs[0] + inputs[1]; a sum of 0 gives 1 / (1 + 1) = 0.5.
		outputs[0] = 1f + Mathf.Exp(-(inputs[0] + inputs[1]));
		if (outputs[0] != 0) {
			outputs[0] = 1f / outputs[0];
		}
	}
	
	public virtual void SteepSigmoid() {
		outputs[0] = 1f + Mathf.Exp(-6f * (inputs[0] + inputs[1]));
		if (outputs[0] != 0) {
			outputs[0] = 1f / outputs[0];
		}
	}
	
	/// <summary>
	/// With inputs[1] = 2, calls 1 and 2 only store values, call 3 outputs the first value, and
	/// each later call outputs the value from two calls earlier.
	/// </summary>
	public virtual void Delay() {
		memory.Push(inputs[0]);
		if (memory.length > inputs[1]) {
			outputs[0] = Boo.Lang.Runtime.RuntimeServices.UnboxSingle(memory.Shift());
		}
	}
	
	public virtual void SineOscillator() {
		// Frequency is capped at 10 and amplitude is 10, driven by Time.time.
		outputs[0] = 10 * Mathf.Sin(Mathf.Min(inputs[0], 10f) * Time.time);
	}
	
	public virtual void PingPongWave() {
		outputs[0] = 10 * Mathf.PingPong(Time.time * Mathf.Min(inputs[0], 10f), 1f);
	}
	
	public virtual void evaluate() {
		functions[ntype]();
	}
}
