/*
 * Drives the library browser, reached from the menu through "Browse library", with toolbar presses
 * and checks the shown creature, marks, storage and level changes. The tests show toolbar 0 and 1
 * moving back and forward with wrap-around, 2 toggling the mark, 3 evolving, 4 trashing, 5 saving,
 * 6 loading, 8 toggling info and 9 going back. Until toolbar 5 or 9 is used, changes stay in
 * browse.genopool and the stored library keeps its three genomes.
 */
using UnityEngine;
using Xunit;

public class LibraryTests
{
    // The library with three saved bodies, fitness 0.5, 0.25 and 0.125, the first one shown.
    private static libraryBrowse Library()
    {
        Game.StartWithLibrary("menu", 0.5f, 0.25f, 0.125f);
        Game.Run("wait 1", "click Browse library", "wait 1");
        return Game.Find<libraryBrowse>("aroot");
    }

    /// <summary>
    /// Reads the stored library back and gives its fitnesses in stored order.
    /// </summary>
    private static float[] Stored() => System.Array.ConvertAll(GenomeStorage.loadGenome().ToBuiltin(typeof(object)) as object[], g => ((Genome)g).fitness);

    [Fact]
    public void BrowsingWrapsAroundAndShowsOneCreatureUnscored()
    {
        libraryBrowse browse = Library();
        // From the first creature (0.5), going back wraps to the last one (0.125), and going
        // forward returns to 0.5.
        Game.Run("toolbar 0", "wait 0.1");
        Assert.Equal(0.125f, browse.activeCreature.genome.fitness);
        Game.Run("toolbar 1", "wait 0.1");
        Assert.Equal(0.5f, browse.activeCreature.genome.fitness);
        Assert.Equal(1, Game.Count("body(Clone)"));
        Assert.Equal(1, browse.activeCreature.show);
        Assert.Same(browse.activeCreature.limbs[0], browse.FollowCamera.target);
        Assert.True(PlayerPrefs.HasKey("skin"));
        Assert.Equal(0, Engine.Errors);
    }

    [Fact]
    public void ChoosingDrawsTheCheckIconForTheMarkedCreatureOnly()
    {
        Library();
        // Toolbar 2 marks the shown 0.5 creature; moving to 0.25 hides the icon; going back and
        // pressing 2 again unmarks 0.5, so no icon shows.
        Assert.Contains("Texture \"checkicon\"", Game.Output("toolbar 2", "wait 0.1", "show"));
        Assert.DoesNotContain("checkicon", Game.Output("toolbar 1", "wait 0.1", "show"));
        Assert.DoesNotContain("checkicon", Game.Output("toolbar 0", "wait 0.1", "toolbar 2", "wait 0.1", "show"));
    }

    [Fact]
    public void EvolveTrainsOnTheMarkedCreatures()
    {
        Library();
        // Moves to 0.25, marks it and evolves, so the training pool must hold only that genome.
        Game.Run("toolbar 1", "wait 0.1", "toolbar 2", "wait 0.1", "toolbar 3", "wait 0.2");
        Assert.Equal("trainground", Application.loadedLevelName);
        Assert.True(Game.Find<rootscript>("aroot").cont);
        Genome chosen = (Genome)Assert.Single(Game.Find<rootscript>("aroot").genopool);
        Assert.Equal(0.25f, chosen.fitness);
    }

    [Fact]
    public void EvolveWithNoneMarkedTrainsOnTheCreatureShown()
    {
        Library();
        // With nothing marked, evolving from the shown 0.125 creature must put just that genome
        // into the menu's choseng.
        Game.Run("toolbar 0", "wait 0.1", "toolbar 3", "wait 0.2");
        Assert.Equal(0.125f, ((Genome)Assert.Single(Game.Find<main_menu>("settings").choseng)).fitness);
    }

    [Fact]
    public void TrashShowsANeighbourAndTheMarksFollowTheirCreatures()
    {
        libraryBrowse browse = Library();
        // Moves to 0.125 and marks it, moves back to 0.25 and trashes it; the pool is left as 0.5
        // and 0.125, the shown neighbour is 0.5, and the mark has moved with 0.125 from index 2 to
        // index 1.
        Game.Run("toolbar 0", "wait 0.1", "toolbar 2", "wait 0.1", "toolbar 0", "wait 0.1", "toolbar 4", "wait 0.1");
        Assert.Equal(new[] { 0.5f, 0.125f }, System.Array.ConvertAll(browse.genopool.ToBuiltin(typeof(object)) as object[], g => ((Genome)g).fitness));
        Assert.Equal(0.5f, browse.activeCreature.genome.fitness);
        Assert.Equal(1, Game.Count("body(Clone)"));
        Assert.True(browse.chosen[1]);
        Assert.Equal(3, Stored().Length);
        Assert.Equal(0, Engine.Errors);
    }

    [Fact]
    public void TrashingTheLastCreatureLeavesAnEmptyLibraryThatStillGoesBack()
    {
        Game.StartWithLibrary("menu", 0.5f);
        // Trashes the only creature and saves; then goes back, opens the now empty browser again
        // and presses back once more.
        Game.Run("wait 1", "click Browse library", "wait 1", "toolbar 4", "wait 0.1", "toolbar 5", "wait 0.1");
        Assert.Equal(0, Game.Find<libraryBrowse>("aroot").genopool.length);
        Assert.Equal(0, Game.Count("body(Clone)"));
        Assert.Empty(Stored());
        Game.Run("toolbar 9", "wait 0.1", "click Browse library", "wait 1", "toolbar 9", "wait 0.1");
        Assert.Equal("menu", Application.loadedLevelName);
        Assert.Equal(0, Engine.Errors);
    }

    [Fact]
    public void SaveChangesWritesTheLibraryBack()
    {
        Library();
        // Trashing the shown 0.5 creature and saving leaves 0.25 and 0.125 in storage.
        Game.Run("toolbar 4", "wait 0.1", "toolbar 5", "wait 0.1");
        Assert.Equal(new[] { 0.25f, 0.125f }, Stored());
    }

    [Fact]
    public void LoadReadsTheSavedLibraryAgain()
    {
        libraryBrowse browse = Library();
        // Trash without saving, then load: all three genomes must come back, with one creature
        // shown.
        Game.Run("toolbar 4", "wait 0.1", "toolbar 6", "wait 0.1");
        Assert.Equal(3, browse.genopool.length);
        Assert.Equal(1, Game.Count("body(Clone)"));
        Assert.Equal(0, Engine.Errors);
    }

    [Fact]
    public void InfoTogglesTheBoxWithTheLibraryIndex()
    {
        Library();
        // Toolbar 1 moves to index 1, so the info box must read "1 library index"; a second press
        // of 8 closes it.
        Assert.Contains("1 library index", Game.Output("toolbar 1", "wait 0.1", "toolbar 8", "wait 0.1", "show"));
        Assert.DoesNotContain("library index", Game.Output("toolbar 8", "wait 0.1", "show"));
    }

    [Fact]
    public void BackSavesTheLibraryAndOpensAFreshMenu()
    {
        Library();
        main_menu old = Game.Find<main_menu>("settings");
        // Trashing and then going back must write two genomes to storage and leave exactly one
        // settings object, a new one in place of the old.
        Game.Run("toolbar 4", "wait 0.1", "toolbar 9", "wait 0.1");
        Assert.Equal("menu", Application.loadedLevelName);
        Assert.Equal(2, Stored().Length);
        Assert.Equal(1, Game.Count("settings"));
        Assert.NotSame(old, Game.Find<main_menu>("settings"));
    }
}
