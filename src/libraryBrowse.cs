/*
 * Lets the player browse the saved genome library one creature at a time and pick genomes to
 * evolve. Start loads the library into genopool and sizes the chosen flags to match. addC spawns
 * the creature at index cspect and makes it the active, camera-followed one. Each OnGUI pass draws
 * the toolbar, acts on the clicked button and resets it; moving between genomes kills the shown
 * creature and spawns the next. Saving writes genopool back through GenomeStorage, and the evolve
 * button passes the chosen genomes to the training scene.
 */
using System;
using System.Collections;
using UnityEngine;


[System.Serializable]
public class libraryBrowse : MonoBehaviour
{
    public Transform[] enviskins;
    public Texture2D trashicon;
    public Texture2D evolicon;
    public Texture2D puticon;
	public Texture2D checkicon;
    public Texture2D larrowicon;
    public Texture2D rarrowicon;
    public Texture2D saveicon;
    public Texture2D loadicon;
    public Texture2D recordicon;
    public Texture2D stopicon;
    public Texture2D infoicon;
    public Texture2D backicon;
    private int tool;
    public object[]  toolbarContent;
    /// <summary>
    /// Index into genopool of the genome currently shown.
    /// </summary>
    public int cspect;
    public UnityScript.Lang.Array genopool;
    public creaturecare CreatureCare;
    public videorecorder VideoRecorder;
	public bool  dinfo ;
    public Creature activeCreature;
    public string infoText;
	/// <summary>
	/// One flag per library genome, parallel to genopool, marking the genomes picked for evolution.
	/// </summary>
	public bool[] chosen;
	public int ScanIndex;
	public camerafollow FollowCamera;

    public libraryBrowse()
    {
        tool = -1;
        toolbarContent = new object[0];
        genopool = new UnityScript.Lang.Array();
        infoText = string.Empty;
    }

    public virtual void Start()
    {
        genopool = GenomeStorage.loadGenome();
        chosen = new bool[genopool.length];
        toolbarContent = new object[] {
            new GUIContent(larrowicon, "Previous creature in the library"),
            new GUIContent(rarrowicon, "Next creature in the library"),
            new GUIContent(puticon, "Choose the creature for the evolution"),
            new GUIContent(evolicon, "Evolve the chosen creatures"),
            new GUIContent(trashicon, "Trashes the creature and removes it from the library"),
            new GUIContent(saveicon, "Saves the changes of the library"),
            new GUIContent(loadicon, "Loads the library again"),
            new GUIContent(recordicon, "Record image sequence, will record to:" + Application.persistentDataPath),
            new GUIContent(infoicon, "Display the basic information about the current creature"),
            new GUIContent(backicon, "Back to main menu")
        };
        // Spawns only when the library holds at least one genome, since addC indexes genopool at
        // cspect.
        if (genopool.length > 0)
            addC();
    }

    public virtual Creature addC() {
        // Spawns at height 150 above the origin. Fog is switched on only for genomes whose
        // environment is 1.
        var c = CreatureCare.addCreature(new Vector3(0, 150, 0), Quaternion.identity, (Genome)genopool[cspect], 10000);
        FollowCamera.target = (Transform)c.limbs[0];
        if(c.genome.environment==1)
			RenderSettings.fog = true;
		else
			RenderSettings.fog = false;	
		  c.show=1;
		activeCreature=c;
        return c;
    }

