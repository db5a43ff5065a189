/*
 * Builds physical creatures from genomes and tracks the ones alive. addCreature turns genome
 * neurons into runtime neurons and genome links into runtime links. It then calls addLimb
 * recursively from the first genome limb to instantiate, place and joint each body part, adding
 * limb-local links into the same list. Finally it places a target, drops the body onto the ground
 * plane and hands the creature to its fitness component. The static myTransform is a shared
 * scratch transform that addCreature must set before addLimb moves it around. killCreature,
 * killOne and killAll tear creatures down.
 */
using UnityEngine;
using Boo;
using System;
using UnityScript.Lang;
using Boo.Lang;
using Boo.Lang.Runtime;

[System.Serializable]
public class creaturecare : MonoBehaviour {
    public Transform skin1a ;
    public Transform skin1b ;
    public Transform skin2a ;
    public Transform skin2b ;
    public Transform skin3a ;
    public Transform skin3b ;
    /// <summary>
    /// Replaced in addCreature by a jagged array of three skins, each holding two limb prefabs
    /// indexed by limbtype; activeSkin picks the skin.
    /// </summary>
    public  object[] skins = new object[0];
    public  int activeSkin = 1;
    public static Transform myTransform;
    public Transform targetobject ;
    public UnityScript.Lang.Array livingAr = new UnityScript.Lang.Array() ;
    public Creature activeCreature ;
    
    /// <summary>
    /// Distance in world units, along +z from the head, at which addTarget spawns each new
    /// creature's target.
    /// </summary>
    public static  int targetdistance = 20;
    
