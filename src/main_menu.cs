/*
 * A menu component that survives scene loads and draws an immediate-mode GUI in the "menu" scene,
 * switching between a start panel, a training-settings panel and a help panel through menucontext.
 * The training settings are public static fields. Awake reloads them from PlayerPrefs, and
 * saveSettings writes them back before the component loads the training or library scene or quits.
 * Update starts training on its own after 300 seconds in the menu, and it makes Escape step back
 * from a sub-panel or quit from the start panel.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
using Array = UnityScript.Lang.Array;
[Serializable]
public class main_menu : MonoBehaviour
{
	public Rect BackgroundRect;

	public Texture2D skin1icon;

	public Texture2D skin2icon;

	public Texture2D skin3icon;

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

	public Vector2 scrollPosition;

	public Vector2 scrollPosition1;

	/// <summary>
	/// enableTopo, enableGenerations, legs, legParts, genopoolsize, evaltime, maxpopulationtotal,
	/// defineLegs, environment, fitnessType, cont and activeSkin are all saved by saveSettings and
	/// restored by Awake under short PlayerPrefs keys; bools are stored as 1 or 0.
	/// </summary>
	public static bool enableTopo = true;

	/// <summary>
	/// Index chosen in a two-button SelectionGrid: 0 is "Continuous approach", 1 is "Generations
	/// approach".
	/// </summary>
	public static int enableGenerations;

	public static int legs = 2;

	public static int legParts = 2;

	public static int genopoolsize = 150;

	public static int evaltime = 20;

	public static int maxpopulationtotal = 60;

	public static bool defineLegs;

	/// <summary>
	/// Index into environmentTypes: 0 is Ground, 1 is Water.
	/// </summary>
	public static int environment;

	/// <summary>
	/// Selects the panel OnGUI draws: "start", "train" or "help"; any other value draws only the
	/// background box.
	/// </summary>
	public string menucontext;

	public static bool cont;

	public Array choseng;

	public static Array genopool = new Array();

	public float iTime;

	/// <summary>
	/// Index into fitnessTypes, whose list depends on environment, so the same number can name
	/// different functions (1 is "Height" on Ground but "Searching" on Water).
	/// </summary>
	public static int fitnessType;

	private string[] fitnessTypes;

	private string[] environmentTypes;

	public static int activeSkin;

	/// <summary>
	/// Starts empty and is filled with the three skin textures in Awake; startMenu passes it to
	/// SelectionGrid through a runtime invoke, which picks the overload when it runs.
	/// </summary>
	private object[] skins;

	/// <summary>
	/// Recomputed at the start of trainingMenu and helpMenu on every GUI pass.
	/// </summary>
	public static int PanelWidth;

	public main_menu()
	{
		menucontext = "start";
		choseng = new Array();
		// Starts with the six Ground choices, matching the default environment 0.
		fitnessTypes = new string[6]
		{
			"Speed",
			"Height",
			"Jump",
			"Walking",
			"Searching",
			"Complex search"
		};
		environmentTypes = new string[2]
		{
			"Ground",
			"Water"
		};
		skins = new object[0];
	}

	
	public virtual void Awake()
	{
		// Because the component persists across scenes, OnGUI and Update check the loaded level
		// name before acting.
		DontDestroyOnLoad(this);
		// Built here rather than in the constructor because the inspector-assigned textures are
		// available by Awake.
		skins = new Texture2D[3] { skin1icon, skin2icon, skin3icon };
		// Only "topo" is tested; saveSettings writes all twelve keys together, so a stored "topo"
		// normally comes with the rest, and any missing key reads as 0.
		if (PlayerPrefs.HasKey("topo"))
		{
			enableTopo = IntToBool(PlayerPrefs.GetInt("topo"));
			enableGenerations = PlayerPrefs.GetInt("gene");
			genopoolsize = PlayerPrefs.GetInt("gsize");
			evaltime = PlayerPrefs.GetInt("evaltime");
			maxpopulationtotal = PlayerPrefs.GetInt("maxpop");
			defineLegs = IntToBool(PlayerPrefs.GetInt("dlegs"));
			legs = PlayerPrefs.GetInt("legs");
			legParts = PlayerPrefs.GetInt("legParts");
			fitnessType = PlayerPrefs.GetInt("fitnessType");
			cont = IntToBool(PlayerPrefs.GetInt("cont"));
			activeSkin = PlayerPrefs.GetInt("skin");
			environment = PlayerPrefs.GetInt("envir");
		}
	}

	[Boo.Lang.DuckTyped]
	public virtual object mySlider(object prop, object low, object high, object str)
	{
		GUILayout.BeginHorizontal();
		UnityRuntimeServices.Invoke(typeof(GUILayout), "Label", new object[2]
		{
			str,
			GUILayout.ExpandWidth(false)
		}, typeof(MonoBehaviour));
		prop = GUILayout.HorizontalSlider(Boo.Lang.Runtime.RuntimeServices.UnboxSingle(prop), Boo.Lang.Runtime.RuntimeServices.UnboxSingle(low), Boo.Lang.Runtime.RuntimeServices.UnboxSingle(high));
		GUILayout.Label(prop.ToString(), GUILayout.ExpandWidth(false));
		GUILayout.EndHorizontal();
		return prop;
	}

	
	public virtual void saveSettings()
	{
		PlayerPrefs.SetInt("topo", BoolToInt(enableTopo));
		PlayerPrefs.SetInt("gene", enableGenerations);
		PlayerPrefs.SetInt("gsize", genopoolsize);
		PlayerPrefs.SetInt("evaltime", evaltime);
		PlayerPrefs.SetInt("maxpop", maxpopulationtotal);
		PlayerPrefs.SetInt("dlegs", BoolToInt(defineLegs));
		PlayerPrefs.SetInt("legs", legs);
		PlayerPrefs.SetInt("legParts", legParts);
		PlayerPrefs.SetInt("fitnessType", fitnessType);
		PlayerPrefs.SetInt("cont", BoolToInt(cont));
		PlayerPrefs.SetInt("skin", activeSkin);
		PlayerPrefs.SetInt("envir", environment);
	}

	
	public virtual void startTraining()
	{
		// Settings are stored first so the next Awake sees them.
		saveSettings();
		Application.LoadLevel("trainground");
	}

	
	public virtual int BoolToInt(object @bool)
	{
		return Boo.Lang.Runtime.RuntimeServices.ToBool(@bool) ? 1 : 0;
	}

	
	public virtual bool IntToBool(object i)
	{
		// Only a value equal to 1 counts as true; 0, 2 or -1 all give false.
		return Boo.Lang.Runtime.RuntimeServices.EqualityOperator(i, 1);
	}

	
	public virtual void trainingMenu()
	{
		// For example, a 1024-pixel-wide screen gives 500 and a 400-pixel screen gives 320; the
		// area is centred with a 40-pixel top margin and is 80 pixels shorter than the screen.
		PanelWidth = Mathf.Min(Screen.width - 80, 500);
		GUILayout.BeginArea(new Rect(Screen.width / 2 - PanelWidth / 2, 40f, PanelWidth, Screen.height - 80));
		scrollPosition1 = GUILayout.BeginScrollView(scrollPosition1, new GUILayoutOption[2]
		{
			GUILayout.Width(PanelWidth),
			GUILayout.Height(Screen.height - 120)
		});
		GUILayout.Label("environment :");
		int oldEnvironment = environment;
		environment = GUILayout.SelectionGrid(environment, environmentTypes, 2);
		// The fitness list is swapped only on the pass where the environment actually changed, so
		// a choice made afterwards is left alone.
		if (environment != oldEnvironment)
		{
			if (environment == 0)
			{
				fitnessTypes = (new string[6]
				{
					"Speed",
					"Height",
					"Jump",
					"Walking",
					"Searching",
					"Complex search"
				});
				// On the Water list, 1 meant "Searching"; on the Ground list that entry is index
				// 4, so the choice is kept.
				if (fitnessType == 1)
				{
					fitnessType = 4;
				}
			}
			else
			{
				// Water offers only two entries, so any index above 1 becomes 1 ("Searching"); for
				// example, "Jump" (2) becomes "Searching".
				fitnessType = Mathf.Min(fitnessType, 1);
				fitnessTypes = new string[2] { "Speed", "Searching" };
			}
		}
		cont = GUILayout.Toggle(cont, "Continue in previous training");
		enableTopo = GUILayout.Toggle(enableTopo, "Enable topological mutations");
		enableGenerations = GUILayout.SelectionGrid(enableGenerations, new string[2] { "Continuous approach", "Generations approach" }, 2);
		// Slider ranges: genofond size 5–600, evaluation time 5–120, maximum population 3–196.
		genopoolsize = Boo.Lang.Runtime.RuntimeServices.UnboxInt32(mySlider(genopoolsize, 5, 600, "genofond size"));
		evaltime = Boo.Lang.Runtime.RuntimeServices.UnboxInt32(mySlider(evaltime, 5, 120, "evaluation time"));
		maxpopulationtotal = Boo.Lang.Runtime.RuntimeServices.UnboxInt32(mySlider(maxpopulationtotal, 3, 196, "maximum population"));
		defineLegs = GUILayout.Toggle(defineLegs, "Define initial limbs");
		// Greys out the limb sliders unless "Define initial limbs" is on; enabling is restored
		// right after so the controls below stay active.
		GUI.enabled = defineLegs;
		legs = Boo.Lang.Runtime.RuntimeServices.UnboxInt32(mySlider(legs, 1, 6, "Limbs"));
		legParts = Boo.Lang.Runtime.RuntimeServices.UnboxInt32(mySlider(legParts, 1, 6, "Limb parts"));
		GUI.enabled = true;
		GUILayout.Label("type of training function (fitness function):");
		fitnessType = GUILayout.SelectionGrid(fitnessType, fitnessTypes, 3);
		GUILayout.EndScrollView();
		// Pushes the Start and Back buttons to the bottom of the area, below the scroll view.
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();
		if (GUILayout.Button("Start"))
		{
			startTraining();
		}
		if (GUILayout.Button("Back to main menu"))
		{
			menucontext = "start";
		}
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
	}

	
	public virtual void helpMenu()
	{
		// Same centred panel geometry as trainingMenu, but this panel scrolls with scrollPosition,
		// a separate field, so each panel keeps its own scroll offset.
		PanelWidth = Mathf.Min(Screen.width - 80, 500);
		GUILayout.BeginArea(new Rect(Screen.width / 2 - PanelWidth / 2, 40f, PanelWidth, Screen.height - 80));
		scrollPosition = GUILayout.BeginScrollView(scrollPosition, new GUILayoutOption[2]
		{
			GUILayout.MaxWidth(PanelWidth),
			GUILayout.Height(Screen.height - 120)
		});
		GUILayout.Label("\"Them\"\n\tis a simulation of evolution. Many creatures are created, tested for their properties and then further crossed or mutated. The \"creatures\" are driven by simple neural networks and consist of several physical parts. Depending on which evolution function you choose, you can develop different creatures, and spectate endlessly what comes out, since the result is never the same. ");
		GUILayout.Label("You can simply start an evolution by pressing the start button. It is pre-set to develop creatures which focus on speed. You can also play with the parameters to tweak the evolution for more interesting results. To see the saved results of the evolution, go to the library. ");
		GUILayout.BeginHorizontal();
		GUILayout.Label(larrowicon, new GUILayoutOption[2]
		{
			GUILayout.Height(64f),
			GUILayout.Width(64f)
		});
		GUILayout.Label(rarrowicon, new GUILayoutOption[2]
		{
			GUILayout.Height(64f),
			GUILayout.Width(64f)
		});
		GUILayout.Label("Arrows allow you to browse the creatures in the evolution");
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		GUILayout.Label(crownicon, new GUILayoutOption[2]
		{
			GUILayout.Height(64f),
			GUILayout.Width(64f)
		});
		GUILayout.Label("Shows the best creature evolved so far, the champion. If there is no best creature currently alive, it just shows a random creature from the crowd.");
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		GUILayout.Label(hearticon, new GUILayoutOption[2]
		{
			GUILayout.Height(64f),
			GUILayout.Width(64f)
		});
		GUILayout.Label("Allows you to support a creature with love. It works for the active creature which is just in the middle of the screen. The creature gets more \"children\" then the others, and everyone in the evolution who was better than this creature is killed at the moment.");
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		GUILayout.Label(trashicon, new GUILayoutOption[2]
		{
			GUILayout.Height(64f),
			GUILayout.Width(64f)
		});
		GUILayout.Label("Trashes the active creature. Kills the creature and removes it from genofond.");
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		GUILayout.Label(saveicon, new GUILayoutOption[2]
		{
			GUILayout.Height(64f),
			GUILayout.Width(64f)
		});
		GUILayout.Label("Saves the creature you just see to the library. You can browse your creatures later in the library.");
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		GUILayout.Label(loadicon, new GUILayoutOption[2]
		{
			GUILayout.Height(64f),
			GUILayout.Width(64f)
		});
		GUILayout.Label("Loads all the creatures saved so far, allowing an advanced evolution");
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		GUILayout.Label(recordicon, new GUILayoutOption[2]
		{
			GUILayout.Height(64f),
			GUILayout.Width(64f)
		});
		GUILayout.Label("Records a series of images to the application data path. You can use these pictures and put them together into a video in any video editing software. The framerate slows down for the recording, to the framerate of 25.");
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		GUILayout.Label(infoicon, new GUILayoutOption[2]
		{
			GUILayout.Height(64f),
			GUILayout.Width(64f)
		});
		GUILayout.Label("Display the basic information about the current creature. Explore this to observe closer how the creatures with neural networks evolve. You can see how complex they are. Each neuron represents a simple mathematical function, and each link represents a multiplication operation and transfers the results from one neuron to other.");
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		GUILayout.Label(skin1icon, new GUILayoutOption[2]
		{
			GUILayout.Height(64f),
			GUILayout.Width(64f)
		});
		GUILayout.Label(skin2icon, new GUILayoutOption[2]
		{
			GUILayout.Height(64f),
			GUILayout.Width(64f)
		});
		GUILayout.Label(skin3icon, new GUILayoutOption[2]
		{
			GUILayout.Height(64f),
			GUILayout.Width(64f)
		});
		GUILayout.Label("The creatures can have different looks, although the physical model stays the same. To have a better performance of the evolution, go with the simple skin. In the library, you can see how the same creatures look like bacteries or insects.");
		GUILayout.EndHorizontal();
		GUILayout.EndScrollView();
		GUILayout.FlexibleSpace();
		if (GUILayout.Button("Back to main menu"))
		{
			menucontext = "start";
		}
		GUILayout.EndArea();
	}

	
	public virtual void startMenu()
	{
		int buttonHeight = 30;
		// A fixed 160×280 area centred on the screen.
		GUILayout.BeginArea(new Rect(Screen.width / 2 - 80, Screen.height / 2 - 140, 160f, 280f));
		if (GUILayout.Button("Start training", GUILayout.Height(buttonHeight)))
		{
			startTraining();
		}
		if (GUILayout.Button("Tweak training", GUILayout.Height(buttonHeight)))
		{
			menucontext = "train";
		}
		if (GUILayout.Button("Browse library", GUILayout.Height(buttonHeight)))
		{
			// Settings are saved before leaving for the library scene, as startTraining does
			// before the training scene.
			saveSettings();
			Application.LoadLevel("libraryStage");
		}
		if (GUILayout.Button("Help", GUILayout.Height(buttonHeight)))
		{
			menucontext = "help";
		}
		if (GUILayout.Button("Exit", GUILayout.Height(buttonHeight)))
		{
			saveSettings();
			Application.Quit();
		}
		GUILayout.Box("creature skin");
		// The grid shows the skin textures three per row; the chosen index is stored statically
		// and saved with the other settings.
		activeSkin = Boo.Lang.Runtime.RuntimeServices.UnboxInt32(UnityRuntimeServices.Invoke(typeof(GUILayout), "SelectionGrid", new object[4]
		{
			activeSkin,
			skins,
			3,
			GUILayout.Height(50f)
		}, typeof(MonoBehaviour)));
		GUILayout.EndArea();
	}

	
	public virtual void OnGUI()
	{
		// The GUI is drawn only in the menu scene, even though the object lives on in later
		// scenes.
		if (Application.loadedLevelName == "menu")
		{
			// A full-screen empty box serves as a backdrop behind whichever panel is shown.
			GUI.Box(new Rect(0f, 0f, Screen.width, Screen.height), string.Empty);
			// The checks are separate ifs, so a button that changes menucontext takes effect later
			// in the same OnGUI pass.
			if (menucontext == "start")
			{
				startMenu();
			}
			if (menucontext == "train")
			{
				trainingMenu();
			}
			if (menucontext == "help")
			{
				helpMenu();
			}
		}
	}

	
	public virtual void Update()
	{
		// After 300 seconds in the menu scene, training starts with the current settings.
		if (Time.timeSinceLevelLoad > 300f && Application.loadedLevelName == "menu")
		{
			startTraining();
		}
		// Escape steps back one level: from a sub-panel to the start panel, and from the start
		// panel out of the application.
		if (!Input.GetKey("escape"))
		{
			return;
		}
		if (Application.loadedLevelName == "menu")
		{
			if (menucontext == "start")
			{
				Application.Quit();
			}
			else
			{
				menucontext = "start";
			}
		}
	}

	public virtual void Main()
	{
	}
}
