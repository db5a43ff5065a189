/*
 * Checks the main paths out of the menu: starting training builds live creatures and the training
 * toolbar, browsing the library shows the first of two saved creatures, and settings saved before
 * exit are read back when the menu starts again.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartTrainingBuildsLiveCreatures()
    {
        Game.Start("menu");
        Game.Run("wait 1", "click Start training", "wait 4");
        Assert.Equal("trainground", Application.loadedLevelName);
        Assert.NotNull(GameObject.Find("settings"));
        Assert.True(Game.Find<creaturecare>("aroot").livingAr.length > 0);
        Assert.True(Game.Count("body(Clone)") > 0);
        // The training GUI must offer ten toolbar entries.
        Assert.Equal(10, Game.Find<MainGui>("aroot").toolbarContent.Length);
    }

    [Fact]
    public void LibraryShowsTheFirstSavedCreature()
    {
        Game.StartWithLibrary("menu", 0.5f, 0.25f);
        Game.Run("wait 1", "click Browse library", "wait 1");
        libraryBrowse browse = Game.Find<libraryBrowse>("aroot");
        Assert.Equal(2, browse.genopool.length);
        Assert.Equal(1, Game.Count("body(Clone)"));
        Assert.Equal(0.5f, browse.activeCreature.genome.fitness);
    }

    [Fact]
    public void SavedSettingsAreReadBackWhenTheMenuWakes()
    {
        Game.Start("menu");
        // Sets evaluation time 45, turns topological mutations off, goes back and exits, which
        // must quit.
        Game.Run("wait 1", "click Tweak training", "wait 1", "set evaluation time 45", "click Enable topological mutations", "wait 1", "click Back to main menu", "wait 1", "click Exit", "wait 1");
        Assert.True(Engine.Quitting);
        // keepData keeps the saved data while Game.Start resets the static fields, so 45 and the
        // mutation switch can only come from what was saved.
        Game.Start("menu", keepData: true);
        Assert.Equal(45, main_menu.evaltime);
        Assert.False(main_menu.enableTopo);
    }
}
