/*
 * Builds a level from a Resources prefab chosen by a PlayerPrefs counter and runs its rules each
 * frame. InitLevel turns the prefab's children into chambers and spawned persons. Update turns
 * clicks into chamber switches that also retype the persons standing on them. It also tests one
 * person per frame for sight of a same-type person, which leads to GameOver, or of the goal, which
 * sends that person walking there. PersonInGoal counts arrivals, and WinLevel advances the counter
 * and reloads the scene.
 */
#region Using Statements
using UnityEngine;
#endregion

public class Game : MonoBehaviour {

	public GameObject personPrefab;

	public Material MaterialA;
	public Material MaterialB;
	public Material MaterialC;
	public Material goalMaterial;
	public Material personNormal;
	public Material personAlert;
	public Shader normalShader;
	public Shader hoverShader;

	public Renderer rightClickRenderer;
	public Renderer leftClickRenderer;
	
	private int NUM_PERSONS;
	private new Camera camera = new Camera();
	private Transform cameraTransform;
	/// <summary>
	/// Read as bit masks, 1792 selects layers 8, 9 and 10, the layers a Person takes from what it
	/// touches, and 2048 selects layer 11 only.
	/// </summary>
	private LayerMask mainLayers = 1792;
	private LayerMask personTrigger = 2048;

	private Chamber hoverChamber;
	private Person[] person;
	private Transform[] personTransform;
	private Chamber[] chamber;
	private Sound sound;
	private bool controlPerson;
	private Person controlledPerson;
	/// <summary>
	/// Index of the one person whose sight is tested this frame; each person is tested once every
	/// NUM_PERSONS frames.
	/// </summary>
	private int personToCheck;
	private Transform goalTransform;
	private int personsLeft;
	public bool killScreen;

	public bool isGameOver;

	public Texture2D metahotelTex;

	public string guiFloorText = "1st floor";
	public float textScroll = -100;

	public Font font;
	public GUISkin skin;

	public int turns;

	private float timeOfNextNoise;
	[Space (10)]
	public string levelSceneName;
	[Space (5)]
	public int currentLevelRef;
	[Space (5)]
	
	public bool storyMode;
	private bool MusicStart;

	void Start()
	{

		if(storyMode)
		{
			// Seeds lockLevel and the level counter once, with num and isnum as first-run markers
			// shared by both mode branches.
			if(PlayerPrefs.GetInt("num") != 1)
			{
				PlayerPrefs.SetInt("lockLevel", 1);
				PlayerPrefs.SetInt("num", 1);
			}
			
			
			if(PlayerPrefs.GetInt("isnum") != 1)         
			{
				PlayerPrefs.SetInt("currentStoryLevel", 0);
				PlayerPrefs.SetInt("isnum", 1);
			}
			// The counter is zero-based and picks the prefab; keeping the scene name lets WinLevel
			// reload this same scene.
			LoadLevel(PlayerPrefs.GetInt("currentStoryLevel"));	
			levelSceneName = Application.loadedLevelName;	
		}
		else
		{
			if(PlayerPrefs.GetInt("num") != 1)
			{
				PlayerPrefs.SetInt("lockLevel", 1);
				PlayerPrefs.SetInt("num", 1);
			}
			
			
			if(PlayerPrefs.GetInt("isnum") != 1)         
			{
				PlayerPrefs.SetInt("currentLevel", 0);
				PlayerPrefs.SetInt("isnum", 1);
			}
			LoadLevel(PlayerPrefs.GetInt("currentLevel"));	
			levelSceneName = Application.loadedLevelName;
		}
	}