    public virtual void OnGUI(){
        // Buttons share the screen width equally. The same size sets the toolbar height and the
        // side of the check mark.
        int size= Screen.width/toolbarContent.Length;
        var settings= null as main_menu;
        var g= null as GameObject ;


        if (dinfo && !((activeCreature.genome==null))){
            infoText = CreatureCare.getInfoText(activeCreature) + "\n \n " + cspect + " library index";
            GUI.Box(new Rect(Screen.width - 140, size + 5, 130f, 200f), infoText);
        }
        tool = (int)GUI.Toolbar(new Rect(0, 0, Screen.width, size), tool, Array.ConvertAll(toolbarContent, item => (GUIContent)item));
        if (!(string.IsNullOrEmpty(GUI.tooltip)))
            GUI.Box(new Rect(10, Screen.width/10 + 5, (GUI.tooltip.Length * 8), 25), GUI.tooltip);
		// A check mark in the lower right shows that the current genome is chosen. The length test
		// keeps cspect inside chosen.
		if(cspect < chosen.Length && chosen[cspect])
			GUI.DrawTexture(new Rect(Screen.width-10-size, Screen.height-10-size, size,size), checkicon, ScaleMode.ScaleToFit, true, 1);
        switch (tool) {
        case -1:
                break;

            case (0) :
            // Stepping kills the shown creature and wraps: going back from index 0 reaches the
            // last genome, and going forward past the last reaches 0.
            cspect = cspect - 1;
            if (activeCreature.brain!=null)
				CreatureCare.killCreature(activeCreature);
            if (cspect < 0)
                cspect = genopool.length - 1;
            addC();
                break;

            case (1) :
            cspect = cspect + 1;
            if (activeCreature.brain!=null)
				CreatureCare.killCreature(activeCreature);
            if (cspect > genopool.length - 1)
                cspect = 0;
            addC();
                break;
			case (2):
				chosen[cspect]=!chosen[cspect];
				break;
			case (3):
				// The library is saved first. The static cont flag and choseng on the settings
				// object's main_menu component carry the selection into the training scene.
				GenomeStorage.saveChanges(genopool);
				settings = (main_menu) GameObject.Find("settings").GetComponent(typeof(main_menu ));
				main_menu.cont = true;
				settings.choseng= new UnityScript.Lang.Array();
				for(ScanIndex=0;ScanIndex<genopool.length;ScanIndex++)
					if (chosen[ScanIndex]==true)
						settings.choseng.Add(genopool[ScanIndex]);
				// If nothing is chosen, the active creature's genome alone is sent to training.
				if (settings.choseng.length==0){
					settings.choseng=new UnityScript.Lang.Array((IEnumerable)new Genome[]{activeCreature.genome} );
				}
				Application.LoadLevel("trainground");
				break ;
			case (4):
			if (activeCreature.brain!=null){
                        // After removal, the flags are shifted down to stay aligned with genopool:
                        // deleting index 2 of 5 copies chosen[3] to slot 2 and chosen[4] to slot
                        // 3.
                        genopool.RemoveAt(cspect);
						CreatureCare.killCreature(activeCreature);
						
						for (ScanIndex = cspect; ScanIndex < genopool.length; ScanIndex++)
						chosen[ScanIndex]=chosen[ScanIndex+1];
						// The view moves to the previous genome, or stays at 0. A creature is
						// spawned only if any genomes remain.
						if(cspect>0)
						cspect=cspect-1;
						if (cspect < 0)
                        cspect = genopool.length-1;	
						if (genopool.length > 0)
							addC();
				}break ;
				
			
			case (5): GenomeStorage.saveChanges(genopool);break ;
			case (6):
						if (activeCreature.brain!=null)
							CreatureCare.killCreature(activeCreature);
						// Replaces genopool with the stored library, dropping in-memory changes,
						// and shows the genome at the current index.
						genopool=GenomeStorage.loadGenome();
						addC();
						break ;
			case (7):
				if(VideoRecorder.capture)
				  toolbarContent[7] = new GUIContent(recordicon, "Record image sequence, will record to:"+ Application.persistentDataPath);
				else
				  toolbarContent[7] = new GUIContent(stopicon, "Stop Recording");
				VideoRecorder.startStopCapture();
				break ;
				default:
                if (tool == toolbarContent.Length - 2){ 
                        dinfo = !dinfo;    break ;}
                // The last button saves the library, destroys the settings object and loads the
                // menu.
                if (tool == toolbarContent.Length - 1){
						
						GenomeStorage.saveChanges(genopool);
                    g = GameObject.Find("settings");
                    UnityEngine.Object.DestroyImmediate(g);
                    Application.LoadLevel("menu"); break ;}
                break;
        }
        tool = -1;
    }

    public virtual  void Update(){
        }
}
