/*
 * Checks GenomeEvolver's operations on genomes: generation, topological mutation, link cleanup,
 * limb removal, limb crossover and sibling thinning. Each test starts the menu level afresh, which
 * resets the scripts' static fields, and works either on random genomes or on a bare body from
 * Game.Body with limbs added by hand.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class GenomeEvolverTests
{
    /// <summary>
    /// Five random genomes, each made with generateGenome(2, 2, 0).
    /// </summary>
    private static Genome[] Generated() => Enumerable.Range(0, 5).Select(i => GenomeEvolver.generateGenome(2, 2, 0)).ToArray();

    [Fact]
    public void TopologicalMutationGivesTheBodyANewLimb()
    {
        Game.Start("menu");
        Genome genome = GenomeEvolver.generateGenome(2, 1, 0);
        int before = ((GenomeLimb)genome.limbs[0]).limbs.length;
        // A rate of 1 must add at least one limb under the root.
        GenomeEvolver.topologicalMutate(genome, 1f);
        Assert.True(((GenomeLimb)genome.limbs[0]).limbs.length > before);
    }

    [Fact]
    public void NewGenomesHaveNeuronsOfSeveralTypesAndLimbLinksOfModerateWeight()
    {
        Game.Start("menu");
        Genome[] genomes = Generated();
        // Across the five genomes, more than three distinct neuron types must appear.
        Assert.True(genomes.SelectMany(g => g.neurons.Cast<GenomeNeuron>()).Select(n => n.ntype).Distinct().Count() > 3);
        GenomeLink[] limbLinks = genomes.SelectMany(g => GenomeEvolver.getLimbsAll(g).Cast<GenomeLimb>()).SelectMany(l => l.links.Cast<GenomeLink>()).ToArray();
        Assert.NotEmpty(limbLinks);
        // Every link held by any limb must have a weight in -15..15.
        Assert.All(limbLinks, k => Assert.InRange(k.weight, -15f, 15f));
    }

    [Fact]
    public void LinksCleanupKeepsTheLinksOfEveryLimb()
    {
        Game.Start("menu");
        foreach (Genome genome in Generated())
        {
            int before = GenomeEvolver.getLinksAll(genome).length;
            GenomeEvolver.linksCleanup(genome);
            // Cleanup must not drop any link: the count over all limbs is the same before and
            // after.
            Assert.Equal(before, GenomeEvolver.getLinksAll(genome).length);
        }
    }

    [Fact]
    public void RemovingALimbHandsItsChildrenToItsParent()
    {
        Game.Start("menu");
        Genome genome = Game.Body(0);
        // A chain root → middle → end, linked both ways through limbs and Parent.
        GenomeLimb root = (GenomeLimb)genome.limbs[0], middle = new GenomeLimb { Parent = root }, end = new GenomeLimb { Parent = middle };
        root.limbs.Add(middle);
        middle.limbs.Add(end);
        GenomeEvolver.removeLimb(genome, middle);
        // After middle is removed, end must be the root's only child and must point back to the
        // root.
        Assert.Same(end, Assert.Single(root.limbs.Cast<GenomeLimb>()));
        Assert.Same(root, end.Parent);
    }

    [Fact]
    public void LimbCrossoverWithABodyOfOnePartGraftsNothing()
    {
        Game.Start("menu");
        Genome genome = Game.Body(0);
        // Neither body has limbs under its root, so the genome must still have none.
        GenomeEvolver.limbCrossover(genome, Game.Body(0));
        Assert.Equal(0, ((GenomeLimb)genome.limbs[0]).limbs.length);
    }

    [Fact]
    public void SiblingsInOnePlaceAreThinnedToOne()
    {
        Game.Start("menu");
        Genome genome = Game.Body(0);
        GenomeLimb root = (GenomeLimb)genome.limbs[0];
        for (int i = 0; i < 3; i++)
            root.limbs.Add(new GenomeLimb { Parent = root, scale = new Vector3(0.1f, 1, 0.1f) });
        GenomeEvolver.checkLimbsSiblings(genome);
        Assert.Equal(1, root.limbs.length);
    }
}
