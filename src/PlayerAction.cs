/*
 * Drives the player character in Unity. Each frame it reads joystick input to attack, hold the
 * shield, toggle the static heal-sword flag, use a camp and start four directional dodges, applies
 * gravity through the CharacterController and turns toward the camera's lock-on target. Dodge
 * flags are set by input or by animation events and cleared by timed Invoke calls; while a flag is
 * set, FixedUpdate moves the character and OnTriggerEnter ignores hits. A just dodge near an
 * attacking enemy doubles the attack multiplier and briefly lowers Time.timeScale, and both are
 * counted down in unscaled time. OnTriggerEnter sends tagged colliders to blocking, damage,
 * pickups or menu canvases, using damageOnce and itemGet flags that Invoke resets. Start must run
 * first because it caches the GameManager, components and sword trail that the later code uses.
 */
using System.Collections;
using UnityEngine;
using ThirdPersonCameraWithLockOn;
using Tiny;
using UnityEngine.UI;

public class PlayerAction : MonoBehaviour
{
    /// <summary>
    /// Downward acceleration in units per second squared, added to ido.y on each airborne frame.
    /// </summary>
    private float gravity = 80f;

    /// <summary>
    /// TryJustDodge copies the buff duration into justDodgeTimer. Update counts that timer down in
    /// unscaled seconds, so slow motion does not stretch the buff.
    /// </summary>
    [Header("Just Dodge Settings")]
    public float justDodgeBuffDuration = 3f;  // バフ持続時間
                                              // JD距離制御

    private float justDodgeDistance = 3f;
    /// <summary>
    /// Length of the slow motion in real seconds, because slowMoTimer is reduced by
    /// unscaledDeltaTime. At scale 0.3, 0.3 real seconds advance about 0.09 seconds of game time.
    /// </summary>
    public float justDodgeSlowMoDuration = 0.3f;
    /// <summary>
    /// Written to Time.timeScale when a just dodge succeeds. fixedDeltaTime is scaled with it, so
    /// 0.3 gives 0.02 × 0.3 = 0.006.
    /// </summary>
    public float slowMoScale = 0.3f;
    /// <summary>
    /// Restored to Time.timeScale when slowMoTimer runs out. Any other timeScale in effect at that
    /// moment is overwritten.
    /// </summary>
    private float defaultTimeScale = 1f;
    /// <summary>
    /// Read through Multipier. It is 2 while the just-dodge buff is active and 1 otherwise.
    /// </summary>
    private float attackMultiplier = 1f;

    /// <summary>
    /// While true, Update starts Effect2 once. Effect2 clears this flag after 20 seconds, and
    /// Update then stops starting it.
    /// </summary>
    private bool effectOn = true;

    /// <summary>
    /// Current stamina. An attack needs more than 9 and StaminaMinus takes 10, so any attack that
    /// is allowed leaves at least 0 before clamping.
    /// </summary>
    private float stamina = 100f;

    // Animator component 

    Animator anim;

    // for is attacking or not
    bool attackOK;

    /// <summary>
    /// Located in Start by its bone path. SwordName returns its name.
    /// </summary>
    GameObject sword;

    GameObject sword2;

    //剣の当たり判定
    BoxCollider swordB;

    BoxCollider swordB2;

    //攻撃音
    public AudioClip swordSwingSound;

    //回避音
    public AudioClip dodgeSound;

    //被弾音
    public AudioClip damageSound;

    /// <summary>
    /// Played whenever the shield stops a sword or a punch.
    /// </summary>
    public AudioClip blockSound;

    AudioSource audioSource;

    public GameObject bloodEffect;

    GameObject gameManager;

    /// <summary>
    /// Queried every Update for shield power, shield amount and game start, so OnTriggerEnter works
    /// with the values from the last frame.
    /// </summary>
    GameManager manager;

    CharacterController controller;

    /// <summary>
    /// Disabled while the mushroom or stock menu is open, and re-enabled when that menu closes.
    /// </summary>
    PlayerController playerC;

    //Playerに貼り付ける
    public RuntimeAnimatorController animController1;
    public RuntimeAnimatorController animController2;

    //盾使用可能
    bool shieldOK;

    //回避使用可能
    bool dodgeOK;

    //CapsuleCollder取得
    CapsuleCollider capA;

    /// <summary>
    /// Receives the current stamina and a maximum on every change. FixedUpdate passes staminaMax,
    /// while StaminaOn passes 100.
    /// </summary>
    public SimpleHealthBar staminaBar;

    //盾オブジェクト
    GameObject shield;

    //盾の当たり判定
    BoxCollider shieldB;

    /// <summary>
    /// Set by the first hit that lands and cleared 0.2 s later by DamageDelay. Until then every
    /// later damage branch is skipped, including the branch for the other weapon tag.
    /// </summary>
    bool damageOnce;

    /// <summary>
    /// Holds one effect per special attack. Update keeps only the element at index specialAttack −
    /// 1 visible, so the numbering starts at 1.
    /// </summary>
    public GameObject[] swordeffect;
    public GameObject trailObject;
    public GameObject swordObject;

    public GameObject trailEffect;

    public GameObject[] slashPlace;
    public GameObject rightEffect;
    public GameObject leftEffect;
    public AudioClip slideSound;

    public GameObject swordObject2;
    public GameObject blockEffect;
    public GameObject normalSword;
    public GameObject healSword;

    public AudioClip healSwordSound;

    //敵探知
    int monstLen;
    /// <summary>
    /// tmpDis, nearDis and targetObj are working state for SearchEnemy's nearest-enemy scan.
    /// </summary>
    float tmpDis;
    float nearDis;
    GameObject targetObj;
    GameObject nearEnemy;

    //索敵
    int enemyLength;

