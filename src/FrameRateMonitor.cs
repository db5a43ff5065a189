/*
 * Adjusts the simulation's population cap from the measured frame rate, sampled on the root script
 * found on the same object. Each frame adds an instantaneous rate to a running sum; every
 * updateInterval seconds it publishes the mean and resets. After the first five seconds of play, a
 * high rate raises maxpopulation by half a step up to maxpopulationtotal. A low rate lowers the
 * cap. Below 30 it also culls up to five random living creatures, saving their genomes first.
 */
using UnityEngine;
using Boo;
using System;
using UnityScript.Lang;
using Boo.Lang;

[System.Serializable]
public class FrameRateMonitor : MonoBehaviour {
    public float updateInterval ;
    private  float accum = 0f;
    private  int frames = 0;
    private  float timeleft = 0f;
    private rootscript rs ;
    private creaturecare cc ;
    
    public float AverageFrameRate ;
    public FrameRateMonitor () {
        updateInterval = 0.3f;
    }
    
    public virtual void Start () {
        rs = (rootscript)((Component)transform).GetComponent(typeof(rootscript));
        cc = (creaturecare)((Component)transform).GetComponent(typeof(creaturecare));
        timeleft = updateInterval;
    }
    
    public virtual void Update () {
        timeleft -= Time.deltaTime;
        // Time.timeScale / Time.deltaTime is frames per second scaled by game speed, so a 0.5 time
        // scale at 60 fps counts as 30.
        accum += (Time.timeScale / Time.deltaTime);
        frames++;
        Creature cre;
        // Only averages once the interval runs out, so the cap responds to a smoothed rate rather
        // than single-frame spikes.
        if(timeleft<=0) {
            AverageFrameRate = accum / frames;
            timeleft = updateInterval;
            if(Time.time>5) {
                if(accum/frames > 65 && rs.maxpopulation<rs.maxpopulationtotal)
                    rs.maxpopulation = rs.maxpopulation + 0.5f;
                if(accum/frames < 45)
                    rs.maxpopulation = rs.maxpopulation - 1;
                // The branches add up: a mean of 25 with cap 8 goes 8 → 7 (below 45) → 4 (below
                // 30), then is clamped into 3..10.
                if(accum/frames < 30) {
                    rs.maxpopulation = rs.maxpopulation - 3;
                    rs.maxpopulation = Mathf.Clamp(rs.maxpopulation,3,10);
                    for(int j=0;j<5;j++) {
                        if(cc.livingAr.length == 0)
                            break;
                        cre = (Creature)cc.livingAr[UnityEngine.Random.Range(0,cc.livingAr.length)];
                        // Genomes are queued in rs.fresh before killCreature destroys the bodies.
                        rs.fresh.Add(cre.genome);
                        cc.killCreature(cre);
                    }
                }
                if(rs.maxpopulation<3)
                    rs.maxpopulation = 3;
            }
            accum = 0;
            frames = 0;
        }
    }
}
