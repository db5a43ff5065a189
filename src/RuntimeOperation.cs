// The operation a neuron runs: rNeuron keeps one for each neuron type.
public delegate void RuntimeOperation();