    /// <summary>
    /// Reads every value through late-bound property lookups. Fitness comes from the creature
    /// unless the genome has completed at least one test, in which case the genome's stored fitness
    /// is shown.
    /// </summary>
    public virtual string getInfoText ( object c ) {
        string infoS = null;
        object fit = UnityRuntimeServices.GetProperty(c, "fitness");
        object genome = UnityRuntimeServices.GetProperty(c, "genome");
        object nn = UnityRuntimeServices.GetProperty(c, "nn");
        if(RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThan", UnityRuntimeServices.GetProperty(genome, "tests"), 0)))
            fit = UnityRuntimeServices.GetProperty(genome, "fitness");
        infoS = "Active creature: \n "
            + UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(nn, "neurons"), "length").ToString() + " neurons  \n "
            + UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(genome, "links"), "length").ToString() + " brain links \n "
            + UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(nn, "links"), "length").ToString() + " links  \n "
            + UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(c, "limbs"), "length").ToString() + " body parts  \n fitness \n"
            + fit.ToString() + " \n\n "
            + UnityRuntimeServices.GetProperty(genome, "mutations").ToString() + " mutations \n "
            + UnityRuntimeServices.GetProperty(genome, "crossovers").ToString() + " crossovers \n "
            + UnityRuntimeServices.GetProperty(genome, "tests").ToString() + " tests finished ";
        return infoS;
    }
    
    /// <summary>
    /// Instantiates one limb segment and then its child chains, returning the new segment so
    /// callers can chain recursive segments. recu selects the segment within a recursion chain.
    /// symm flips the mirroring inherited through parentsymm. connect decides whether
    /// neuron-to-neuron links of this limb are kept. All runtime links are appended to links.
    /// </summary>
    public virtual Transform addLimb ( Transform par , GenomeLimb limb , int recu , bool symm , bool parentsymm , bool connect , Creature creature , UnityScript.Lang.Array links ) {
        sensors sens = null;
        Vector3 f;
        f = default(Vector3);
        Vector3 trans;
        trans = default(Vector3);
        Transform piece = null;
        int m = 1;
        int i;
        i = default(int);
        Rigidbody rbod = null;
        ConfigurableJoint cjoi = null;
        bool b;
        b = default(bool);
        GenomeLink link = null;
        rLink rlin = null;
        Transform par2 = null;
        actuators act2 = null;
        Vector3 scale;
        scale = default(Vector3);
        int j;
        j = default(int);
        Vector3 jt;
        airdrag aird;
        bool tempb;
        if(par==null) {
            // The root limb is placed at myTransform as addCreature set it, with the genome scale
            // unmodified.
            par2 = (Transform)Instantiate(((Transform[])skins[activeSkin])[limb.limbtype], myTransform.position, myTransform.rotation);
            par2.localScale = limb.scale;
        }
        else {
            if(symm)
                parentsymm = !parentsymm;
            // m is -1 on the mirrored side; it mirrors the attach point's x, the yaw, the X joint
            // limits and two actuator weights.
            if(parentsymm)
                m = (-1);
            // The first segment attaches at parentpos and later recursive segments attach at
            // recupos.
            if(recu==0)
                f = new Vector3(limb.parentpos.x, limb.parentpos.y, limb.parentpos.z);
            else
                f = new Vector3(limb.recupos.x, limb.recupos.y, limb.recupos.z);
            if(parentsymm)
                f.x = -f.x;
            scale = limb.scale;
            // Each recursion step shrinks or grows by recuscale; scale (1,2,1) with recuscale 0.5
            // at recu 2 becomes (0.25,0.5,0.25).
            for(j = 0; j < recu; j++) {
                scale.x *= limb.recuscale;
                scale.y *= limb.recuscale;
                scale.z *= limb.recuscale;
            }
            myTransform.position = par.position;
            myTransform.rotation = par.rotation;
            // The attach point is in units of the parent's size, so it scales with the parent.
            trans = new Vector3(f.x * par.localScale.x, f.y * par.localScale.y, f.z * par.localScale.z);
            myTransform.Translate(trans);
            myTransform.rotation = Quaternion.LookRotation(myTransform.position - par.position, new Vector3(1.0f, 0.0f, 0.0f));
            myTransform.Rotate((-90.0f), 0.0f, 0.0f);
            // With m = 1 the yaw is limb.rot; with m = -1 it is -180 - rot, the mirror image.
            myTransform.Rotate(0.0f, m * 90 - 90 + m * limb.rot, 0.0f);
            jt = new Vector3(0.0f, (-scale.y) * 0.6f, 0.0f);
            myTransform.Translate(jt);
            // The sphere check sits 0.6 of the length from the attach point and uses radius
            // min(max(x,z), y)/2. Any hit flags the creature as intersecting, and addCreature then
            // discards it.
            if(Physics.CheckSphere(myTransform.position, Mathf.Min(Mathf.Max(scale.x, scale.z), scale.y) / 2.0f))
                creature.intersects = 1;
            // The net offset is 0.5 of the length, so the segment's centre sits half its length
            // from the attach point.
            jt = new Vector3(0.0f, scale.y * 0.1f, 0.0f);
            myTransform.Translate(jt);
            par2 = (Transform)Instantiate(((Transform[])skins[activeSkin])[limb.limbtype], myTransform.position, myTransform.rotation);
            par2.localScale = scale;
            rbod = par.rigidbody;
            cjoi = (ConfigurableJoint)par2.GetComponent(typeof(ConfigurableJoint));
            // SoftJointLimit is a struct, so each limit is copied, edited and assigned back.
            SoftJointLimit v3 = cjoi.lowAngularXLimit;
            v3.limit = limb.jointmin;
            cjoi.lowAngularXLimit = v3;
            SoftJointLimit v4 = cjoi.highAngularXLimit;
            v4.limit = limb.jointmax;
            cjoi.highAngularXLimit = v4;
            // On the mirrored side the X range is swapped and negated: min -30, max 60 becomes low
            // -60, high 30.
            if(m < 0) {
                SoftJointLimit v5 = cjoi.lowAngularXLimit;
                v5.limit = -limb.jointmax;
                cjoi.lowAngularXLimit = v5;
                SoftJointLimit v6 = cjoi.highAngularXLimit;
                v6.limit = -limb.jointmin;
                cjoi.highAngularXLimit = v6;
            }
            SoftJointLimit v7 = cjoi.angularYLimit;
            v7.limit = limb.jointy;
            cjoi.angularYLimit = v7;
            SoftJointLimit v8 = cjoi.angularZLimit;
            v8.limit = limb.jointz;
            cjoi.angularZLimit = v8;
            cjoi.connectedBody = rbod;
        }
        par2.rigidbody.Sleep();
        if(limb.inputscount > 0) {
            for(j = 0; j < limb.inputscount; j++) {
                act2 = (actuators)par2.GetComponent(typeof(actuators));
                act2.inputs[j] = limb.inputs[j];
            }
        }
        tempb = limb.ssym;
        Transform par2a = par2.Find("sens1");
        // Only a sensor child that is not suppressed by ssym gets wired. For non-zero limb types
        // the sensor lives on the sens2 child, and its actuator gets a fixed 150 torque. sens1's
        // renderer is hidden.
        if(par2a!=null && tempb==false) {
            if(limb.limbtype!=0) {
                if(par2a.renderer!=null)
                    par2a.renderer.enabled = false;
                Transform par2b = par2.Find("sens2");
                sens = (sensors)par2b.GetComponent(typeof(sensors));
                sens.tparent = par;
                act2 = (actuators)par2b.GetComponent(typeof(actuators));
                act2.maxtorque = 150;
                sens.sensortype = limb.limbtype;
            }
            else {
                sens = (sensors)par2.GetComponent(typeof(sensors));
                sens.sensortype = limb.limbtype;
            }
            sens.Subject = creature;
        }
        act2 = (actuators)par2.GetComponent(typeof(actuators));
        if(limb.force>0)
            act2.maxtorque = limb.force;
        // scolor and iscolor act as flags; only the value 1 turns them on.
        if(limb.scolor==1)
            act2.selected = true;
        else
            act2.selected = false;
        if(limb.iscolor==1) {
            if(par2.renderer!=null)
                par2.renderer.enabled = false;
            Transform tchild = null;
            int h;
            for(h = 0; h < par2.childCount; h++) {
                tchild = par2.GetChild(h);
                if(tchild.renderer!=null)
                    tchild.renderer.enabled = false;
            }
        }
        if(limb.isemission==1) {
            if(par2.renderer!=null)
                par2.renderer.enabled = false;
            Transform tchild = null;
            int h;
            for(h = 0; h < par2.childCount; h++) {
                tchild = par2.GetChild(h);
                // Children named Emission stay visible.
                if(tchild.renderer!=null && tchild.gameObject.name!="Emission")
                    tchild.renderer.enabled = false;
            }
        }
        for(j = 0; j < limb.links.length; j++) {
            b = true;
            link = (GenomeLink)limb.links[j];
            rlin = new rLink();
            rlin.inputi = link.inputi;
            rlin.outputi = link.outputi;
            rlin.weight = link.weight;
            // Domain 0 reads a brain neuron's outputs and domain 1 reads this limb's sensor
            // outputs.
            switch(link.inputdomain) {
                case 0: {
                        rlin.input = (float[])((rNeuron)creature.nn.neurons[link.inputn]).outputs;
                        break;
                    }
                case 1: {
                        rlin.input = sens.outputs;
                        break;
                    }
            }
            switch(link.outputdomain) {
                case 0: {
                        rlin.output = (float[])((rNeuron)creature.nn.neurons[link.outputn]).inputs;
                        // Neuron-to-neuron links are kept only on the last segment of a connected
                        // chain, so a recursive or mirrored limb adds them once.
                        if(connect==false || recu!=limb.recursion)
                            b = false;
                        break;
                    }
                case 1: {
                        rlin.output = act2.inputs;
                        // Actuator channels 0 and 1 have their weight sign flipped on mirrored
                        // limbs so both sides move as mirror images.
                        if(rlin.outputi==0 || rlin.outputi==1)
                            rlin.weight = m * rlin.weight;
                        break;
                    }
            }
            if(b)
                links.Add(rlin);
        }
        aird = null;
        aird = (airdrag)par2.gameObject.GetComponent(typeof(airdrag));
        if(creature.genome.environment==0) {
            aird.enabled = true;
            aird.multiplier = 0.2f;
            // Mass follows volume with a floor; drag is 0.05 times xy+yz+xz, plus 0.5. A unit cube
            // gets mass 1 and drag 0.65.
            par2.rigidbody.mass = Mathf.Max(((float)(par2.localScale.x * par2.localScale.y * par2.localScale.z)), 0.15f);
            par2.rigidbody.useGravity = true;
            par2.rigidbody.drag = 0.05f * (par2.localScale.x * par2.localScale.y + par2.localScale.y * par2.localScale.z + par2.localScale.x * par2.localScale.z) + 0.5f;
            par2.rigidbody.angularDrag = 0.05f * (par2.localScale.x * par2.localScale.y + par2.localScale.y * par2.localScale.z + par2.localScale.x * par2.localScale.z) + 0.5f;
        }
        // Environment 1 has no gravity, a lower mass floor, no base drag and a tenfold air drag
        // multiplier.
        if(creature.genome.environment==1) {
            aird.enabled = true;
            aird.multiplier = 2.0f;
            par2.rigidbody.mass = Mathf.Max(((float)(par2.localScale.x * par2.localScale.y * par2.localScale.z)), 0.05f);
            par2.rigidbody.useGravity = false;
            par2.rigidbody.drag = 0.05f * (par2.localScale.x * par2.localScale.y + par2.localScale.y * par2.localScale.z + par2.localScale.x * par2.localScale.z);
            par2.rigidbody.angularDrag = 0.05f * (par2.localScale.x * par2.localScale.y + par2.localScale.y * par2.localScale.z + par2.localScale.x * par2.localScale.z);
        }
        creature.limbs.Add(par2);
        GenomeLimb childLimb = null;
        for(j = 0; j < limb.limbs.length; j++) {
            childLimb = (GenomeLimb)limb.limbs[j];
            // Children marked terminal attach only to the last segment of this limb's chain;
            // others attach to every segment.
            if(recu == limb.recursion || childLimb.terminal == false) {
                piece = par2;
                connect = false;
                // Of a symmetric pair, the first chain is connected unless fromsym is set and the
                // mirrored chain only when it is, so exactly one side carries brain links.
                if(!childLimb.symm || childLimb.fromsym == false)
                    connect = true;
                for(i = 0; i <= childLimb.recursion; i++)
                    piece = addLimb(piece, childLimb, i, false, parentsymm, connect, creature, links);
                if(childLimb.symm) {
                    connect = false;
                    if(childLimb.fromsym == true)
                        connect = true;
                    piece = par2;
                    for(i = 0; i <= childLimb.recursion; i++) {
                        tempb = true;
                        if(i == 0)
                            tempb = true;
                        // Passing symm true makes the child flip parentsymm, mirroring the whole
                        // subtree.
                        piece = addLimb(piece, childLimb, i, tempb, parentsymm, connect, creature, links);
                    }
                }
            }
        }
        return par2;
    }
    
    /// <summary>
    /// Shifts every limb by the same amount so the lowest collider bottom sits at environment × 5:
    /// height 0 in environment 0 and 5 in environment 1.
    /// </summary>
    public virtual void putOnGround ( object creature ) {
        float a = 100000f;
        Creature cre = (Creature)creature;
        float cyc = cre.genome.environment * 5;
        foreach(Transform limb in cre.limbs)
            a = Mathf.Min(a, limb.rigidbody.collider.bounds.min.y);
        foreach(Transform l in cre.limbs)
            l.Translate(new Vector3(0, -a + cyc, 0), Space.World);
    }
    
    /// <summary>
    /// Spawns the target rad units along world +z from the head at height 0. It points every limb's
    /// sensors at the target, and the target tracks the head.
    /// </summary>
    public virtual void addTarget ( object creature , object rad ) {
        Creature cre = (Creature)creature;
        Transform headlimb = (Transform)cre.limbs[0];
        Vector3 pos = new Vector3(0, 0, 1);
        Transform ntarget = null;
        targettrack targ = null;
        pos = pos * Convert.ToSingle(rad);
        pos.x = pos.x + headlimb.position.x;
        pos.z = pos.z + headlimb.position.z;
        ntarget = (Transform)Instantiate(targetobject, pos, Quaternion.identity);
        targ = (targettrack)ntarget.GetComponent(typeof(targettrack));
        foreach(Transform l in cre.limbs) {
            sensors sens = (sensors)l.GetComponent(typeof(sensors));
            sens.ttarget = ntarget;
        }
        targ.ttarget = headlimb;
        cre.targetpos = ntarget;
    }
    
    public virtual Creature addCreature ( Vector3 nposition , Quaternion rot , Genome genome , object evaltime ) {
        // The shared scratch transform starts at this object and is moved to nposition before
        // limbs are built.
        myTransform = transform;
        skins = new Transform[][] {
            new Transform[] {
                    skin1a,
                    skin1b},
            new Transform[] {
                    skin2a,
                    skin2b},
            new Transform[] {
                    skin3a,
                    skin3b}};
        Creature cre = new Creature();
        myTransform.position = nposition;
        myTransform.rotation = rot;
        UnityScript.Lang.Array rNAr = new UnityScript.Lang.Array();
        UnityScript.Lang.Array rLAr = new UnityScript.Lang.Array();
        rNeuron rN = null;
        rLink rL = null;
        sensors sens = null;
        selffitness sfit = null;
        cre.genome = genome;
        foreach(object n in genome.neurons)
        {
            rN = new rNeuron();
            rN.transcribe((GenomeNeuron)n);
            rNAr.Add(rN);
        }
        // Neuron indices in genome links address this array, so it must be filled before any link
        // is resolved.
        cre.nn.neurons = (object[])(object)rNAr.ToBuiltin(typeof(rNeuron));
        cre.nn.NeuronCount = cre.nn.neurons.Length;
        foreach(GenomeLink o in genome.links)
        {
            rL = new rLink();
            rL.input = (float[])((rNeuron)cre.nn.neurons[o.inputn]).outputs;
            rL.output = (float[])((rNeuron)cre.nn.neurons[o.outputn]).inputs;
            rL.inputi = o.inputi;
            rL.outputi = o.outputi;
            rL.weight = o.weight;
            rLAr.Add(rL);
        }
        // Passing the same rLAr lets addLimb append body links after the brain links, before the
        // list is frozen into nn.links.
        Transform brain = addLimb(null, (GenomeLimb)genome.limbs[0], 0, false, false, true, cre, rLAr);
        cre.nn.links = (object[])(object)rLAr.ToBuiltin(typeof(rLink));
        cre.nn.LinkCount = cre.nn.links.Length;
        cre.brain = brain;
        cre.evaltime = RuntimeServices.UnboxSingle(evaltime);
        addTarget(cre, targetdistance);
        sens = (sensors)((Transform)cre.limbs[0]).GetComponent(typeof(sensors));
        foreach(Transform p in cre.limbs)
        {
            ((sensors)p.GetComponent(typeof(sensors))).head = sens;
        }
        Creature r;
        // An intersecting creature is destroyed straight away but still returned, now with an
        // empty limb list.
        if(cre.intersects!=0) {
            killCreature(cre);
            r = cre;
        }
        else {
            putOnGround(cre);
            sfit = (selffitness)brain.GetComponent(typeof(selffitness));
            sfit.Subject = cre;
            r = cre;
        }
        return r;
    }
    
    /// <summary>
    /// Removes only the first matching entry from livingAr, then destroys the target and every limb
    /// object. Limbs are reset to an empty list.
    /// </summary>
    public virtual void killCreature ( Creature c ) {
        int i;
        for(i = 0; i < livingAr.length; i++) {
            if(RuntimeServices.EqualityOperator(livingAr[i], c)) {
                livingAr.RemoveAt(i);
                break;
            }
        }
        DestroyImmediate(c.targetpos.gameObject);
        foreach(Transform l in c.limbs)
            DestroyImmediate(l.gameObject);
        c.limbs = new UnityScript.Lang.Array();
    }
    
    public virtual void killOne () {
        GameObject c = null;
        // Locates an instantiated body by its clone name and reaches the creature through that
        // body's selffitness Subject.
        c = GameObject.Find("body(Clone)");
        if(c!=null) {
            selffitness sFit = (selffitness)c.GetComponent("selffitness");
            Creature d = (Creature)sFit.Subject;
            killCreature(d);
        }
    }
    
    public virtual void killAll () {
        GameObject c = GameObject.Find("body(Clone)");
        int i;
        // Counting i from 100 down to 2 caps the loop at 99 kills, even if bodies remain.
        for(i = 100; c != null && i > 1; --i) {
            killOne();
            c = GameObject.Find("body(Clone)");
        }
    }
}
