/*
 * Drives the in-game toolbar for the evolution scene. Each OnGUI call draws the toolbar, its
 * tooltip and an optional info box, acts on the clicked button, then resets the selection.
 * Browsing, championing, loving and trashing creatures all go through newActive. newActive changes
 * the creature-care component's active creature and points the camera and spotlight at its first
 * limb. saveGenome stores genomes through GenomeStorage on quit, on returning to the menu after
 * 300 seconds, and before the long-run restart in Update. The button indexes in the switch depend
 * on the order Start gives the toolbar items.
 */
using System;
using UnityEngine;


[System.Serializable]
public class MainGui : MonoBehaviour
{
    public Texture2D crownicon;
    public Texture2D hearticon;
    public Texture2D trashicon;
    public Texture2D larrowicon;
    public Texture2D rarrowicon;
    public Texture2D saveicon;
    public Texture2D loadicon;
    public Texture2D recordicon;
    public Texture2D stopicon;
    public Texture2D infoicon;
    public Texture2D backicon;
    public int ChampionSlot;
    /// <summary>
    /// Index into livingAr of the creature being viewed; it is -1 until a browse button sets it.
    /// </summary>
    public int cspect;
    public rootscript RootScript;
    public GameObject mycam;
    public camerafollow CameraFollow;
    public GenomeStorage SaveManager;
    public videorecorder VideoRecorder;
    public creaturecare CreatureCare;
    /// <summary>
    /// Index of the toolbar button clicked in the current OnGUI pass, or -1 for none.
    /// </summary>
    private int tool;
    /// <summary>
    /// Holds GUIContent items as plain objects. OnGUI casts them back, and slot 7 is swapped
    /// between the record and stop icons.
    /// </summary>
    public object[] toolbarContent;
    public string infoText;
    public bool dinfo;

    public MainGui()
    {
        cspect = -1;
        tool = -1;
        toolbarContent = new object[0];
        infoText = string.Empty;
    }

    public virtual void Start()
    {
        // This order fixes the indexes the OnGUI switch uses: 0 previous, 1 next, 2 champion, 3
        // love, 4 trash, 5 save, 6 load, 7 record, 8 info, 9 back.
        toolbarContent = new object[] {
            new GUIContent(larrowicon, "Browse the creatures in the evolution: previous"),
            new GUIContent(rarrowicon, "Browse the creatures in the evolution: next"),
            new GUIContent(crownicon, "Shows the best creature evolved so far, the champion"),
            new GUIContent(hearticon, "Support the active creature with love: it gets more children"),
            new GUIContent(trashicon, "Trashes the active creature and removes it from genofond"),
            new GUIContent(saveicon, "Saves the active creature to the library"),
            new GUIContent(loadicon, "Loads all the creatures saved so far"),
            new GUIContent(recordicon, "Record image sequence, will record to:" + Application.persistentDataPath),
            new GUIContent(infoicon, "Display the basic information about the current creature"),
            new GUIContent(backicon, "Back to main menu")
        };
    }

    /// <summary>
    /// Saves the best genomes: from the champion pool when the static genapproach flag is set,
    /// otherwise from the genome pool.
    /// </summary>
    public virtual  void  saveGenome(){
		if(rootscript.genapproach){
		var fit= RootScript.fitnesslimits(RootScript.championpool);
			// The threshold is the element at index 1 of fitnesslimits' result. Scaling it by
			// 0.9999 lets a genome exactly at a positive threshold pass the strict comparison; a
			// threshold of 100 gives a cutoff of 99.99.
			var min = Convert.ToSingle(fit[1]);
			foreach(Genome item in RootScript.championpool){
				if(	item.fitness > min*0.9999f){
                    Debug.Log("saving from champion pool");
					GenomeStorage.saveSingle(item);
				}
			}
		}else{
			foreach(Genome item in RootScript.genopool){
				// Only genomes within 0.01% of maxfitness are saved, so every genome tied for the
				// best is kept.
				if(	item.fitness > RootScript.maxfitness*0.9999f){
					GenomeStorage.saveSingle(item);
				}
			}
		}

}

	public virtual void OnApplicationQuit(){
		saveGenome();
	}


    public virtual  void  saveAndRestart(){
     
		// Does nothing during the first 20 seconds of play time.
		if(Time.time>20){
			saveGenome();
			Application.Quit();
            Debug.Log("savedrestarted");

      }
    }

