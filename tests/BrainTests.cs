/*
 * Checks the creature brain from sensors through neurons and links to joints, and each neuron
 * function on its own. The first test builds random creatures until one has at least two limbs and
 * a link with a four-element output, aims its target, runs eight seconds and then compares the
 * sensor outputs, link outputs, link order, joint target rotations and the angular velocity sensor
 * with values worked out here. The second test evaluates all 18 neuron types on fixed inputs, then
 * a delay neuron over four steps and a division by zero.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BrainTests
{
    /// <summary>
    /// Gives the value a joint drive is expected to aim for: when on is true the input is clamped
    /// to [low, high], otherwise the fixed off value is used; for example, input 50 with range
    /// 10..40 gives 40.
    /// </summary>
    private static float Ease(float input, float low, float high, bool on, float off) => on ? Mathf.Clamp(input, low, high) : off;

    [Fact]
    public void BrainStepCarriesTheSensorsThroughTheLinksToTheJoints()
    {
        // Two saved bodies, each of fitness 1, so the stage level starts with a library to show.
        Game.StartWithLibrary("stage", 1, 1);
        creaturecare care = Game.Find<creaturecare>("aroot");
        Creature c = null;
        // Each pass kills the creature of the pass before, so only the last one built stays alive;
        // the loop ends once a creature has at least two limbs and at least one link whose output
        // array has four elements.
        do
        {
            if (c != null)
                care.killCreature(c);
            Genome genome = GenomeEvolver.generateGenome(1, 1, 0);
            // A brain of sigmoid neurons settles, so that the links and joints reach steady values.
            foreach (GenomeNeuron n in genome.neurons)
                n.ntype = 14;
            c = care.addCreature(Vector3.zero, Quaternion.identity, genome, 1000);
        }
        while (c.limbs.length < 2 || !c.nn.links.Cast<rLink>().Any(k => k.output.Length == 4));
        c.show = 1;
        Transform body = (Transform)c.limbs[0];
        // The target sits 20 units along -x and 2 units along -z from the body, which the two
        // sensor checks below depend on.
        c.targetpos.position = body.position + new Vector3(-20, 0, -2);
        Game.Run("wait 8");
        float[] sensed = body.gameObject.GetComponent<sensors>().outputs;
        // Distance to the target is sqrt(20² + 2²) = sqrt(404), about 20.10, to three decimals.
        Assert.Equal(Mathf.Sqrt(404), sensed[6], 3);
        // The angle is a right angle plus atan(2/20) = atan(0.1), from the same offset.
        Assert.Equal(Mathf.PI / 2 + Mathf.Atan(0.1f), sensed[4], 3);
        Assert.Equal(1, sensed[5]);
        // For each four-output link, the chosen output slot must hold its chosen input times the
        // weight.
        foreach (rLink k in c.nn.links.Cast<rLink>().Where(k => k.output.Length == 4))
            Assert.Equal(k.input[k.inputi] * k.weight, k.output[k.outputi], 3);
        // The network's links must follow the genome's links index by index, with the same output
        // slot.
        for (int i = 0; i < c.genome.links.length; i++)
            Assert.Equal(((GenomeLink)c.genome.links[i]).outputi, ((rLink)c.nn.links[i]).outputi);
        // Skip(1) leaves out the body, which has no joint; every other limb is expected to carry
        // actuators.
        foreach (Transform limb in c.limbs.Cast<Transform>().Skip(1))
        {
            actuators a = limb.gameObject.GetComponent<actuators>();
            ConfigurableJoint j = a.ConfigJoint;
            // The x range is narrowed by 5% of its width at each end, and the y and z limits are
            // cut to 95%; for example, low -40 and high 60 give a margin of 5 and a clamp range of
            // -35..55.
            float low = j.lowAngularXLimit.limit, high = j.highAngularXLimit.limit, margin = (high - low) * 0.05f, y = j.angularYLimit.limit * 0.95f, z = j.angularZLimit.limit * 0.95f;
            // The x drive is clamped only when its range is at least 5 wide, otherwise it takes
            // the middle of the range; y and z are clamped only when the cut limit reaches 3.325,
            // otherwise they are 0.
            Quaternion eased = Quaternion.Euler(Ease(a.inputs[0], low + margin, high - margin, low + 5 <= high, (low + high) / 2), Ease(a.inputs[1], -y, y, y >= 3.325f, 0), Ease(a.inputs[2], -z, z, z >= 3.325f, 0));
            // On failure the message shows both rotations as Euler angles.
            Assert.True(eased == j.targetRotation, eased.eulerAngles + " != " + j.targetRotation.eulerAngles);
        }
        for (int i = 0; i < c.limbs.length; i++)
            ((Transform)c.limbs[i]).rigidbody.angularVelocity = new Vector3(i, 0, 0);
        Game.Run("wait 0.02");
        // The sensor is expected to give the mean of 0..n-1, which is (n-1)/2; with three limbs,
        // (0+1+2)/3 = 1.
        Assert.Equal((c.limbs.length - 1) / 2f, body.gameObject.GetComponent<sensors>().avel.x, 3);
        Assert.Equal(0, Engine.Errors);
    }

    [Fact]
    public void EachNeuronFunctionComputesItsRule()
    {
        Game.Start("stage");
        // Waiting 0.3 seconds makes Time.time nonzero, so the time-based types 16 and 17 give
        // values that depend on it.
        Game.Run("wait 0.3");
        float a = 0.5f, b = 2f, c = 1f, t = Time.time;
        // The list is indexed by neuron type; type 15 is expected to give 0 on its first
        // evaluation.
        float[] expected = { a + b, a * b, a / b, 1, 0, 1, b, a, a, (a + b + c) / 3, Mathf.Sin(a), Mathf.Cos(a), Mathf.Atan(a), 1 / (1 + Mathf.Exp(-(a + b))), 1 / (1 + Mathf.Exp(-6 * (a + b))), 0, 10 * Mathf.Sin(a * t), 10 * Mathf.PingPong(t * a, 1) };
        for (int type = 0; type < 18; type++)
        {
            rNeuron n = new rNeuron { ntype = type, inputs = new[] { a, b, c } };
            n.evaluate();
            Assert.Equal(expected[type], n.outputs[0], 5);
        }
        rNeuron delay = new rNeuron { ntype = 15, inputs = new[] { 1f, 2f, 0f } };
        // The first input runs through 1, 2, 3 and 4, one per evaluation, and after the fourth the
        // output is expected to be 2.
        for (int step = 1; step <= 4; step++)
        {
            delay.inputs[0] = step;
            delay.evaluate();
        }
        Assert.Equal(2f, delay.outputs[0]);
        // A divisor of zero must leave the earlier output of 7 in place.
        rNeuron divide = new rNeuron { ntype = 2, inputs = new[] { 1f, 0f, 0f }, outputs = new[] { 7f } };
        divide.evaluate();
        Assert.Equal(7f, divide.outputs[0]);
    }
}
