/*
 * Checks the scene behaviours of the stage, library stage and training ground: the video recorder,
 * the uploader's error output, how actors are placed and logged, skipping a genome that cannot be
 * built, falling leaves, following cameras and lights, target markers, rotating and scale-undoing
 * objects, and leaf sounds. Each test starts its level afresh through Game and reads the resulting
 * objects through Engine.Objects or Game.Find.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SceneTests
{
    /// <summary>
    /// Two vectors count as equal when they are less than 0.001 apart.
    /// </summary>
    private static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3f, expected + " != " + actual);

    private static GameObject[] All(string name) => Engine.Objects().Where(g => g.name == name).ToArray();

    [Fact]
    public void RecorderWritesOnePngAFrameIntoTheFirstFreeFolder()
    {
        string data = Game.StartWithLibrary("libraryStage", 1);
        // A frame rate of 50 is set first, so the check that recording sets 25 is not just the
        // start value.
        Time.captureFramerate = 50;
        string shown = Game.Output("toolbar 7", "wait 0.2", "show");
        Assert.Equal(25, Time.captureFramerate);
        Assert.Contains("\"stopicon\" 7", shown);
        shown = Game.Output("toolbar 7", "wait 0.1", "show");
        Assert.Equal(0, Time.captureFramerate);
        Assert.Contains("\"recordicon\" 7", shown);
        // Each file name is "capture" followed by six digits, so Substring(7, 6) takes the frame
        // number; the numbers are sorted.
        int[] frames = Directory.GetFiles(Path.Combine(data, "capture"), "capture*.png").Select(f => int.Parse(Path.GetFileName(f).Substring(7, 6))).OrderBy(n => n).ToArray();
        Assert.True(frames.Length >= 5);
        // The last number minus the first equals the count minus one only when the frame numbers
        // have no gaps.
        Assert.Equal(frames.Length - 1, frames[^1] - frames[0]);
        Game.Run("toolbar 7", "wait 0.1");
        // A second recording must go to capture1, because the folder capture already exists.
        Assert.NotEmpty(Directory.GetFiles(Path.Combine(data, "capture1"), "*.png"));
    }

    [Fact]
    public void UploaderPrintsTheErrorWhenItsFileCannotBeHad()
    {
        Game.Start("stage");
        string log = Game.Output("wait 0.2");
        // The log must quote the uploader's fixed file path, and no success message may follow.
        Assert.Contains("'/Users/jdoe/genecreatures/Assets/default.pl'", log);
        Assert.DoesNotContain("Finished Uploading Genome", log);
    }

    [Fact]
    public void StageShowsEachActorsCreatureAndLogsTheRecordedSteps()
    {
        Game.StartWithLibrary("stage", 0.5f, 0.25f);
        Game.Run("wait 0.2", "mouse", "wait 0.2");
        string[] log = Game.Output("mouse", "wait 0.04").Split('\n');
        GameObject[] bodies = All("body(Clone)");
        // The two actors must stand at x = -20 and x = 20, and the second must be turned 90
        // degrees.
        Assert.Equal(new[] { -20f, 20f }, bodies.Select(b => b.transform.position.x));
        Assert.Equal(90f, bodies[1].transform.eulerAngles.y, 3);
        // The first line that is a whole number is taken as the step count.
        int steps = int.Parse(log.First(l => int.TryParse(l, out _)));
        Assert.True(steps >= 9);
        Assert.Equal(steps, log.Count(l => l.Contains("a.append([[")));
        Assert.Equal(2, log.First(l => l.Contains("a.append")).Split("\"body(Clone)\"").Length - 1);
        // Each step logs one "a.append([[" line; the first such line names both bodies, and since
        // the whole log names "body(Clone)" only twice, no other line names them.
        Assert.Equal(2, log.Sum(l => l.Split("body(Clone)").Length - 1));
        Assert.Equal(0, Engine.Errors);
    }

    [Fact]
    public void StageSkipsAGenomeWithoutLimbsAndTurnsTheNextOnce()
    {
        Game.NewDataFolder();
        // The middle genome is crowded and gets no limbs, so only two bodies may be built.
        GenomeStorage.saveGenome(new UnityScript.Lang.Array(Game.Body(0.5f), Game.Crowded(0), Game.Body(0.25f)));
        Game.Start("stage", keepData: true);
        Game.Run("wait 0.1");
        GameObject[] bodies = All("body(Clone)");
        Assert.Equal(2, bodies.Length);
        // The second body that is built must be the one turned 90 degrees, and the crowded genome
        // must be dropped from the pool.
        Assert.Equal(90f, bodies[1].transform.eulerAngles.y, 3);
        Assert.Equal(2, Game.Find<playstage>("aroot").genopool.length);
    }

    [Fact]
    public void LeavesDropEverySecondWithARandomScaleAndMatchingMass()
    {
        Game.Start("stage");
        Game.Run("wait 2.5");
        GameObject[] leaves = All("leaf(Clone)");
        // After 2.5 seconds, with one leaf per second, three leaves are expected at (0, 30, 0).
        Assert.Equal(3, leaves.Length);
        foreach (GameObject leaf in leaves)
        {
            Vector3 s = leaf.transform.localScale;
            Near(new Vector3(0, 30, 0), leaf.transform.position);
            Assert.InRange(s.x, 0.05f, 1.05f);
            Assert.InRange(s.y, 0.05f, 0.35f);
            Assert.InRange(s.z, 0.05f, 1.05f);
            // Mass must equal the scale's volume; for example, scale (0.5, 0.2, 1) gives 0.1.
            Assert.Equal(s.x * s.y * s.z, leaf.rigidbody.mass, 5);
        }
    }

    [Fact]
    public void SmallBehavioursFollowTrackTurnAndUndoTheirParentsScale()
    {
        Game.Start("menu");
        Game.Run("wait 1", "click Start training", "wait 4");
        camerafollow cam = Game.Find<camerafollow>("aMain Camera");
        lightfollow spot = Game.Find<lightfollow>("cspot");
        // The camera must sit at its target plus its offset, and the spot light 20 units above its
        // target.
        Near(cam.target.position + cam.offset, cam.transform.position);
        Near(spot.targetob.position + new Vector3(0, 20, 0), spot.transform.position);
        GameObject[] targets = All("invtarget(Clone)");
        Assert.NotEmpty(targets);
        foreach (GameObject target in targets)
        {
            Transform t = target.transform, creature = target.GetComponent<targettrack>().ttarget;
            Vector3 ground = creature.position - t.position;
            // Each marker must face along the line to its creature.
            Near(ground.normalized, t.forward);
            ground.y = 0;
            // The marker's z scale must be half the horizontal distance to its creature; 10 units
            // away gives 5.
            Assert.Equal(ground.magnitude / 2, t.localScale.z, 3);
        }
        Game.Start("stage");
        Game.Run("wait 1");
        // The rotate object must have turned by 0.04 degrees for each frame so far.
        Assert.Equal(0.04f * Time.frameCount, Game.Find<Transform>("rotate").eulerAngles.y, 3);
        Near(new Vector3(0.5f, 0.25f, 2), Game.Find<Transform>("invertScale").localScale);
        Near(new Vector3(0.5f, 0.25f, 2), Game.Find<Transform>("invertScaleRot").localScale);
        // Besides having its scale undone, invertScaleRot must have no world rotation.
        Assert.True(Game.Find<Transform>("invertScaleRot").rotation == Quaternion.identity);
    }

    [Fact]
    public void LeafSoundPlaysOnlyForAFastHitOnABody()
    {
        Game.Start("stage");
        Game.Run("wait 1.5");
        GameObject[] leaves = All("leaf(Clone)");
        sound s = leaves[0].GetComponent<sound>();
        Rigidbody other = leaves[1].rigidbody;
        // A hit at speed 1 on another leaf's body and a hit at speed 3 with no body must both
        // leave the sound silent.
        s.OnCollisionEnter(new Collision { relativeVelocity = new Vector3(0, 1, 0), rigidbody = other });
        s.OnCollisionEnter(new Collision { relativeVelocity = new Vector3(0, 3, 0) });
        Assert.False(leaves[0].audio.isPlaying);
        // With the other leaf's scale set to one, a hit at speed 2 must play at volume 12 and
        // pitch 0.125.
        other.transform.localScale = Vector3.one;
        s.OnCollisionEnter(new Collision { relativeVelocity = new Vector3(0, 2, 0), rigidbody = other });
        Assert.True(leaves[0].audio.isPlaying);
        Assert.Equal(12f, leaves[0].audio.volume, 5);
        Assert.Equal(0.125f, leaves[0].audio.pitch, 5);
    }
}