    /// <summary>
    /// While true, OnTriggerEnter ignores every collider and TryJustDodge returns at once, so a
    /// running buff cannot be extended.
    /// </summary>
    public bool justDodgeActive = false;
    /// <summary>
    /// Percent damage reduction, copied from the manager every frame. For example, 40 leaves 60% of
    /// enemyAttackPoint in the shield-power evade branch.
    /// </summary>
    private float shieldAmount;
    private bool shieldPower;
    private float justDodgeTimer = 0f;
    private float slowMoTimer = 0f;

    /// <summary>
    /// Only cleared when the buff ends.
    /// </summary>
    bool soundOnce;

    int apMax;

    /// <summary>
    /// Recomputed each frame as one unit above the player's origin.
    /// </summary>
    Vector3 bloodPos;

    bool breakOK;

    /// <summary>
    /// Static, so it is shared by every instance and read by other classes as
    /// PlayerAction.healSwordOn. While true, the special sword effect stays hidden.
    /// </summary>
    public static bool healSwordOn = false;

    /// <summary>
    /// Set once by DeathAnim. After that, OnTriggerEnter returns before handling anything.
    /// </summary>
    bool death;

    /// <summary>
    /// While this canvas or the stock canvas is active, attack input is ignored.
    /// </summary>
    public GameObject mushRoomCanvas;

    public Button mushRoomButton;

    public GameObject stockMushRoomCanvas;

    public Button stockButton;

    public AudioClip stockSound;

    /// <summary>
    /// Makes sure only one Effect2 coroutine is pending at a time.
    /// </summary>
    bool effectOnce;
    bool effectOnce2;



    /// <summary>
    /// Comes from trailObject. BoxOn and BoxOff switch the sword collider through it.
    /// </summary>
    TrailCollider trailCollider;

    /// <summary>
    /// The spear child of the sword. Its Trail component becomes trailB.
    /// </summary>
    GameObject dummySword;

    public AudioClip[] battleVoice;

    public GameObject voice;

    AudioSource voiceA;

    /// <summary>
    /// With 0, every sword effect is hidden. With n &gt; 0, element n − 1 is shown unless the heal
    /// sword is on.
    /// </summary>
    int specialAttack;

    ThirdPersonCameraWithLockOn.ThirdPersonCamera thirdC;

    GameObject mainCam;

    /// <summary>
    /// Pulled from the camera each frame and may be null. Its name picks justDodgeDistance.
    /// </summary>
    GameObject lockOnTarget;

    /// <summary>
    /// True only while the camera is in the LockOn state with a target. LockStatus exposes it.
    /// </summary>
    bool lockOn;

    bool buttonDelay;

    /// <summary>
    /// Side and back dodge flags. Input sets them and Invoke clears them 0.3 s later. While any is
    /// set, FixedUpdate slides the character, TryJustDodge can succeed and OnTriggerEnter ignores
    /// hits.
    /// </summary>
    bool dodgeROK;
    bool dodgeLOK;
    bool dodgeBOK;

    /// <summary>
    /// Copied from the camera each frame and compared with CamStates.LockOn.
    /// </summary>
    ThirdPersonCameraWithLockOn.ThirdPersonCamera.CamStates camstate;

    int statusP;

    bool gameStart;

    bool ghostOK;

    /// <summary>
    /// One debounce shared by the heal-sword toggle and both camp actions, released by ButtonDelay
    /// after 0.6 or 0.8 s.
    /// </summary>
    bool buttonOnce;

    float animSpeed;

    bool shieldOn;

    bool oneKill;

    bool nearEnemy2;

    bool nearEnemyOnce;



    /// <summary>
    /// Set by SwordNumSet and returned by CurrentSwordNumber.
    /// </summary>
    int currentSword;

    bool whichCamA;

    float defenseP;

    int attackNumber;
    int defenseNumber;
    int avoidanceNumber;
    bool turnNumber;
    int turnFirst;
    bool once;
    int turnPlus;
    float shieldMg;

    bool cardOnce;

    /// <summary>
    /// Debounce for pickup triggers, released by ItemDelay after 0.6 or 1 s.
    /// </summary>
    bool itemGet;

    bool updateOnce;

    GameObject helpedMan;

    float cardStamina;
    float cardDefense;
    float cardRange;

    BoxCollider capS;

    int currentSword2;

    /// <summary>
    /// Seconds spent without attacking. Regeneration starts once it passes the threshold, and
    /// attack input or RegainZero resets it.
    /// </summary>
    float regainTime;

    /// <summary>
    /// Refreshed from GameManager.staminaMax every Update and used as the regeneration cap in
    /// FixedUpdate.
    /// </summary>
    float staminaMax;
    /// <summary>
    /// Subtracted from unshielded sword damage. For example, 20 attack minus 5 defence gives 15.
    /// </summary>
    float playerDP;

    /// <summary>
    /// Set on entering a House trigger and cleared by the FireDelay coroutines after 30 or 10 s.
    /// </summary>
    bool bonFireOnce;

    Trail trailB;

    /// <summary>
    /// The mushroom whose menu is open, destroyed by MushRoomEnd.
    /// </summary>
    GameObject mushRoom;

    /// <summary>
    /// inStock and inMushRoom keep a menu from reopening. Each is cleared one second after its menu
    /// closes.
    /// </summary>
    bool inStock;
    bool inMushRoom;

    /// <summary>
    /// The Credit trigger's collider. It is disabled when the stock menu opens and re-enabled five
    /// seconds after StockEnd.
    /// </summary>
    SphereCollider stockCol;

    public void Eat()
    {
        manager.EatEnd();
    }

    public void HungerOn()
    {
        manager.HungerOn();
    }

    /// <summary>
    /// Returns the same flag as AttackB and Attack. It is true from PerformAttack until AttackDelay
    /// clears it.
    /// </summary>
    public bool AttackOK()
    {
        return attackOK;
    }

