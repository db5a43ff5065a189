using Xunit;

public class GenomeEvolverTests
{
    [Fact]
    public void TopologicalMutationGivesTheBodyANewLimb()
    {
        Game.Start("menu");
        Genome genome = GenomeEvolver.generateGenome(2, 1, 0);
        int before = ((GenomeLimb)genome.limbs[0]).limbs.length;
        GenomeEvolver.topologicalMutate(genome, 1f);
        Assert.True(((GenomeLimb)genome.limbs[0]).limbs.length > before);
    }
}
