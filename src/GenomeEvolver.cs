/*
 * Builds, mutates and recombines creature genomes made of a brain (a list of neurons plus brain
 * links) and a tree of limbs, where each limb holds its own links. A link names its source and its
 * target by a domain (0 for a brain neuron, 1 for the limb holding the link), an index and a slot.
 * The inputsocc flags mark which input slots already have an incoming link: the link builders
 * consume free slots and set these flags, and linksCleanup rebuilds them from scratch.
 * generateGenome creates a random genome, and newOffsprings picks parents from a pool, copies them
 * and hands the copies to mutate or crossover, which change genomes in place.
 */
using System;
using UnityEngine;

[Serializable]
public class GenomeEvolver : MonoBehaviour
{
    // BRAIN PARAMETERS
    public static int BRAINCYCLES = 1;
    public static int MAXLIMBS = 5; // for shaping of the morphology
    public static int MAXNEURONSBRAIN = 80; // for controlling the growth of the neural circuits.
    public static int MAXLINKSLIMB = 8; // for controlling the growth of the neural circuits.
    public static int MAXINITNEURONSBRAIN = 20; // for controlling the initial sizes of the brains.
    public static int MAXINITLINKSBRAIN = 30; // for controlling the initial sizes of the brains.        
    public static int MAXLINKSBRAIN = 80; // for controlling the growth of the neural circuits. 
    public static float MPROB = 1.0f;  // overall mutation probability.
    /// <summary>
    /// Largest joint swing for an attached limb with no recursion; RandomLimb and
    /// morphologicalMutate scale it down for recursive limbs, so recursion 1 gets 40.
    /// </summary>
    public static float MAXLIMBANGLE = 60;
    public static float MAXFIXEDLIMBANGLE = 10;
    /// <summary>
    /// Upper bound that morphologicalMutate keeps jointy and jointz within; those two are never
    /// mutated below 0.
    /// </summary>
    public static float MAXLIMBANGLEY = 70;
    /// <summary>
    /// Each row gives a neuron kind's name and its number of inputs. A neuron's ntype is a row
    /// index, and its inputscount is read from column 1 whenever ntype is set. Rows 13 and 14 are
    /// the two sigmoid kinds that RandomGenomeNeuron favours.
    /// </summary>
    public static object[][] neurontypes = new object[][] { new object[] { "sum", 2 }, new object[] { "product", 2 }, new object[] { "divide", 2 }, new object[] { "sum-threshold", 3 }, new object[] { "greater-than", 2 }, new object[] { "sign-of", 1 }, new object[] { "min", 2 }, new object[] { " max", 2 }, new object[] { "abs", 1 }, new object[] { "interpolate", 3 }, new object[] { "sin", 1 }, new object[] { "cos", 1 }, new object[] { "atan", 1 }, new object[] { "sigmoid", 2 }, new object[] { "sigmoid2", 2 }, new object[] { "memory", 2 }, new object[] { "oscillate-wave", 1 }, new object[] { "oscillate-saw", 1 } };

    /// <summary>
    /// Makes a neuron of a random kind, with a random constant in [-1, 1] for each of its input
    /// slots.
    /// </summary>
    public static GenomeNeuron RandomGenomeNeuron()
    {
        GenomeNeuron neuron = new GenomeNeuron();
        neuron.ntype = UnityEngine.Random.Range(0, neurontypes.Length);

        // Two independent overrides bias new neurons toward the sigmoid rows, and the second wins
        // when both fire. Row 13 ends up at about 0.36, row 14 at about 0.25, and every other row
        // at about 0.025.
        if (UnityEngine.Random.value < 0.33f)
        {
            neuron.ntype = 14;
        }

        if (UnityEngine.Random.value < 0.33f)
        {
            neuron.ntype = 13;
        }

        // The count is stored as object in the table, so Convert.ToInt32 turns it back into an
        // int. Only the first inputscount entries of inputs get values here.
        neuron.inputscount = System.Convert.ToInt32(neurontypes[neuron.ntype][1]);
        for (int i = 0; i < neuron.inputscount; i += 1)
        {
            neuron.inputs[i] = UnityEngine.Random.value * 2 - 1;
        }
        return neuron;
    }

