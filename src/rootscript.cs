/*
 * Runs the evolutionary loop for the creature simulation: Awake reads the menu settings, lays out
 * a 14 by 14 grid of spawn points and schedules the periodic callbacks. Genomes waiting to be
 * tested sit in fresh, and keepPopulation turns them one at a time into living creatures through
 * addPool. Either caregenerations (batch generations with a pause flag) or carecontinuous (steady
 * breeding) refills fresh from genopool, chosen or saved genomes, or new random genomes.
 * fitnesslimits supplies the fitness range that both use for selection and trimming. spectActive
 * and presentChampion keep the camera, light and info panel on one creature.
 */
using UnityEngine;
using System.Collections;
using UnityScript.Lang;
[System.Serializable]
public class rootscript : MonoBehaviour {
    /// <summary>
    /// Grid of tx by ty spawn slots spaced tsize apart; with 14, 14 and 28 that is 196 slots whose
    /// x and z run from -196 to 168.
    /// </summary>
    private int tx= 14;
    private int ty= 14;
    private int tsize= 28 ;
    public float maxpopulation= 60;
    public int maxpopulationtotal= 60;
    private int genopoolsize= 150;
    private int generationsize= 150;
    private int championpoolsize= 10;
    public bool TOPOENABLED;
    public static bool genapproach = true;
    public int STARTLIMBS;
    public int STARTLIMBPARTS;
    /// <summary>
    /// Set to 1 while caregenerations fills fresh for the next generation and 0 while it is being
    /// tested; keepPopulation spawns nothing while it is non-zero.
    /// </summary>
    public int generationpause = 0;
    /// <summary>
    /// Fitness range of genopool, refreshed from fitnesslimits and used as the breeding threshold.
    /// </summary>
    public float minfitness= -1.0001f;
    public float maxfitness= 1f;
    public int generations= 0;
    public Transform invtargetobject;
    public int fitnesstype;
    public int environment;
    public bool cont = false;
    public Quaternion initrot= Quaternion.identity;
    public Array fresh= new Array();
    public Array genopool= new Array();
    public Array championpool= new Array();
    public Array trainingslots= new Array();
    /// <summary>
    /// Next trainingslots index to spawn at; it wraps to 0 past the last slot.
    /// </summary>
    public int tslot= 0;
    public static int evaltime= 60;
    public MainGui guiPanel;
    private camerafollow cf;
    public FrameRateMonitor fpsCounter;
    public creaturecare creatureCare;
    private GameObject mycam;
    public main_menu sett;
    public lightfollow spotLight;
    public Creature champion;
    public bool spectChampion= false;
    public  virtual void Awake()
    {
        Time.maximumDeltaTime= 0.66f;
        spotLight= ((lightfollow)(GameObject.Find("cspot").GetComponent(typeof(lightfollow))));
        GameObject a = GameObject.Find("settings");
        sett = ((main_menu)(a.GetComponent(typeof(main_menu))));
        mycam= GameObject.Find("aMain Camera");
        cf= ((camerafollow)(mycam.GetComponent(typeof(camerafollow))));
        guiPanel= ((MainGui)(transform.GetComponent(typeof(MainGui))));
        fpsCounter= ((FrameRateMonitor)(transform.GetComponent(typeof(FrameRateMonitor))));
        creatureCare= ((creaturecare)(transform.GetComponent(typeof(creaturecare))));
        // Menu values are copied in before the InvokeRepeating calls below, because evaltime and
        // genapproach decide which callbacks run and at what interval.
        genapproach = main_menu.enableGenerations == 1;
        genopoolsize = main_menu.genopoolsize;
        generationsize = main_menu.genopoolsize;
        evaltime = main_menu.evaltime;
        maxpopulationtotal= main_menu.maxpopulationtotal;
        maxpopulation= main_menu.maxpopulationtotal;
        if (main_menu.defineLegs)
        {
            STARTLIMBS= main_menu.legs;
            STARTLIMBPARTS= main_menu.legParts;
        }
        TOPOENABLED = main_menu.enableTopo;
        fitnesstype = main_menu.fitnessType;
        environment = main_menu.environment;
        // With environment 1, fitness type 1 is replaced by type 4, which also skips the target
        // object assignment below because that only happens for types under 4.
        if ((environment == 1 && fitnesstype == 1))
            fitnesstype = 4;
        if (environment == 1)
            RenderSettings.fog = true;
        else
            RenderSettings.fog = false;
        cont = main_menu.cont;
        creatureCare.activeSkin= main_menu.activeSkin;
        if (fitnesstype < 4)
            creatureCare.targetobject= invtargetobject;
        InvokeRepeating("spectActive", 3, 0.4f);
        InvokeRepeating("keepPopulation", 2, 0.25f);
        // Repeats every evaltime + 5.5 seconds, so with evaltime 60 a new champion appears every
        // 65.5 seconds, starting at 15 seconds.
        InvokeRepeating("presentChampion", 15, (evaltime + 5.5f));
        // Only one of the two breeding loops is ever scheduled, each every quarter second.
        if (genapproach)
            InvokeRepeating("caregenerations", 0.125f, 0.25f);
        else
            InvokeRepeating("carecontinuous", 0.125f, 0.25f);
        for (int d = 0; d<tx; d++)
        {
            for (int f = 0; f<ty; f++)
            {
                // Centres the grid on the origin: with d = 0, x is (0 - 7) * 28 = -196; with d =
                // 13, it is 168.
                var g = new Vector3(((d - (tx / 2)) * tsize), 20, ((f - (ty / 2)) * tsize));
                trainingslots.Add(g);
            }
        }
    }
    
