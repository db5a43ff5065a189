/*
 * Drives the main menu by clicks, slider settings and keys, and checks what it shows, which
 * training settings reach the training ground, help and escape navigation, skin choice and the
 * automatic start after five idle minutes.
 */
using UnityEngine;
using Xunit;

public class MenuTests
{
    [Fact]
    public void TweakedTrainingReachesTheTrainingGround()
    {
        Game.Start("menu");
        // "set Limbs 5" comes before "Define initial limbs" is clicked, so the slider must still
        // show 2 and be disabled; choosing Water must remove the Jump option.
        string shown = Game.Output("wait 1", "click Tweak training", "wait 1", "set Limbs 5", "click Water", "wait 1", "show");
        Assert.Contains("HorizontalSlider \"Limbs\" 2 (disabled)", shown);
        Assert.DoesNotContain("\"Jump\"", shown);
        // The clicks and settings below must reach rootscript as environment 1, fitness type 4
        // (Searching), the generations approach, topological mutations off, continuation on, four
        // start limbs and a population of 10.
        Game.Run("click Searching", "wait 0.1", "click Generations approach", "wait 0.1", "click Enable topological mutations", "wait 0.1",
            "click Continue in previous training", "wait 0.1", "click Define initial limbs", "wait 0.1", "set Limbs 4", "wait 0.1", "set maximum population 10", "wait 0.1", "click Start", "wait 0.1");
        Assert.Equal("trainground", Application.loadedLevelName);
        rootscript root = Game.Find<rootscript>("aroot");
        Assert.Equal(1, root.environment);
        Assert.Equal(4, root.fitnesstype);
        Assert.True(rootscript.genapproach);
        Assert.False(root.TOPOENABLED);
        Assert.True(root.cont);
        Assert.Equal(4, root.STARTLIMBS);
        Assert.Equal(10, root.maxpopulationtotal);
        Assert.Equal(0, Engine.Errors);
    }

    [Fact]
    public void HelpShowsItsIconsAndEscapeGoesBackThenQuits()
    {
        Game.Start("menu");
        string help = Game.Output("wait 1", "click Help", "wait 1", "show");
        Assert.Contains("Label \"crownicon\"", help);
        Assert.Contains("Label \"skin3icon\"", help);
        // Escape from help must go back to the main menu, where the "Start training" button is
        // shown.
        Assert.Contains("Button \"Start training\"", Game.Output("key escape", "wait 1", "show"));
        Game.Run("click Help", "wait 1", "click Back to main menu", "wait 1");
        Assert.False(Engine.Quitting);
        // Escape pressed on the main menu itself must quit.
        Game.Run("key escape", "wait 1");
        Assert.True(Engine.Quitting);
    }

    [Fact]
    public void ChosenSkinIsTheOneTheTrainingGroundBuildsWith()
    {
        Game.Start("menu");
        Game.Run("wait 1", "click skin3icon", "wait 1", "click Start training", "wait 1");
        // The third skin icon is stored as skin 2, and the training ground must use the same
        // value.
        Assert.Equal(2, PlayerPrefs.GetInt("skin"));
        Assert.Equal(2, Game.Find<creaturecare>("aroot").activeSkin);
    }

    [Fact]
    public void TrainingStartsByItselfAfterFiveIdleMinutes()
    {
        Game.Start("menu");
        // At 299 seconds the menu is still up; two seconds later, past five minutes, training must
        // have started.
        Game.Run("wait 299");
        Assert.Equal("menu", Application.loadedLevelName);
        Game.Run("wait 2");
        Assert.Equal("trainground", Application.loadedLevelName);
    }
}