    /// <summary>
    /// Switches the view to the given creature unless it is the current champion, in which case
    /// nothing changes. Both the camera and the spotlight follow limbs[0].
    /// </summary>
    public virtual void newActive(Creature activeCreature) {
        if (RootScript.champion != activeCreature) { 
        CreatureCare.activeCreature = activeCreature;
        CameraFollow.target = (Transform)CreatureCare.activeCreature.limbs[0];
        RootScript.spotLight.targetob = (Transform)CreatureCare.activeCreature.limbs[0];
    }
}

    /// <summary>
    /// Linear search of livingAr by reference. A creature that is not found gives 0, so browsing
    /// then counts from the first slot.
    /// </summary>
    public virtual  int  getLivingPosition(Creature c){

var i= 0;
foreach (var item in CreatureCare.livingAr) {
if ( item==c) {
       return i;
}
i++;
}

        return 0;
    }

    public virtual void nextCreature() {
        cspect = getLivingPosition(CreatureCare.activeCreature);
        // Steps forward with wraparound: with 5 living creatures, position 4 becomes 5, which is
        // past the end and wraps to 0.
        cspect = cspect + 1;
        if (cspect > CreatureCare.livingAr.length - 1)
            cspect = 0;
        if (cspect >= CreatureCare.livingAr.length)
            cspect = CreatureCare.livingAr.length - 1;
        RootScript.spectChampion = false;
        newActive((Creature)CreatureCare.livingAr[cspect]);    }