    public  virtual IEnumerator addPool()
    {
        yield return null;
        Array nc = new Array();
        Genome genom = null;
        Vector3 nposition;
        nposition = new Vector3();
        // Takes at most one genome per call; the slot position gets up to 10 units of random
        // offset on x and z.
        if (fresh.length > 0)
        {
            genom = (Genome)fresh.Shift();
            nposition = ((Vector3)(trainingslots[tslot]));
            nposition.x += ((Random.value - 0.5f) * 20);
            nposition.z += ((Random.value - 0.5f) * 20);
            tslot += 1;
            var c = creatureCare.addCreature(nposition, initrot, genom, evaltime);
            // A creature built with no limbs is dropped and its slot index is given back, so the
            // next genome reuses that slot.
            if (c.limbs.length == 0)
            {
                tslot -= 1;
            }
            else
            {
                creatureCare.livingAr.Add(c);
                nc.Add(c);
            }
            // After slot 195 the index returns to 0, so slots are reused in a cycle.
            if (tslot > ((tx * ty) - 1))
                tslot = 0;
        }
        foreach (Creature cr in nc) { 
            cr.starttime = Time.time;
        }
    }
    
    public  virtual IEnumerator newGenes()
    {
        yield return null;
        fresh.Add(GenomeEvolver.generateGenome(STARTLIMBS, STARTLIMBPARTS, environment));
    }
    
    /// <summary>
    /// Returns [lowest fitness, highest fitness, lowest genome, highest genome, lowest index,
    /// highest index]. The strict comparisons keep the first of equal values. The highest starts at
    /// 0, so if no fitness is above 0 the champion stays null with index 0; an empty pool gives
    /// 1e22, 0, null, null, 0, 0.
    /// </summary>
    public  virtual Array fitnesslimits(dynamic pool)
    {
        Genome champ = null;
        Genome runner = null;
        float runnerFitness= 1e22f;
        int runnerIndex= 0;
        float champFitness= 0;
        int champIndex= 0;
        for (int i = 0; i<pool.length; i++)
        {
            if (pool[i].fitness < runnerFitness)
            {
                runnerFitness = ((float)(pool[i].fitness));
                runner = (Genome)(pool[i]);
                runnerIndex = i;
            }
            if (pool[i].fitness > champFitness)
            {
                champFitness = ((float)(pool[i].fitness));
                champ = (Genome)(pool[i]);
                champIndex = i;
            }
        }
        return new Array(runnerFitness, champFitness, runner, champ, runnerIndex, champIndex);
    }
    
    public  virtual IEnumerator retestChamps()
    {
        yield return null;
        foreach (Genome g in genopool) { 
            // Re-queues genomes in the top tenth of the fitness range that have been tested fewer
            // than twice; with min 0 and max 2 the threshold is 1.8.
            if ((g.fitness > (minfitness + ((maxfitness - minfitness) * 0.9f))) && g.tests < 2)
            {
                print("retesting champion");
                print(new float[]{g.tests, g.fitness});
                fresh.Add(g);
            }
        }
    }
    