    public void CampS()
    {
        audioSource.PlayOneShot(campSound);
    }

    //最初の処理
    void Start()
    {



        // All special sword effects start hidden. Update then shows the selected one.
        for (int i = 0; i < swordeffect.Length; i++)
        {

            swordeffect[i].SetActive(false);
        }

        trailCollider = trailObject.GetComponent<TrailCollider>();

        staminaMax = GameManager.staminaMax;

        lockOn = true;

        stockMushRoomCanvas.SetActive(false);

        flameSword.SetActive(false);

        mushRoomCanvas.SetActive(false);

        // Needs an object named exactly GameManager in the scene. Every later call to manager
        // depends on it.
        gameManager = GameObject.Find("GameManager");

        manager = gameManager.GetComponent<GameManager>();

        audioSource = GetComponent<AudioSource>();

        anim = GetComponent<Animator>();

        playerC = GetComponent<PlayerController>();

        controller = GetComponent<CharacterController>();
        
        // The rig must contain this exact bone path. Transform.Find returns null otherwise, and
        // reading .gameObject on that fails.
        sword = transform.Find("root/pelvis/spine_01/spine_02/spine_03/clavicle_r/upperarm_r/lowerarm_r/hand_r/Sword").gameObject;

        dummySword = transform.Find("root/pelvis/spine_01/spine_02/spine_03/clavicle_r/upperarm_r/lowerarm_r/hand_r/Sword/sm_spear").gameObject;

        trailB = dummySword.GetComponent<Trail>();

        // The sword trail stays off until an attack turns it on through BoxOn.
        trailB.enabled = false;

        capA = GetComponent<CapsuleCollider>();

        // The camera is found by the MainCamera tag. Its ThirdPersonCamera component supplies the
        // lock-on target and state.
        mainCam = GameObject.FindGameObjectWithTag("MainCamera");

        thirdC = mainCam.GetComponent<ThirdPersonCameraWithLockOn.ThirdPersonCamera>();

    }




    /// <summary>
    /// Velocity used for gravity. Only its y component changes in this class.
    /// </summary>
    Vector3 ido;

    public int maxComboCount = 5;

    bool inCamp;

    private Vector3 centerNormal = new Vector3(0, -0.9f, 0);

    /// <summary>
    /// Set by OnTriggerStay while the player is inside a Camp trigger, and cleared on exit or when
    /// the camp is destroyed.
    /// </summary>
    public GameObject campObject;

    public AudioClip campSound;

    public AudioClip justDodgeSound;

    /// <summary>
    /// Shown while the just-dodge buff runs.
    /// </summary>
    public GameObject flameSword;

    public GameObject shieldObject;

    //毎フレームの処理
    void Update()
    {
        if (controller != null)
        {
            if (!controller.isGrounded)
            {
                // Airborne only: gravity builds up in ido.y and is applied through the
                // CharacterController each frame. At 80 units/s², the fall speed reaches 40
                // units/s after half a second. Landing resets ido.y, so each fall starts from rest.
                ido.y -= gravity * Time.deltaTime;
                controller.Move(ido * Time.deltaTime);
            }
            else
            {
                // On the ground the fall speed is zeroed and the Rigidbody made kinematic every
                // frame, so this object needs a Rigidbody.
                ido.y = 0;
                GetComponent<Rigidbody>().isKinematic = true;
            }
        }

      
        // While the buff runs, the flame sword stays visible. When the unscaled timer reaches
        // zero, the multiplier goes back to 1.
        if (justDodgeActive)
        {
            flameSword.SetActive(true);

            justDodgeTimer -= Time.unscaledDeltaTime; // 影響を受けない時間計算

            if (justDodgeTimer <= 0f)
            {
                flameSword.SetActive(false);

                
                if (soundOnce == true)
                {
                    soundOnce = false;
                }

                justDodgeActive = false;
                attackMultiplier = 1f; // 攻撃力元に戻す
                Debug.Log("攻撃力バフ終了");
            }


        }

        // スローモーション処理
        if (slowMoTimer > 0f)
        {
            // Uses unscaled time. At a time scale of 0.3, scaled deltaTime would make 0.3 s last
            // about 1 real second.
            slowMoTimer -= Time.unscaledDeltaTime;

            if (slowMoTimer <= 0f)
            {
                Time.timeScale = defaultTimeScale;
                // Puts the physics step back in proportion. With a default scale of 1 it becomes
                // 0.02 again.
                Time.fixedDeltaTime = 0.02f * Time.timeScale;
                Debug.Log("スローモーション終了");
            }
        }

        if (specialAttack == 0)
        {
            for (int i = 0; i < swordeffect.Length; i++)
            {

                swordeffect[i].SetActive(false);

            }
        }
        else
        {

            for (int i = 0; i < swordeffect.Length; i++)
            {


                // For example, specialAttack 2 hides every element except index 1, which the next
                // branch shows or hides depending on healSwordOn.
                if (i != specialAttack - 1)
                {

                    swordeffect[i].SetActive(false);

                }

            }
            
            if (healSwordOn == false)
            {
                swordeffect[specialAttack - 1].SetActive(true);
            }
            else
            {
                swordeffect[specialAttack - 1].SetActive(false);
            }


        }




        bloodPos = this.transform.position + new Vector3(0, 1, 0);

        var mons = GameObject.FindGameObjectsWithTag("Enemy");

        enemyLength = mons.Length;



        // The camera can be missing. In that case lockOnTarget and camstate keep whatever values
        // they held before.
        if (thirdC != null)
        {
            lockOnTarget = thirdC.LockTarget();
            camstate = thirdC.Camstate;
        }




        // These values are read each frame and cached for OnTriggerEnter.
        shieldPower = manager.ShieldPower();

        shieldAmount = manager.ShieldAmount();

        gameStart = manager.GameStart();

        staminaMax = GameManager.staminaMax;

        playerDP = GameManager.defensePoint;






        if (effectOn == true)
        {

            if (effectOnce == false)
            {
                effectOnce = true;
                StartCoroutine("Effect2");
            }


        }



        //敵探知

        if (nearEnemy == null)
        {
            // Starts a fresh search on every frame while no nearest enemy is held. A destroyed
            // enemy compares equal to null in Unity, so losing it restarts the search.
            StartCoroutine("SearchEnemy");
        }


        Debug.Log(justDodgeDistance);

        if (lockOnTarget != null)
        {
            Debug.Log(lockOnTarget.name);

            // Spawned prefabs carry the "(Clone)" suffix. The just-dodge range is 10 for BigEnemy,
            // 6 for Creature and 3 otherwise. Without a target, the last value is kept.
            if (lockOnTarget.name == "BigEnemy(Clone)")
            {
                justDodgeDistance = 10f;
            }
            else if (lockOnTarget.name == "Creature(Clone)")
            {
                justDodgeDistance = 6f;
            }
            else
            {
                justDodgeDistance = 3f;
            }

        }
        





        if (camstate == ThirdPersonCamera.CamStates.LockOn && lockOnTarget != null)
        {
            lockOn = true;

            Vector3 myPos = transform.position;
            Vector3 targetPos = lockOnTarget.transform.position;

            // ターゲット方向のベクトルを計算（y軸はプレイヤーの高さに合わせて固定）
            Vector3 direction = targetPos - myPos;
            direction.y = 0;  // 垂直方向の影響を除く

            // ターゲットとの距離が一定範囲内なら回転処理を行わない
            float targetRotationThreshold = 0.3f;  // 敵への回転を止める距離
            // Turning stops inside 0.3 units. At 60 fps, 140 × deltaTime is about 2.3, which Slerp
            // clamps to 1, so the player snaps to face the target each frame.
            if (Vector3.Distance(myPos, targetPos) > targetRotationThreshold && direction != Vector3.zero)
            {
                // 目標方向を向く回転を計算
                Quaternion targetRotation = Quaternion.LookRotation(direction);

                // 滑らかに敵の方へ回転
                transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime * 140f);
            }
        }
        else
        {
            lockOn = false;
        }