    /// <summary>
    /// Lists every input slot that has no incoming link yet, as entries {domain, owner index, slot,
    /// owner}: domain 0 with the neuron's list index for brain slots, domain 1 with index 0 for the
    /// limb's own slots. Passing 0 as limb gives brain slots only, and passing an empty array as
    /// neurons gives limb slots only; callers build their brain-only and limb-only lists this way.
    /// </summary>
    public static UnityScript.Lang.Array GetFreeInputs(dynamic neurons, dynamic limb)
    {
        UnityScript.Lang.Array ret = new UnityScript.Lang.Array();
        int i = 0;
        int j = 0;
        dynamic toadd = new dynamic[] { };

        for (i = 0; i < neurons.length; i += 1)
        {
            for (j = 0; j < neurons[i].inputscount; j += 1)
            {
                if ((neurons[i].inputsocc[j] == 0))
                {
                    toadd = new dynamic[] { 0, i, j, neurons[i] };
                    ret.Add(toadd);
                }
            }
        }

        // Comparing with the boxed int 0 is the "no limb" test; any limb object passes it.
        if (!object.Equals((object)limb, 0))
        {
            for (j = 0; j < limb.inputscount; j += 1)
            {
                if ((limb.inputsocc[j] == 0))
                {
                    toadd = new dynamic[] { 1, 0, j, limb };
                    ret.Add(toadd);
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Uses the same entry layout as GetFreeInputs, but for output slots and with no occupancy
    /// test, since one output may feed any number of links.
    /// </summary>
    public static UnityScript.Lang.Array GetOutputs(dynamic neurons, dynamic limb)
    {
        UnityScript.Lang.Array ret = new UnityScript.Lang.Array();
        int i = 0;
        int j = 0;
        dynamic toadd = new dynamic[] { };

        for (i = 0; i < neurons.length; i += 1)
        {
            for (j = 0; j < neurons[i].outputscount; j += 1)
            {
                toadd = new dynamic[] { 0, i, j, neurons[i] };
                ret.Add(toadd);
            }
        }

        if (!object.Equals((object)limb, 0))
        {
            for (j = 0; j < limb.outputscount; j += 1)
            {
                toadd = new dynamic[] { 1, 0, j, limb };
                ret.Add(toadd);
            }
        }

        return ret;
    }

    /// <summary>
    /// Adds one brain link from a random neuron's output slot 0 into a free input slot taken from
    /// flinks. It marks that slot occupied and removes its entry, so repeated calls with the same
    /// list never target a slot twice. An empty list makes the call do nothing. flinks must hold
    /// brain (domain 0) entries, because ri[1] is used as a neuron index.
    /// </summary>
    public static void NewRandomLinkBrain(dynamic b, dynamic flinks)
    {
        if (flinks.length > 0)
        {
            // The int form of Random.Range excludes its upper bound, so the pick comes from
            // indexes 0 to length - 2; with a single entry, Range(0, 0) returns 0.
            int ran = UnityEngine.Random.Range(0, flinks.length - 1);
            dynamic ri = flinks[ran];
            // Guards against an entry whose slot was taken after the list was built; such an entry
            // is only reported and stays in the list.
            if ((b.neurons[ri[1]].inputsocc[ri[2]] == 0))
            {
                GenomeLink nl = new GenomeLink();
                // The source can be any neuron, including the target neuron itself, and the weight
                // falls in [0, 2].
                int nn = UnityEngine.Random.Range(0, b.neurons.length);
                nl.weight = UnityEngine.Random.value * 2;
                nl.inputdomain = 0;
                nl.outputdomain = 0;
                nl.inputn = nn;
                nl.inputi = 0;
                nl.outputn = ri[1];
                nl.outputi = ri[2];
                b.neurons[ri[1]].inputsocc[ri[2]] = 1;
                flinks.RemoveAt(ran);
                b.links.Add(nl);
            }
            else
            {
                print("wrong input passed");
            }
        }
    }

    /// <summary>
    /// Fills b with 3 to 23 random neurons, then tries 3 to 33 brain links. The counts are floats
    /// compared with an int counter, so each loop runs up to the next whole number: a count of 7.4
    /// gives 8 neurons. Once every input slot is taken, further link attempts add nothing, because
    /// each successful call consumes one entry of flinks.
    /// </summary>
    public static void GetRandomBrain(Genome b)
    {
        int i = 0;
        dynamic flinks = null;
        float neurons = (UnityEngine.Random.value * MAXINITNEURONSBRAIN) + 3;
        float links = (UnityEngine.Random.value * MAXINITLINKSBRAIN) + 3;
        for (i = 0; i < neurons; i += 1)
        {
            GenomeNeuron gn = RandomGenomeNeuron();
            b.neurons.Add(gn);
        }

        // Built after all neurons exist, so the slots of every new neuron are candidates; the 0
        // means no limb.
        flinks = GetFreeInputs(b.neurons, 0);
        for (i = 0; i < links; i += 1)
        {
            NewRandomLinkBrain(b, flinks);
        }
    }

    /// <summary>
    /// Links a random output entry (the source) to a random free input entry (the target), but only
    /// when at least one of the two lies in the limb (domain 1), so no brain-to-brain link is made
    /// here. The target entry is removed from inputs once used. Outputs stay in their list because
    /// one output can feed several links. The weight lands in [-2, 0].
    /// </summary>
    public static void NewRandomLinkLimb(Genome b, UnityScript.Lang.Array inputs, UnityScript.Lang.Array outputs, GenomeLimb limb)
    {
        if (((inputs.length > 0) &&
            (outputs.length > 0)))
        {
            int ran = UnityEngine.Random.Range(0, inputs.length - 1);
            int ran2 = UnityEngine.Random.Range(0, outputs.length - 1);
            dynamic ri = inputs[ran];
            dynamic ri2 = outputs[ran2];
            // Checks the live flag instead of trusting the list. newRandomLinksLimb builds two
            // input lists that both contain the limb's own slots, so a slot used through one list
            // is refused when drawn through the other.
            if ((ri[3].inputsocc[ri[2]] == 0))
            {
                if (((ri[0] == 1) || (ri2[0] == 1)))
                {
                    GenomeLink nl = new GenomeLink();
                    // The link's input side is its source (ri2) and its output side is its target
                    // (ri). This matches removeNeuron and linksCleanup, which read outputn and
                    // outputi as the occupied slot.
                    nl.inputdomain = ri2[0];
                    nl.inputn = ri2[1];
                    nl.inputi = ri2[2];
                    nl.outputdomain = ri[0];
                    nl.outputn = ri[1];
                    nl.outputi = ri[2];
                    nl.weight = ((UnityEngine.Random.value - 1)) * 2;
                    ri[3].inputsocc[ri[2]] = 1;
                    inputs.RemoveAt(ran);
                    limb.links.Add(nl);
                }
            }
        }
    }

    /// <summary>
    /// Each round tries two links. The first runs from any brain or limb output into one of the
    /// limb's own free inputs; the second runs from the limb's outputs into any free brain or limb
    /// input. All four candidate lists are built once before the rounds, so a slot used in an
    /// earlier round is dropped only from the list that supplied it.
    /// </summary>
    public static void newRandomLinksLimb(Genome genome, GenomeLimb limb, int linkcount)
    {
        dynamic flinksbrain = GenomeEvolver.GetFreeInputs(genome.neurons, limb);
        dynamic foutputsbrain = GenomeEvolver.GetOutputs(genome.neurons, limb);
        dynamic flinkslimb = GenomeEvolver.GetFreeInputs(new UnityScript.Lang.Array(), limb);
        dynamic foutputslimb = GenomeEvolver.GetOutputs(new UnityScript.Lang.Array(), limb);
        int i = 0;

        for (i = 0; i < linkcount; i += 1)
        {
            if (((flinkslimb.length > 0) &&
                (foutputsbrain.length > 0)))
            {
                // The length check tells whether a link was really added, so only a new link is
                // reweighted. Its new weight, (value - 0.5) * 30, lies in [-15, 15]: links into
                // the limb get far stronger weights than the [-2, 0] default.
                int before = limb.links.length;
                GenomeEvolver.NewRandomLinkLimb(genome, flinkslimb, foutputsbrain, limb);
                if (limb.links.length > before)
                    ((GenomeLink)(limb.links[(limb.links.length - 1)])).weight = (((UnityEngine.Random.value - 0.5f)) * 30);
            }

            if (((flinksbrain.length > 0) && (foutputslimb.length > 0)))
            {
                GenomeEvolver.NewRandomLinkLimb(genome, flinksbrain, foutputslimb, limb);
            }
        }
    }

    /// <summary>
    /// Creates a limb of the given type with random scale and rotation; type 1 also gets joint
    /// limits, recursion and flags. The limb then gets up to five rounds of random links. Type 0 is
    /// the body, with no inputs and seven outputs. Type 1 is an attached limb with three inputs,
    /// seven outputs and Parent set to par. Links are drawn against genome's current brain, so the
    /// brain must be built first.
    /// </summary>
    public static GenomeLimb RandomLimb(Genome genome, dynamic par, int limbtype)
    {
        GenomeLimb nl = new GenomeLimb();
        nl.limbtype = limbtype;
        // Random.value is in [0, 1], so the clamps give x and z in [0.2, 1] and height y in [0.35,
        // 1], with many draws piling up on the lower bounds.
        nl.scale.x = Mathf.Clamp(UnityEngine.Random.value, 0.2f, 1f);
        nl.scale.y = Mathf.Clamp(UnityEngine.Random.value, 0.35f, 1f);
        nl.scale.z = Mathf.Clamp(UnityEngine.Random.value, 0.2f, 1f);
        // Rotation is in [-180, 180] degrees.
        nl.rot = (UnityEngine.Random.value - 0.5f) * 360;
        // value * 8 / 1.5 lies in [0, 5.33] and is truncated when passed on, so the limb gets 0 to
        // 5 link rounds.
        float linkmax = ((UnityEngine.Random.value * MAXLINKSLIMB) / 1.5f);
        if (nl.limbtype == 0)
        {
            nl.inputscount = 0;
            nl.outputscount = 7;
            nl.recursion = 0;
        }

        else if (nl.limbtype == 1)
        {
            nl.scale.x = nl.scale.x / 1.2f;
            nl.scale.z = nl.scale.z / 1.2f;
            // Four constants and four occupancy flags are allocated, the same flag size
            // linksCleanup gives limbs; loops bounded by inputscount read only the first three.
            nl.inputs = new float[] {
		UnityEngine.Random.value - 0.5f,
		UnityEngine.Random.value - 0.5f,
		UnityEngine.Random.value - 0.5f,
		UnityEngine.Random.value - 0.5f
	};
            nl.inputscount = 3;
            nl.inputsocc = new int[4];
            nl.outputscount = 7;
            nl.Parent = par;
            // Range(0, 2) gives 0 or 1, and the reset below keeps a 1 only when the draw is at
            // most 0.4, so recursion 1 comes up about one time in five.
            nl.recursion = UnityEngine.Random.Range(0, 2);
            if (UnityEngine.Random.value > 0.4f)
            {
                nl.recursion = 0;
            }

            // Gives a scale factor in [0.7, 1.3], the same range morphologicalMutate clamps it to.
            nl.recuscale = (0.7f + (UnityEngine.Random.value * 0.6f));
            if (UnityEngine.Random.value > 0.5f)
            {
                nl.recupos = GenomeEvolver.MutateParentPos(nl.recupos, false);
            }

            // The limb is symmetric with probability about 0.25, gets fromsym about half the time,
            // and has terminal cleared about one time in five.
            if (UnityEngine.Random.value > 0.75f)
            {
                nl.symm = true;
            }

            if (UnityEngine.Random.value > 0.5f)
            {
                nl.fromsym = true;
            }

            if (UnityEngine.Random.value > 0.8f)
            {
                nl.terminal = false;
            }

            // Recursive limbs get a smaller swing: recursion 0 gives 60 * 1 / 1 = 60 degrees, and
            // recursion 1 gives 60 * (4/3) / 2 = 40.
            float maxangle = GenomeEvolver.MAXLIMBANGLE * ((nl.recursion / 3f) + 1f) / (nl.recursion + 1);
            // Each joint value is uniform in [-maxangle, maxangle]; jointy and jointz are then
            // floored at 0.
            nl.jointmin = ((UnityEngine.Random.value * 2f) * maxangle) - maxangle;
            nl.jointmax = ((UnityEngine.Random.value * 2f) * maxangle) - maxangle;
            nl.jointy = ((UnityEngine.Random.value * 2f) * maxangle) - maxangle;
            nl.jointz = ((UnityEngine.Random.value * 2f) * maxangle) - maxangle;
            if ((nl.jointy < 0))
            {
                nl.jointy = 0;
            }

            if ((nl.jointz < 0))
            {
                nl.jointz = 0;
            }

            // When the two draws are inverted, both limits collapse to one value near jointmin,
            // and the clamps below split them again. Example with maxangle 60: min 30 and max 10
            // give max = 30 + (10 / 2) * 0.1 = 30.5 and min = 30.5. Clamping min to at most 9 and
            // max to at least -9 then leaves min 9 and max 30.5.
            if ((nl.jointmin > nl.jointmax))
            {
                nl.jointmax = nl.jointmin + (nl.jointmax / 2) * 0.1f;
                nl.jointmin = nl.jointmax;
            }

            // Keeps the range close around zero: jointmin can be at most 15% of maxangle, and
            // jointmax at least -15% of it.
            nl.jointmin = Mathf.Clamp(nl.jointmin, -maxangle, (maxangle * 0.15f));
            nl.jointmax = Mathf.Clamp(nl.jointmax, (-maxangle * 0.15f), maxangle);
        }

        // Type 0 has no inputs, so its rounds can only add links from the body's outputs into free
        // brain inputs.
        GenomeEvolver.newRandomLinksLimb(genome, nl, ((int)(linkmax)));
        return nl;
    }

    /// <summary>
    /// Returns an attachment point on the surface of a unit cube centred on the parent. One
    /// coordinate is exactly +0.5 or -0.5, which picks the face, and the other two lie in [-0.5,
    /// 0.5]; each axis is chosen about a third of the time. When allowy is false, the point is kept
    /// off the upper region: on side faces the y coordinate is capped at 0.2, and the y face is
    /// forced to the bottom, -0.5. Callers pass true when the parent is the type 0 body.
    /// </summary>
    public static Vector3 RandomizeParentPos(dynamic allowy)
    {
        float x = UnityEngine.Random.value - 0.5f;
        float y = UnityEngine.Random.value - 0.5f;
        // Mathf.Sign returns 1 for 0, so z is 0.5 or -0.5 and never 0.
        float z = (Mathf.Sign(UnityEngine.Random.value - 0.5f) * 0.5f);
        float chance = UnityEngine.Random.value;

        if (chance < 0.333f)
        {
            if (!allowy)
            {
                x = Mathf.Clamp(x, -0.5f, 0.2f);
            }

            // The component order puts the random x into the y position, so the clamp above is
            // what limits height.
            return new Vector3(y, x, z);
        }

        else if (chance < 0.666f)
        {
            if (!allowy)
            {
                z = -0.5f;
            }

            return new Vector3(x, z, y);
        }

        else
        {
            if (!allowy)
            {
                x = Mathf.Clamp(x, -0.5f, 0.2f);
            }

            return new Vector3(z, x, y);
        }
    }

    /// <summary>
    /// One time in five, the point is replaced by a fresh RandomizeParentPos result. Otherwise the
    /// coordinate lying on a face (magnitude about 0.5) is kept, so the point stays on that face,
    /// and the other two are nudged with mfloatr (step up to 0.15, clamped to [-0.5, 0.5]). When
    /// several coordinates sit at ±0.5, z takes priority over y and y over x. When none does,
    /// parentside stays 0 and x is the coordinate kept.
    /// </summary>
    public static Vector3 MutateParentPos(dynamic pos, dynamic allowy)
    {
        int parentside = 0;
        float x;
        float y;
        float z;
        Vector3 mpos = new Vector3(0, -0.5f, 0);
        if ((UnityEngine.Random.value < 0.2f))
        {
            return RandomizeParentPos(allowy);
        }

        if ((Mathf.Approximately(Mathf.Abs(pos.x), 0.5f)))
        {
            parentside = 0;
        }

        if ((Mathf.Approximately(Mathf.Abs(pos.y), 0.5f)))
        {
            parentside = 1;
        }

        if ((Mathf.Approximately(Mathf.Abs(pos.z), 0.5f)))
        {
            parentside = 2;
        }

        x = GenomeEvolver.mfloatr(pos.x, -0.5f, 0.5f, 0.15f);
        y = GenomeEvolver.mfloatr(pos.y, -0.5f, 0.5f, 0.15f);
        z = GenomeEvolver.mfloatr(pos.z, -0.5f, 0.5f, 0.15f);
        if ((parentside == 0))
        {
            mpos = new Vector3(pos.x, y, z);
        }

        if ((parentside == 1))
        {
            mpos = new Vector3(x, pos.y, z);
        }

        if ((parentside == 2))
        {
            mpos = new Vector3(x, y, pos.z);
        }

        return mpos;
    }

    /// <summary>
    /// Returns f unchanged unless a draw falls below prob, in which case mfloatr is applied. A prob
    /// above 1 mutates on every call, which the multiplied rates in morphologicalMutate can reach.
    /// </summary>
    public static float MutateFloatWithinRange(float f, float prob, float minimum, float maximum, float variability)
    {
        return (UnityEngine.Random.value >= prob) ? f : mfloatr(f, minimum, maximum, variability);
    }

    /// <summary>
    /// Adds a uniform step in [-variability, variability] four times in five, and a step three
    /// times wider otherwise, then clamps. Example: f 0.2 with variability 0.15 and a small-step
    /// draw of 0.9 adds (0.4 * 2) * 0.15 = 0.12, giving 0.32.
    /// </summary>
    public static float mfloatr(float f, float minimum, float maximum, float variability)
    {
        float tf = UnityEngine.Random.value;
        if ((tf < 0.8f))
        {
            f += (((UnityEngine.Random.value - 0.5f)) * 2) * variability;
        }

        else
        {
            f += (((UnityEngine.Random.value - 0.5f)) * 6) * variability;
        }

        f = Mathf.Clamp(f, minimum, maximum);
        return f;
    }

    public static float MaybeMutateFloat(float f, float prob)
    {
        return (UnityEngine.Random.value >= prob) ? f : mfloat(f);
    }

    /// <summary>
    /// An unbounded mutation. Four times in five, f is scaled by a factor in [0.75, 1.25];
    /// otherwise a value in [-2.5, 2.5] is added. The scaling branch keeps the sign and cannot move
    /// a value off 0, so only the additive branch lets a zero weight or constant change.
    /// </summary>
    public static float mfloat(float f)
    {
        float tf = UnityEngine.Random.value;
        if ((tf < 0.8f))
        {
            f = (f * (1 + ((UnityEngine.Random.value - 0.5f) * 0.5f)));
        }

        else
        {
            f += ((UnityEngine.Random.value - 0.5f) * (UnityEngine.Random.value * 5));
        }

        return f;
    }

    public static Vector3 MaybeMutateVector(Vector3 v, float prob)
    {
        return (UnityEngine.Random.value >= prob) ? v : mVec(v);
    }

    /// <summary>
    /// Applies mfloat to every component with no probability gate; MaybeMutateVector is the gated
    /// form.
    /// </summary>
    public static Vector3 mVec(Vector3 v)
    {
        Vector3 tempv = new Vector3();
        tempv.x = GenomeEvolver.mfloat(v.x);
        tempv.y = GenomeEvolver.mfloat(v.y);
        tempv.z = GenomeEvolver.mfloat(v.z);
        return tempv;
    }

    /// <summary>
    /// Deletes every neuron that no brain or limb link uses as a domain 0 source or target.
    /// isconnected starts true and is cleared when a link refers to the neuron, so a true value
    /// here means no link was found, and the neuron is removed. Indexes run from high to low
    /// because removeNeuron shifts higher indexes down by one, which would otherwise make later
    /// indexes point at other neurons.
    /// </summary>
    public static void removeUnconnectedNeurons(dynamic genome)
    {
        dynamic limbs = getLimbsAll(genome);
        dynamic links = getLinksAll(genome);
        int i = 0;
        int j = 0;
        bool isconnected = true;
        for (i = (genome.neurons.length - 1); (i > -1); i += -1)
        {
            isconnected = true;
            for (j = 0; j < links.length; j += 1)
            {
                if ((((links[j][0].inputdomain == 0) &&
                    (links[j][0].inputn == i))
                                || ((links[j][0].outputdomain == 0) &&
                    (links[j][0].outputn == i))))
                {
                    isconnected = false;
                }
            }

            if (isconnected)
            {
                GenomeEvolver.removeNeuron(genome, i, limbs);
            }
        }
    }

    /// <summary>
    /// Deletes every neuron whose output no link reads, that is, no link has it as a domain 0
    /// source; hasoutput stays true only in that case. removeNeuron takes the links that feed such
    /// a neuron away with it.
    /// </summary>
    public static void removeNeuronsWithoutOutput(dynamic genome)
    {
        dynamic limbs = getLimbsAll(genome);
        dynamic links = getLinksAll(genome);
        int i = 0;
        int j = 0;
        bool hasoutput;
        for (i = (genome.neurons.length - 1); (i > -1); i += -1)
        {
            hasoutput = true;
            j = links.length - 1;
            while ((j > -1))
            {
                if ((links[j][0].inputdomain == 0) &&
                    (links[j][0].inputn == i))
                {
                    hasoutput = false;
                }

                j -= 1;
            }

            if ((hasoutput))
            {
                GenomeEvolver.removeNeuron(genome, i, limbs);
            }
        }
    }

    /// <summary>
    /// Collects all limbs of a genome, or all descendants of a limb (not the limb itself), in
    /// breadth-first order: the top-level list first, then the children of each processed limb.
    /// limbs is the work queue drained with Shift, and limbsall is the result. The 50 cap limits
    /// how many limbs are expanded, so children of limbs past the first 50 processed are not
    /// listed. For a genome from generateGenome, index 0 is the body limb, and several callers skip
    /// it by drawing from index 1.
    /// </summary>
    public static UnityScript.Lang.Array getLimbsAll(dynamic genome)
    {
        UnityScript.Lang.Array limbs = new UnityScript.Lang.Array();
        UnityScript.Lang.Array limbsall = new UnityScript.Lang.Array();
        limbs = limbs.Concat(genome.limbs); limbsall = limbsall.Concat(genome.limbs);
        int j = 0;
        dynamic slim;
        while (((limbs.length > 0) &&
            (j < 50)))
        {
            slim = limbs.Shift(); limbs = limbs.Concat(slim.limbs); limbsall = limbsall.Concat(slim.limbs);
            j += 1;
        }

        return limbsall;
    }

    /// <summary>
    /// Pairs each link with its owner: brain links with null, limb links with their limb. Callers
    /// read the link itself as element 0.
    /// </summary>
    public static UnityScript.Lang.Array getLinksAll(dynamic genome)
    {
        dynamic limbs = getLimbsAll(genome);
        UnityScript.Lang.Array links = new UnityScript.Lang.Array();
        foreach (GenomeLink item in genome.links)
            links.Add(new dynamic[] { item, null });
        foreach (GenomeLimb slimb in limbs)
            foreach (GenomeLink item in slimb.links)
                links.Add(new dynamic[] { item, slimb });
        return links;
    }

    /// <summary>
    /// A size measure used to scale mutation rates: each neuron counts 1 plus its inputs, each
    /// brain link 4, and each limb 25 plus its inputs plus its links. Example: 10 two-input neurons
    /// (30), 12 brain links (48), a body with 3 links (28) and one child with 3 inputs and 2 links
    /// (30) give 136. Unlike getLimbsAll, this walk has no expansion cap.
    /// </summary>
    public static int countGenome(dynamic genome)
    {
        int gsize = 0;
        foreach (GenomeNeuron genomeNeuron in genome.neurons)
            gsize += 1 + genomeNeuron.inputscount;
        foreach (GenomeLink genomeLink in genome.links)
            gsize += 4;
        dynamic limbs = new UnityScript.Lang.Array();
        limbs = limbs.Concat(genome.limbs);
        while (limbs.length > 0)
        {
            dynamic limb = limbs.Shift();
            gsize = gsize + 25 + limb.inputscount + limb.links.length;
            limbs = limbs.Concat(limb.limbs);
        }

        return gsize;
    }

    /// <summary>
    /// Cuts a non-body limb out of the tree and hands its children to its parent, so only that one
    /// limb disappears. Brain input slots that the limb's links fed are marked free again; the
    /// limb's own slots go with it. A type 0 limb is left untouched.
    /// </summary>
    public static void removeLimb(dynamic genome, dynamic limb)
    {
        int i = 0;
        if ((limb.limbtype != 0))
        {
            for (i = 0; i < limb.Parent.limbs.length; i += 1)
            {
                if ((limb.Parent.limbs[i] == limb))
                {
                    foreach (GenomeLink slink in limb.links)
                    {
                        if ((slink.outputdomain == 0))
                        {
                            genome.neurons[slink.outputn].inputsocc[slink.outputi] = 0;
                        }
                    }

                    limb.Parent.limbs.RemoveAt(i);
                    // Children are appended after the remaining siblings, and their Parent is
                    // repointed so that Parent stays consistent with the child lists.
                    dynamic nl = limb.Parent.limbs.Concat(limb.limbs);
                    limb.Parent.limbs = nl;
                    foreach (GenomeLimb child in limb.limbs)
                        child.Parent = limb.Parent;
                }
            }
        }
    }

    /// <summary>
    /// Mutates shape only: attachment points, rotation, scale, recursion scale and joint limits.
    /// prob is tripled up front, and some changes multiply it again; scale uses 9 times the given
    /// prob. Afterwards checkLimbsScale and checkLimbsSiblings run, and they may shrink or delete
    /// limbs to undo overlaps the mutation created.
    /// </summary>
    public static void morphologicalMutate(dynamic genome, dynamic prob)
    {
        GenomeLimb limb = null;
        int i = 0;
        dynamic limbs = getLimbsAll(genome);
        prob = prob * 3;
        for (i = 0; i < limbs.length; i += 1)
        {
            limb = ((GenomeLimb)(limbs[i]));
            if (((UnityEngine.Random.value < (prob * 2)) &&
                    (limb.limbtype != 0)))
            {
                // Only non-body limbs have a Parent here; the upper region is allowed when that
                // parent is the body.
                limb.parentpos = GenomeEvolver.MutateParentPos(limb.parentpos, (limb.Parent.limbtype == 0));
            }

            if ((UnityEngine.Random.value < (prob * 2)))
            {
                limb.recupos = GenomeEvolver.MutateParentPos(limb.recupos, false);
            }

            // Rotation may drift anywhere in [-360, 360], with steps of up to 120 degrees, or
            // three times that on a wide step.
            limb.rot = MutateFloatWithinRange(limb.rot, prob, -360, 360, 120);
            float minscale = 0.12f;
            float maxscale = 3;
            // The body keeps a slightly larger minimum width: 0.15 against 0.12.
            if (limb.limbtype == 0)
            {
                minscale = 0.15f;
            }

            limb.scale.x = GenomeEvolver.MutateFloatWithinRange(limb.scale.x, prob * 3, minscale, maxscale, 0.2f);
            limb.scale.y = GenomeEvolver.MutateFloatWithinRange(limb.scale.y, prob * 3, 0.3f, maxscale, 0.2f);
            limb.scale.z = GenomeEvolver.MutateFloatWithinRange(limb.scale.z, prob * 3, minscale, maxscale, 0.2f);
            // Copies the whole scale of a random limb, which may be the limb itself.
            if ((UnityEngine.Random.value < prob))
            {
                GenomeLimb rlimb = ((GenomeLimb)(limbs[UnityEngine.Random.Range(0, limbs.length)]));
                limb.scale.x = rlimb.scale.x;
                limb.scale.y = rlimb.scale.y;
                limb.scale.z = rlimb.scale.z;
            }

            if ((limb.limbtype != 0))
            {
                limb.recuscale = GenomeEvolver.MutateFloatWithinRange(limb.recuscale, prob, 0.7f, 1.3f, 0.1f);
                // Uses the same angle bound as RandomLimb, recomputed because recursion may have
                // changed since.
                float maxangle = GenomeEvolver.MAXLIMBANGLE * ((limb.recursion / 3f) + 1f) / (limb.recursion + 1);
                limb.jointmin = GenomeEvolver.MutateFloatWithinRange(limb.jointmin, prob, -maxangle, (maxangle * 0.15f), 30);
                limb.jointmax = GenomeEvolver.MutateFloatWithinRange(limb.jointmax, prob, (-maxangle * 0.15f), maxangle, 30);
                // An inversion can only happen when both values lie in [-0.15 * maxangle, 0.15 *
                // maxangle], so after the swap each still sits within its own range.
                if ((limb.jointmin > limb.jointmax))
                {
                    float tj = limb.jointmin;
                    limb.jointmin = limb.jointmax;
                    limb.jointmax = tj;
                }

                limb.jointy = GenomeEvolver.MutateFloatWithinRange(limb.jointy, prob, 0, MAXLIMBANGLEY, 15);
                limb.jointz = GenomeEvolver.MutateFloatWithinRange(limb.jointz, prob, 0, MAXLIMBANGLEY, 15);
            }
        }

        GenomeEvolver.checkLimbsScale(genome);
        GenomeEvolver.checkLimbsSiblings(genome);
    }

    /// <summary>
    /// Changes the structure of the limb tree: it adds random children, changes or unrolls
    /// recursion, toggles symmetry and terminal, and deletes or duplicates limbs. Deletion gets
    /// more likely as the estimated part count grows past MAXLIMBS. Every decision walks a snapshot
    /// taken before any change, so limbs added during the pass are not visited and removed ones
    /// still are.
    /// </summary>
    public static void topologicalMutate(dynamic genome, dynamic prob)
    {
        dynamic scaledprob = prob;
        GenomeLimb limb = null;
        int i = 0;
        int j = 0;
        dynamic limbs = getLimbsAll(genome);
        int bodyparts = 0;
        // Estimates the parts the body will have: each limb counts recursion + 1, and a symmetric
        // limb adds its mirror again plus one per child. Example: the body (1) plus a symmetric
        // limb with recursion 1 and two children (2 + 2 + 1 + 1) gives 7. With MAXLIMBS 5,
        // deletion then uses prob * 2, since 7 is above 5 but not above 7.
        foreach (GenomeLimb mlimb in limbs)
        {
            if (mlimb.symm)
            {
                bodyparts += (mlimb.limbs.length + 1 + mlimb.recursion);
            }

            bodyparts += (mlimb.recursion + 1);
        }

        for (j = (limbs.length - 1); (j > -1); j += -1)
        {
            limb = ((GenomeLimb)(limbs[j]));
            // The new child's attachment may use the upper region only when this limb is the body.
            if ((UnityEngine.Random.value < prob))
            {
                GenomeLimb nl = RandomLimb(((Genome)(genome)), limb, 1);
                nl.parentpos = RandomizeParentPos((limb.limbtype == 0));
                limb.limbs.push(nl);
            }

            if ((limb.limbtype != 0))
            {
                if ((UnityEngine.Random.value < prob))
                {
                    // Range(0, 4) gives a recursion of 0 to 3.
                    limb.recursion = UnityEngine.Random.Range(0, 4);
                }

                if ((UnityEngine.Random.value < (prob / 5f)))
                {
                    limb.recursion = 0;
                }

                // Each step up in recursion shrinks the limb by rec / (rec + 1): going from 1 to 2
                // multiplies the scale by 2/3, so 0.6 becomes 0.4.
                if ((UnityEngine.Random.value < prob))
                {
                    limb.recursion += 1;
                    limb.scale.x = ((limb.scale.x * limb.recursion) / (limb.recursion + 1));
                    limb.scale.y = ((limb.scale.y * limb.recursion) / (limb.recursion + 1));
                    limb.scale.z = ((limb.scale.z * limb.recursion) / (limb.recursion + 1));
                }

                if ((UnityEngine.Random.value < (prob / 1.1f)))
                {
                    limb.symm = (limb.symm == false);
                }

                if ((UnityEngine.Random.value < prob))
                {
                    limb.terminal = (limb.terminal == false);
                }

                scaledprob = prob;
                if (bodyparts > (MAXLIMBS / 1.5f))
                {
                    scaledprob = (prob * 1.5f);
                }

                if (bodyparts > MAXLIMBS)
                {
                    scaledprob = prob * 2;
                }

                if (bodyparts > (MAXLIMBS + 2))
                {
                    scaledprob = prob * 10;
                }

                // Dividing by the limb count keeps the expected number of deletions per pass near
                // scaledprob instead of letting it grow with the tree. The body, and the only limb
                // of a one-limb tree, are never deleted here.
                if (((UnityEngine.Random.value < (scaledprob / limbs.length)) && (limbs.length > 1)))
                {
                    removeLimb(genome, limb);
                }

                scaledprob = prob * 1;
                // MAXLIMBS / 4 is integer division: 5 / 4 = 1.
                if (limbs.length < (GenomeEvolver.MAXLIMBS / 4))
                {
                    scaledprob = prob * 1.05f;
                }

                if ((UnityEngine.Random.value < (scaledprob / limbs.length)))
                {
                    // The earlier children are dropped from this limb's list, and only the copy
                    // remains.
                    limb.limbs = new UnityScript.Lang.Array((System.Collections.IEnumerable)new GenomeLimb[] { limb.Copy(limb) });
                }

                if ((UnityEngine.Random.value < (scaledprob / limbs.length)))
                {
                    // The copy is grafted under a random limb, possibly this one, with a new
                    // attachment point. The upper-region rule follows the type of this limb's own
                    // parent, not that of the new host.
                    GenomeLimb ncopy = limb.Copy(limb);
                    ncopy.parentpos = GenomeEvolver.RandomizeParentPos((limb.Parent.limbtype == 0));
                    dynamic ml = limbs[UnityEngine.Random.Range(0, limbs.length)];
                    ncopy.Parent = ml;
                    ml.limbs.Add(ncopy);
                }

                // Unrolls recursion into real limbs: a recursion of n becomes a chain of n nested
                // copies, each the sole child of the one before. recursion is cleared first, so
                // the copies are taken after the reset.
                if (((limb.recursion > 0) && (UnityEngine.Random.value < (prob * 4))))
                {
                    int lrec = limb.recursion;
                    limb.recursion = 0;
                    for (i = 0; i < lrec; i += 1)
                    {
                        limb.limbs = new UnityScript.Lang.Array((System.Collections.IEnumerable)new GenomeLimb[] { limb.Copy(limb) });
                        limb = ((GenomeLimb)(limb.limbs[0]));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Deletes neuron i with every link that touches it, then renumbers the rest so indexes still
    /// point at the same neurons: any domain 0 index above i drops by one. Example: removing neuron
    /// 2 turns a link from 4 into 3 into a link from 3 into 2. Freed target slots are marked
    /// unoccupied. Both loops run backward so RemoveAt does not skip the next link.
    /// </summary>
    public static void removeNeuron(dynamic genome, dynamic i, dynamic limbs)
    {
        GenomeLink clink = null;
        int j;
        for (j = (genome.links.length - 1); (j > -1); j += -1)
        {
            clink = ((GenomeLink)(genome.links[j]));
            // Brain links are matched without checking domains, because both their ends are
            // neurons.
            if (((clink.inputn == i) ||
                (clink.outputn == i)))
            {
                genome.neurons[clink.outputn].inputsocc[clink.outputi] = 0;
                genome.links.RemoveAt(j);
            }

            if ((clink.inputn > i))
            {
                clink.inputn -= 1;
            }

            if ((clink.outputn > i))
            {
                clink.outputn -= 1;
            }
        }

        foreach (dynamic slimb in limbs)
        {
            for (j = (slimb.links.length - 1); (j > -1); j += -1)
            {
                clink = ((GenomeLink)(slimb.links[j]));
                if (((clink.inputdomain == 0) && (clink.inputn == i)))
                {
                    // A link from neuron i into the limb frees the limb's input slot.
                    slimb.inputsocc[clink.outputi] = 0;
                    slimb.links.RemoveAt(j);
                }

                if (((clink.outputdomain == 0) && (clink.outputn == i)))
                {
                    genome.neurons[clink.outputn].inputsocc[clink.outputi] = 0;
                    slimb.links.RemoveAt(j);
                }

                if (((clink.inputdomain == 0) && (clink.inputn > i)))
                {
                    clink.inputn -= 1;
                }

                if (((clink.outputdomain == 0) && (clink.outputn > i)))
                {
                    clink.outputn -= 1;
                }
            }
        }

        // The neuron itself is removed last, after every link has been renumbered against the old
        // indexes.
        genome.neurons.RemoveAt(i);
    }

    /// <summary>
    /// Rebuilds every occupancy flag from the links alone and deletes any link that targets an
    /// already claimed slot, so each input slot ends with at most one incoming link. Flags are
    /// reset to 3 entries per neuron and 4 per limb. Limb links claim slots before brain links, so
    /// on a clash the brain link is dropped. Within each list the scan runs backward, so the later
    /// link keeps the slot. crossover calls this because merged or swapped link lists carry flags
    /// that no longer match.
    /// </summary>
    public static void linksCleanup(dynamic genome)
    {
        GenomeLink clink = null;
        int j;
        dynamic limbs = getLimbsAll(genome);
        foreach (GenomeNeuron cneuron in genome.neurons)
        {
            cneuron.inputsocc = new int[3];
        }

        foreach (GenomeLimb limb in limbs)
        {
            limb.inputsocc = new int[4];
        }

        foreach (GenomeLimb limb in limbs)
        {
            for (j = (limb.links.length - 1); (j > -1); j += -1)
            {
                clink = ((GenomeLink)(limb.links[j]));
                if ((clink.outputdomain == 0))
                {
                    if ((genome.neurons[clink.outputn].inputsocc[clink.outputi] == 1))
                    {
                        limb.links.RemoveAt(j);
                    }

                    else
                    {
                        genome.neurons[clink.outputn].inputsocc[clink.outputi] = 1;
                    }
                }

                else if ((limb.inputsocc[clink.outputi] == 1))
                {
                    limb.links.RemoveAt(j);
                }

                else
                {
                    limb.inputsocc[clink.outputi] = 1;
                }
            }
        }

        // Brain links are taken to target neurons, so only neuron flags are checked here.
        for (j = (genome.links.length - 1); (j > -1); j += -1)
        {
            clink = ((GenomeLink)(genome.links[j]));
            if ((genome.neurons[clink.outputn].inputsocc[clink.outputi] == 1))
            {
                genome.links.RemoveAt(j);
            }

            else
            {
                genome.neurons[clink.outputn].inputsocc[clink.outputi] = 1;
            }
        }
    }

    /// <summary>
    /// Splices a new random neuron into the brain. A first random link is retargeted into one of
    /// the new neuron's slots, and a second random link gets the new neuron as its source, so the
    /// neuron starts with one input and one output. Both links come from NewRandomLinkBrain and are
    /// read back as the last entry of genome.links.
    /// </summary>
    public static void newNeuron(Genome genome)
    {
        GenomeLink rlink = null;
        GenomeNeuron nn = null;
        nn = GenomeEvolver.RandomGenomeNeuron();
        genome.neurons.Add(nn);
        dynamic flinks = GenomeEvolver.GetFreeInputs(genome.neurons, 0);
        GenomeEvolver.NewRandomLinkBrain(genome, flinks);
        rlink = ((GenomeLink)(genome.links[genome.links.length - 1]));
        ((GenomeNeuron)(genome.neurons[rlink.outputn])).inputsocc[rlink.outputi] = 0;
        rlink.outputn = (genome.neurons.length - 1);
        // Range is exclusive at the top, so the slot is one of 0 to inputscount - 1.
        rlink.outputi = UnityEngine.Random.Range(0, nn.inputscount);
        nn.inputsocc[rlink.outputi] = 1;
        GenomeEvolver.NewRandomLinkBrain(genome, flinks);
        rlink = ((GenomeLink)(genome.links[genome.links.length - 1]));
        rlink.inputn = (genome.neurons.length - 1);
    }

    /// <summary>
    /// Mutates the brain and all limb links. Steps, in order: neuron kinds and constants, optional
    /// pruning, new neurons, an occasional full rewiring of limb links, then per-link changes of
    /// weight, source, target and existence, first for brain links and then for each limb. prob is
    /// the per-element rate; mutate passes twice its base rate. Limbs are snapshotted once on
    /// entry, and the later limb steps work on that snapshot.
    /// </summary>
    public static void neuralMutate(dynamic genome, dynamic prob)
    {
        int i = 0;
        int j = 0;
        dynamic finputs = null;
        dynamic flinksbrain = null;
        GenomeLimb rlimb = null;
        GenomeLink rlink = null;
        GenomeLink rlink2 = null;
        dynamic scaledprob = prob;
        dynamic limbs = getLimbsAll(genome);
        dynamic newlinks;
        GenomeNeuron y;
        foreach (GenomeNeuron neuron in genome.neurons)
        {
            y = ((GenomeNeuron)(neuron));
            if ((UnityEngine.Random.value < prob))
            {
                // A new kind also resets inputscount to that kind's count; the stored constants
                // and occupancy flags stay as they were.
                y.ntype = UnityEngine.Random.Range(0, neurontypes.Length);
                y.inputscount = System.Convert.ToInt32(neurontypes[y.ntype][1]);
            }

            for (i = 0; i < y.inputscount; i += 1)
            {
                y.inputs[i] = GenomeEvolver.MaybeMutateFloat(y.inputs[i], prob);
            }
        }

        // An oversized brain makes both pruning passes five times more likely.
        if ((genome.neurons.length > MAXNEURONSBRAIN))
        {
            scaledprob = (prob * 5);
        }

        if ((UnityEngine.Random.value < (scaledprob / 2)))
        {
            removeUnconnectedNeurons(genome);
        }

        if ((UnityEngine.Random.value < (scaledprob / 2)))
        {
            removeNeuronsWithoutOutput(genome);
        }

        if ((UnityEngine.Random.value < (prob * 3)))
        {
            newNeuron(((Genome)(genome)));
        }

        if ((UnityEngine.Random.value < (prob * 2)))
        {
            // Random.Range sits in the loop test, so a new bound is drawn before each pass, and
            // the loop stops at the first draw not above i; low counts are therefore more likely
            // than high ones.
            for (i = 0; i < UnityEngine.Random.Range(0, 15); i += 1)
            {
                // This loop never shrinks the brain below 3 neurons.
                if ((genome.neurons.length > 3))
                {
                    GenomeEvolver.removeNeuron(genome, UnityEngine.Random.Range(0, (genome.neurons.length - 1)), limbs);
                }
            }

            for (i = 0; i < UnityEngine.Random.Range(0, 15); i += 1)
            {
                GenomeEvolver.newNeuron(((Genome)(genome)));
            }

            // Every limb loses all its links, with their target slots freed, and then gets two
            // fresh rounds of random links.
            foreach (dynamic limb in limbs)
            {
                for (j = (limb.links.length - 1); (j > -1); j += -1)
                {
                    rlink = ((GenomeLink)(limb.links[j]));
                    if ((rlink.outputdomain == 0))
                    {
                        genome.neurons[rlink.outputn].inputsocc[rlink.outputi] = 0;
                    }

                    else
                    {
                        limb.inputsocc[rlink.outputi] = 0;
                    }

                    limb.links.RemoveAt(j);
                }

                GenomeEvolver.newRandomLinksLimb(((Genome)(genome)), ((GenomeLimb)(limb)), 1);
                GenomeEvolver.newRandomLinksLimb(((Genome)(genome)), ((GenomeLimb)(limb)), 1);
            }
        }

        if ((UnityEngine.Random.value < prob))
        {
            removeNeuron(genome, UnityEngine.Random.Range(0, genome.neurons.length - 1), limbs);
        }

        // The scan runs backward because a link may be deleted at the end of an iteration.
        for (j = (genome.links.length - 1); (j > -1); j += -1)
        {
            rlink = ((GenomeLink)(genome.links[j]));
            rlink.weight = GenomeEvolver.MaybeMutateFloat(rlink.weight, prob);
            if ((UnityEngine.Random.value < prob))
            {
                // Moves the source to any neuron; targets are handled separately because they
                // carry occupancy.
                rlink.inputn = UnityEngine.Random.Range(0, genome.neurons.length);
            }

            // Swapping targets between two brain links leaves the set of claimed slots unchanged,
            // so no flag needs updating.
            if ((UnityEngine.Random.value < (prob * 3)))
            {
                rlink2 = ((GenomeLink)(genome.links[UnityEngine.Random.Range(0, genome.links.length - 1)]));
                int outputn = rlink2.outputn;
                int outputi = rlink2.outputi;
                rlink2.outputn = rlink.outputn;
                rlink2.outputi = rlink.outputi;
                rlink.outputn = outputn;
                rlink.outputi = outputi;
            }

            if ((UnityEngine.Random.value < (prob * 3)))
            {
                rlink2 = ((GenomeLink)(genome.links[UnityEngine.Random.Range(0, genome.links.length - 1)]));
                dynamic inputn = rlink2.inputn;
                dynamic inputi = rlink2.inputi;
                rlink2.inputn = rlink.inputn;
                rlink2.inputi = rlink.inputi;
                rlink.inputn = inputn;
                rlink.inputi = inputi;
            }

            // Moves the link to a random free slot: the old slot is released and the new one
            // claimed.
            if ((UnityEngine.Random.value < prob))
            {
                flinksbrain = GetFreeInputs(genome.neurons, 0);
                if ((flinksbrain.length > 0))
                {
                    int ran = UnityEngine.Random.Range(0, flinksbrain.length - 1);
                    dynamic ri = flinksbrain[ran];
                    if ((genome.neurons[ri[1]].inputsocc[ri[2]] == 0))
                    {
                        genome.neurons[rlink.outputn].inputsocc[rlink.outputi] = 0;
                        rlink.outputn = ri[1];
                        rlink.outputi = ri[2];
                        genome.neurons[ri[1]].inputsocc[ri[2]] = 1;
                    }

                    else
                    {
                        print("wrong input passed");
                    }
                }
            }

            // Size pressure for deletion: above 80 links the rate is multiplied by 5, and above
            // 160 by 150. Example: prob 0.01 with 170 links gives 1.5 / 170, about 0.009 per link,
            // or roughly one or two deletions per pass.
            scaledprob = prob;
            if ((genome.links.length > MAXLINKSBRAIN))
            {
                scaledprob = (prob * 5);
            }

            if ((genome.links.length > (MAXLINKSBRAIN * 2)))
            {
                scaledprob = (prob * 150);
            }

            if ((UnityEngine.Random.value < (scaledprob / genome.links.length)))
            {
                genome.neurons[rlink.outputn].inputsocc[rlink.outputi] = 0;
                genome.links.RemoveAt(j);
            }
        }

        if ((UnityEngine.Random.value < (prob * 1.5f)))
        {
            flinksbrain = GetFreeInputs(genome.neurons, 0);
            GenomeEvolver.NewRandomLinkBrain(genome, flinksbrain);
        }

        // Limb link pass: each link may change weight, target or source, swap ends with a sibling
        // link, move to the brain, or be deleted.
        foreach (dynamic limb in limbs)
        {
            for (i = 0; i < limb.inputscount; i += 1)
            {
                limb.inputs[i] = GenomeEvolver.MaybeMutateFloat(limb.inputs[i], prob);
            }

            for (j = (limb.links.length - 1); (j > -1); j += -1)
            {
                rlink = ((GenomeLink)(limb.links[j]));
                rlink.weight = GenomeEvolver.MaybeMutateFloat(rlink.weight, prob);
                if ((UnityEngine.Random.value < (prob * 1.5f)))
                {
                    // The limb's free slots appear once from GetFreeInputs(genome.neurons, limb)
                    // and five more times from the concatenations, so a limb slot is six times as
                    // likely to be drawn as a brain slot.
                    dynamic fl = GenomeEvolver.GetFreeInputs(new UnityScript.Lang.Array(), limb);
                    finputs = GetFreeInputs(genome.neurons, limb).Concat(fl, new object[0]).Concat(fl, new object[0]).Concat(fl, new object[0]).Concat(fl, new object[0]).Concat(fl, new object[0]);
                    if ((finputs.length > 0))
                    {
                        dynamic[] ri = ((dynamic[])(finputs[UnityEngine.Random.Range(0, finputs.length - 1)]));
                        // A retarget happens only onto a free slot, which is then claimed.
                        if ((ri[3].inputsocc[ri[2]] == 0))
                        {
                            rlink.outputdomain = ri[0];
                            rlink.outputn = ri[1];
                            rlink.outputi = ri[2];
                            ri[3].inputsocc[ri[2]] = 1;
                        }
                    }
                }

                if ((UnityEngine.Random.value < (prob * 1.5f)))
                {
                    // Applies the same six-fold weighting toward the limb's own outputs when
                    // choosing a new source.
                    dynamic foutputslimb = GenomeEvolver.GetOutputs(new UnityScript.Lang.Array(), limb);
                    dynamic foutputs = GenomeEvolver.GetOutputs(genome.neurons, limb).Concat(foutputslimb, new object[0]).Concat(foutputslimb, new object[0]).Concat(foutputslimb, new object[0]).Concat(foutputslimb, new object[0]).Concat(foutputslimb, new object[0]);
                    if ((foutputs.length > 0))
                    {
                        dynamic ri2 = foutputs[UnityEngine.Random.Range(0, foutputs.length - 1)];
                        rlink.inputdomain = ri2[0];
                        rlink.inputn = ri2[1];
                        rlink.inputi = ri2[2];
                    }
                }

                if ((UnityEngine.Random.value < (prob * 3)))
                {
                    rlink2 = ((GenomeLink)(limb.links[UnityEngine.Random.Range(0, limb.links.length - 1)]));
                    dynamic outputdomain = rlink2.outputdomain;
                    int outputn = rlink2.outputn;
                    dynamic outputi = rlink2.outputi;
                    rlink2.outputdomain = rlink.outputdomain;
                    rlink2.outputn = rlink.outputn;
                    rlink2.outputi = rlink.outputi;
                    rlink.outputdomain = outputdomain;
                    rlink.outputn = outputn;
                    rlink.outputi = outputi;
                }

                if ((UnityEngine.Random.value < (prob * 3)))
                {
                    rlink2 = ((GenomeLink)(limb.links[UnityEngine.Random.Range(0, limb.links.length - 1)]));
                    dynamic inputdomain = rlink2.inputdomain;
                    int inputn = rlink2.inputn;
                    int inputi = rlink2.inputi;
                    rlink2.inputdomain = rlink.inputdomain;
                    rlink2.inputn = rlink.inputn;
                    rlink2.inputi = rlink.inputi;
                    rlink.inputdomain = inputdomain;
                    rlink.inputn = inputn;
                    rlink.inputi = inputi;
                }

                // A link whose two ends are now both brain neurons no longer involves the limb, so
                // it moves to the brain list and keeps its slot claim.
                if (((rlink.inputdomain == 0) && (rlink.outputdomain == 0)))
                {
                    limb.links.RemoveAt(j);
                    genome.links.Add(rlink);
                }

                else if ((UnityEngine.Random.value < (prob / limb.links.length)))
                {
                    // Deleting a link releases its slot in whichever domain the link targeted.
                    if ((rlink.outputdomain == 0))
                    {
                        genome.neurons[rlink.outputn].inputsocc[rlink.outputi] = 0;
                    }

                    else
                    {
                        limb.inputsocc[rlink.outputi] = 0;
                    }

                    limb.links.RemoveAt(j);
                }
            }

            // Exchanges whole link lists with a random limb at position 1 or later. The links keep
            // their slot indexes, so domain 1 ends now refer to the slots of the limb that holds
            // them.
            if (((UnityEngine.Random.value < (prob * 3)) && (limb.limbtype != 0)))
            {
                rlimb = ((GenomeLimb)(limbs[UnityEngine.Random.Range(1, limbs.length - 1)]));
                newlinks = limb.links;
                limb.links = rlimb.links;
                rlimb.links = newlinks;
            }

            if ((UnityEngine.Random.value < (prob * 1.5f)))
            {
                GenomeEvolver.newRandomLinksLimb(((Genome)(genome)), ((GenomeLimb)(limb)), 1);
            }

            // Replaces this limb's links with copies of another limb's links that end in a limb
            // slot; links ending in a brain neuron are left out.
            if (((UnityEngine.Random.value < (prob * 2.5f)) && (limb.limbtype != 0)))
            {
                dynamic rlimb2 = limbs[UnityEngine.Random.Range(1, limbs.length - 1)];
                if (((rlimb2 != limb) &&
                    (rlimb2.links.length > 0)))
                {
                    limb.links.Clear();
                    for (j = 0; j < rlimb2.links.length; j += 1)
                    {
                        if ((rlimb2.links[j].outputdomain == 1))
                        {
                            limb.links.Add(rlimb2.links[j].Copy());
                        }
                    }
                }
            }

            if ((UnityEngine.Random.value < prob))
            {
                limb.fromsym = (limb.fromsym == false);
            }
        }
    }

    /// <summary>
    /// Grafts a limb of genome2, with its subtree, under a random limb of genome1, and merges
    /// genome2's whole brain into genome1. genome2 needs at least two limbs, because its first limb
    /// is never taken. Half the time the host limb's descendants are removed first, so the graft
    /// replaces them. genome2 is changed in place: its link indexes are shifted, and its neurons
    /// and brain links are appended to genome1.
    /// </summary>
    public static void limbCrossover(dynamic genome1, dynamic genome2)
    {
        dynamic limbs1 = getLimbsAll(genome1);
        dynamic limbs2 = getLimbsAll(genome2);
        if ((limbs2.length < 2))
        {
            return;
        }

        // Range(0, length) can pick any limb of genome1, including the body; Range(1, length)
        // skips genome2's first limb.
        float spot = Mathf.Round(UnityEngine.Random.Range(0, limbs1.length));
        float spot2 = Mathf.Round(UnityEngine.Random.Range(1, limbs2.length));
        dynamic slimb1 = limbs1[((int)(spot))];
        dynamic slimb2 = limbs2[((int)(spot2))];
        int i = 0;
        if ((UnityEngine.Random.value < 0.5f))
        {
            dynamic rlimbs = getLimbsAll(slimb1);
            // Descendants are removed from the end of the breadth-first list backward, so children
            // go before their parents, and each removed limb has no children left to hand up.
            for (i = (rlimbs.length - 1); (i > -1); i += -1)
            {
                GenomeEvolver.removeLimb(genome1, rlimbs[i]);
            }
        }

        slimb2.parentpos = RandomizeParentPos((slimb1.limbtype == 0));
        // genome2's neurons are appended after genome1's, so every domain 0 index in genome2's
        // links is shifted by genome1's old neuron count. Example: with 12 neurons in genome1, a
        // genome2 link from neuron 3 to neuron 5 becomes one from 15 to 17.
        dynamic gmc = genome1.neurons.length;
        genome1.neurons = genome1.neurons.Concat(genome2.neurons);
        dynamic ncopy = GenomeEvolver.getLinksAll(genome2);
        foreach (dynamic item in ncopy)
        {
            if ((item[0].inputdomain == 0)) item[0].inputn += gmc;
            if ((item[0].outputdomain == 0)) item[0].outputn += gmc;
        }
        genome1.links = genome1.links.Concat(genome2.links);
        slimb1.limbs.Add(slimb2);
        slimb2.Parent = slimb1;
        // Optional pruning of neurons that the merge left unused.
        if ((UnityEngine.Random.value < 0.3f))
        {
            removeUnconnectedNeurons(genome1);
        }

        if ((UnityEngine.Random.value < 0.15f))
        {
            removeNeuronsWithoutOutput(genome1);
        }
    }

    /// <summary>
    /// Exchanges brains between the two genomes and swaps limb links position by position, so each
    /// genome keeps its own body but takes the other's wiring. First the genome with more limbs
    /// loses random limbs, never the first, until both counts match. Both genomes are changed in
    /// place.
    /// </summary>
    public static void neuralCrossover(dynamic genome1, dynamic genome2)
    {
        int i = 0;
        dynamic limbs1 = getLimbsAll(genome1);
        dynamic limbs2 = getLimbsAll(genome2);
        dynamic links;
        int spot;
        if ((limbs2.length > limbs1.length))
        {
            for (i = (limbs2.length - 1); (i > (limbs1.length - 1)); i += -1)
            {
                // Range(1, length - 1) draws from positions 1 to length - 2 of the original list,
                // while the local list shrinks by one each pass.
                spot = UnityEngine.Random.Range(1, limbs2.length - 1);
                removeLimb(genome2, limbs2[spot]);
                limbs2.RemoveAt(spot);
            }
        }

        else
        {
            if ((limbs1.length > limbs2.length))
            {
                for (i = (limbs1.length - 1); (i > (limbs2.length - 1)); i += -1)
                {
                    spot = UnityEngine.Random.Range(1, limbs1.length - 1);
                    removeLimb(genome1, limbs1[spot]);
                    limbs1.RemoveAt(spot);
                }
            }
        }

        // Limbs at the same breadth-first position trade link lists, and the kept slot indexes
        // then apply to the receiving limb's slots.
        for (i = (limbs2.length - 1); (i > -1); i += -1)
        {
            links = limbs1[i].links;
            limbs1[i].links = limbs2[i].links;
            limbs2[i].links = links;
        }

        dynamic om = genome1.neurons;
        dynamic ot = genome1.links;
        genome1.neurons = genome2.neurons;
        genome1.links = genome2.links;
        genome2.neurons = om;
        genome2.links = ot;
    }

    /// <summary>
    /// Recombines two genomes in place and returns the resulting list. A limb crossover, which
    /// happens only when topology changes are enabled and then half the time, returns genome1
    /// alone; a neural crossover returns both genomes. linksCleanup afterwards settles slot clashes
    /// that the exchange created. Only genome1's fitness and test count are reset and its
    /// generation counted; both genomes get a crossover counted.
    /// </summary>
    public static UnityScript.Lang.Array crossover(dynamic genome1, dynamic genome2, dynamic topoenabled)
    {
        genome1.fitness = 0;
        genome1.tests = 0;
        genome1.crossovers += 1;
        genome2.crossovers += 1;
        genome1.generations += 1;
        float tempprob = 0.5f;
        if ((!topoenabled))
        {
            tempprob = 0;
        }

        UnityScript.Lang.Array offspring;
        if ((UnityEngine.Random.value < tempprob))
        {
            limbCrossover(genome1, genome2);
            linksCleanup(genome1);
            offspring = new UnityScript.Lang.Array(new object[] { genome1 });
        }

        else
        {
            neuralCrossover(genome1, genome2);
            linksCleanup(genome1);
            linksCleanup(genome2);
            offspring = new UnityScript.Lang.Array(new object[] { genome1, genome2 });
        }

        return offspring;
    }

    /// <summary>
    /// Mutates genome in place and returns it after resetting its score. The rate is random and
    /// divided by the genome size: with countGenome 136 and a draw of 0.5, prob is 1 / 136, about
    /// 0.0074, so larger genomes see fewer changes per element. Neural mutation gets double this
    /// rate, and topology changes run only when enabled.
    /// </summary>
    [Boo.Lang.DuckTyped()]
    public static object mutate(dynamic genome, dynamic topoenabled)
    {
        genome.fitness = 0;
        genome.tests = 0;
        genome.generations += 1;
        genome.mutations += 1;
        int gsize = countGenome(genome);
        float prob = ((UnityEngine.Random.value * 2) * MPROB * 1) / gsize;
        neuralMutate(genome, (prob * 2));
        morphologicalMutate(genome, prob);
        if ((topoenabled))
        {
            topologicalMutate(genome, prob);
        }

        return genome;
    }

    /// <summary>
    /// A coroutine that adds offspring from sourcepool to targetpool, yielding null so that a Unity
    /// coroutine spreads the work over several frames. It does nothing on an empty pool.
    /// </summary>
    public static System.Collections.IEnumerator newOffsprings(dynamic sourcepool, dynamic targetpool, dynamic minfitness, dynamic TOPOENABLED)
    {
        yield return null;
        Genome genome1 = null;
        Genome genome2 = null;
        int go1 = 0;
        int go2 = 0;
        int i = 0;
        if ((sourcepool.length > 0))
        {
            // Fitness-weighted selection: a random genome is accepted when its fitness times a
            // draw beats minfitness / 1.5, and drawing repeats until both parents are accepted,
            // possibly the same genome twice. Example: minfitness 30 gives a threshold of 20, and
            // a genome with fitness 50 passes on draws above 0.4. The loop ends only if some
            // genome can beat the threshold.
            while (((go1 == 0) || (go2 == 0)))
            {
                i = UnityEngine.Random.Range(0, sourcepool.length);
                if ((sourcepool[i].fitness * UnityEngine.Random.value) > (minfitness / 1.5f))
                {
                    genome1 = ((Genome)(sourcepool[i]));
                    go1 = 1;
                }
                i = UnityEngine.Random.Range(0, sourcepool.length);
                if ((sourcepool[i].fitness * UnityEngine.Random.value) > (minfitness / 1.5f))
                {
                    genome2 = ((Genome)(sourcepool[i]));
                    go2 = 1;
                }
            }

            float MUTRATIO = 0.75f;

            yield return null;
            // Work continues on a Copy() of the chosen genome, since mutate and crossover change
            // their arguments in place.
            genome1 = genome1.Copy();
            yield return null;
            yield return null;
            yield return null;
            yield return null;
            yield return null;

            // Three times in four, the offspring is a mutated copy of genome1. Otherwise both
            // parents are copied and crossed, which adds one or two genomes.
            if ((UnityEngine.Random.value < MUTRATIO))
            {
                yield return null;
                yield return null;
                targetpool.Add(mutate(genome1, TOPOENABLED));
                yield return null;
                yield return null;
            }

            else
            {
                yield return null;
                genome2 = genome2.Copy();
                yield return null;
                yield return null;
                yield return null;
                yield return null;
                yield return null;
                yield return null;
                UnityScript.Lang.Array cl = GenomeEvolver.crossover(genome1, genome2, TOPOENABLED);
                yield return null;
                targetpool.Add(cl[0]);
                if ((cl.length > 1))
                {
                    targetpool.Add(cl[1]);
                }
            }
        }
    }

    /// <summary>
    /// Returns a random vector with each component in [0, 1].
    /// </summary>
    public static Vector3 randV()
    {
        return new Vector3(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value);
    }

    /// <summary>
    /// Tests two sibling limbs for overlap. Attachment points are scaled by each parent's size, and
    /// the needed spacing is half the largest sum of the limbs' x and z widths. When the points are
    /// closer than that, both limbs' x and z widths are capped at half the spacing. If that cap
    /// would be below 0.15, it returns true instead, telling the caller to drop a limb. Example:
    /// widths 0.6 and 0.4 give a spacing of 0.5, and points 0.3 apart cap all widths at 0.25. Both
    /// limbs need a Parent.
    /// </summary>
    public static bool checkLimbsDistance(dynamic limb1, dynamic limb2)
    {
        Vector3 par1pos;
        Vector3 par2pos;
        float space;
        float distances;
        {
            par1pos = limb1.parentpos;
            par1pos.x *= limb1.Parent.scale.x;
            par1pos.y *= limb1.Parent.scale.y;
            par1pos.z *= limb1.Parent.scale.z;
    
            par2pos = limb2.parentpos;
            par2pos.x *= limb2.Parent.scale.x;
            par2pos.y *= limb2.Parent.scale.y;
            par2pos.z *= limb2.Parent.scale.z;
    
            space = Mathf.Max(limb1.scale.x + limb2.scale.x,
            limb1.scale.x + limb2.scale.z,
            limb1.scale.z + limb2.scale.x,
            limb1.scale.z + limb2.scale.z) / 2;
                if (((par2pos - par1pos).magnitude < space))
                {
                    distances = space / 2;
                    if ((distances < 0.15f))
                    {
                        return true;
                    }
    
                    ((GenomeLimb)(limb1)).scale.x = Mathf.Clamp(limb1.scale.x, 0, distances);
                    ((GenomeLimb)(limb1)).scale.z = Mathf.Clamp(limb1.scale.z, 0, distances);
                    ((GenomeLimb)(limb2)).scale.x = Mathf.Clamp(limb2.scale.x, 0, distances);
                    ((GenomeLimb)(limb2)).scale.z = Mathf.Clamp(limb2.scale.z, 0, distances);
                }

        }
        return false;
    }

    /// <summary>
    /// For each limb with two or more children, checks every pair of children with
    /// checkLimbsDistance. When one or both are symmetric, it also checks mirrored positions by
    /// negating parentpos.x for the test and restoring it afterwards. If any variant reports an
    /// overlap that cannot be fixed, the child with the higher index is removed. Each test may also
    /// shrink widths as a side effect. The result is false on every path.
    /// </summary>
    public static bool checkLimbsSiblings(dynamic genome)
    {
        dynamic limbs = getLimbsAll(genome);
        GenomeLimb limb = null;
        GenomeLimb slimb = null;
        GenomeLimb slim;
        for (int k = (limbs.length - 1); (k > -1); k += -1)
        {
            slim = ((GenomeLimb)(limbs[k]));
            if (slim.limbs.length > 1)
                for (int i = (slim.limbs.length-1); (i > -1); i += -1)
                {
                    limb = ((GenomeLimb)(slim.limbs[i]));
                    for (int j = (slim.limbs.length - 2); (j > -1); j += -1)
                    {
                        slimb = ((GenomeLimb)(slim.limbs[j]));
                        bool condition = false;
                        if ((limb != slimb))
                        {
                            if (checkLimbsDistance(limb, slimb))
                                { condition = true; }
                            if ((limb.symm)
                            && (!slimb.symm))
                            {
                                limb.parentpos.x *= -1;
                                if (checkLimbsDistance(limb, slimb))
                                { condition = true; }
                                limb.parentpos.x *= -1;
                            }

                            if ((slimb.symm)
                            && (!limb.symm))
                            {
                                slimb.parentpos.x *= -1;

                                if (checkLimbsDistance(limb, slimb))
                                { condition = true; }

                                slimb.parentpos.x *= -1;
                            }

                            if ((slimb.symm)
                            && (limb.symm))
                            {
                                slimb.parentpos.x *= -1;
                                limb.parentpos.x *= -1;

                                if (checkLimbsDistance(limb, slimb))
                                { condition = true; }

                                slimb.parentpos.x *= -1;
                                limb.parentpos.x *= -1;
                            }

                            if (condition)
                            {
                                    // Removing the higher index leaves the lower one valid. If
                                    // limb i itself was removed, j is set to -1 to end the inner
                                    // loop; once only one child remains, both loops end.
                                    slim.limbs.RemoveAt(Mathf.Max(i, j));
                                    condition = false;
                                    if (i > j)
                                        j = -1;
                                    if ((slim.limbs.length == 1))
                                    {
                                        i = -1;
                                        j = -1;
                                    }
                            }
                        }
                    }
                }
        }

        return false;
    }

    /// <summary>
    /// Makes symmetric limbs fit beside their mirror image, which sits at -x. When a limb's half
    /// width exceeds its distance from the parent's centre plane and it is not on a side face, its
    /// width is set to twice that distance, where the pair just meet. If that width would be 0.1 or
    /// less, symmetry is turned off instead. Example: parentpos.x 0.2 on a parent of width 0.5 puts
    /// the limb 0.1 from the centre, so a width of 0.4 (half 0.2) becomes 0.2. Index 0 is skipped.
    /// </summary>
    public static void checkLimbsScale(dynamic genome)
    {
        dynamic limbs = getLimbsAll(genome);
        GenomeLimb limb = null;
        int i = 0;
        for (i = 1; (i < limbs.length); i += 1)
        {
            limb = ((GenomeLimb)(limbs[i]));
            if (limb.symm)
            {
                if (((Mathf.Abs((limb.parentpos.x * limb.Parent.scale.x)) < (limb.scale.x / 2))
                            && (Mathf.Abs(limb.parentpos.x) < 0.5f)))
                {
                    if ((Mathf.Abs((limb.parentpos.x * limb.Parent.scale.x * 2)) > 0.1f))
                    {
                        limb.scale.x = Mathf.Abs(((limb.parentpos.x * limb.Parent.scale.x) * 2));
                    }

                    else
                    {
                        limb.symm = false;
                    }
                }

                if (((Mathf.Abs((limb.parentpos.x * limb.Parent.scale.x)) < (limb.scale.z / 2))
                            && (Mathf.Abs(limb.parentpos.x) < 0.5f)))
                {
                    if ((Mathf.Abs((limb.parentpos.x * limb.Parent.scale.x * 2)) > 0.1f))
                    {
                        limb.scale.z = Mathf.Abs(((limb.parentpos.x * limb.Parent.scale.x) * 2));
                    }

                    else
                    {
                        limb.symm = false;
                    }
                }
            }
        } // if symmetric limb, fit width into parent
    }

    // random skeleton
    public static Genome generateGenome(dynamic limbs_count, dynamic limb_parts, dynamic environment)
    {
        // Builds a new genome. The brain comes first, so limb links have neurons to connect to.
        // Next comes a type 0 body as the only top-level limb, optionally followed by a one-limb
        // chain, then limbs_count appendages, each with its own chain of parts. A limbs_count of 0
        // becomes a random value in [1, 3]; compared with an int counter, this gives 2 or 3
        // appendages, and 1 only for a draw of exactly 0.
        dynamic gemit;
        if ((limbs_count == 0))
        {
            limbs_count = ((UnityEngine.Random.value * 2f) + 1f);
        }

        GenomeLimb limb = null;
        GenomeLimb nl = null;
        GenomeLimb rl = null;
        int j;
        limb = new GenomeLimb();
        Genome g = null;
        g = new Genome();
        g.environment = ((int)(environment));
        GenomeEvolver.GetRandomBrain(g);
        rl = GenomeEvolver.RandomLimb(g, 0, 0);
        g.limbs.push(rl);
        // Range(0, 10) gives 0 to 9, so the chain branch runs four times in ten. It then adds 0 or
        // 1 limb, and about 40% of added chain limbs get a fresh attachment with the upper region
        // allowed.
        gemit = UnityEngine.Random.Range(0, 10);
        if ((gemit > 5))
        {
            int chain = UnityEngine.Random.Range(0, 2);
            float chan = UnityEngine.Random.value;
            for (int i = 0; (i < chain); i += 1)
            {
                nl = GenomeEvolver.RandomLimb(g, rl, 1);
                if ((chan > 0.6f))
                {
                    nl.parentpos = GenomeEvolver.RandomizeParentPos(true);
                }

                rl.limbs.push(nl);
                rl = nl;
            }
        }

        // The limb that carries the appendages, either the body or the end of the chain, is
        // enlarged by 15%.
        rl.scale = (rl.scale * 1.15f);
        for (j = ((int)(0)); j < limbs_count; j += 1)
        {
            nl = GenomeEvolver.RandomLimb(g, rl, 1);
            nl.parentpos = GenomeEvolver.RandomizeParentPos((rl.limbtype == 0));
            // A limb_parts of 0 gives each appendage 0 or 1 extra part. Otherwise each appendage
            // gets limb_parts - 1 parts, so limb_parts counts the appendage itself.
            if (limb_parts == 0)
            {
                gemit = UnityEngine.Random.Range(0, 2);
            }

            else
            {
                gemit = (limb_parts - 1);
            }

            rl.limbs.push(nl);
            for (int i = 0; i < gemit; i += 1)
            {
                limb = GenomeEvolver.RandomLimb(g, nl, 1);
                // Parts below a recursive, non-terminal limb, and symmetric parts, are moved to a
                // fresh attachment kept off the upper region.
                if ((((nl.recursion > 0)
                            && (limb.terminal == false))
                            || limb.symm))
                {
                    limb.parentpos = GenomeEvolver.RandomizeParentPos(false);
                }

                nl.limbs.push(limb);
                nl = limb;
            }

            Vector3 axis = GenomeEvolver.randV();
        }

        // The scale and sibling checks run last, so the new tree starts without the overlaps they
        // detect.
        GenomeEvolver.checkLimbsScale(g);
        GenomeEvolver.checkLimbsSiblings(g);
        return g;
    }
}