    public  virtual IEnumerator cleanGenes(dynamic pool, dynamic howmany)
    {
        yield return null;
        object[] arr= null;
        for (int i = 0; i<howmany; i++)
        {
            // Waits three frames before each removal, then recomputes fitnesslimits and removes
            // the current lowest-fitness entry, so howmany calls drop the howmany worst in turn.
            yield return null;
            yield return null;
            yield return null;
            arr = ((object[])(fitnesslimits(pool).ToBuiltin(typeof(object))));
            pool.RemoveAt((int)arr[4]);
        }
    }
    
    public  virtual void keepPopulation()
    {
        // At four calls a second with one genome each, spawning is limited to four creatures per
        // second.
        if (((creatureCare.livingAr.length < (maxpopulation ))) && (fresh.length > 0) && (generationpause == 0))
            StartCoroutine(addPool());
    }
    
    public  virtual void presentChampion()
    {
        // Picks the highest fitness above 0 and spawns it at z = -220, beyond the training grid,
        // whose z values with jitter stay between about -206 and 178.
        if (genopool.length > 1)
        {
            float fitness = 0;
            Genome g1 = null;
            foreach (Genome g in genopool) { 
                if (g.fitness > fitness)
                {
                    fitness = g.fitness;
                    g1 = g;
                }
            }
            var origin = new Vector3(0f, 10f, -220f);
            var cr = creatureCare.addCreature(origin, initrot, g1, evaltime);
            if (cr.limbs.length != 0)
            {
                cr.starttime = Time.time;
                champion = cr;
                creatureCare.livingAr.Add(cr);
            }
            else
            {
                champion = null;
                print("champion not added");
            }
        }
    }
    
    public  virtual void spectActive()
    {
        // The champion takes priority while spectChampion is set; otherwise a creature whose brain
        // is null is replaced by the most recently added living one.
        if (!((champion == null)) && spectChampion)
            creatureCare.activeCreature = champion;
        if (((creatureCare.activeCreature.brain == null)) && (spectChampion == false) && ((creatureCare.livingAr.length > 0)))
            creatureCare.activeCreature = (Creature)creatureCare.livingAr[(creatureCare.livingAr.length - 1)];
        // The camera and spotlight follow the first limb, and the info text adds the frame rate
        // and population count.
        if ((creatureCare.activeCreature.brain != null) && ((creatureCare.activeCreature.limbs.length > 0)))
        {
            cf.target = (Transform)creatureCare.activeCreature.limbs[0];
            spotLight.targetob = (Transform)creatureCare.activeCreature.limbs[0];
            guiPanel.infoText = ((((((creatureCare.getInfoText(creatureCare.activeCreature) + "\n \n ") + fpsCounter.AverageFrameRate) + " fps \n ") + creatureCare.livingAr.length) + " population"));
        }
    }
    
    public  virtual void carecontinuous()
    {
        int i= 0;
        // Seeds genopool from the menu's chosen genomes once, while it is still empty.
        if ((genopool.length == 0) && (sett.choseng.length > 0))
            genopool = genopool.Concat(sett.choseng, new object[0]);
        // Refills only while fresh holds fewer than min(80, genopoolsize) genomes, for example 80
        // when the pool size is 150.
        if (fresh.length < Mathf.Min(80, genopoolsize))
        {
            for (i = 0; i<1; i++)
            {
                // Offspring come from genopool only once it holds more than half its target size,
                // for example more than 75 of 150.
                if ((genopool.length > (genopoolsize / 2))) { 
                    StartCoroutine(GenomeEvolver.newOffsprings(genopool, fresh, minfitness, TOPOENABLED));
                }
                // New random or loaded genomes are added while fitness is still low or during the
                // first 10 seconds.
                if ((minfitness < 0.2f) || (Time.time < 10))
                {
                    if (!main_menu.cont)
                        StartCoroutine(newGenes());
                    else
                    {
                        if (sett.choseng.length > 0)
                            StartCoroutine(GenomeEvolver.newOffsprings(sett.choseng, fresh, -1000f, TOPOENABLED));
                        else
                        {
                            Array l = GenomeStorage.loadGenome();
                            if (l.length > 0)
                            {
                                object k1 = l[(l.length - 1)];
                                // The two most recent saved genomes are bred together; with only
                                // one saved, Max(0, ...) makes both parents that same genome,
                                // which is also queued unchanged.
                                object k2 = l[Mathf.Max(0, (l.length - 2))];
                                Array k = new Array(k1, k2);
                                fresh.Add(l[(l.length - 1)]);
                                StartCoroutine(GenomeEvolver.newOffsprings(k, fresh, 0f, TOPOENABLED));
                            }
                            StartCoroutine(newGenes());
                        }
                    }
                }
            }
        }
        // An oversized pool loses a quarter of its entries, the worst first; for example, 200
        // entries lose 50.
        if (genopool.length > genopoolsize)
            StartCoroutine(cleanGenes(genopool, (genopool.length / 4)));
        else if (genopool.length > 10)
        {
            Array a = fitnesslimits(genopool);
            maxfitness = ((float)(a[1]));
            minfitness = ((float)(a[0]));
        }
    } // carecontinuous
    
