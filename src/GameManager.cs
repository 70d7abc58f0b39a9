/*
 * Runs the main loop of one Unity game scene: start-up, controller menus, the hunger meter, camps,
 * player and enemy levels, a battery-powered console minigame and the ending sequence. Start
 * either loads saved stats or resets them, then hides the world behind a black camera. PlayerPos
 * shows the tutorial or schedules StageSet, and from there GameBegin and StartDelay spawn the
 * player and set gameStart, which unlocks most of Update. Update polls joystick buttons behind the
 * shared buttonOnce flag, which delayed ButtonDelay calls clear, and rewrites the HUD texts from
 * fields each frame. Other components call the public methods for pickups, camps, the console,
 * hunger, eating and kills, and timed steps are chained with Invoke by method name, so renaming
 * any invoked method silently breaks its chain. The static stat fields survive scene reloads, and
 * Save and Load copy them to and from PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour {

	/// <summary>
	/// Chooses which controls panel Update shows: false shows control1 and true shows control2.
	/// Button8 toggles it.
	/// </summary>
	bool inControl;
	/// <summary>
	/// Shared by JustHeal and EnemyBurn, so one heal or one burn blocks both. Update clears it only
	/// in frames where fireWeapon is inactive.
	/// </summary>
	bool justOnce;

	public AudioClip buttonSound;
	public GameObject gameOverText;

	public GameObject retryText;

	public GameObject quitText;

	public GameObject attackPointText;

	public GameObject stageText;

	public AudioClip enemylevelUpSound;

	public GameObject saveText;


	public GameObject defensePointText;

	public SimpleHealthBar staminaBar;

	public GameObject bgm1;

	public GameObject bgm2;

	bool justDodgeOK;
	public GameObject player;
	public AudioClip getGemSound;

	public GameObject mainCamera;

	public GameObject healEffect;

	public AudioClip deathVoice;
	bool healPower;

	bool firePower;

	bool stunPower;

	bool shieldPower;

	float healAmount;

	float fireAmount;

	float stunAmount;

	float shieldAmount;

	float addAttackPoint;
	IconSelector iconS;
	bool statusOn;

	public GameObject statusPanel;
	bool gameOverOK;
	bool gameStart;
	float health;
	float stamina;

	public GameObject normalCanvas;
	bool inTutorial;

	Animator anim;
	bool clearOK;
	public GameObject mushRoomNumberText;

	public GameObject foodLevel;

	public AudioClip getMushRoomSound;

	public AudioClip sendMushRoomSound;

	public GameObject stockMushRoomNumberText;

	public AudioClip eatMushRoomSound;

	public GameObject handMushRoom;

	public GameObject handWeapon;

	public GameObject mushRoomNumberText2;
	bool eatMush;

	public AudioClip hungerSound;

	public SimpleHealthBar expBar;

	public AudioClip levelUpSound;
	public GameObject levelText;

	public AudioClip closeBoxSound;
	/// <summary>
	/// Static, so other scripts read the value directly. Update recomputes it each frame; the
	/// attack counterpart also adds the icon bonus.
	/// </summary>
	public static float currentDefensePoint;

	public static float currentAttackPoint;

	public GameObject campNumberText;
	/// <summary>
	/// Five camp slots. The slot index is stored in each camp's CampObject, and newCamp2 keeps that
	/// camp's marker at the same index, so DestroyCamp can remove the pair together.
	/// </summary>
	private GameObject[] newCamp = new GameObject[5];
	private GameObject[] newCamp2 = new GameObject[5];

	public GameObject campPlace;

	public GameObject campPlace2;

	/// <summary>
	/// Slot of the currently selected camp, or -1 if none is selected. ToHouse respawns the player
	/// at this camp.
	/// </summary>
	int backCampNumber = -1;


	public Terrain terrain;

	bool useCampItem;

	/// <summary>
	/// Camps still available to build. buildCampNumber counts the ones placed; CraftC moves one
	/// from here to there, and DestroyCamp moves it back.
	/// </summary>
	int campNumber = 2;

	int buildCampNumber;

	int stockMushRoomNumber = 1;

	public AudioClip campSound;

	public AudioClip destroyCampSound;

	public AudioClip selectedCampSound;

	public GameObject baseObject;

	public GameObject hammerObj;

	public GameObject playerWeapon;

	public GameObject consoleWindow;

	public AudioClip consoleSound;

	public GameObject memoryGameObject;

	public GameObject uploadOKText;

	public GameObject uploadFailText;

	int batteryNumber;

	int systemSuccessNumber;

	public AudioClip successSound;

	public AudioClip failSound;
	int uiLayer;

	public PostProcessVolume volume;

	public GameObject systemSuccessNumberText;

	public GameObject batteryNumberText;

	public AudioClip getBatterySound;

	public GameObject batteryText;

	float stockSkinMg;

	float skinMG;

	public GameObject tower;

	public GameObject towerCamera;

	public GameObject enemyMaster;

	public GameObject bossMaster;

	public GameObject endingText;

	bool getMush;

	public GameObject endingText2;

	public GameObject endingPlayer;

	public GameObject supplyMaster;

	bool getSkin;

	int skinStockNumber;
	Vector3 playerPos2;
	bool posOnce;

	public GameObject endingCamera;

	GameObject[] playerPos;

	int skinNumber;

	SkinnedMeshRenderer skinA;

	int areaWhiteNumber;
	public Material[] skyBoxMat;
	bool inRunning;
	bool hungeronce;

	public GameObject quitTheGameText;

	bool quitTheGame;
	int mushRoomNumber;

	public GameObject yesText;

	public GameObject noText;

	public GameObject tutorialPanel;

	/// <summary>
	/// The hunger level. FixedUpdate raises it toward 107, eating lowers it, and Update draws
	/// foodLevel moved down by this amount.
	/// </summary>
	float foodLevelNumber;

	int mapNumber;

	/// <summary>
	/// Copied from Title3.modeSelect in Start. True means Start loads the saved game; false means
	/// it starts fresh stats.
	/// </summary>
	bool mode;
	/// <summary>
	/// Debounce flag for nearly every input and pickup. Anything that sets it also schedules
	/// ButtonDelay to clear it, and while it is set, every method that checks it does nothing.
	/// </summary>
	bool buttonOnce;

	public GameObject bigMaster;

	public GameObject mainUI;

	AudioSource playerVoice;

	GameObject selectedCampImage;

	public GameObject iconSelector;

	AudioSource audioSource;


	public GameObject getIconText;

	public GameObject healArm;

	public GameObject fireArm;

	public GameObject stunArm;

	public GameObject shieldArm;
	public GameObject fireWeapon;

	bool skinOnce;

	public GameObject getExpText;

	public AudioClip getExpSound;

	public GameObject windSound;

	bool endingOK1;

	bool endingOK2;

	public GameObject control1;

	public GameObject control2;

	TowerCamera towerB;

	Tower towerA;

	bool consoleSuccess;
	SphereCollider consoleCol;
	bool consoleOn;

	public GameObject killedBossNumberText;

	int bigEnemyNumber;

	bool endOnce;

	CameraFilterPack_TV_Noise effect1;
	ChromaticAberration chromatic;

	GameObject consoleA;
	PlayerAction playerA1;

	PlayerController playerC1;

	Vector3 startPos1;

	bool eating;

	float addRunning;

	/// <summary>
	/// Seconds spent in this scene. Update returns to the Title scene once it reaches 90.
	/// </summary>
	float taikenbanCounter;

	/// <summary>
	/// These statics outlive SceneManager.LoadScene, which is why Retry and Start reset them
	/// explicitly and not through field initialisers.
	/// </summary>
	public static float HPMax;
	public static float attackPoint;
	public static float defensePoint;
	public static float enemyAttackPoint;
	public static float enemyDefensePoint;
	public static float enemyForcePoint;

	/// <summary>
	/// m_basicExp and m_nextExpInterval feed GetNeedExp. The E-suffixed set below does the same for
	/// the enemy level.
	/// </summary>
	public int m_basicExp;
	public static int m_nextExpBase;
	public int m_nextExpInterval;
	/// <summary>
	/// Experience gained within the current level; AddExp resets it to 0 on level-up. The separate
	/// static exp is a spendable pool that the Plus methods draw from.
	/// </summary>
	public static float m_exp;
	public static int m_prevNeedExp;
	public static int m_needExp;
	public int m_levelMax;

	public int m_basicExpE;
	public static int m_nextExpBaseE;
	public int m_nextExpIntervalE;
	public static float m_expE;
	public static int m_prevNeedExpE;
	public static int m_needExpE;
	public int m_levelMaxE;

	public float attackFrom;
	public float attackTo;
	public float defenseFrom;
	public float defenseTo;
	public float enemyAttackFrom;
	public float enemyAttackTo;
	public float enemyDefenseFrom;
	public float enemyDefenseTo;
	public float enemyHPMaxFrom;
	public float enemyHPMaxTo;

	bool inLockOn;

	public GameObject[] englishInfo;
	public GameObject[] japaneseInfo;
	bool language;

	public static float staminaMax = 100f;
	public static float friendHPMax = 100f;
	public static float enemyHPMax = 50f;
	/// <summary>
	/// Spendable experience. AddExp adds to it, and each Plus method takes 20 from it.
	/// </summary>
	public static float exp = 30f;
	public static int m_level = 1;
	public static int m_levelE = 1;


	void Start () {

		Cursor.visible = false;

		RenderSettings.skybox = skyBoxMat[0];

		// Title3.modeSelect is a static set before this scene loads. It picks between continuing a
		// saved game and starting a new one.
		mode = Title3.modeSelect;

		if (mode)
		{
			Load();
			player.GetComponent< SimplePlayerHealth >().HPMaxSet(friendHPMax);
		}

		else
		{
			// These subtract-self forms just assign constants: level becomes 1, exp 0, need 30,
			// base 0. The 30 and 60 are replaced a few lines down by GetNeedExp and
			// GetNeedExpEnemy.
			m_level -= (m_level - 1);
			m_exp -= m_exp;
			m_needExp -= (m_needExp - 30);
			m_nextExpBase -= m_nextExpBase;

			m_levelE -= (m_levelE - 1);
			m_expE -= m_expE;
			m_needExpE -= (m_needExpE - 60);
			m_nextExpBaseE -= m_nextExpBaseE;
			attackPoint = attackFrom;
			defensePoint = defenseFrom;
			enemyAttackPoint = enemyAttackFrom;
			enemyDefensePoint = enemyDefenseFrom;
			enemyHPMax = enemyHPMaxFrom;
			attackPointText.GetComponent<TextMeshProUGUI>().text = currentAttackPoint.ToString("f1");
			defensePointText.GetComponent<TextMeshProUGUI>().text = currentDefensePoint.ToString("f1");
		}

		// TryGetSettings fills chromatic only if the profile has that effect. Later code writes
		// chromatic.active without checking it.
		if (volume.profile.TryGetSettings(out chromatic))
		{
			chromatic.active = true;
		}
		
		control1.SetActive(true);
		control2.SetActive(false);
		getExpText.SetActive(false);

		healArm.SetActive(false);
		stunArm.SetActive(false);
		shieldArm.SetActive(false);
		fireArm.SetActive(false);

		getIconText.SetActive(false);
		iconS = iconSelector.GetComponent<IconSelector>();
		statusPanel.SetActive(false);
		tutorialPanel.SetActive(false);
		quitTheGameText.SetActive(false);

		endingCamera.SetActive(false);

		endingText2.SetActive(false);
		endingText.SetActive(false);
		towerA = tower.GetComponent<Tower>();

		towerB = towerCamera.GetComponent<TowerCamera>();

		towerCamera.SetActive(false);
		batteryText.SetActive(false);
		// Only the noise filter is fetched here. ConsoleOn and ConsoleOff switch it on and off.
		effect1 = mainCamera.GetComponent<CameraFilterPack_TV_Noise>();
		effect1.enabled = false;


		uploadOKText.SetActive(false);
		uploadFailText.SetActive(false);
		hammerObj.SetActive(false);

		memoryGameObject.SetActive(false);

		playerA1 =  player.GetComponent<PlayerAction>();
		playerC1 = player.GetComponent<PlayerController>();
		// Movement and actions stay disabled until StartDelay or Decide enable them, so input
		// cannot move the hidden player during the intro.
		playerA1.enabled = false;
		playerC1.enabled = false;

		uiLayer = LayerMask.NameToLayer("UI"); 

		handMushRoom.SetActive(false);

		audioSource = GetComponent<AudioSource>();


		gameOverText.SetActive(false);
		stageText.SetActive(true);

		saveText.SetActive(false);






		consoleWindow.SetActive(false);




		healEffect.SetActive(false);

		// Whichever branch ran above, the need values are recomputed from the current level. At
		// level 1 this gives m_basicExp + interval * 0 = m_basicExp, so a loaded NeedExp is
		// overwritten too.
		m_needExp = GetNeedExp(m_level);

		m_needExpE = GetNeedExpEnemy(m_levelE);

		bgm1.SetActive(true);
		bgm2.SetActive(false);

		// The player stays inactive until GameBegin finds a spawn point.
		player.SetActive(false);

		currentAttackPoint = attackPoint + addAttackPoint;
		currentDefensePoint = defensePoint;

		expBar.UpdateBar(m_exp, m_needExp);
		Camera.main.clearFlags = CameraClearFlags.SolidColor; 
		Camera.main.backgroundColor = Color.black;
		// GetMask with no names returns 0, so the camera draws nothing over its black background
		// until StartDelay restores the skybox.
		Camera.main.cullingMask = LayerMask.GetMask( );

		attackPointText.GetComponent<TextMeshProUGUI>().text = currentAttackPoint.ToString("f1");

		defensePointText.GetComponent<TextMeshProUGUI>().text = currentDefensePoint.ToString("f1");

	levelText.GetComponent<TextMeshProUGUI>().text = m_level.ToString();
	foodLevel.transform.position = new Vector3(0f, -foodLevelNumber, 0f); 
	}

	
	void Update () {
		// Counts up for 90 seconds and then reloads Title, wherever play has got to by then.
		if(taikenbanCounter < 90f)
        {
			taikenbanCounter += Time.deltaTime;
        }
if(taikenbanCounter >= 90f)
        {
			taikenbanCounter = 0;
			
			SceneManager.LoadScene("Title");
        }

// Runs every tutorial frame, re-applying the active language to both arrays of info objects.
if(inTutorial)
        {
			if(!language)
            {
			for (int i = 0; i < englishInfo.Length; i++)
			{
				englishInfo[i].SetActive(true);
			}
			for (int i = 0; i < japaneseInfo.Length; i++)
			{
				japaneseInfo[i].SetActive(false);
			}

			}
			else
			{
			for (int i = 0; i < englishInfo.Length; i++)
			{
				englishInfo[i].SetActive(false);
			}

			for (int i = 0; i < japaneseInfo.Length; i++)
			{
				japaneseInfo[i].SetActive(true);
			}
			}
        }

		if(inTutorial)
        {
			// Closing the tutorial stores Tuto = 1, so PlayerPos skips it next time, and StageSet
			// follows 2 seconds later.
			if(Input.GetKeyDown (KeyCode.Joystick1Button0) && buttonOnce == false)
			{
				inTutorial = false;
				buttonOnce = true;
				audioSource.PlayOneShot(buttonSound);
				PlayerPrefs.SetInt("Tuto",1);
				tutorialPanel.SetActive(false);
				Invoke("StageSet",2f);
				Invoke("ButtonDelay",0.6f);
			}
					// Both language branches test buttonOnce. The first sets it, so the second
					// cannot flip the language back in the same frame.
					if(Input.GetKeyDown (KeyCode.Joystick1Button1) && buttonOnce == false && language == false)
			{
				buttonOnce = true;

				language = true;

				Invoke("ButtonDelay",0.6f);
			}

			if(Input.GetKeyDown (KeyCode.Joystick1Button1) && buttonOnce == false && language == true)
			{
				buttonOnce = true;
				
				language = false;

				Invoke("ButtonDelay",0.6f);
			}

		}

		// While game over is showing, only retry (Button2) and quit (Button3) are read. buttonOnce
		// is never cleared here, so only one choice is taken.
		if(gameOverOK == true)
        {
if(Input.GetKeyDown (KeyCode.Joystick1Button2) && buttonOnce == false)
			{
				buttonOnce = true;
				audioSource.PlayOneShot(buttonSound);
				anim = retryText.GetComponent<Animator>();
				anim.SetBool("Select",true);
				Invoke("Retry",5f);
			}
if(Input.GetKeyDown (KeyCode.Joystick1Button3) && buttonOnce == false)
			{
				buttonOnce = true;
				audioSource.PlayOneShot(buttonSound);
				anim = quitText.GetComponent<Animator>();
				anim.SetBool("Select",true);
				Invoke("End",5f);
			}
			// Returning here skips all gameplay input and HUD updates below.
			return;
        }

		if(quitTheGame == true)
        {
			// Yes quits the application after 5 seconds. No restores the world through BackToGame
			// after 5 seconds but frees the buttons after 1.
			if(Input.GetKeyDown (KeyCode.Joystick1Button2) && buttonOnce == false)
			{
				buttonOnce = true;
				audioSource.PlayOneShot(buttonSound);
				anim = yesText.GetComponent<Animator>();
				anim.SetBool("Select",true);
				Invoke("QuitTheGame",5f);
			}
		
			if(Input.GetKeyDown (KeyCode.Joystick1Button3) && buttonOnce == false)
			{
				buttonOnce = true;
				audioSource.PlayOneShot(buttonSound);
				anim = noText.GetComponent<Animator>();
				anim.SetBool("Select",true);
				Invoke("BackToGame",5f);
				Invoke("ButtonDelay",1f);
			}
			return;
		}

		// gameStart is set only by StartDelay, so nothing below runs before the player has
		// spawned.
		if(gameStart == false)
        {
			return;
        }

		

		GameObject playerObject = GameObject.FindGameObjectWithTag("Player");
        if (playerObject != null)
        {				
            PlayerAction playerAction = playerObject.GetComponent<PlayerAction>();
            // The stamina is read only while PlayerAction is enabled, which keeps the last value
            // during pickups and menus.
            if (playerAction.enabled) 
            {

				stamina = playerAction.StaminaPass();
            }
        }
if(!statusOn)
        {

			// D-pad right saves. D-pad up saves and opens the quit prompt. Both are ignored while
			// the status panel is open.
			if (Input.GetAxisRaw("D_PAD") > 0 && buttonOnce == false)
			{
				buttonOnce = true;
				audioSource.PlayOneShot(buttonSound);
				Save();
				Invoke("ButtonDelay",0.6f);
			}

		
		
		

			if (Input.GetAxisRaw("D_PADV") > 0 && buttonOnce == false )
			{
				if(!quitTheGame)
				{
				buttonOnce = true;
				audioSource.PlayOneShot(buttonSound);
				// Deactivating the player and every spawner master freezes the world while the
				// prompt waits for an answer.
				player.SetActive(false);
				enemyMaster.SetActive(false);
				bossMaster.SetActive(false);
				supplyMaster.SetActive(false);
				bigMaster.SetActive(false);
				quitTheGame = true;
				Save();
				quitTheGameText.SetActive(true);
				Invoke("ButtonDelay",0.6f);
				}
				
			}
        }
		// Button2 opens the status panel and the next check closes it. Opening sets buttonOnce, so
		// the close check cannot fire in the same frame, and the 2-second delay keeps it shut
		// until then.
		if(Input.GetKeyDown (KeyCode.Joystick1Button2) && buttonOnce == false && statusOn == false)
		{
			statusOn = true;
			buttonOnce = true;

			mainUI.SetActive(false);

			audioSource.PlayOneShot(buttonSound);
			player.SetActive(false);
			enemyMaster.SetActive(false);
			bossMaster.SetActive(false);
			bigMaster.SetActive(false);
			supplyMaster.SetActive(false);
			chromatic.active = false;
			statusPanel.SetActive(true);
			Invoke("ButtonDelay",2f);
		}

		if(Input.GetKeyDown (KeyCode.Joystick1Button2) && buttonOnce == false && statusOn == true)
		{
			statusOn = false;
			buttonOnce = true;

			mainUI.SetActive(true);

			audioSource.PlayOneShot(buttonSound);
			player.SetActive(true);
			enemyMaster.SetActive(true);
			bigMaster.SetActive(true);
			bossMaster.SetActive(true);
			supplyMaster.SetActive(true);
			statusPanel.SetActive(false);
			chromatic.active = true;
			Invoke("ButtonDelay",1.5f);
		}
			// After the ending has started, both controls panels stay hidden.
			if(endOnce == false)
        {
			if(inControl == false)
			{
				control1.SetActive(true);
				control2.SetActive(false);
			}
			else
			{
				control1.SetActive(false);
				control2.SetActive(true);
			}
			
			
		}
		else
		{
		control1.SetActive(false);
			control2.SetActive(false);
		}

		// As with the language toggle, the first branch sets buttonOnce so the second cannot undo
		// it in the same frame.
		if(Input.GetKeyDown (KeyCode.Joystick1Button8) && buttonOnce == false && inControl == false)
		{
			buttonOnce = true;

			inControl =  true;

			Invoke("ButtonDelay",1.3f);
		}
		
		if(Input.GetKeyDown (KeyCode.Joystick1Button8) && buttonOnce == false && inControl == true)
		{
			buttonOnce = true;
		
			inControl = false;

			Invoke("ButtonDelay",1.3f);
		}

		if(player != null)
		{
		SimplePlayerHealth healthScript = player.GetComponent<SimplePlayerHealth>();
		health = healthScript.PHealth();
		}

		


		// Eating needs at least one mushroom in hand and no meal already playing. EatEnd, at the
		// end of the eat animation, clears eatMush and applies the food.
		if(Input.GetKeyDown (KeyCode.Joystick1Button3) && buttonOnce == false && mushRoomNumber != 0 && eatMush == false)
		{
			buttonOnce = true;
			eatMush = true;
			EatMushRoom();

			Invoke("ButtonDelay",1f);
		}
       // Camps cannot be built while locked on. useCampItem stays set until CraftC finishes, about
       // 2 seconds later, or until CampSet finds no camps left.
       if (Input.GetKeyDown(KeyCode.Joystick1Button6) && buttonOnce == false && useCampItem == false && !inLockOn)
       {
            buttonOnce = true;
            useCampItem = true;
            CampSet();
            Invoke("ButtonDelay",0.6f);
        }
		

       // Keeps the selected camp's marker image turned the same way as the player.
       if (selectedCampImage != null && selectedCampImage.activeSelf)
       {
       selectedCampImage.transform.rotation = player.transform.rotation;
       }  

		// The icon selector supplies a bonus that is added to the base attack, never stored into
		// attackPoint.
		addAttackPoint = iconS.ResultNumber();

		inLockOn = playerA1.LockStatus();

		// Recomputed every frame, so texts set in other methods from the current values are
		// corrected here one frame later.
		currentAttackPoint = attackPoint + addAttackPoint;
		currentDefensePoint = defensePoint;

		attackPointText.GetComponent<TextMeshProUGUI>().text = currentAttackPoint.ToString("f1");

		defensePointText.GetComponent<TextMeshProUGUI>().text = currentDefensePoint.ToString("f1");

		campNumberText.GetComponent<TextMeshProUGUI>().text =  "x" + campNumber;


		// Moves foodLevel down by the hunger value; for example, hunger 40 puts it at local y =
		// -40.
		foodLevel.transform.localPosition = new Vector3(0f, -foodLevelNumber, 0f);

		mushRoomNumberText.GetComponent<TextMeshProUGUI>().text = "x" + mushRoomNumber;
		mushRoomNumberText2.GetComponent<TextMeshProUGUI>().text = "x" + mushRoomNumber;

		stockMushRoomNumberText.GetComponent<TextMeshProUGUI>().text = "x" + stockMushRoomNumber;

		systemSuccessNumberText.GetComponent<TextMeshProUGUI>().text = "x" + systemSuccessNumber;

		batteryNumberText.GetComponent<TextMeshProUGUI>().text = batteryNumber.ToString();

		killedBossNumberText.GetComponent<TextMeshProUGUI>().text = bigEnemyNumber.ToString();

		expBar.UpdateBar(m_exp, m_needExp);




		levelText.GetComponent<TextMeshProUGUI>().text = m_level.ToString();

		inRunning = playerC1.RunOK();

		// When running, each FixedUpdate step adds 0.04 more hunger on top of the time-based rise.
		if(inRunning == true)
        {
			addRunning = 0.04f;
        }
		else
		{
			addRunning = 0f;

		}

		// endingOK2 is set by EndingC. After that, any key returns to Title.
		if(endingOK2 == true)
        {
if (Input.anyKeyDown && endingOK2 == true)
        {
			audioSource.PlayOneShot(buttonSound);
        SceneManager.LoadScene("Title");
        }
        }
        // The ending needs 20 console successes and 20 big-enemy kills. endOnce makes it start
        // only once, with ToEnd2 running 3 seconds later.
        if (systemSuccessNumber >= 20 && bigEnemyNumber >= 20)
        {
			if(endOnce == false)
            {
				endOnce = true;
			mainUI.SetActive(false);
			Invoke("ToEnd2", 3f);
            }

        }

		// Icon powers and amounts are copied each frame. The getter methods below return these
		// copies, and the arm objects mirror the flags.
		healPower = iconS.IsHealActive;
		firePower = iconS.IsBurnActive;
		shieldPower = iconS.IsShieldActive;
		stunPower = iconS.IsStunActive;

		healAmount = iconS.HealAmount;
		fireAmount = iconS.BurnDamage;
		shieldAmount = iconS.DamageReductionRate;
		stunAmount = iconS.StunDuration;

		healArm.SetActive(healPower);
		fireArm.SetActive(firePower);
		stunArm.SetActive(stunPower);
		shieldArm.SetActive(shieldPower);

		if(player != null)
		{
			justDodgeOK = playerA1.JustDodgeOn();
		}

		// This is checked every frame during a just-dodge, and JustHeal rolls 1 in 3 on each call,
		// so a heal usually lands within a few frames unless justOnce is already set.
		if(justDodgeOK && healPower)
		{
			JustHeal();
		}

		// Only this line resets justOnce. It happens whenever fireWeapon is inactive.
		if(!fireWeapon.activeSelf)
		{
			justOnce = false;
		}

	}

	    public bool ShieldPower()
    {
		return shieldPower;
    }



	   public float ShieldAmount()
    {
        return shieldAmount;
    }

	    public bool StunPower()
    {
		return stunPower;
    }

        public float StunAmount()
    {
        return stunAmount;
    }

	void JustHeal()
	{
		// Random.Range(0,3) with ints returns 0, 1 or 2, so only a 0, one call in three, goes on.
		if(Random.Range(0,3) != 0)
		{
			return;
		}
		if(justOnce == false)
		{
			justOnce = true;
			healEffect.SetActive(true);
			player.GetComponent< SimplePlayerHealth >().HPPlus(healAmount);
			// The heal effect stays visible for 2 seconds.
			Invoke("HealDelay",2f);
		}
	}

	public void EnemyBurn(GameObject ene)
	{
		// Same 1-in-3 roll as JustHeal, followed by a fixed 20 damage. The burn applies only while
		// fireWeapon is active, the fire icon is on, and justOnce is clear.
		if(Random.Range(0,3) != 0)
		{
			return;
		}
		if(fireWeapon.activeSelf && firePower && justOnce == false)
		{
			justOnce = true;
			ene.GetComponent<EnemyAI.EnemyHealth>().TakeDamage3(ene.transform.position, ene.transform.position, 20f, null, null);
		}
	}

	void QuitTheGame()
	{
		Application.Quit();
	}

	/// <summary>
	/// Reached 5 seconds after choosing No. It undoes what the quit prompt hid and clears the No
	/// selection animation.
	/// </summary>
	void BackToGame()
	{
		noText.GetComponent<Animator>().SetBool("Select",false);
		quitTheGame = false;
		quitTheGameText.SetActive(false);
		player.SetActive(true);
		enemyMaster.SetActive(true);
		bossMaster.SetActive(true);
		bigMaster.SetActive(true);
		supplyMaster.SetActive(true);
	}

	/// <summary>
	/// The count is capped at 20, which is the ending's threshold, and saved at once under Big.
	/// </summary>
	public void BigEnemyKilled()
	{
		bigEnemyNumber++;
		killedBossNumberText.GetComponent<TextMeshProUGUI>().text = bigEnemyNumber.ToString();
		if(bigEnemyNumber >= 20)
		{
			bigEnemyNumber = 20;
		}
		PlayerPrefs.SetInt("Big",bigEnemyNumber);
	}

	public int BigEnemyNum()
	{
		return bigEnemyNumber;
	}

	/// <summary>
	/// After 60 seconds, clears the skin state and sets skinMG to 0.1, the amount UseFood adds to
	/// hunger.
	/// </summary>
	IEnumerator SkinUse()
	{
		yield return new WaitForSeconds(60f);
		skinOnce = false;
		getSkin = false;
		skinNumber = 0;
		skinMG = 0.1f;
	}

	public int SkinNumber()
	{
		return skinNumber;
	}

	/// <summary>
	/// Batteries cap at 10. Each one is saved at once under Bat, and the pickup text hides after 3
	/// seconds.
	/// </summary>
	public void BatteryGet()
	{
		if(batteryNumber >= 10)
		{
			return;
		}
		batteryText.SetActive(true);
		audioSource.PlayOneShot(getBatterySound);
		batteryNumber++;
		PlayerPrefs.SetInt("Bat",batteryNumber);
		batteryNumberText.GetComponent<TextMeshProUGUI>().text = batteryNumber.ToString();
		Invoke("BDelay",3f);
	}

	void BDelay()
	{
		batteryText.SetActive(false);
	}

	/// <summary>
	/// With no camps left, it only clears useCampItem. Otherwise it shows the hammer, plays the
	/// craft animation and places the camp in CraftC 2 seconds later.
	/// </summary>
	public void CampSet()
	{
		if(campNumber == 0)
		{
			useCampItem = false;
			return;
		}
		hammerObj.SetActive(true);
		playerWeapon.SetActive(false);
		player.GetComponent<Animator>().SetBool("Craft",true);
		Invoke("CraftC",2f);
	}

	void CraftC()
	{
		campNumber--;
		buildCampNumber++;
		campNumberText.GetComponent<TextMeshProUGUI>().text =  "x" + campNumber;

		// Refreshes the player field from the Player tag before using its position.
		player = GameObject.FindGameObjectWithTag("Player");

		// SampleHeight gives the height relative to the terrain, so the terrain's y is added. With
		// the terrain at y = -10 and a sample of 15, the camp sits at y = 5 + 0.9.
		Vector3 campPos = player.transform.position + player.transform.forward * 4f;
		float campHeight = terrain.SampleHeight(campPos);
		Vector3 markPos = player.transform.position + player.transform.forward * 6f + player.transform.right * 3f;
		float markHeight = terrain.SampleHeight(markPos);

		Vector3 campWorldPos = new Vector3(campPos.x, campHeight + terrain.GetPosition().y, campPos.z);
		Vector3 markWorldPos = new Vector3(markPos.x, markHeight + terrain.GetPosition().y, markPos.z);

		// The first free slot is used, so a slot freed by DestroyCamp is filled again. AddExp keeps
		// campNumber plus buildCampNumber at 5 or fewer, which matches the 5-slot arrays.
		int index = System.Array.FindIndex(newCamp, c => c == null);
		newCamp[index] = Instantiate(campPlace, campWorldPos + new Vector3(0f,0.9f,0f), player.transform.rotation);
		// The camp learns its slot, and DestroyCamp and SelectedCamp read it back through
		// CampNumberReturn.
		newCamp[index].GetComponent<CampObject>().CampNumberIn(index);
		newCamp2[index] = Instantiate(campPlace2, markWorldPos + new Vector3(0f,1.6f,0f), Quaternion.Euler(-90f,0f,0f));

		useCampItem = false;

		Animator playerAnim = player.GetComponent<Animator>();
		hammerObj.SetActive(false);
		playerWeapon.SetActive(true);
		playerAnim.SetBool("Craft",false);
	}

	/// <summary>
	/// Returns the camp to stock and clears any selection, since the selected slot may be the one
	/// being destroyed. Both the camp and its marker are destroyed.
	/// </summary>
	public void DestroyCamp(GameObject cam)
	{
		int number = cam.GetComponent<CampObject>().CampNumberReturn();
		audioSource.PlayOneShot(destroyCampSound);
		campNumber++;
		buildCampNumber--;
		backCampNumber = -1;
		campNumberText.GetComponent<TextMeshProUGUI>().text =  "x" + campNumber;
		Destroy(newCamp[number]);
		Destroy(newCamp2[number]);
	}

	/// <summary>
	/// Hides the marker image on every Camp-tagged object, then toggles. Picking a different camp
	/// selects it; picking the selected one again leaves all hidden and sets backCampNumber to -1.
	/// </summary>
	public void SelectedCamp(GameObject cam)
	{
		int number = cam.GetComponent<CampObject>().CampNumberReturn();
		audioSource.PlayOneShot(selectedCampSound);

		GameObject[] camps = GameObject.FindGameObjectsWithTag("Camp");
		for (int i = 0; i < camps.Length; i++)
		{
			camps[i].transform.Find("Canvas/Image").gameObject.SetActive(false);
		}
		selectedCampImage = newCamp[number].transform.Find("Canvas/Image").gameObject;

		if(backCampNumber != number)
		{
			Debug.Log("SELECT");
			selectedCampImage.SetActive(true);
			backCampNumber = number;
		}
		else
		{
			if(selectedCampImage.activeSelf)
			{
				selectedCampImage.SetActive(false);
			}
			backCampNumber = -1;
		}
	}

	/// <summary>
	/// Adds skinMG to hunger. skinMG is 0 until SkinUse sets it to 0.1.
	/// </summary>
	public void UseFood()
	{
		foodLevelNumber += skinMG;
	}

	/// <summary>
	/// Hunger does not rise while the console is open or while the player is locked on.
	/// </summary>
	void FixedUpdate()
	{
		if (consoleOn || inLockOn) 
		{
			return; 
		}
		// In FixedUpdate, Time.deltaTime is the fixed step. At 50 steps a second, walking adds 1.3
		// a second, so going from 0 to the 107 cap takes about 82 seconds; running adds 2 more a
		// second.
		foodLevelNumber = foodLevelNumber + Time.deltaTime * 1.3f + addRunning;
		if (foodLevelNumber >= 107f)
		{
			foodLevelNumber = 107f;
			// hungeronce makes the Hunger animation start only once per starvation. ToHouse clears
			// it.
			if(hungeronce == false)
			{
				hungeronce = true;
				player.GetComponent<Animator>().SetBool("Hunger",true);
			}

		}
	}
        /// <summary>
        /// Called once hunger has run its course. After 3 seconds ToHouse moves the player back and
        /// resets the meter.
        /// </summary>
        public void HungerOn()
        {
		audioSource.PlayOneShot(hungerSound);
		Invoke("ToHouse",3f);
        }
	public void ConsoleOn(SphereCollider col, GameObject con)
	{
		// Each console use costs one battery. With none, nothing happens.
		if(batteryNumber == 0)
		{
			return;
		}
		// consoleOn guards against a second trigger while the minigame is open.
		if(!consoleOn)
        {
			batteryNumber -= 1;
			enemyMaster.SetActive(false);
			bossMaster.SetActive(false);
			bigMaster.SetActive(false);
			batteryNumberText.GetComponent<TextMeshProUGUI>().text = batteryNumber.ToString();
			bgm1.SetActive(false);
			bgm2.SetActive(false);
			windSound.SetActive(false);
			effect1.enabled = true;
			chromatic.active = false;
			consoleOn = true;
			consoleCol = col;
			consoleA = con;
			
			// Culling to only the UI layer hides the 3D world behind the console window.
			Camera.main.cullingMask = 1 << uiLayer;

			player.SetActive(false);
			// The console's trigger is disabled so the player cannot start it again. The console
			// object itself is destroyed in ConsoleOff.
			consoleCol.enabled = false;
			audioSource.PlayOneShot(consoleSound);
			consoleWindow.SetActive(true);
			Invoke("Memory",2f);
        }
	}
		void Memory()
		{
			memoryGameObject.SetActive(true);
		}
		/// <summary>
		/// Restores everything ConsoleOn changed and destroys the console object. On success it
		/// counts toward the ending and shows the tower after 3 seconds; on failure it only shows
		/// the fail text for 3 seconds.
		/// </summary>
		public void ConsoleOff(bool suc)
        {
			consoleSuccess = suc;
		playerC1.enabled = true;
		playerA1.enabled = true;
            effect1.enabled = false;
			chromatic.active = true;
			
			bgm1.SetActive(true);
			bgm2.SetActive(false);

			windSound.SetActive(true);
            enemyMaster.SetActive(true);
			bossMaster.SetActive(true);
			bigMaster.SetActive(true);
			player.SetActive(true);
			
            Camera.main.clearFlags = CameraClearFlags.Skybox;
            Camera.main.cullingMask = LayerMask.NameToLayer("Everything");
			
			consoleWindow.SetActive(false);
			memoryGameObject.SetActive(false);
			consoleOn = false;	

			if(consoleA != null)
			{
				Destroy(consoleA);
			}
       

			if (consoleSuccess)
			{
				systemSuccessNumber++;
				systemSuccessNumberText.GetComponent<TextMeshProUGUI>().text = systemSuccessNumber.ToString();
				audioSource.PlayOneShot(successSound);
				uploadOKText.SetActive(true);
				Destroy(consoleA);

			Invoke("TextD2",3f);


			}
			else
			{
			audioSource.PlayOneShot(failSound);
				uploadFailText.SetActive(true);
				Destroy(consoleA);
				Invoke("TextD",3f);
			}
		}
        void TextD()
        {
            uploadFailText.SetActive(false);
        }

		/// <summary>
		/// Hides the world and shows the tower growing through towerCamera. OnCameraReachedTop
		/// brings the world back.
		/// </summary>
		void TextD2()
        {
			uploadOKText.SetActive(false);
			towerCamera.SetActive(true);
			towerA.GrowOnce();

			towerB.StartFollow();
			player.SetActive(false);
			enemyMaster.SetActive(false);
			bossMaster.SetActive(false);
				bigMaster.SetActive(false);
			supplyMaster.SetActive(false);
        }

		public void OnCameraReachedTop()
        {
            Debug.Log("タワーの頂上に到達しました！");
			towerCamera.SetActive(false);
			player.SetActive(true);
			enemyMaster.SetActive(true);
			bigMaster.SetActive(true);
			bossMaster.SetActive(true);
			supplyMaster.SetActive(true);
        }

		/// <summary>
		/// endingOK1 makes the ending run once. It switches music and skybox, hides gameplay,
		/// enlarges the tower, and triggers the camera animation after 8 seconds.
		/// </summary>
		void ToEnd2()
		{
			if(endingOK1 == false)
			{
				endingOK1 = true;
			bgm1.SetActive(false);
			bgm2.SetActive(true);
			RenderSettings.skybox = skyBoxMat[1];
			enemyMaster.SetActive(false);
			bossMaster.SetActive(false);
			supplyMaster.SetActive(false);
			bigMaster.SetActive(false);

			player.SetActive(false);

			endingPlayer.SetActive(true);

			endingCamera.SetActive(true);

			tower.transform.position = new Vector3(500,-225,500);

			tower.transform.localScale = new Vector3(50,200,50);

			bgm1.SetActive(false);
			bgm2.SetActive(true);
			
			Invoke("EndingB",8f);
			}
		}

		void EndingB()
        {
			endingCamera.GetComponent<Animator>().SetTrigger("End");
        }

		/// <summary>
		/// EndingC follows 8 seconds later and sets endingOK2, which lets Update return to Title on
		/// any key.
		/// </summary>
		public void EndingTextOn()
        {
			endingText.SetActive(true);
			Invoke("EndingC",8f);
        }
		void EndingC()
        {
			if(endingOK2 == false)
            {
				endingOK2 = true;
			endingText2.SetActive(true);
            }
        }
		/// <summary>
		/// Re-enables the console trigger after 10 seconds.
		/// </summary>
		IEnumerator ConsoleOff2()
        {
            yield return new WaitForSeconds(10f);
            consoleCol.enabled = true;
            
        }


		/// <summary>
		/// The player is deactivated around the move, like GameBegin's disable-move-enable of the
		/// CharacterController. The player goes to the selected camp, or to the spawn position
		/// stored by StartDelay when none is selected.
		/// </summary>
		void ToHouse()
        {
			player.SetActive(false);

			GameObject.FindGameObjectsWithTag("Camp");
			if(backCampNumber != -1)
			{
				player.transform.position = newCamp[backCampNumber].transform.position;
			}
			else
			{
				player.transform.position = playerPos2;
			}

			player.SetActive(true);

			player.GetComponent<Animator>().SetBool("Hunger",false);
			// Starving empties the mushrooms in hand and resets hunger to 0.
			foodLevelNumber = 0;
			mushRoomNumber = 0;
			hungeronce = false;

        }




		/// <summary>
		/// getMush makes overlapping pickups count once, and the hand holds at most 20. Actions are
		/// disabled for 1.5 seconds until ACD2.
		/// </summary>
		public void GetMushRoom()
        {
			if(getMush==false)
			{
				getMush = true;
			playerA1.enabled = false;
			audioSource.PlayOneShot(getMushRoomSound);
			if(mushRoomNumber < 20)
			{
				mushRoomNumber = mushRoomNumber + 1;
				mushRoomNumberText.GetComponent<TextMeshProUGUI>().text =  "x" + mushRoomNumber;
				}

			}
			Invoke("ACD2",1.5f);
		}
		void ACD2()
        {
			getMush = false;
			playerA1.enabled = true;
			playerA1.MushRoomEnd();

        }

		/// <summary>
		/// Moves nothing out of the hand here: the stock grows by one, up to 50.
		/// </summary>
		public void SendMushRoom()
		{
		playerA1.enabled = false;
		audioSource.PlayOneShot(sendMushRoomSound);
		if(stockMushRoomNumber < 50)
		{
		stockMushRoomNumber = stockMushRoomNumber + 1;
		}
		Invoke("ACD2",1.5f);
		}

		public void EatMushRoom()
		{
                handMushRoom.SetActive(true);
        player.GetComponent<Animator>().SetTrigger("Eat");
		}
		/// <summary>
		/// Each meal lowers hunger by 25, with no lower bound here: 10 becomes -15.
		/// </summary>
		public void EatEnd()
		{
			handMushRoom.SetActive(false);
			audioSource.PlayOneShot(eatMushRoomSound);
			foodLevelNumber = foodLevelNumber - 25;
			mushRoomNumber--;
			mushRoomNumberText.GetComponent<TextMeshProUGUI>().text = "x" + mushRoomNumber;
			eatMush = false;
		}
		public bool EatMush()
		{
			return eatMush;
		}

		/// <summary>
		/// Moves one mushroom from stock to hand. Only stock 0 stops it; the 20 cap of GetMushRoom
		/// does not apply on this path.
		/// </summary>
		public void TakeMushRoom()
		{
		if(stockMushRoomNumber == 0)
		{
			return;
		}

		playerA1.enabled = false;

		audioSource.PlayOneShot(buttonSound);
		
		stockMushRoomNumber = stockMushRoomNumber - 1;

		mushRoomNumber = mushRoomNumber + 1;

		mushRoomNumberText.GetComponent<TextMeshProUGUI>().text =  "x" + mushRoomNumber;
		mushRoomNumberText2.GetComponent<TextMeshProUGUI>().text =  "x" + mushRoomNumber;
		stockMushRoomNumberText.GetComponent<TextMeshProUGUI>().text =  "x" + stockMushRoomNumber;

		Invoke("ACD",1.5f);
		}
		void ACD()
        {
			playerA1.enabled = true;
        }
	public void ExitStock()
	{
		playerA1.enabled = false;

		playerA1.StockEnd();

        audioSource.PlayOneShot(closeBoxSound);


		Invoke("ACD",1.5f);
		}
	public float ExpReturn()
        {
	    return exp;
        }





    void ToEnd()
        {
            SceneManager.LoadScene("Ending");
        }




/// <summary>
/// Shares buttonOnce with the input, so a death voice blocks buttons for 3 seconds and is skipped
/// if a button was just pressed.
/// </summary>
public void DeathVoice()
	{
		if(buttonOnce == false)
		{
		buttonOnce = true;
		player.transform.Find("Voice").gameObject.GetComponent<AudioSource>().PlayOneShot(deathVoice);
		Invoke("ButtonDelay",3f);
		}
	}


	public void StageSet()
	{		
		GameBegin();
	}

	void GameBegin()
	{
		// posOnce makes the spawn search run only once per scene load.
		if(!posOnce)
		{
			posOnce = true;

		// A missing terrain returns before the camera and StartDelay, so gameStart is never set.
		if (terrain == null || terrain.terrainData == null)
        {
            Debug.LogError("シーン内の Terrain が見つからない、または TerrainData が設定されていません。");
            return;
        }

        Vector3 terrainPosition = terrain.transform.position;
        Vector3 terrainSize = terrain.terrainData.size;

        // The center is taken in the XZ plane: each spawn point's y and the center's y are both
        // zeroed before measuring.
        Vector3 terrainCenter = terrainPosition + terrainSize / 2f;

        float searchRadius = 600f;

        GameObject[] spawnPoints = GameObject.FindGameObjectsWithTag("PSpawnPoint");
        List<GameObject> validSpawnPoints = new List<GameObject>();

        foreach (GameObject spawnPoint in spawnPoints)
        {
            Vector3 spawnPosition = spawnPoint.transform.position;
            spawnPosition.y = 0;
            Vector3 terrainCenter0 = new Vector3(terrainCenter.x,0f,terrainCenter.z);
            float distance = Vector3.Distance(terrainCenter0, spawnPosition);

            // A point 700 units from the terrain center is skipped; one at 500 is kept.
            if (distance <= searchRadius)
            {
                validSpawnPoints.Add(spawnPoint);
            }
        }

		if(validSpawnPoints.Count > 0)
        {
            int randomIndex = UnityEngine.Random.Range(0, validSpawnPoints.Count);
            var cc = player.GetComponent<CharacterController>();
			// The CharacterController is disabled while moving so the new position takes effect.
			// The player starts 16 units above the point.
			cc.enabled = false;
				player.transform.position = validSpawnPoints[randomIndex].transform.position + new Vector3(0f,16f,0f);
				cc.enabled = true;
				player.SetActive(true);
			
        }
		else
        {
            Debug.LogWarning("Terrainの中心から半径500以内に有効なPSpawnPointが見つかりませんでした。");
        }
		}


mainCamera.SetActive(true);

	

		stageText.SetActive(false);

		Invoke("StartDelay",1.5f);
	}

	/// <summary>
	/// Stores the spawn position as ToHouse's fallback, places the base 3 units ahead and 3 to the
	/// right on the terrain, then restores the camera and control and sets gameStart.
	/// </summary>
	void StartDelay()
	{
		 // プレイヤーの初期位置を保存
        playerPos2 = player.transform.position;

		Vector3 playerPos = player.transform.position + player.transform.forward * 3f + player.transform.right * 3f;
		float terrainHeight2 = terrain.SampleHeight(playerPos);
		Vector3 worldPosition2 = new Vector3(playerPos.x, terrainHeight2 + terrain.GetPosition().y, playerPos.z);

		// The integer Random.Range gives a yaw of 0 to 359 degrees.
		Instantiate(baseObject,worldPosition2,Quaternion.Euler(0,Random.Range(0,360),0));

		
                    Camera.main.clearFlags = CameraClearFlags.Skybox;
                    Camera.main.cullingMask = LayerMask.NameToLayer("Everything");
					playerA1.enabled = true;
                    playerC1.enabled = true;
					gameStart = true;
	}

	public bool GameOverOK()
    {
        return gameOverOK;
    }

	public bool GameStart()
    {
        return gameStart;
    }


	void End()
    {
        Application.Quit ();
    }


    

    /// <summary>
    ///  ここから下は、仲間にする場合のスクリプト
    /// </summary>


	public void HireFriend()
    {
         
        
    }

        void HireDelay()
    {

    }




    public void SubFootP()
    {
        

    }



	    public void FriendDeath()
    {
       

    }
	
    /// <summary>
    ///  ここから上は、仲間にする場合のスクリプト
    /// </summary>



    void Clear()
    {
        if(clearOK == false)
        {
            playerC1.enabled = false;
            clearOK = true;
            
            Invoke("PanelOn",5f);
            
        }
    }

    /// <summary>
    /// A pickup landing within the debounce window of any button press is lost. Otherwise there is
    /// a 50/50 choice between a random icon (index 0 to 58) and a heal of 5 to 19.
    /// </summary>
    public void GetGem()
	{
		
		if(buttonOnce == false)
		{
			buttonOnce = true;
			audioSource.PlayOneShot(getGemSound);
			int i = Random.Range(0,2);
			if(i == 0)
			{
				
                       getIconText.SetActive(true);

                    int resultNumber = Random.Range(0, 59);

                    Sprite resultIcon = iconS.GetIconA(resultNumber);

                    iconS.AddNewIcon(resultIcon);
                    Debug.Log(resultIcon);

                    Invoke("IconD", 3f);
            }
			else
			{
        player.GetComponent< SimplePlayerHealth >().HPPlus(Random.Range(5,20));	
          
				healEffect.SetActive(true);
        Invoke("HealDelay",2f);
			}

			Invoke("ButtonDelay",0.2f);
		}
		

	}

	public void GetIcon()
	{
		
		if(buttonOnce == false)
		{
			buttonOnce = true;
			audioSource.PlayOneShot(getGemSound);
			
			getIconText.SetActive(true);

			int resultNumber = Random.Range(0, 59);

			Sprite resultIcon = iconS.GetIconA(resultNumber);

			iconS.AddNewIcon(resultIcon);

			Invoke("IconD", 3f);
			
		

			Invoke("ButtonDelay",0.2f);
		}
		

	}

	/// <summary>
	/// The gain is 1 to 9, because the integer upper bound is exclusive.
	/// </summary>
	public void GetExp()
	{
		
		if(buttonOnce == false)
		{
			buttonOnce = true;
			audioSource.PlayOneShot(getExpSound);
            
			getExpText.SetActive(true);
			int i = Random.Range(1,10);
			getExpText.GetComponent<TextMeshProUGUI>().text = "GET EXP +" + i.ToString();
			AddExp(i);
			Invoke("ExpD", 3f);
			
			
		

			Invoke("ButtonDelay",0.2f);
		}
		

	}

	public void GetHeal()
	{

		if(buttonOnce == false)
		{
			buttonOnce = true;

			// Heals 2 to 7.
			player.GetComponent< SimplePlayerHealth >().HPPlus(Random.Range(2,8));	
          
				healEffect.SetActive(true);
        Invoke("HealDelay",2f);

			Invoke("ButtonDelay",0.2f);

		}

	}

	void ExpD()
	{
		getExpText.SetActive(false);
	}

	void IconD()
    {
        getIconText.SetActive(false);

    }

	void HealDelay ()
    {
        healEffect.SetActive(false);
    }




	public bool ClearOK()
    {
        return clearOK;
    }
	/// <summary>
	/// Writes stats, counters and both level states to PlayerPrefs; the saved text hides after 3
	/// seconds.
	/// </summary>
	void Save()
	{
		
		saveText.SetActive(true);
		PlayerPrefs.SetFloat("HPMax",friendHPMax);
		PlayerPrefs.SetFloat("HP",health);
		PlayerPrefs.SetInt("NExpBase",m_nextExpBase);
		PlayerPrefs.SetInt("Level",m_level);
		PlayerPrefs.SetFloat("Exp",m_exp);
		PlayerPrefs.SetInt("PNeedExp",m_prevNeedExp);
		PlayerPrefs.SetInt("NeedExp",m_needExp);
		PlayerPrefs.SetFloat("Stamina",staminaMax);
		PlayerPrefs.SetFloat("EHPMax",enemyHPMax);
		PlayerPrefs.SetInt("NExpBaseE",m_nextExpBaseE);
		PlayerPrefs.SetInt("LevelE",m_levelE);
		PlayerPrefs.SetFloat("ExpE",m_expE);
		PlayerPrefs.SetInt("PNeedExpE",m_prevNeedExpE);
		PlayerPrefs.SetInt("NeedExpE",m_needExpE);
		PlayerPrefs.SetFloat("AP",attackPoint);
		PlayerPrefs.SetFloat("EAP",enemyAttackPoint);
		PlayerPrefs.SetFloat("DP",defensePoint);
		PlayerPrefs.SetFloat("EDP",enemyDefensePoint);
		PlayerPrefs.SetInt("StockM",stockMushRoomNumber);
		PlayerPrefs.SetInt("HandM",mushRoomNumber);
		PlayerPrefs.SetInt("Camp",campNumber);
		PlayerPrefs.SetInt("System",systemSuccessNumber);
		PlayerPrefs.SetInt("Bat",batteryNumber);
		PlayerPrefs.SetInt("Big",bigEnemyNumber);

		Invoke("SaveD",3f);
	}

	void SaveD()
	{
		saveText.SetActive(false);
	}

	void Load()
	{
		// HPMax marks that a save exists. Without it, the same fresh reset as in Start runs.
		if(PlayerPrefs.HasKey("HPMax"))
		{
			friendHPMax = PlayerPrefs.GetFloat("HPMax");
            m_nextExpBase = PlayerPrefs.GetInt("NExpBase");
            m_level = PlayerPrefs.GetInt("Level");
            m_exp = PlayerPrefs.GetFloat("Exp");
            m_prevNeedExp = PlayerPrefs.GetInt("PNeedExp");
            m_needExp = PlayerPrefs.GetInt("NeedExp");
			enemyHPMax = PlayerPrefs.GetFloat("EHPMax");
            m_nextExpBaseE = PlayerPrefs.GetInt("NExpBaseE");
            m_levelE = PlayerPrefs.GetInt("LevelE");
            m_expE = PlayerPrefs.GetFloat("ExpE");
            m_prevNeedExpE = PlayerPrefs.GetInt("PNeedExpE");
            m_needExpE = PlayerPrefs.GetInt("NeedExpE");
			attackPoint = PlayerPrefs.GetFloat("AP");
			enemyAttackPoint = PlayerPrefs.GetFloat("EAP");
            defensePoint = PlayerPrefs.GetFloat("DP");
			enemyDefensePoint = PlayerPrefs.GetFloat("EDP");	
            staminaMax  = PlayerPrefs.GetFloat("Stamina");
            enemyHPMax  = PlayerPrefs.GetFloat("EHPMax");

			attackPointText.GetComponent<TextMeshProUGUI>().text = ":" + attackPoint.ToString("f1");
			defensePointText.GetComponent<TextMeshProUGUI>().text = ":" + defensePoint.ToString("f1");

			stockMushRoomNumber = PlayerPrefs.GetInt("StockM");
			mushRoomNumber = PlayerPrefs.GetInt("HandM");
			campNumber = PlayerPrefs.GetInt("Camp");
			systemSuccessNumber = PlayerPrefs.GetInt("System");
			batteryNumber = PlayerPrefs.GetInt("Bat");
			bigEnemyNumber = PlayerPrefs.GetInt("Big");

        
		}
		else
		{
			m_level -= (m_level - 1);
			m_exp -= m_exp;
			m_needExp -= (m_needExp - 30);
			m_nextExpBase -= m_nextExpBase;

			m_levelE -= (m_levelE - 1);
			m_expE -= m_expE;
			m_needExpE -= (m_needExpE - 60);
			m_nextExpBaseE -= m_nextExpBaseE;
			attackPoint = attackFrom;
			defensePoint = defenseFrom;
			enemyAttackPoint = enemyAttackFrom;
			enemyDefensePoint = enemyDefenseFrom;
			enemyHPMax = enemyHPMaxFrom;
			attackPointText.GetComponent<TextMeshProUGUI>().text = currentAttackPoint.ToString("f1");
			defensePointText.GetComponent<TextMeshProUGUI>().text = currentDefensePoint.ToString("f1");
		}

	}
	void ButtonDelay()
	{
		buttonOnce = false;
	}

	public float FriendAttackP()
    {
        return attackPoint;
    }

	void GameOver()
	{
		if(gameOverOK == false)
		{
		// Blacks out the camera as in Start. gameOverOK then routes Update into the retry/quit
		// branch.
		Camera.main.clearFlags = CameraClearFlags.SolidColor; 
		Camera.main.backgroundColor = Color.black;
		Camera.main.cullingMask = LayerMask.GetMask( );
		
		gameOverOK = true;
		gameOverText.SetActive(true);

		}
	

	}


	/// <summary>
	/// Resets the statics to fixed values and reloads Main. The new Start then reloads or resets
	/// them according to mode and recomputes the need values.
	/// </summary>
	void Retry()
	{
		m_level -= (m_level - 1);
		m_exp -= m_exp;
		m_needExp -= (m_needExp - 50);
		m_nextExpBase -= m_nextExpBase;

		m_levelE -= (m_levelE - 1);
		m_expE -= m_expE;
		m_needExpE -= (m_needExpE - 50);
		m_nextExpBaseE -= m_nextExpBaseE;
		attackPoint -= attackPoint - 2;
		defensePoint -= defensePoint - 0.1f;
		enemyAttackPoint -= enemyAttackPoint - 2;
		enemyDefensePoint -= enemyDefensePoint - 0.1f;
		enemyHPMax -= enemyHPMax - 40;
		friendHPMax  -= friendHPMax - 100;
			attackPointText.GetComponent<TextMeshProUGUI>().text = ":" + currentAttackPoint.ToString("f1");
		defensePointText.GetComponent<TextMeshProUGUI>().text = ":" + currentDefensePoint.ToString("f1");
		SceneManager.LoadScene("Main");
	}

	/// <summary>
	/// Game over shows 6 seconds after this call.
	/// </summary>
	public void GCountPlus()
    {
		

        Invoke("GameOver",6f);
		
    }

	public void PlayerPos()
	{
		// GetInt returns 0 for a missing key, so a first run shows the tutorial. Tuto = 1 skips
		// it, with StageSet 3 seconds later.
		int tutorial = PlayerPrefs.GetInt("Tuto");

		if(tutorial == 0 && inTutorial == false)
		{
			inTutorial = true;
						tutorialPanel.SetActive(true);
		}

		if(tutorial == 1)
		{
			
						Invoke("StageSet",3f);
		}
		   
	}


	public void AddExp(float expa)
    {
        
        // The gain goes both to level progress and to the spendable pool.
        m_exp += expa;

        exp += expa;

        expBar.UpdateBar(m_exp, m_needExp);

        // At level 1 the full need counts. Later levels need only the gap since the last
        // threshold. With basic 30 and interval 10: level 1 needs 30; level 2 needs 40 - 30 = 10;
        // level 3 needs 70 - 40 = 30.
        if (m_level == 1)
        {
            if (m_exp < m_needExp)
            {
                return;
            }
        }
        else
        {
            if (m_exp < (m_needExp - m_nextExpBase))
            {
                return;
            }
        }

        m_level++;
		// Each level-up adds a camp only while stock plus placed camps stay under 5, matching the
		// five slots.
		if(campNumber + buildCampNumber < 5)
		{
			campNumber++;
			campNumberText.GetComponent<TextMeshProUGUI>().text =  "x" + campNumber;
		}
        
		
        levelText.GetComponent<TextMeshProUGUI>().text = m_level.ToString();
		audioSource.PlayOneShot(levelUpSound);

        m_prevNeedExp = m_needExp;
        m_nextExpBase = m_needExp;
        m_needExp = GetNeedExp(m_level);

        // Progress restarts at 0, so any extra past the threshold is dropped. One call raises at
        // most one level.
        m_exp = 0;

        expBar.UpdateBar(m_exp, m_needExp);

        // Mathf.Lerp clamps t to 0..1, so levels past m_levelMax keep the To values. This
        // overwrites any attack or defense bought through AttackPlus or DefensePlus.
        float t = (float)(m_level - 1) / (m_levelMax - 1);
        attackPoint = Mathf.Lerp(attackFrom, attackTo, t);
        defensePoint = Mathf.Lerp(defenseFrom, defenseTo, t);

        attackPointText.GetComponent<TextMeshProUGUI>().text = currentAttackPoint.ToString("f1");

        defensePointText.GetComponent<TextMeshProUGUI>().text = currentDefensePoint.ToString("f1");

    }

    private int GetNeedExp(int level)
    {
        // need = basic + interval * (level - 1)². With basic 30 and interval 10, level 3 gives 30
        // + 10 * 4 = 70.
        return (m_basicExp + (m_nextExpInterval * ((level - 1) * (level - 1))));
    }

    /// <summary>
    /// The parameter hides the static exp pool, so enemy experience never touches it. Otherwise
    /// this works like AddExp, and enemy HP max is rounded to a whole number.
    /// </summary>
    public void AddExpEnemy(float exp)
    {

        m_expE += exp;

        if (m_levelE == 1)
        {
            if (m_expE < m_needExpE)
            {
                return;
            }
        }
        else
        {
            if (m_expE < (m_needExpE - m_nextExpBaseE))
            {
                return;
            }
        }
		audioSource.PlayOneShot(enemylevelUpSound);
        m_levelE++;
        m_prevNeedExpE = m_needExpE;
        m_nextExpBaseE = m_needExpE;
        m_needExpE = GetNeedExpEnemy(m_levelE);

        m_expE = 0;

        float t = (float)(m_levelE - 1) / (m_levelMaxE - 1);
        enemyAttackPoint = Mathf.Lerp(enemyAttackFrom, enemyAttackTo, t);
        enemyDefensePoint = Mathf.Lerp(enemyDefenseFrom, enemyDefenseTo, t);
        enemyHPMax = Mathf.RoundToInt(Mathf.Lerp(enemyHPMaxFrom, enemyHPMaxTo, t));
        
    }

    private int GetNeedExpEnemy(int level)
    {
        return (m_basicExpE + (m_nextExpIntervalE * ((level - 1) * (level - 1))));
    }



    /// <summary>
    /// Each upgrade costs 20 from the exp pool and is capped. HP max takes +1 up to 200; the
    /// methods below give attack +0.1 up to 50, defense +0.1 up to 5 and stamina +1 up to 150.
    /// </summary>
    public void HPPlus()
    {
        if (exp >= 20 && buttonOnce == false && friendHPMax < 200)
        {
            buttonOnce = true;
            audioSource.PlayOneShot(buttonSound);
			exp -= 20;
            friendHPMax += 1;
            if (friendHPMax > 200f )
            {
                friendHPMax = 200;
            }
            Invoke("ButtonDelay",0.6f);
        }
    }

    public void AttackPlus()
    {
        if (exp >= 20 && buttonOnce == false && attackPoint < 50)
        {
            buttonOnce = true;
            audioSource.PlayOneShot(buttonSound);
			exp -= 20;
            attackPoint += 0.1f;
            if (attackPoint > 50f)
            {
                attackPoint = 50;
            }
            Invoke("ButtonDelay",0.6f);
        }
    }

    public void DefensePlus()
    {
        if (exp >= 20 && buttonOnce == false && defensePoint < 5)
        {
            buttonOnce = true;
            audioSource.PlayOneShot(buttonSound);
			exp -= 20;
            defensePoint += 0.1f;
            if (defensePoint > 5f)
            {
                defensePoint = 5;
            }
            Invoke("ButtonDelay",0.6f);
        }
    }

    public void StaminaPlus()
    {
        if (exp >= 20 && buttonOnce == false && staminaMax < 150)
        {
          buttonOnce = true;
            audioSource.PlayOneShot(buttonSound);
			exp -= 20;
            staminaMax += 1;
            if (staminaMax > 150f)
            {
                staminaMax = 150;
            }
            Invoke("ButtonDelay",0.6f);
        }
    }

	/// <summary>
	/// Saves, shows the normal canvas and re-enables player movement and actions.
	/// </summary>
	public void Decide()
    {
if(buttonOnce == false)
{
			buttonOnce = true;
			Save();
            normalCanvas.SetActive(true);
			audioSource.PlayOneShot(buttonSound);
			playerC1.enabled = true;
					playerA1.enabled = true;
						Invoke("ButtonDelay",1.3f);
							
}
	
        }
}