    public virtual void OnGUI(){
// While a generation is being built, only a status box is drawn and no button is processed.
if(RootScript.generationpause!=0){
GUI.Box ( new Rect(Screen.width/2 - 100, Screen.height/2 - 15, 200,25) , "Creating generation "+(RootScript.generations+1).ToString());
return ;
}
        if (dinfo){
            GUI.Box(new Rect(Screen.width - 140, Screen.width/10 + 5, 130f, 220f), infoText);
        }
        float leftbar = Screen.width - 160.1f;
        // The toolbar spans the screen width and is width/11 tall. The info box and tooltip panel
        // start just below it, at width/10 + 5.
        tool = (int)GUI.Toolbar(new Rect(0, 0, Screen.width, Screen.width/11), tool, Array.ConvertAll(toolbarContent, item => (GUIContent)item));
        if (!(string.IsNullOrEmpty(GUI.tooltip))){
            // The backdrop height grows with the tooltip's estimated line count at 8 pixels per
            // character. A 200-character tooltip over an 800-pixel bar gives 2 lines, so 2 * 18 +
            // 10 = 46 pixels; a short tooltip still gets one line.
            GUI.Box(new Rect(10, Screen.width/10 + 5, leftbar,  Mathf.Max((float)((GUI.tooltip.Length * 8) / leftbar), (float)1) * 18 + 10), string.Empty);
        }
        GUILayout.BeginArea(new Rect(15, Screen.width/10 + 5, leftbar - 10, 155));
        string txt = "\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n x                                                                                                                                                                                                                                                                                                                                                                                                                                              x  ";
        GUILayout.BeginHorizontal();
        // The label shows the hovered tooltip, or the fixed default text when nothing is hovered.
        if (!(string.IsNullOrEmpty(GUI.tooltip)))
            txt = GUI.tooltip;
        GUILayout.Label(txt);
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.EndArea();
        switch (tool)
        {
            case -1:
                break;

            case 0:
                cspect = getLivingPosition(CreatureCare.activeCreature);
                cspect = cspect - 1;
                // Previous with wraparound: position 0 steps to -1 and moves to the last living
                // creature.
                if (cspect < 0)
                    cspect = CreatureCare.livingAr.length - 1;
                if (cspect >= CreatureCare.livingAr.length)
                    cspect = CreatureCare.livingAr.length - 1;
                RootScript.spectChampion = false;
                newActive((Creature)CreatureCare.livingAr[cspect]);
                break;

            case 1:
                nextCreature();
                break;

            case 2:
                // If there is no champion, or the champion lacks a brain, the last creature in
                // livingAr is made champion first.
                if (RootScript.champion == null || RootScript.champion.brain == null)
                    RootScript.champion = (Creature)CreatureCare.livingAr[CreatureCare.livingAr.length - 1];
                RootScript.spectChampion = true;
                newActive((Creature)RootScript.champion);
				break;
			
			case 3:
				if(CreatureCare.activeCreature.brain!=null){
                        CreatureCare.activeCreature.genome.likeFitness+=3;
                    // Walks backward so that RemoveAt does not shift entries still to be checked.
                    // Every genome fitter than the active creature is dropped.
                    for (var i = RootScript.genopool.length - 1; i>-1; i--)
						if (((Genome)RootScript.genopool[i]).fitness > CreatureCare.activeCreature.fitness)
							RootScript.genopool.RemoveAt(i);

					// The fresh list is rebuilt from the active genome: 80 offspring coroutines
					// plus 10 references to the genome itself.
					RootScript.fresh.Clear();
					for (var i = 0; i<80;i++)
						StartCoroutine(GenomeEvolver.newOffsprings(new UnityScript.Lang.Array(CreatureCare.activeCreature.genome),RootScript.fresh,-1000f,RootScript.TOPOENABLED));

					for (var i = 0; i<10;i++)
						RootScript.fresh.Add((Genome)CreatureCare.activeCreature.genome);
				}
				
					break;
				
			case 4:
				if(CreatureCare.activeCreature.brain!=null){
                        CreatureCare.activeCreature.genome.likeFitness-=5;
                        // Removes every pool entry equal to the active genome, walking backward
                        // for the same reason as the love button.
                        for (var i = RootScript.genopool.length - 1; i>-1; i--)						
						if (RootScript.genopool[i].Equals(CreatureCare.activeCreature.genome))
							RootScript.genopool.RemoveAt(i);
					// The position is read before the kill, so the view moves to whichever
					// creature then holds that slot. If the list has shrunk past that position,
					// the view wraps to 0.
					cspect=getLivingPosition(CreatureCare.activeCreature);
					CreatureCare.killCreature(CreatureCare.activeCreature);
					if (cspect > CreatureCare.livingAr.length - 1)
						cspect = 0;
					if (cspect >= CreatureCare.livingAr.length)
						cspect = CreatureCare.livingAr.length - 1;
					RootScript.spectChampion = false;
					newActive((Creature)CreatureCare.livingAr[cspect]);
				}
					break;
			case 5:
				GenomeStorage.saveSingle(CreatureCare.activeCreature.genome);
				break ;
			case 6:
				foreach (var loaded in GenomeStorage.loadGenome())
					RootScript.fresh.Add(loaded);
				break ;
			case 7:
				// The icon shows the next action: while capturing it turns back to record,
				// otherwise it becomes stop. Capture is then toggled.
				if(VideoRecorder.capture)
				  toolbarContent[7] = new GUIContent(recordicon, "Record image sequence, will record to:"+ Application.persistentDataPath);
				else
				  toolbarContent[7] = new GUIContent(stopicon, "Stop Recording");
				VideoRecorder.startStopCapture();
				break ;
				
				default:
                // Buttons 8 and 9 are matched from the end of the toolbar. The second-to-last
                // toggles the info box, and the last returns to the menu.
                if (tool == toolbarContent.Length - 2){ 
                        dinfo = !dinfo;    break ;}
                if (tool == toolbarContent.Length - 1){
				// Genomes are saved only if the level has run for over 300 seconds. The settings
				// object is destroyed before the menu loads.
				if(Time.timeSinceLevelLoad>300)
					saveGenome();
                    GameObject g = GameObject.Find("settings");
                    UnityEngine.Object.DestroyImmediate(g);
                    Application.LoadLevel("menu"); break ;}
                break;
        }
        // Clears the selection so the toolbar does not report the same button again on the next
        // pass.
        tool = -1;
    }

    /// <summary>
    /// Restarts the training scene. The settings object's main_menu component gets the current
    /// genome pool followed by the fresh list, and the static cont flag is set.
    /// </summary>
    public virtual  void  reload(){
        GameObject g = GameObject.Find("settings");

        var script = (main_menu) g.GetComponent("main_menu");
        main_menu.cont = true;
        script.choseng = RootScript.genopool.Concat(RootScript.fresh);
        Application.LoadLevel("trainground");

		}

    public virtual  void  Update(){
		// Once the level has run for more than 604800 seconds in the trainground scene, the pool
		// is saved and the scene is restarted through reload.
		if(Time.timeSinceLevelLoad>604800)
			if (Application.loadedLevelName=="trainground"){
				Application.Quit();
				saveGenome();
				reload();
			}
       
        }
}
