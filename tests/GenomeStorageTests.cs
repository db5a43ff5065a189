/*
 * Saves one generated genome with a set fitness and like fitness into a fresh data folder, loads
 * it back and compares fitnesses, limb and neuron counts, and the flattened float array.
 */
using Xunit;

public class GenomeStorageTests
{
    [Fact]
    public void SavedGenomeLoadsWithTheSameLimbsNeuronsAndLinks()
    {
        Game.Start("menu");
        Genome genome = GenomeEvolver.generateGenome(2, 2, 0);
        genome.fitness = 0.75f;
        genome.likeFitness = 3f;
        GenomeStorage.saveSingle(genome);
        UnityScript.Lang.Array loaded = GenomeStorage.loadGenome();
        // The data folder is new, so the saved genome is the only one loaded.
        Assert.Equal(1, loaded.length);
        Genome copy = (Genome)loaded[0];
        Assert.Equal(0.75f, copy.fitness);
        Assert.Equal(3f, copy.likeFitness);
        Assert.Equal(GenomeEvolver.getLimbsAll(genome).length, GenomeEvolver.getLimbsAll(copy).length);
        Assert.Equal(genome.neurons.length, copy.neurons.length);
        // ToArray flattens a genome into floats, and the two arrays must match element by element.
        Assert.Equal((float[])genome.ToArray(genome), (float[])copy.ToArray(copy));
    }
}