        //攻撃処理

        if (Input.GetKeyDown(KeyCode.Joystick1Button0) && attackOK == false && !mushRoomCanvas.activeSelf && !stockMushRoomCanvas.activeSelf)
        {
            // The cutoff of 9 means at least 10 stamina is needed, which is what StaminaMinus
            // takes. Resetting regainTime postpones regeneration.
            if (stamina > 9)
            {
                regainTime = 0;
                PerformAttack();
            }

        }


        // A forward dodge under lock-on hides the trail effect and disables the capsule collider.
        // The collider stays off until CapOn runs.
        if (lockOn == true && dodgeOK == true)
        {
            trailEffect.SetActive(false);
            capA.enabled = false;
        }




        // Holding the button keeps shieldOK and the animator's Shield bool set. OnTriggerEnter
        // uses shieldOK to choose between block and damage.
        if (Input.GetKey(KeyCode.Joystick1Button4))
        {

            shieldOK = true;

            anim.SetBool("Shield", true);
        }
        else
        {
            shieldOK = false;

            anim.SetBool("Shield", false);
        }


            // Both toggle checks read buttonOnce. The first check sets it, so the second cannot
            // fire in the same frame, and one press flips healSwordOn once.
            if (Input.GetKeyDown(KeyCode.Joystick1Button2) && buttonOnce == false && healSwordOn == false)
        {

            buttonOnce = true;

            healSwordOn = true;

            audioSource.PlayOneShot(healSwordSound);

            Invoke("ButtonDelay", 0.6f);
        }

        if (Input.GetKeyDown(KeyCode.Joystick1Button2) && buttonOnce == false && healSwordOn == true)
        {

            buttonOnce = true;

            healSwordOn = false;

            audioSource.PlayOneShot(healSwordSound);

            Invoke("ButtonDelay", 0.6f);
        }






        //焚き火回復



        if (Input.GetKeyDown(KeyCode.Joystick1Button7) && buttonOnce == false && inCamp == true)
        {
            buttonOnce = true;

            manager.DestroyCamp(campObject);

            // Cleared here so the camp reference does not outlive the destroyed object. It is
            // reassigned only while OnTriggerStay keeps reporting a Camp; a destroyed trigger sends
            // no OnTriggerExit, so inCamp is cleared here too.
            campObject = null;
            inCamp = false;

            Invoke("ButtonDelay", 0.8f);
        }


        // Pushing the D-pad axis negative while inside a camp selects that camp through the
        // manager.
        if (Input.GetAxisRaw("D_PAD") < 0 && buttonOnce == false && inCamp == true)
        {
            buttonOnce = true;

            manager.SelectedCamp(campObject);

            Invoke("ButtonDelay", 0.8f);
        }

        //回避処理




        float h = Input.GetAxisRaw("Horizontal");
        // Dodge direction comes from raw stick values. Right needs h > 0, left needs h < 0,
        // forward needs v > 0 with |h| < 0.3, and back needs h exactly 0 with v ≤ 0.
        float v = Input.GetAxisRaw("Vertical");




        if (Input.GetKeyDown(KeyCode.Joystick1Button1) && dodgeROK == false && h > 0)
        {
            // Each dodge first turns off the sword trail and collider, so a dodge cancels any
            // active hitbox.
            BoxOff();
            dodgeROK = true;
            anim.CrossFade("RightD", 0.1f);
            Invoke("DodgeDelay2", 0.3f);
        }