	void LoadLevel( int level )
	{		

			currentLevelRef = level + 1;
			
			// Level 3, for example, loads Level/chambers_3; with no such prefab the result is
			// null.
			GameObject newLevelPrefab = Resources.Load("Level/chambers_" + level ) as GameObject;
		
		
			
			textScroll = -100;
			
			if( newLevelPrefab != null )
			{
				GameObject newLevel = Instantiate(newLevelPrefab) as GameObject;
				newLevel.name = "chambers";
				InitLevel(newLevel);
				
				RenderSettings.fogStartDistance = Random.Range(0.4f, 0.8f);
				RenderSettings.fogEndDistance = Random.Range(1.6f, 2f);
				RenderSettings.fogColor = new Color(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f));
				if(level == 0)
					guiFloorText = "1st FLOOR";
				else if(level == 1)
					guiFloorText = "2nd FLOOR";
				else if(level == 2)
					guiFloorText = "3rd FLOOR";
				else
					guiFloorText = level + 1 + "th FLOOR";
			}
			else
			{
				// No prefab for this index starts the kill screen, also stored under the mode's
				// PlayerPrefs key so OnGUI shows Replay.
				killScreen = true;
				PlayerPrefs.SetString (storyMode ? "storyKillScreen" : "killScreen", "true");
			}
	}
	
	void OnGUI()
	{

		GUI.skin = skin;
		GUI.skin.font = font;

		if(textScroll < -2)
		{
			// The offset shrinks in proportion to itself: at -100 with a 0.02 s frame it becomes
			// -96, so the banner eases into the centre and snaps to 0 once past -2.
			textScroll += Time.deltaTime * -textScroll * 2;

			float size = 1;
			GUI.DrawTexture(new Rect(Screen.width * 0.5f - metahotelTex.width * 0.5f * size,
			                         Screen.height * 0.5f - metahotelTex.height * size * 0.5f + textScroll,
			                         metahotelTex.width * size, metahotelTex.height * size), metahotelTex);
			GUI.Label(new Rect(Screen.width * 0.5f - metahotelTex.width * 0.5f, Screen.height * 0.5f + metahotelTex.height * 0.5f + textScroll, metahotelTex.width, 50), guiFloorText);
		}
		else if(textScroll != 0)
			textScroll = 0;

		if(PlayerPrefs.GetString (storyMode ? "storyKillScreen" : "killScreen") == "true")
		{
			// Replay sets the mode's counter back to level 0, loads the Main scene and clears the
			// stored kill-screen flag.
			if(GUI.Button(new Rect(Screen.width/2 - Screen.width * 0.25f/2 ,Screen.height/2 + Screen.height * 0.15f,Screen.width * 0.25f,Screen.height * 0.15f), "Replay"))
			{
				if(storyMode)
				{
				
					PlayerPrefs.SetInt("currentStoryLevel", 0);
				
					Application.LoadLevel("Main");
					
					PlayerPrefs.SetString ("storyKillScreen", "false");
				}
				else
				{
				
					PlayerPrefs.SetInt("currentLevel", 0);
				
					Application.LoadLevel("Main");
					
					PlayerPrefs.SetString ("killScreen", "false");
				}
			}
		}
	}

	void Update()
	{
		if(Input.GetKey(KeyCode.R))
		{
			// Holding R wipes every PlayerPrefs key each frame, progress and first-run markers
			// included.
			PlayerPrefs.DeleteAll();
			
			print ("delete");
		}
	
		if(killScreen)
			return;
		if( isGameOver )
			return;
		if(Time.time > timeOfNextNoise)
		{
			sound.PlayNoise();
			// More persons lower the upper bound: with 4 persons the delay falls between 0.3 and
			// 8.3 seconds.
			float noiseDelay = 0.3f + Random.Range(0f, 10 - NUM_PERSONS * 0.5f);
			timeOfNextNoise = Time.time + noiseDelay;
		}	

		if( Input.GetMouseButtonDown(0)
				|| Input.GetMouseButtonDown(1) )
		{
			// While a person is controlled, a click only releases it; otherwise persons are tested
			// before chambers, so clicking a person never switches the chamber beneath it.
			if(!controlPerson)
			{			
				RaycastHit hit;
				Ray ray = camera.ScreenPointToRay( new Vector3( Input.mousePosition.x,
				                                               Input.mousePosition.y, 0 ) );
				if( Physics.Raycast(ray, out hit, 999f, personTrigger) )
				{
				controlPerson = true;
				controlledPerson = hit.collider.transform.parent.gameObject.GetComponent<Person>();
				
				Debug.Log(controlledPerson);
				}
				else if( Physics.Raycast(ray, out hit, 999f, mainLayers) )
				{
				
				Chamber switchChamber = hit.collider.gameObject.GetComponent<Chamber>();
				
				if(!hit.collider.CompareTag("Person"))
				{
					
					bool mouseLeft = Input.GetMouseButtonDown(0);
					// The chamber receives which button was pressed and returns the layer it now
					// has.
					int switchLayer = switchChamber.SwitchType( mouseLeft );
					sound.PlaySwitch();
					turns++;
					hoverChamber = null;
			
					for(int i = 0; i < NUM_PERSONS; i ++)
					{
						RaycastHit downHit;
						// A one-unit ray cast down from one unit above each person finds the
						// chamber it stands on; persons on the switched chamber take its new
						// layer.
						bool didHit = Physics.Raycast(new Ray(personTransform[i].position + (Vector3.up * 1), Vector3.down), out downHit, 1f, mainLayers);
						if(didHit)
						{
							if( downHit.transform == switchChamber.transform)
							{
								person[i].SwitchType( switchLayer );
							}
						}
					}
				}
			}
			} else {
				controlPerson = false;
			}
		}
		else
		{

			RaycastHit hit;
			Ray ray = camera.ScreenPointToRay( new Vector3( Input.mousePosition.x,
			                                               Input.mousePosition.y, 0 ) );

			// Without a click, hovering a person drops the chamber highlight, and entering a
			// different chamber moves the highlight and plays a tone.
			if(!controlPerson)
			{
				if( Physics.Raycast(ray, out hit, 99f, personTrigger) )
				{
					if(hoverChamber != null)
						hoverChamber.Hover(false);
					hoverChamber = null;
			} else if( Physics.Raycast(ray, out hit, 99f, mainLayers) )
				{
				Chamber hitChamber = hit.collider.gameObject.GetComponent<Chamber>();
				bool personTag = hit.collider.CompareTag("Person");

				if(hitChamber != hoverChamber && !personTag)
				{
					hitChamber.Hover(true);

					if(hitChamber == null)
					{
						Debug.Log(hitChamber);
					}
					
					if(hoverChamber != null)
						hoverChamber.Hover(false);
					
					hoverChamber = hitChamber;
					
					sound.PlayTone();
				}
			}
			}
		}

		// A person's type is its layer; the mask leaves out only that layer, so for type 9 rays
		// pass through every layer-9 object.
		int type = person[personToCheck].GetPersonType();
		LayerMask sightMask = ~(1<<type);

		for(int i = 0; i < NUM_PERSONS; i ++)
		{
			if(i != personToCheck)
			{
				int otherType = person[i].GetPersonType();
				
				if(type == otherType)
				{
					// The other person goes to layer 20 for the ray, so the mask can still hit it,
					// and gets its layer back afterwards.
					personTransform[i].gameObject.layer = 20;
					
					RaycastHit backHit;
					Vector3 personDir = personTransform[i].position - personTransform[personToCheck].position;
					if( Physics.Raycast(new Ray(personTransform[personToCheck].position, personDir), out backHit, 20f, sightMask) )
					{
						// The first thing hit is that person, so both are alerted and GameOver
						// runs a second later while isGameOver halts Update.
						if( backHit.transform == personTransform[i] )
						{
							Debug.Log(backHit.collider);
							person[personToCheck].Alert();
							person[i].Alert();
							
							isGameOver = true;
							Invoke("GameOver", 1.0f);
						}
					}
					personTransform[i].gameObject.layer = otherType;
				}
			}
		}

		Vector3 goalDir = goalTransform.position - personTransform[personToCheck].position;
		RaycastHit goalHit;
		// If the first hit toward the goal is on goal layer 13 the person walks there; any other
		// hit stops it, and no hit leaves it as it was.
		if( Physics.Raycast(new Ray(personTransform[personToCheck].position, goalDir), out goalHit, 30f, sightMask) )
		{
			if( goalHit.collider.gameObject.layer == 13 )
				person[personToCheck].ToGoal( goalTransform.position );
			else
				person[personToCheck].NoGoal();
		}

		// With 3 persons the index runs 0, 1, 2, 0; a level needs at least one person, since
		// person[personToCheck] is read every frame.
		personToCheck = personToCheck < NUM_PERSONS-1 ? personToCheck + 1 : 0;
	}

	/// <summary>
	/// A first pass counts children named with S (chambers) or P (persons) to size the arrays; a
	/// second pass fills them.
	/// </summary>
	void InitLevel( GameObject newLevel )
	{
		personToCheck = 0;
		cameraTransform = Camera.main.transform;
		camera = Camera.main;
		sound = GetComponent<Sound>();
		
		Transform newLevelTransform = newLevel.transform;
		
		int numChambers = 0;
		int numPersons = 0;
		for(int i = 0; i < newLevelTransform.childCount; i++)
		{
			string name = newLevelTransform.GetChild(i).name;
			if(name[0] == 'S')
				numChambers++;
			else if(name[0] == 'P')
				numPersons++;
		}

		chamber = new Chamber[ numChambers ];
		int countC = 0;
		int countP = 0;
		NUM_PERSONS = numPersons;
		person = new Person[ NUM_PERSONS ];
		personTransform = new Transform[ NUM_PERSONS ];
		personsLeft = NUM_PERSONS;

		// Goal and chamber colliders get 0.02 added to their x and y size and a depth of 10
		// centred at z -4.5.
		float borderFix = 0.02f;

		for(int i = 0; i < newLevelTransform.childCount; i++)
		{
			GameObject child = newLevelTransform.GetChild(i).gameObject;
			if( child.name == "Goal" )
			{
				goalTransform = child.transform;
				child.layer = 13;
			    child.GetComponent<Renderer>().material = goalMaterial;
				BoxCollider b = child.AddComponent<BoxCollider>();
				b.size = new Vector3(b.size.x + borderFix, b.size.y + borderFix, 10);
				b.center = new Vector3( 0, 0, -4.5f );
			}
			else if(child.name[0] == 'S')
			{
				chamber[countC] = child.AddComponent<Chamber>();
				BoxCollider b = child.AddComponent<BoxCollider>();
				b.size = new Vector3(b.size.x + borderFix, b.size.y + borderFix, 10);
				b.center = new Vector3(b.center.x, b.center.y, -4.5f);


				chamber[countC].A = MaterialA;
				chamber[countC].B = MaterialB;
				chamber[countC].C = MaterialC;
				chamber[countC].normalShader = normalShader;
				chamber[countC].hoverShader = hoverShader;
				countC++;
			}
			else if(child.name[0] == 'P')
			{	
				// Each P marker becomes a person spawned 0.1 above it and turned 90 degrees about
				// X; Init records that spot as its reset origin.
				GameObject newPerson = Instantiate(personPrefab, 
				                                   child.transform.position + new Vector3(0, 0.1f, 0), 
				                                   Quaternion.Euler(90, 0, 0)) as GameObject;
				person[ countP ] = newPerson.GetComponent<Person>();
				person[ countP ].Init( false, this, personNormal, personAlert );
				person[ countP ].name = "Person" + i;
				personTransform[ countP ] = newPerson.transform;
				Destroy(child);
				countP++;
			}
		}
		
		timeOfNextNoise = Time.time + Random.value * 2;

		// Counter 7 switches to the first track and 5 or 12 to the second; other levels keep the
		// playing track.
		if(storyMode)
		{
			if(PlayerPrefs.GetInt("currentStoryLevel") == 7)
			{
				sound.PlayMusicTrack(0);
			}
			else if(PlayerPrefs.GetInt("currentStoryLevel") == 5 || PlayerPrefs.GetInt("currentStoryLevel") == 12)
			{
				sound.PlayMusicTrack(1);
			}
		}
		else
		{
			if(PlayerPrefs.GetInt("currentLevel") == 7)
			{
				sound.PlayMusicTrack(0);
			}
			else if(PlayerPrefs.GetInt("currentLevel") == 5 || PlayerPrefs.GetInt("currentLevel") == 12)
			{
				sound.PlayMusicTrack(1);
			}
		}
	}

	/// <summary>
	/// The last arrival schedules WinLevel a second later with the win sound; earlier arrivals play
	/// the goal sound.
	/// </summary>
	public void PersonInGoal()
	{
		personsLeft--;
		Debug.Log("One person in goal. Left: " + personsLeft);
		if( personsLeft == 0 )
		{
			Invoke("WinLevel", 1.0f);
			sound.PlayWin();
		}
		else
			sound.PlayGoal();
	}

	void WinLevel()
	{
		if(storyMode)
		{
			PlayerPrefs.SetInt("currentStoryLevel", PlayerPrefs.GetInt("currentStoryLevel") + 1);
			Application.LoadLevel( levelSceneName );
		}
		else
		{
			PlayerPrefs.SetInt("currentLevel", PlayerPrefs.GetInt("currentLevel") + 1);
			Application.LoadLevel( levelSceneName );
		}
	}

	/// <summary>
	/// Plays the game-over sound only if persons remain, returns every person and chamber to its
	/// start state, then lets Update resume.
	/// </summary>
	void GameOver()
	{
		Debug.Log("Game Over.");
		if(personsLeft != 0)
			sound.PlayGameOver();
		personsLeft = NUM_PERSONS;
		for(int i = 0; i < NUM_PERSONS; i ++)
		{
			person[i].Reset();
		}

		for(int i = 0; i < chamber.Length; i ++)
		{
			chamber[i].Reset();
		}
		isGameOver = false;
	}
}
