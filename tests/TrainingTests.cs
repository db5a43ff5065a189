/*
 * Checks the training loop as it runs frame by frame: scoring, breeding, the generations approach,
 * champions, toolbar actions, water training, each fitness type, continuing from a saved library,
 * frame-rate control of the population, and saving on quit. Train or Continue starts a level
 * through the menu and fills the fields rs, care and gui that the helpers Queued and Scored read,
 * so one of them must run first. Until and Scored advance the game in steps of 0.25 seconds for at
 * most a minute.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TrainingTests
{
    /// <summary>
    /// The training ground's objects, set by Train or Continue, or directly in one test.
    /// </summary>
    private rootscript rs;
    private creaturecare care;
    private MainGui gui;

    // Starts training from the tweak menu with a small genofond, evaluation time 5 and population 5.
    private void Train(params string[] tweaks)
    {
        Game.Start("menu");
        // Genofond 10, evaluation time 5 and population 5 are set before the tweaks, so a tweak
        // such as "set maximum population 20" overrides them.
        Game.Run("wait 0.5", "click Tweak training", "wait 0.5", "set genofond size 10", "set evaluation time 5", "set maximum population 5");
        Game.Run(tweaks);
        Game.Run("wait 0.5", "click Start", "wait 0.5");
        rs = Game.Find<rootscript>("aroot");
        care = Game.Find<creaturecare>("aroot");
        gui = Game.Find<MainGui>("aroot");
    }

    /// <summary>
    /// Cast throws if the pool holds anything other than a Genome.
    /// </summary>
    private static Genome[] Genomes(UnityScript.Lang.Array pool) => pool.Cast<Genome>().ToArray();

    // The genomes waiting in fresh and those of the living creatures.
    private Genome[] Queued() => Genomes(rs.fresh).Concat(care.livingAr.Cast<Creature>().Select(c => c.genome)).ToArray();

    /// <summary>
    /// A creature counts as being scored while the selffitness on its brain has evaluate set.
    /// </summary>
    private static bool Scoring(Creature c) => c.brain.gameObject.GetComponent<selffitness>().evaluate;

    // Runs frames until the condition holds, for a minute at most.
    private static void Until(System.Func<bool> condition)
    {
        // 240 steps of 0.25 seconds is one minute; when time runs out the loop ends without
        // failing, and the asserts that follow catch it.
        for (int i = 0; i < 240 && !condition(); i++)
            Game.Run("wait 0.25");
    }

    // Runs until the scoring of a creature has begun, and gives that creature.
    private Creature Scored()
    {
        Until(() => care.livingAr.Cast<Creature>().Any(Scoring));
        // First throws if no creature is being scored after the minute.
        return care.livingAr.Cast<Creature>().First(Scoring);
    }

    [Fact]
    public void ContinuousTrainingScoresCreaturesAndBreedsTheirGenomes()
    {
        Train();
        Creature moved = Scored();
        Assert.InRange(care.livingAr.length, 1, 5);
        Assert.All(care.livingAr.Cast<Creature>(), c => Assert.Equal(0, c.intersects));
        Genome movedGenome = moved.genome;
        // The whole creature is moved 10 units along x, so its score must be above 0.1.
        moved.brain.Translate(new Vector3(10, 0, 0), Space.World);
        // Seven seconds outlasts the evaluation time of 5, so the moved creature's scoring must be
        // finished: its genome is in the pool with one test and the creature is gone.
        Game.Run("wait 7");
        Assert.All(Genomes(rs.genopool), g => Assert.Equal(1, g.tests));
        Assert.Contains(movedGenome, Genomes(rs.genopool));
        Assert.True(movedGenome.fitness > 0.1f);
        Assert.DoesNotContain(moved, care.livingAr.Cast<Creature>());
        Game.Run("wait 20");
        // After 20 more seconds, at least one queued genome must come from mutation or crossover.
        Assert.Contains(Queued(), g => g.mutations + g.crossovers > 0);
        Assert.True(rs.genopool.length <= 12);
        for (int i = 1; i <= 12; i++)
            rs.genopool.Add(Game.Body(-i));
        Game.Run("wait 0.5");
        // Within half a second the pool must be cut back so that the worst genome, at -12, is
        // gone.
        Assert.DoesNotContain(Genomes(rs.genopool), g => g.fitness == -12);
        Assert.Equal(0, Engine.Errors);
    }

    [Fact]
    public void GenerationsApproachMakesGenerationsAndKeepsTheirChampions()
    {
        Train("click Generations approach");
        Assert.Contains(GUI.LastPass, c => c.kind == "Box" && c.text == "Creating generation 1");
        Until(() => rs.generations >= 2 && rs.championpool.length >= 1);
        Assert.True(rs.generations >= 2);
        Assert.True(rs.championpool.length >= 1);
    }

    [Fact]
    public void GenerationsApproachBreedsOnlyFromGenomesAboveTheThreshold()
    {
        Train("click Generations approach");
        Until(() => rs.generations >= 1);
        Creature c = Scored();
        // A threshold of 1000 puts c's score below it; once its limbs are gone, the genome must
        // have one test and must not be in the pool.
        rs.minfitness = 1000f;
        Until(() => c.limbs.length == 0);
        Assert.Equal(1, c.genome.tests);
        Assert.DoesNotContain(c.genome, Genomes(rs.genopool));
    }

    [Fact]
    public void ChampionIsTheBestGenomeShownApart()
    {
        Train();
        Until(() => rs.genopool.length >= 2);
        Genome best = (Genome)rs.genopool[1];
        // Raising this genome to fitness 5 makes it the best, so after 11 seconds it must be the
        // champion, standing at z = -220.
        best.fitness = 5f;
        Game.Run("wait 11");
        Assert.Same(best, rs.champion.genome);
        Assert.Equal(-220f, ((Transform)rs.champion.limbs[0]).position.z, 0.01f);
        Assert.Contains(rs.champion, care.livingAr.Cast<Creature>());
    }

    [Fact]
    public void OffGroundScoreIsTheMeanOverStepsAndLimbs()
    {
        Train();
        selffitness fit = Scored().brain.gameObject.GetComponent<selffitness>();
        // After two seconds of scoring, the private field noTouchGroundFitness is read by
        // reflection.
        Game.Run("wait 2");
        // The stand-in makes no contacts, so each limb is off the ground at each step.
        Assert.Equal(1f, (float)typeof(selffitness).GetField("noTouchGroundFitness", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(fit), 3);
    }

    [Fact]
    public void CrownWhenTheChampionCouldNotBeShownShowsALivingCreature()
    {
        Train();
        Scored();
        // The crowded genome is the best at fitness 5 but cannot be built, so presenting the
        // champion must leave it null.
        rs.genopool.Add(Game.Crowded(5f));
        rs.genopool.Add(Game.Body(1f));
        rs.presentChampion();
        Assert.Null(rs.champion);
        // Pressing the crown then must pick a living creature as champion and make it the active
        // one.
        Game.Run("toolbar 2", "wait 0.5");
        Assert.Contains(rs.champion, care.livingAr.Cast<Creature>());
        Assert.Same(rs.champion, care.activeCreature);
        Assert.Equal(0, Engine.Errors);
    }

    [Fact]
    public void SpectatingFollowsTheActiveCreature()
    {
        Train();
        Scored();
        // Toolbar 8 must make the camera follow the active creature's first limb, with the spot
        // light 20 units above it, and fill the info text and box.
        Game.Run("toolbar 8", "wait 0.5");
        Transform first = (Transform)care.activeCreature.limbs[0];
        Assert.Same(first, Game.Find<camerafollow>("aMain Camera").target);
        Assert.Equal(first.position.y + 20, GameObject.Find("cspot").transform.position.y, 0.01f);
        Assert.Contains(" neurons", gui.infoText);
        Assert.Contains(" tests finished", gui.infoText);
        Assert.Contains(GUI.LastPass, c => c.kind == "Box" && c.text.Contains("body parts"));
    }

    [Fact]
    public void LoveBreedsTheActiveCreature()
    {
        Train();
        Scored();
        Genome loved = care.activeCreature.genome;
        // Toolbar 3 must raise the like fitness to 3 and queue eleven copies of that genome among
        // at least 80 others.
        Game.Run("toolbar 3", "wait 1");
        Assert.Equal(3f, loved.likeFitness);
        Genome[] queued = Queued();
        Assert.Equal(11, queued.Count(g => g == loved));
        Assert.True(queued.Count(g => g != loved) >= 80);
    }

    [Fact]
    public void LoveAndTrashBeforeAnyCreatureIsShownDoNothing()
    {
        Game.Start("menu");
        // Trash and love are pressed 0.02 seconds after training starts, before any creature is
        // shown; no error from MainGui.OnGUI may be printed, and no queued genome may lack limbs
        // or carry a like fitness.
        string output = Game.Output("wait 0.5", "click Start training", "wait 0.02", "toolbar 4", "wait 0.02", "toolbar 3", "wait 5");
        rs = Game.Find<rootscript>("aroot");
        care = Game.Find<creaturecare>("aroot");
        Assert.DoesNotContain("MainGui.OnGUI", output);
        Assert.DoesNotContain(Queued(), g => g.limbs.length == 0 || g.likeFitness != 0);
    }

    [Fact]
    public void ToolbarBrowsesTrashesSavesLoadsRecordsAndGoesBack()
    {
        Train();
        Scored();
        Until(() => care.livingAr.length >= 2);
        Creature active = care.activeCreature;
        // Toolbar 1 must move to another creature and toolbar 0 must come back to the same one.
        Game.Run("toolbar 1", "wait 0.1");
        Assert.NotSame(active, care.activeCreature);
        Game.Run("toolbar 0", "wait 0.1");
        Assert.Same(active, care.activeCreature);
        // Toolbar 2 must switch to watching the champion, and toolbar 0 must switch that off.
        Game.Run("toolbar 2", "wait 0.5");
        Assert.True(rs.spectChampion);
        Assert.Same(rs.champion, care.activeCreature);
        Game.Run("toolbar 0", "wait 0.1");
        Assert.False(rs.spectChampion);
        active = care.activeCreature;
        // Toolbar 5 must save one genome, so the saved count is 1.
        Game.Run("toolbar 5", "wait 0.1");
        Assert.Equal(1, PlayerPrefs.GetInt("ccount"));
        // Toolbar 4 must set the like fitness to -5 and remove the creature and its limbs.
        Game.Run("toolbar 4", "wait 0.1");
        Assert.Equal(-5f, active.genome.likeFitness);
        Assert.DoesNotContain(active, care.livingAr.Cast<Creature>());
        Assert.Equal(0, active.limbs.length);
        // Toolbar 6 must queue a genome whose flattened floats match the saved entry c_0.
        Game.Run("toolbar 6", "wait 0.05");
        Assert.Contains(Genomes(rs.fresh), g => ((float[])g.ToArray(g)).SequenceEqual(PlayerPrefsX.GetFloatArray("c_0")));
        // Toolbar 7 must start recording, and toolbar 9 must return to the menu with exactly one
        // settings object.
        Assert.Contains("\"stopicon\" 7", Game.Output("toolbar 7", "wait 0.1", "show"));
        Assert.True(gui.VideoRecorder.capture);
        Game.Run("toolbar 9", "wait 0.1");
        Assert.Equal("menu", Application.loadedLevelName);
        Assert.Equal(1, Engine.Objects().Count(g => g.name == "settings"));
    }

    [Fact]
    public void WaterTrainingFloatsCreaturesAndSearchesForTargets()
    {
        // Water, searching, three start limbs of one part each, and topological mutations switched
        // off.
        Train("click Water", "wait 0.5", "click Searching", "click Define initial limbs", "wait 0.5", "set Limbs 3", "set Limb parts 1", "click Enable topological mutations");
        Assert.True(RenderSettings.fog);
        Assert.Equal(4, rs.fitnesstype);
        Assert.Equal(3, rs.STARTLIMBS);
        Assert.False(rs.TOPOENABLED);
        Creature c = Scored();
        // The lowest point of any limb's collider must sit at height 5, and the brain must not use
        // gravity.
        Assert.Equal(5f, c.limbs.Cast<Transform>().Min(l => l.collider.bounds.min.y), 0.01f);
        Assert.False(c.brain.rigidbody.useGravity);
        Vector3 firstTarget = c.targetpos.position;
        Game.Run("wait 2.5");
        // After 2.5 seconds the searching target must have moved.
        Assert.NotEqual(firstTarget, c.targetpos.position);
    }

    [Theory]
    [InlineData(0, "Speed")]
    [InlineData(1, "Height")]
    [InlineData(2, "Jump")]
    [InlineData(3, "Walking")]
    [InlineData(4, "Searching")]
    [InlineData(5, "Complex search")]
    public void EachFitnessTypeScoresAMovedCreature(int type, string cell)
    {
        Train("click " + cell);
        Assert.Equal(type, rs.fitnesstype);
        Creature c = Scored();
        Vector3 toTarget = c.targetpos.position - c.brain.position;
        toTarget.y = 0;
        foreach (Transform limb in c.limbs)
            limb.Translate(toTarget.normalized * 3 + new Vector3(0, 2, 0), Space.World);
        Game.Run("wait 7");
        Assert.Equal(1, c.genome.tests);
        Assert.True(c.genome.fitness > 0.001f);
    }

    // Continues the training, with a genofond of 10, from a library of bodies of these fitnesses.
    private void Continue(float[] library, params string[] tweaks)
    {
        // The array is passed as the params list of fitnesses.
        Game.StartWithLibrary("menu", library);
        Game.Run("wait 0.5", "click Tweak training", "wait 0.5", "set genofond size 10", "click Continue in previous training");
        Game.Run(tweaks);
        Game.Run("wait 0.5", "click Start", "wait 3");
        rs = Game.Find<rootscript>("aroot");
        care = Game.Find<creaturecare>("aroot");
    }

    [Theory]
    [InlineData(2)]
    [InlineData(1)]
    [InlineData(0)]
    public void ContinueTrainingBreedsTheSavedGenomes(int saved)
    {
        // TakeLast gives {0.25, 0.5} for 2, {0.5} for 1 and nothing for 0.
        Continue(new[] { 0.25f, 0.5f }.TakeLast(saved).ToArray());
        Assert.True(rs.cont);
        Assert.NotEmpty(Queued());
        // A living, untested, bodies-only creature of fitness 0.5 must exist exactly when the
        // library is not empty.
        Assert.Equal(saved > 0, care.livingAr.Cast<Creature>().Any(c => c.genome.fitness == 0.5f && c.genome.tests == 0 && ((GenomeLimb)c.genome.limbs[0]).limbs.length == 0));
        Assert.Equal(0, Engine.Errors);
    }

    [Theory]
    [InlineData(0)]
    [InlineData(12)]
    public void ContinuingInGenerationsFillsTheFirstGenerationFromAnyLibrary(int saved)
    {
        // Either an empty library or twelve bodies of fitness 0.5; both must lead to exactly one
        // generation.
        Continue(Enumerable.Repeat(0.5f, saved).ToArray(), "click Generations approach");
        Until(() => rs.generations >= 1);
        Assert.Equal(1, rs.generations);
        Assert.Equal(0, Engine.Errors);
    }

    [Fact]
    public void SlowFramesLowerThePopulationAndFastFramesRaiseIt()
    {
        Train("set maximum population 20");
        Until(() => care.livingAr.length >= 3);
        Creature[] before = care.livingAr.Cast<Creature>().ToArray();
        // At 25 frames per second the maximum population must drop to 3, removing creatures that
        // have not been tested.
        Time.captureFramerate = 25;
        Game.Run("wait 2");
        Assert.Equal(3f, rs.maxpopulation);
        Assert.True(care.livingAr.length <= 3);
        Assert.Contains(before, c => c.limbs.length == 0 && c.genome.tests == 0);
        // Back at 70 frames per second it must rise above 4 within three seconds.
        Time.captureFramerate = 70;
        Game.Run("wait 3");
        Assert.True(rs.maxpopulation > 4f);
    }

    [Fact]
    public void QuittingSavesTheBestGenomes()
    {
        Train();
        Until(() => rs.genopool.length >= 5);
        // maxfitness is lowered to 0 before quitting, and at least five genomes must be saved.
        rs.maxfitness = 0f;
        Game.Run("quit");
        Assert.True(PlayerPrefs.GetInt("ccount") >= 5);
    }

    [Fact]
    public void QuittingInTheGenerationsApproachSavesTheBestChampion()
    {
        Train("click Generations approach");
        Until(() => rs.championpool.length >= 1);
        // The quit output must report saving from the champion pool, and exactly one genome must
        // be saved.
        Assert.Contains("saving from champion pool", Game.Output("quit"));
        Assert.Equal(1, PlayerPrefs.GetInt("ccount"));
    }

    [Fact]
    public void AWeekOfTrainingSavesAndReloadsWithTheGenofond()
    {
        Train();
        Until(() => rs.genopool.length >= 5);
        rs.maxfitness = 0f;
        // Moving the level load time back by 604800 seconds, seven days of 86400, must trigger the
        // weekly save and quit.
        Time.levelLoadTime -= 604800;
        Game.Run("wait 0.1");
        Assert.True(Engine.Quitting);
        Assert.True(PlayerPrefs.GetInt("ccount") >= 10);
        Assert.True(main_menu.cont);
        Genome[] chosen = Genomes(Game.Find<main_menu>("settings").choseng);
        // The chosen genomes come only from the pool yet outnumber it, so some of them must appear
        // more than once.
        Assert.Subset(chosen.ToHashSet(), Genomes(rs.genopool).ToHashSet());
        Assert.True(chosen.Length > rs.genopool.length);
        // A new rootscript must be running, which shows that the level was loaded again.
        Assert.NotSame(rs, Game.Find<rootscript>("aroot"));
    }
}