    public  virtual void caregenerations()
    {
        // A generation ends once nothing is queued, at most one creature is alive and no pause is
        // active; its fitness range is then recorded.
        if ((fresh.length == 0) && (creatureCare.livingAr.length <= 1) && (generationpause == 0))
        {
            generationpause = 1;
            Array r = fitnesslimits(genopool);
            maxfitness = ((float)(r[1]));
            minfitness = ((float)(r[0]));
            // When the random value is above 0.33, more than one generation has passed and
            // champions exist, three random champions are put back into genopool; Random.Range's
            // exclusive upper bound keeps the index valid.
            if (!(((Random.value <= 0.33f)) || (generations <= 1) || (championpool.length == 0)))
            {
                genopool.Add(championpool[Random.Range(0, championpool.length)]);
                genopool.Add(championpool[Random.Range(0, championpool.length)]);
                genopool.Add(championpool[Random.Range(0, championpool.length)]);
            }
            // The best genome joins the champion pool only with fitness above 0, and an overfull
            // champion pool drops its single worst entry.
            if ((((float)(r[1])) > 0))
                championpool.Add(r[3]);
            if (championpool.length > championpoolsize)
                StartCoroutine(cleanGenes(championpool, 1));
        }
        // While paused, fresh is filled toward generationsize on each call.
        if (((generationpause != 0)) && (fresh.length < generationsize))
        {
            int i= 0;
            if (generations == 0)
            {
                if (main_menu.cont == false)
                {
                    for (i = 0; i < 5; i++)
                        StartCoroutine(newGenes());
                }
                else
                {
                    if (sett.choseng.length > 0)
                    {
                        for (i = 0; i < 5; i++)
                            StartCoroutine(GenomeEvolver.newOffsprings(sett.choseng, fresh, 0f, TOPOENABLED));
                    }
                    else
                    {
                        Array ff = GenomeStorage.loadGenome();
                        // The whole saved list is appended repeatedly until fresh reaches the
                        // target, so 40 saved genomes with a target of 150 give four copies, 160
                        // genomes.
                        for (i = 0; (ff.length > 0) && (fresh.length < generationsize); i++)
                            fresh = fresh.Concat(ff, new object[0]);
                        if (ff.length == 0)
                            StartCoroutine(newGenes());
                    }
                }
            }
            else
            {
                for (i = 0; i<5; i++)
                {
                    StartCoroutine(GenomeEvolver.newOffsprings(genopool, fresh, minfitness, TOPOENABLED));
                }
                // Random genomes are mixed in while the pool is under half the generation size or
                // fitness is near zero.
                if (((genopool.length < (generationsize / 2))) || ((minfitness < 0.03f)))
                    StartCoroutine(newGenes());
            }
        }
        // Once fresh is full the pause ends, the generation count rises, and genopool and
        // minfitness are reset for the new generation.
        if (((fresh.length >= generationsize)) && (generationpause == 1) )
        {
            generationpause = 0;
            generations += 1;
            genopool.Clear();
            minfitness = 0;
        }
    }
    
    public  virtual void Main()
    {
    }
}
