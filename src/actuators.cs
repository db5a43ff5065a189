/*
 * Start scales a joint drive's strength from the body's mass and size and decides which rotation
 * axes may move. Each physics step, FixedUpdate eases the enabled axes toward the clamped inputs
 * and writes the result as the joint's target rotation.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class actuators : MonoBehaviour
{
    public static float[] oldinputs = new float[4] { 5f, 5f, 5f, 5f };
    public float[] inputs;
    private int numofinputs;
    private float maxmotorvelocity;
    private float maxmotorvelocitychange;
    private float maxmotorforce;
    private float limitmin;
    private float limitmax;
    private float smoothness;
    private int en;
    private float velx;
    private float vely;
    private float velz;
    private float tvelx;
    private float tvely;
    private float tvelz;
    private float dirx;
    private float diry;
    private float dirz;
    private float lastdirx;
    private float lastdiry;
    private float lastdirz;
    private float lim;
    public ConfigurableJoint ConfigJoint;
    private bool dox;
    private bool doy;
    private bool doz;
    private float lowl;
    private float highl;
    private float ly;
    private float lz;
    public Quaternion rotQuat;
    public float maxtorque;
    public bool selected;

    public actuators()
    {
        inputs = new float[4]
        {
            10f,
            0.0f,
            5f,
            5f
        };
        numofinputs = 3;
        maxmotorvelocity = 5f;
        maxmotorvelocitychange = 0.5f;
        smoothness = 10f;
        dox = true;
        doy = true;
        doz = true;
        rotQuat = new Quaternion();
    }

    public virtual void Start()
    {
        // The smallest scale is floored at 0.35 so the divisor never nears zero. For example, mass
        // 2 with smallest scale 0.25 gives 2 / √0.35 ≈ 3.38.
        maxmotorforce = 1f * rigidbody.mass / Mathf.Sqrt(Mathf.Max(Mathf.Min(transform.localScale.x, transform.localScale.y, transform.localScale.z), 0.35f));
        ConfigJoint = (ConfigurableJoint)GetComponent(typeof(ConfigurableJoint));
        if (!transform.rigidbody.useGravity)
            maxmotorforce *= 1.5f;
        // JointDrive is a struct, so each change is made on a copy and assigned back to the joint.
        // Spring and maximum force both become 200 times the motor force.
        JointDrive drive = ConfigJoint.slerpDrive;
        drive.positionSpring = maxmotorforce * 200f;
        ConfigJoint.slerpDrive = drive;
        drive = ConfigJoint.slerpDrive;
        drive.maximumForce = maxmotorforce * 200f;
        ConfigJoint.slerpDrive = drive;
        // An X range under 5 degrees turns X off and pins it at the midpoint. For example, limits
        // -2 and 2 give -2 + 5 > 2, so velx is 0.
        if (ConfigJoint.lowAngularXLimit.limit + 5f > ConfigJoint.highAngularXLimit.limit)
        {
            dox = false;
            velx = (ConfigJoint.lowAngularXLimit.limit + ConfigJoint.highAngularXLimit.limit) / 2f;
        }
        doy = ConfigJoint.angularYLimit.limit >= 3.5f;
        doz = ConfigJoint.angularZLimit.limit >= 3.5f;
        // Moves both X bounds 5% of the range inward. For example, -40..60 gives -35..55.
        lowl = ConfigJoint.lowAngularXLimit.limit + (ConfigJoint.highAngularXLimit.limit - ConfigJoint.lowAngularXLimit.limit) * 0.05f;
        highl = ConfigJoint.highAngularXLimit.limit - (ConfigJoint.highAngularXLimit.limit - ConfigJoint.lowAngularXLimit.limit) * 0.05f;
    }

    public virtual void FixedUpdate()
    {
        // An axis updates only when en is nonzero and the axis is enabled; otherwise it keeps its
        // last value.
        if (en != 0 && dox)
        {
            tvelx = Mathf.Clamp(inputs[0], lowl, highl);
            // Each step moves 1/smoothness of the way toward the target. With smoothness 10 and
            // starting from 0 toward 10, velx goes 1, 1.9, 2.71, and so on.
            velx = velx * ((smoothness - 1f) / smoothness) + tvelx / smoothness;
        }
        if (en != 0 && doy)
        {
            // Y and Z limits are symmetric, so inputs are kept within ±95% of each limit.
            tvely = Mathf.Clamp(inputs[1], -ConfigJoint.angularYLimit.limit * 0.95f, ConfigJoint.angularYLimit.limit * 0.95f);
            vely = vely * ((smoothness - 1f) / smoothness) + tvely / smoothness;
        }
        if (en != 0 && doz)
        {
            tvelz = Mathf.Clamp(inputs[2], -ConfigJoint.angularZLimit.limit * 0.95f, ConfigJoint.angularZLimit.limit * 0.95f);
            velz = velz * ((smoothness - 1f) / smoothness) + tvelz / smoothness;
        }
        // Set every step, so a disabled X still holds its midpoint.
        ConfigJoint.targetRotation = Quaternion.Euler(velx, vely, velz);
    }
}