        // The forward dodge sets no flag of its own. dodgeOK comes from the DodgeF animation
        // event, and DodgeDelay clears it.
        if (Input.GetKeyDown(KeyCode.Joystick1Button1) && dodgeOK == false && v > 0 && h < 0.3f && h > -0.3f)
        {
            BoxOff();
            anim.CrossFade("FrontD", 0.1f);
            Invoke("DodgeDelay", 0.3f);
        }


        if (Input.GetKeyDown(KeyCode.Joystick1Button1) && dodgeLOK == false && h < 0)
        {
            BoxOff();
            dodgeLOK = true;
            anim.CrossFade("LeftD", 0.1f);
            Invoke("DodgeDelay3", 0.3f);
        }


        // The back dodge is refused while a side dodge is running. Since it needs h == 0, any
        // sideways tilt picks a side dodge instead.
        if (Input.GetKeyDown(KeyCode.Joystick1Button1) && dodgeBOK == false && dodgeROK == false && dodgeLOK == false && v <= 0 && h == 0)
        {
            BoxOff();
            dodgeBOK = true;
            anim.CrossFade("BackD", 0.1f);
            Invoke("DodgeDelay4", 0.3f);
        }






        //目線ロックオン





        if (lockOnTarget == null)
        {
            // Without a target lockOn is always false, even if the camera is still in its lock-on
            // state.
            lockOn = false;
        }


    }

    public void EDodge() {
    }

    public void DDodge() {
    }

    /// <summary>
    /// Returns 2 while the just-dodge buff is active and 1 otherwise.
    /// </summary>
    public float Multipier()
    {
        return attackMultiplier;
    }

    //タイミング良い回避でバフ
    public void TryJustDodge(Transform enemyTransform, bool enemyAttackOK, bool enemyCanBeJustDodged)
    {

        if (justDodgeActive)
        {
            return;
        }

        if (enemyAttackOK && enemyCanBeJustDodged)
        {

            // Only side and back dodges count. A forward dodge (dodgeOK) never triggers the buff.
            if (dodgeLOK || dodgeROK || dodgeBOK)
            {
                float distance = Vector3.Distance(transform.position, enemyTransform.position);
                // For example, a BigEnemy locked on at 8 units away is inside its range of 10,
                // while a plain enemy at 4 units is outside its range of 3.
                if (distance <= justDodgeDistance)
                {

                    justDodgeActive = true;
                    justDodgeTimer = justDodgeBuffDuration;

                    attackMultiplier = 2.0f; // 攻撃力を２倍　



                    slowMoTimer = justDodgeSlowMoDuration;
                    // Time.timeScale becomes 0.3 and fixedDeltaTime becomes 0.006. Update restores
                    // both after the unscaled slow-motion timer ends.
                    Time.timeScale = slowMoScale;
                    Time.fixedDeltaTime = 0.02f * Time.timeScale; // 物理演算のスローも補正

                    Debug.Log("ジャストドッジ成功！");
                }
            }
        }
    }

    public bool JustDodgeOn()
    {
        return justDodgeActive;
    }

    public void EraseEnd() { }

    // Call it from animation events so we don't start/stop our dodge animation
    public void DodgeF()
    {
        // dodgeOK is set only here and cleared by DodgeDelay 0.3 s after a forward dodge input.
        dodgeOK = true;
    }

    public void DodgeB()
    {
        dodgeBOK = true;
    }

    public void DodgeR()
    {
        dodgeROK = true;
    }

    public void DodgeL()
    {
        dodgeLOK = true;
    }

    public void OnEnemyHit()
    {
    }

    public void StopEnd()
    {
        stopOn = false;
    }

    bool stopOn;

    bool playerDead;

    //攻撃処理
    void PerformAttack()
    {

        // Until attackOK is cleared, further attack input is ignored.
        attackOK = true;

        anim.SetTrigger("Attack");

    }

    public float StaminaPass()
    {
        return stamina;
    }



    //スタミナ使用周り

    public void StaminaMinus()
    {
        // Takes the cost first and then clamps. For example, 5 becomes −5 and then 0, and the bar
        // is refreshed again.
        stamina -= 10;

        staminaBar.UpdateBar(stamina, staminaMax);

        if (stamina <= 0)
        {
            stamina = 0;

            staminaBar.UpdateBar(stamina, staminaMax);
        }
    }



    public void StaminaReset()
    {

        // Always sets stamina to 100, whatever staminaMax is.
        stamina = stamina - stamina + 100f;
    }

    public void RegainZero()
    {
        regainTime = 0;
    }

    public void StaminaOn(bool attack, bool shi)
    {
        // Idle time builds when neither attack nor shield is reported, or when stamina is empty.
        // After 1.5 s it adds 30 per second, up to 100.
        if (stamina <= 0 || (attack == false && shi == false))
        {
            regainTime += Time.deltaTime;
        }

        //待機時回復

        if (regainTime > 1.5f)
        {
            stamina += 30 * Time.deltaTime;
            staminaBar.UpdateBar(stamina, 100f);

            if (stamina >= 100f)
            {
                staminaBar.UpdateBar(stamina, 100f);
                regainTime = 0;

                stamina = 100f;

            }

        }

    }

    public void StopOn()
    {
        // Only the first call schedules StopOff. Calls made while stopped do not extend the 1.5 s
        // window.
        if (stopOn == false)
        {
            stopOn = true;
            Invoke("StopOff", 1.5f);

        }



    }

    public void StopOff() {

        stopOn = false;
    }

    public bool InStop()
    {
        return stopOn;
    }

    public void StaminaOff() { }





    public void AT1()

    {


    }



    public void AttackMinus()
    {
    }



    public void AT3()
    {



    }

    public void AT2()
    {


    }





    //物理系
    void FixedUpdate()
    {

        // In FixedUpdate, deltaTime is the fixed step. During slow motion that step shrinks with
        // timeScale, so regeneration slows to the same fraction in real time.
        if (stamina <= 0 || attackOK == false)
        {
            regainTime += Time.deltaTime;
        }

        // After 2 s of waiting, 20 per second is added. An empty bar with a maximum of 100 refills
        // in five more seconds.
        if (regainTime > 2f)
        {
            stamina += 20 * Time.deltaTime;
            staminaBar.UpdateBar(stamina, staminaMax);

            if (stamina >= staminaMax)
            {

                regainTime = 0;

                stamina = staminaMax;

            }

        }



        if (anim != null)
        {

            AnimatorClipInfo[] curplayingClips = anim.GetCurrentAnimatorClipInfo(0);


            //回避とアニメーション
            if (dodgeBOK == true) //dodgeによるアニメーションの中に記載した変数による処理
            {
                // The back dodge moves 6 units per second and side dodges move 12. Over a 0.3 s
                // flag window, a side dodge covers about 3.6 units.
                Vector3 vectr2 = -transform.forward * 6;

                controller.Move(vectr2 * Time.deltaTime);//キャラの移動
            }

            if (dodgeROK == true)
            {
                Vector3 vectr3 = transform.right * 12;

                controller.Move(vectr3 * Time.deltaTime);//キャラの移動
            }

            if (dodgeLOK == true)
            {
                Vector3 vectr4 = -transform.right * 12;

                controller.Move(vectr4 * Time.deltaTime);//キャラの移動
            }


        }




    }

    public void ShieldE()
    {


    }






    /// <summary>
    /// Clears the attack flag and turns the sword hitbox off together.
    /// </summary>
    private void AttackDelay()
    {
        attackOK = false;
        BoxOff();

    }

    public int CurrentSwordNumber()
    {
        return currentSword;
    }

    public string SwordName()
    {

        return sword.name;

    }




    public void SwordNumSet(int num)
    {
        currentSword = num;
    }




    /// <summary>
    /// Releases the shared input debounce.
    /// </summary>
    private void ButtonDelay()
    {
        buttonOnce = false;

    }

    private void LockDelay()
    {
        buttonDelay = false;
    }

    public bool LockStatus()
    {

        return lockOn;

    }







    void DodgeDelay()
    {
        dodgeOK = false;
    }

    public void Cen() { }

    void DodgeDelay2()
    {
        dodgeROK = false;
    }

    public void Slide() { }



    void DodgeDelay3()
    {
        dodgeLOK = false;
    }

    void DodgeDelay4()
    {
        dodgeBOK = false;
    }

    void ShieldDelay()
    {
        shieldOK = false;
    }

    //攻撃の音
    public void SwordP()
    {
        audioSource.PlayOneShot(swordSwingSound);
    }






    public void Land() { }


    public bool DeathTrue()
    {
        return death;
    }

    //死亡状態に
    public void DeathAnim()
    {
        // Runs only once. It stops the Rigidbody and fires the Death trigger. Afterwards DeathTrue
        // reports true and OnTriggerEnter ignores everything.
        if (death == false)
        {
            death = true;

            Rigidbody rb = GetComponent<Rigidbody>();
            rb.linearVelocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;

            anim.SetTrigger("Death");
        }
    }

    //回避の音
    public void DodgeP()
    {
        audioSource.PlayOneShot(dodgeSound);
    }

    public bool AttackB()
    {
        return attackOK;
    }

    /// <summary>
    /// Destroys the mushroom and gives control back at once. inMushRoom stays set for one more
    /// second, which keeps the menu from reopening right away.
    /// </summary>
    public void MushRoomEnd()
    {

        Destroy(mushRoom);
        anim.enabled = true;
        playerC.enabled = true;
        mushRoomCanvas.SetActive(false);
        Invoke("Mush", 1f);
    }

    void Mush()
    {
        inMushRoom = false;
    }

    /// <summary>
    /// inStock is cleared after one second, while the Credit collider comes back after five
    /// seconds. The same Credit cannot reopen the menu before then.
    /// </summary>
    public void StockEnd()
    {
        anim.enabled = true;
        playerC.enabled = true;
        stockMushRoomCanvas.SetActive(false);

       

        Invoke("Stock2", 1f);

        StartCoroutine("Stock");
    }

    void Stock2()
    {
        inStock = false;

       
    }

    IEnumerator Stock()
    {



        yield return new WaitForSeconds(5);

        stockCol.enabled = true;
    }

    /// <summary>
    /// Scans every Enemy-tagged object and keeps the closest one, with nearDis 0 meaning no
    /// candidate yet. For example, enemies at 5, 2 and 8 units give the one at 2.
    /// </summary>
    IEnumerator SearchEnemy()
    {

        var mons = GameObject.FindGameObjectsWithTag("Enemy");
        monstLen = mons.Length;

        if (monstLen != 0)
        {

            // Each search starts afresh, so the nearest enemy found now is picked even when the
            // one before was nearer and is gone.
            nearDis = 0;
            foreach (GameObject monst in GameObject.FindGameObjectsWithTag("Enemy"))
            {

                tmpDis = Vector3.Distance(monst.transform.position, this.transform.position);


                if (nearDis == 0 || nearDis > tmpDis)
                {
                    nearDis = tmpDis;
                    targetObj = monst;
                }

            }

            nearEnemy = targetObj;
        }

        yield return new WaitForSeconds(0.05f);
    }

    public void CapOff()
    {
        capA.enabled = false;

        
    }

    public void CapOn()
    {
        capA.enabled = true;
    }

    /// <summary>
    /// Clears effectOn after 20 seconds, together with its once flags.
    /// </summary>
    IEnumerator Effect2()
    {
        yield return new WaitForSeconds(20);

        effectOn = false;
        effectOnce = false;

        effectOnce2 = false;


    }

    /// <summary>
    /// Turns on the sword trail and hit collider. BoxOff undoes both, and the dodge inputs also
    /// call BoxOff.
    /// </summary>
    public void BoxOn()
    {

        trailB.enabled = true;


        if (trailCollider != null)
        {
            trailCollider.SetSwordCollider(true);
        }

    }



    public void BoxOff()
    {

        if (trailB != null)
        {
            trailB.enabled = false;
        }


        if (trailCollider != null)
        {
            trailCollider.SetSwordCollider(false);
        }

    }


    public void Eff() { }

    public void Eff2() { }

    public void Eff3() { }

    public void Eff4() { }

    public void Eff5() { }

    public void BoxOn2()
    {


        swordB2.enabled = true;
    }

    public void BoxOff2()
    {


        swordB2.enabled = false;
    }


    /// <summary>
    /// The shield box toggles check for null, because shieldB is only ever used through these
    /// guards.
    /// </summary>
    public void SBoxOn()
    {

        
        if (shieldB != null)
        {
            shieldB.enabled = true;
        }


    }

    public void SBoxOff()
    {

        if (shieldB != null)
        {
            shieldB.enabled = false;
        }

    }

    //当たり判定設定

    private void DamageDelay()
    {
        // Ends the 0.2 s window during which further hits are ignored.
        damageOnce = false;

    }




    public void PotionAnim()
    {

        anim.SetTrigger("Potion");
    }


    /// <summary>
    /// The first three checks drop every trigger before the game starts, after death, and while
    /// dodging or buffed. This includes pickups and menu triggers, not only hits.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {

        if (gameStart == false)
        {
            return;
        }



        if (death == true)
        {
            return;
        }

        if (justDodgeActive == true || dodgeBOK || dodgeLOK || dodgeROK)
        {
            return;
        }



        if (shieldPower == true)
        {
            // && binds tighter than ||, so this reads as GSword or ESword, each with damageOnce
            // false.
            if (other.gameObject.tag == "GSword" && damageOnce == false || other.gameObject.tag == "ESword" && damageOnce == false)
            {
                // Random.Range with ints excludes the maximum, so the result is 0, 1 or 2. Only 0
                // takes this branch, one time in three.
                int dodgeChance = Random.Range(0, 3); // 33%の確率

                if (dodgeChance == 0) // キャラ的に避けている
                {

                    damageOnce = true;

                    SimplePlayerHealth player2 = GetComponent<SimplePlayerHealth>();

                    // For example, an attack of 20 with shieldAmount 25 gives 15. The return skips
                    // block and normal damage. The other two outcomes fall through to the checks
                    // below.
                    float damageP = GameManager.enemyAttackPoint * (1f - shieldAmount / 100f);

                    player2.TakeDamage3(transform.position + new Vector3(0, 0.5f, 0), this.transform.position + new Vector3(0, 0.5f, 0), damageP, other, null);

                    Invoke("DamageDelay", 0.2f);

                    return;
                }
            }
        }



        // A block deals no damage. Because it sets damageOnce first, the unshielded check that
        // follows for the same collider cannot also fire.
        if (other.gameObject.tag == "GSword" && damageOnce == false && shieldOK == true)
        {


            damageOnce = true;

            audioSource.PlayOneShot(blockSound);

            anim.SetBool("Shield", false);
            

            anim.SetTrigger("SDamage");

            Destroy(Instantiate<GameObject>(blockEffect, other.transform.position, transform.rotation), 0.7f);

            SimplePlayerHealth player = gameObject.GetComponent<SimplePlayerHealth>();

            Invoke("DamageDelay", 0.2f);




        }




        if (other.gameObject.tag == "GSword" && damageOnce == false && shieldOK == false)
        {


            damageOnce = true;


            SimplePlayerHealth player = gameObject.GetComponent<SimplePlayerHealth>();


            float damageP = GameManager.enemyAttackPoint;

            // Sword damage is enemyAttackPoint minus playerDP. For example, 20 − 5 gives 15. Each
            // hit taken also adds enemy experience through the manager.
            player.TakeDamage2(other.transform.position, other.transform.position, damageP - playerDP, other);





            anim.CrossFade("LightHit", 0.2f);

          

            

            manager.AddExpEnemy(GameManager.m_levelE * 1.2f);

            Invoke("DamageDelay", 0.2f);

        }

        if (other.gameObject.tag == "ESword" && damageOnce == false && shieldOK == true)
        {


            damageOnce = true;

            audioSource.PlayOneShot(blockSound);

            anim.SetBool("Shield", false);

            anim.SetTrigger("SDamage");

            Destroy(Instantiate<GameObject>(blockEffect, other.transform.position, transform.rotation), 0.7f);

            SimplePlayerHealth player = gameObject.GetComponent<SimplePlayerHealth>();

            Invoke("DamageDelay", 0.2f);




        }




        if (other.gameObject.tag == "ESword" && damageOnce == false && shieldOK == false)
        {


            damageOnce = true;


            SimplePlayerHealth player = gameObject.GetComponent<SimplePlayerHealth>();


            // ESword hits are 1.5 times stronger. For example, 20 × 1.5 − 5 gives 25.
            float damageP = GameManager.enemyAttackPoint * 1.5f;

            player.TakeDamage2(other.transform.position, other.transform.position, damageP - playerDP, other);

            anim.CrossFade("LightHit", 0.2f);




            manager.AddExpEnemy(GameManager.m_levelE * 1.2f);

            Invoke("DamageDelay", 0.2f);

        }

        if (other.gameObject.tag == "Punch" && damageOnce == false && shieldOK == true)
        {


            damageOnce = true;

            audioSource.PlayOneShot(blockSound);

            anim.SetBool("Shield", false);

            anim.SetTrigger("SDamage");

            Destroy(Instantiate<GameObject>(blockEffect, other.transform.position, transform.rotation), 0.7f);

            Invoke("DamageDelay", 0.2f);
        }


        // An unblocked Punch only plays the hit reaction. No health call is made here.
        if (other.gameObject.tag == "Punch" && damageOnce == false && shieldOK == false)
        {


            damageOnce = true;



            anim.CrossFade("LightHit", 0.2f);

            Invoke("DamageDelay", 0.2f);

        }

        if (other.gameObject.tag == "Gem" && itemGet == false)
        {
            itemGet = true;

            // A Gem trigger is a child of its pickup, so the parent is destroyed.
            Destroy(other.gameObject.transform.parent.gameObject);

            Invoke("ItemDelay", 0.6f);


        }

        if (other.gameObject.tag == "Trash1" && itemGet == false)
        {
            itemGet = true;

            // Destroy takes effect at the end of the frame, so the parent can still be reached on
            // the next line. The parent goes after 6 s, and the reward comes 3 s later through T1.
            Destroy(other.gameObject);

            Destroy(other.gameObject.transform.parent.gameObject, 6);

            anim.SetTrigger("Take");

            Invoke("T1", 3);


            Invoke("ItemDelay", 0.6f);


        }

        if (other.gameObject.tag == "Trash2" && itemGet == false)
        {
            itemGet = true;

            Destroy(other.gameObject);

            Destroy(other.gameObject.transform.parent.gameObject, 6);

            anim.SetTrigger("Take");

            Invoke("T2", 3);

            Invoke("ItemDelay", 0.6f);


        }

        if (other.gameObject.tag == "Trash3" && itemGet == false)
        {
            itemGet = true;

            Destroy(other.gameObject);

            Destroy(other.gameObject.transform.parent.gameObject, 6);

            anim.SetTrigger("Take");

            Invoke("T3", 3);

            Invoke("ItemDelay", 0.6f);


        }



        if (other.gameObject.tag == "Man" && itemGet == false)
        {
            itemGet = true;

            // The rescued figure wakes up and loses its collider, so it cannot trigger again. It
            // is destroyed after 8 s.
            helpedMan = other.gameObject;



            helpedMan.transform.Find("SmokeEffect").gameObject.SetActive(false);

            helpedMan.GetComponent<Animator>().SetTrigger("Wake");

            helpedMan.GetComponent<SphereCollider>().enabled = false;





            Destroy(helpedMan, 8);

            Invoke("ItemDelay", 0.6f);


        }




        if (other.gameObject.tag == "Mushroom" && inMushRoom == false)
        {
            inMushRoom = true;

            // Movement and animation freeze, and the menu button is selected for gamepad
            // navigation. They stay off until MushRoomEnd.
            playerC.enabled = false;
            anim.enabled = false;
            mushRoom = other.gameObject;


            mushRoomCanvas.SetActive(true);

            mushRoomButton.Select();


        }


        if (other.gameObject.tag == "Credit" && inStock == false)
        {
            inStock = true;

            audioSource.PlayOneShot(stockSound);

            playerC.enabled = false;
            anim.enabled = false;

            stockMushRoomCanvas.SetActive(true);



            stockButton.Select();

            // The Credit collider is disabled so the menu is not triggered again. Stock turns it
            // back on after StockEnd.
            stockCol = other.gameObject.GetComponent<SphereCollider>();

            stockCol.enabled = false;



        }



        if (other.gameObject.tag == "Console" && itemGet == false)
        {
            itemGet = true;

            SphereCollider col = other.gameObject.GetComponent<SphereCollider>();

            // Passes the console's collider and object to the manager.
            manager.ConsoleOn(col, other.gameObject);

            

            Invoke("ItemDelay", 0.6f);

        }

        if (other.gameObject.tag == "Battery" && itemGet == false)
        {
            itemGet = true;

            Destroy(other.gameObject);

            manager.BatteryGet();

            Invoke("ItemDelay", 1f);
        }

        if (other.gameObject.tag == "Crate" && itemGet == false)
        {
            itemGet = true;

            Destroy(other.gameObject);

            manager.GetGem();


            Invoke("ItemDelay", 1f);
        }

        
        


        if (other.gameObject.tag == "House" && bonFireOnce == false)
        {
            // Stays set until BonfireRegain or BonfireRegain2 starts a delay that clears it.
            bonFireOnce = true;

        }











    }

    /// <summary>
    /// T1, T2 and T3 run 3 s after a Trash pickup and give the reward that matches it.
    /// </summary>
    void T1()
    {
        manager.GetIcon();
    }

    void T2()
    {
        manager.GetExp();
    }

    void T3()
    {
        manager.GetHeal();
    }

    void ItemDelay()
    {
        itemGet = false;
    }

    public void BonfireRegain()
    {
        StartCoroutine("FireDelay");
    }

    public void BonfireRegain2()
    {
        StartCoroutine("FireDelay2");
    }

    IEnumerator FireDelay()
    {
        yield return new WaitForSeconds(30);
        bonFireOnce = false;
    }

    private IEnumerator FireDelay2()
    {
        yield return new WaitForSeconds(10f);

        bonFireOnce = false;
    }








    private void OnCollisionEnter(Collision collision)
    {


    }

    void OnTriggerStay(Collider other)
    {



        // Runs for every physics step while the player is inside the camp trigger, which refreshes
        // campObject after the camp action clears it.
        if (other.gameObject.tag == "Camp")
        {

            inCamp = true;

            campObject = other.gameObject;

        }





    }

    void OnTriggerExit(Collider other)
    {

        if (other.gameObject.tag == "Camp")
        {
            // Leaving the camp clears the reference so camp input stops working.
            inCamp = false;

            campObject = null;

        }

    }

    private void BreakDelay()
    {

        breakOK = false;
    }








    public bool GhostOK()
    {
        return ghostOK;
    }

    public bool Attack()
    {
        return attackOK;
    }

}
