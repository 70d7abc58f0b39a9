/*
 * Drives a melee NPC that falls under its own gravity until grounded, then moves with a
 * NavMeshAgent, chases the Player-tagged object and plays attack, guard and dodge animations
 * picked at random. Start finds weapon hit colliders and trails by bone paths chosen from the
 * clone's name, then launches a strafing coroutine. Update polls the GameManager and the player
 * for game state, multipliers and just-dodge flags. FixedUpdate picks targets and movement, then
 * runs UpdateAIStates, UpdateFollow and UpdateAttack. Other scripts toggle the hit colliders and
 * flags, and hit callbacks damage EnemyAI.EnemyHealth, with damageOnce and delayed Invoke calls
 * allowing one hit per window.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.AI;

using System.Collections.Generic;
/// <summary>
/// One component serves every spawned variant, and also Friend-tagged allies. Behaviour branches on
/// gameObject.name (for example "BigEnemy(Clone)") and on the Enemy or Friend tag, so renaming a
/// prefab or changing its tag changes which code paths run.
/// </summary>
public class EnemyA4 : MonoBehaviour
{
    #region FIELDS

    [SerializeField] private float walkSpeed = 1.0f;
    [SerializeField] private float walkStepLength = 1.5f;
    [SerializeField] private float runSpeed = 3.0f;
    [SerializeField] private float runStepLength = 1.2f;
    [SerializeField] private float sprintSpeed = 5.0f;
    [SerializeField] private float sprintStepLength = 1.0f;
    [SerializeField] private float stepInterval = 5;
    [SerializeField] private float rotateSpeed = 5.0f;

    [SerializeField] private bool canCrouch = true;
    [SerializeField] private float crouchSpeed = 1.5f;
    [SerializeField] private float crouchStepLength = 2.0f;

    [SerializeField] private float changePositionDelay = 3.0f;

    /// <summary>
    /// Copied into the agent's stoppingDistance on each UpdateFollow call, so the agent halts this
    /// far from enemyTarget.
    /// </summary>
    [SerializeField] private float stoppingFollowDistance = 3.0f;

    /// <summary>
    /// UpdateFollow tests these thresholds in order: up to 5 walks, up to 7 runs, up to 11 sprints.
    /// Beyond 11 the speed keeps whatever was set last. Example: a target 6 m away fails the walk
    /// test and passes the run test, giving runSpeed 3.
    /// </summary>
    [SerializeField] private float followWalkDistance = 5.0f;
    [SerializeField] private float followRunDistance = 7.0f;
    [SerializeField] private float followSprintDistance = 11.0f;

    /// <summary>
    /// Overwritten every FixedUpdate, to 4 for ordinary variants and 16 for the large creature, so
    /// the inspector value lasts only until the first physics step. UpdateAttack rolls an action
    /// only when the target is closer than this.
    /// </summary>
    [SerializeField] private float maxShoothingDistance = 10.0f;
    /// <summary>
    /// Forced to 0 in FixedUpdate.
    /// </summary>
    [SerializeField] private float minShoothingDistance = 3.0f;

    private NavMeshAgent navMeshAgent;

    AudioSource audioSource;

    public AudioClip walkSound;

    public AudioClip swordSwingSound;

    public AudioClip blockSound;

    public AudioClip footSound;

    public GameObject bladeEffect;

    Animator anim;

    /// <summary>
    /// While the CharacterController is not grounded this becomes a downward speed of 1000 units
    /// per second, so the body drops to the ground within a frame or two.
    /// </summary>
    float gravity=1000f;

    Transform enemyTarget;

    GameObject player;

    /// <summary>
    /// True while an attack chosen by UpdateAttack is live. It blocks new attack, guard and dodge
    /// rolls and holds the agent still. AttackDelay, FireDelay or the Sword_Hit_R_2 clip clears it.
    /// Update passes it to the player's just-dodge test every frame.
    /// </summary>
    bool fireOK = false;

    public MeshCollider meshC;

    float distance;

    public GameObject swordMesh;

    Vector3 mov;

    public AudioClip effectSound;

    /// <summary>
    /// True while guarding, so hits take the blocked branch. FixedUpdate clears it whenever the
    /// current clip is not a block clip or any movement or attack flag is set.
    /// </summary>
    bool shieldOK = false;

    GameObject gameManager;

    GameManager manager;

    public GameObject effectPoint,crackEffect,stopEffect;

    public AudioClip stopSound;

    GameObject sword3;

    BoxCollider swordB3;

    GameObject rooter;

    bool enemyS = false;

    GameObject sword;

    GameObject shield;

    BoxCollider swordB;

    GameObject sword2;

    BoxCollider swordB2;

    bool gameBegin;

    bool deathOK;

    bool walkOK;

    bool dodgeOK;

    float attackPoint2;

    bool gameOver;

    Transform enemyTarget2;

    bool rightWalk, leftWalk, backWalk, backWalkL, backWalkR;

    Vector3 rightPos, leftPos, backPos, backPosR, backPosL;

    bool foward;

    CharacterController chara;

    bool attackOK;

    bool dodgeLOK;

    bool dodgeROK;

    bool shieldState;

    float searchTime;

    bool kickOK;

    GameObject foot;

    SphereCollider footB;

    /// <summary>
    /// Mirrors EnemyHealth.KillOnce(), re-read in Update, FixedUpdate and EnemyHit2. Once it is
    /// true, most paths only set the Death trigger and return.
    /// </summary>
    bool killOnce;

    GameObject actor;

    /// <summary>
    /// When set, Update copies this ally's attack, guard and breaker state each frame.
    /// </summary>
    GameObject friend;

    Transform friendTransform;

    bool equipOff;

    float enemyAttackPoint;

    EnemyAI.EnemyHealth ene;

    float enemyDefenseP;

    bool stunPower;

    float stunTime;

    bool inStun;

    bool stun = false;

    GameObject houseTarget;

    bool leftRun, rightRun;

    Vector3 runningPosition;

    bool wallStop;

    float avoidTime;

    int damageTime;

    float defenseP;

    bool attackOK2;

    bool wallCol1, wallCol2;
    /// <summary>
    /// Half a unit above the pivot and recomputed each Update. Flame hits and EnemyHit use it as
    /// the hit point.
    /// </summary>
    Vector3 bloodPos;

    float playerDistance;
    float friendDistance;

    Vector3 dia,dia2,dia3;

    /// <summary>
    /// playerAP is the raw GameManager attack point, and playerAP1 and playerAP2 are that value
    /// times attackM. enemyDP is the defence subtracted from most hits. Update reads attackM after
    /// computing these, so the scaled values use the previous frame's multiplier.
    /// </summary>
    float enemyDistance,enemyDistance2,enemyDistance3,playerAP,playerAP1,playerAP2,playerDP;
    float diz,diz2,diz3;

    /// <summary>
    /// Copy of attackM taken in Update; EnemyHit multiplies its damage by it.
    /// </summary>
    float deathAP;

    bool deathTime;

    bool enemyBreaker;

    bool breaker;

    bool friendBreaker;

    Transform p1;
    Transform p2;
    Transform p3;
    Transform p4;
    int debugSword;


    bool debugBool;
    bool way1, way2;


    EnemyAI.EnemyHealth eneHealth1;

    bool way3, way4;

    GameObject trailCollider;

    Tiny.Trail trails, trails2;

    /// <summary>
    /// Switched by EDodge and DDodge, and passed with fireOK to PlayerAction.TryJustDodge every
    /// Update while an attack is live.
    /// </summary>
    public bool canBeJustDodged = false;

    public LayerMask wallLayer;

    PlayerAction playerA;

    bool turning;

    float nearDis,idleTime;

    float damOne;

    bool bigDamage;

    bool damageOnce;

    /// <summary>
    /// Filled only for the large creature in Start, and iterated by SearchEnemy.
    /// </summary>
    GameObject[] junkP;

    GameObject master, dummySword1, dummySword2;

    float tmpDis;

    Transform aimTarget,aimTarget2;

    float fallTime;

    float enemyDP;

    bool stop;

    bool frontWall;

    GameObject enemyObj;

    /// <summary>
    /// The player's damage multiplier from PlayerAction.Multipier(), refreshed in Update only while
    /// the player exists and the game is running.
    /// </summary>
    float attackM;

    bool inJustDodge;

    /// <summary>
    /// Time.time when AttackCombo last finished. Combos are spaced attackInterval seconds from it.
    /// It starts at 0, so the first combo can begin once attackInterval seconds of game time have
    /// passed.
    /// </summary>
    float lastActionTime;

    /// <summary>
    /// Set by AttackCombo, Dodge and Guard for their duration. While it is true, FixedUpdate skips
    /// turning and the ordinary variants' decision block, and schedules BusyS to clear it after 2.2
    /// s.
    /// </summary>
    bool isBusy;

    /// <summary>
    /// Set for 0.1 s by HitStun. While it is true, ordinary variants skip their decision block and
    /// EnemyHit2 ignores new hits.
    /// </summary>
    bool isHitStunned;
    #endregion

    #region UNITY

    
    /// <summary>
    /// Caches components and the GameManager, then resolves the weapon hit colliders and trail
    /// components from fixed bone paths chosen by the clone's name. A name matching no branch
    /// leaves sword and swordB unset. The strafing coroutine starts last, after every reference it
    /// reads has been assigned.
    /// </summary>
    protected virtual void Start()
    {
        if(this.gameObject.name == "BigEnemy(Clone)"){
            // Junk points are gathered once here, so points tagged later are not seen by
            // SearchEnemy.
            junkP = GameObject.FindGameObjectsWithTag("JunkPoint");
        }
        eneHealth1 = GetComponent<EnemyAI.EnemyHealth>();
        chara = GetComponent<CharacterController>();
        gameManager = GameObject.Find("GameManager");
        manager = gameManager.GetComponent<GameManager>();

        anim = GetComponent<Animator>();
        navMeshAgent = GetComponent<NavMeshAgent>();
        audioSource = GetComponent<AudioSource>();
        // Hidden at spawn; it is shown only during the TSword freeze and the stun.
        stopEffect.SetActive(false);

        if(this.gameObject.name == "Enemy1(Clone)"){
            // Twin-blade variant: each hand gets a hit collider, disabled until BoxOn or BoxOn2
            // runs, and a separate SwordD object that carries the trail.
            sword = transform.Find("Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 R Clavicle/Bip01 R UpperArm/Bip01 R Forearm/Bip01 R Hand/Sword/Sword").gameObject;

            swordB = sword.GetComponent<BoxCollider>();

            dummySword1 = transform.Find("Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 R Clavicle/Bip01 R UpperArm/Bip01 R Forearm/Bip01 R Hand/SwordD/Sword").gameObject;
            swordB.enabled = false;

            sword2 = transform.Find("Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 L Clavicle/Bip01 L UpperArm/Bip01 L Forearm/Bip01 L Hand/Sword/Sword").gameObject;
        
        swordB2 = sword2.GetComponent<BoxCollider>();

        swordB2.enabled = false;

        dummySword2 = transform.Find("Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 L Clavicle/Bip01 L UpperArm/Bip01 L Forearm/Bip01 L Hand/SwordD/Sword").gameObject;


            trails = dummySword1.GetComponent<Tiny.Trail>();
            trails.enabled =false;
            trails2 = dummySword2.GetComponent<Tiny.Trail>();
            trails2.enabled =false;
        }

        if(this.gameObject.name == "Enemy2(Clone)" || this.gameObject.name == "Enemy3(Clone)" ){
               sword = transform.Find("Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 R Clavicle/Bip01 R UpperArm/Bip01 R Forearm/Bip01 R Hand/Sword/Sword").gameObject;

            swordB = sword.GetComponent<BoxCollider>();

            dummySword1 = transform.Find("Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 R Clavicle/Bip01 R UpperArm/Bip01 R Forearm/Bip01 R Hand/SwordD/Sword").gameObject;
            swordB.enabled = false;

            trails = dummySword1.GetComponent<Tiny.Trail>();
            trails.enabled =false;

        }

        if(this.gameObject.name == "Enemy4(Clone)" || this.gameObject.name == "Enemy5(Clone)" || this.gameObject.name == "Enemy6(Clone)" ){
               sword = transform.Find("Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 R Clavicle/Bip01 R UpperArm/Bip01 R Forearm/Bip01 R Hand/Sword").gameObject;

            swordB = sword.GetComponent<BoxCollider>();

            dummySword1 = transform.Find("Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 R Clavicle/Bip01 R UpperArm/Bip01 R Forearm/Bip01 R Hand/SwordD").gameObject;
            swordB.enabled = false;

            trails = dummySword1.GetComponent<Tiny.Trail>();
            trails.enabled =false;

        }

        // This variant's trail sits on the hit object itself, and its collider is not disabled
        // here.
        if(this.gameObject.name == "BossKnight(Clone)" ){
               sword = transform.Find("root/pelvis/spine_01/spine_02/spine_03/clavicle_r/upperarm_r/lowerarm_r/hand_r/weapon_hand_r/Sword").gameObject;

            swordB = sword.GetComponent<BoxCollider>();

            trails = sword.GetComponent<Tiny.Trail>();
            trails.enabled =false;

        }

        if(this.gameObject.name == "Boss52(Clone)" ){
               sword = transform.Find("root/pelvis/spine_01/spine_02/spine_03/clavicle_r/upperarm_r/lowerarm_r/hand_r/Sword").gameObject;

            swordB = sword.GetComponent<BoxCollider>();

            dummySword1 = transform.Find("root/pelvis/spine_01/spine_02/spine_03/clavicle_r/upperarm_r/lowerarm_r/hand_r/SwordD").gameObject;
            swordB.enabled = false;

            trails = dummySword1.GetComponent<Tiny.Trail>();
            trails.enabled =false;

        }

        if(this.gameObject.name == "Boss3 1(Clone)" ){
               sword = transform.Find("root/pelvis/spine_01/spine_02/spine_03/clavicle_r/upperarm_r/lowerarm_r/hand_r/Sword").gameObject;

            swordB = sword.GetComponent<BoxCollider>();

            dummySword1 = transform.Find("root/pelvis/spine_01/spine_02/spine_03/clavicle_r/upperarm_r/lowerarm_r/hand_r/HalberdB").gameObject;
            swordB.enabled = false;

            trails = dummySword1.GetComponent<Tiny.Trail>();
            trails.enabled =false;

        }

        // Three hit volumes, on the two front legs and the head. sword3 switches together with
        // sword in BoxOn and BoxOff.
        if(this.gameObject.name == "BigEnemy(Clone)" ){
               sword = transform.Find("root/Rostrokarck_Thorax/Rostrokarck_LegRightFront1/Rostrokarck_LegRightFront2/Rostrokarck_LegRightFront3/Rostrokarck_LegRightFrontThumb/Cube").gameObject;

            swordB = sword.GetComponent<BoxCollider>();

            swordB.enabled = false;

            sword2 = transform.Find("root/Rostrokarck_Thorax/Rostrokarck_LegLeftFront1/Rostrokarck_LegLeftFront2/Rostrokarck_LegLeftFront3/Rostrokarck_LegLeftFrontThumb/Cube").gameObject;
        
        swordB2 = sword2.GetComponent<BoxCollider>();

        swordB2.enabled = false;

            sword3 = transform.Find("root/Rostrokarck_Thorax/Rostrokarck_Neck1/Rostrokarck_Neck2/Rostrokarck_Head/Cube").gameObject;

        swordB3 = sword3.GetComponent<BoxCollider>();

        swordB3.enabled = false;


        }

        // Started once and never stopped. While the enemy is dead or the game is not on, it keeps
        // waiting and rerolling its side without acting.
        StartCoroutine(DodgeRoutine());

    }

    public bool FrontWall(){

        return frontWall;

    }

    public void ThrowOff(){

    }

    public void DodgeP(){

    }

    private float destroyTime = 0f;
    /// <summary>
    /// Runs every frame. It handles falling, a despawn timer, polling of shared game state and
    /// reading of the player's combat flags. Steering toward targets happens in FixedUpdate
    /// instead.
    /// </summary>
    private void Update()
    {  
        // An object above y = 6 for more than 30 accumulated seconds is destroyed. The timer is
        // not reset when the object comes back down, so separate stints add up.
        if (transform.position.y > 6f)
        {
            destroyTime += Time.deltaTime;
            if (destroyTime > 30f)
            {
                Destroy(this.gameObject, 0f); // 즉시 파괴
            }
        }
        
    // While airborne, the CharacterController is moved straight down at the fixed gravity speed,
    // and the horizontal part of mov is zeroed each frame.
    if(!chara.isGrounded){

            mov = Vector3.zero;
            mov.y = mov.y - gravity;

            chara.Move(mov * Time.deltaTime);
        }



        // Once grounded, the Rigidbody is made kinematic and the agent is switched on (unless frozen),
        // so physics and NavMesh do not fight. GetComponent runs every grounded frame and assumes a
        // Rigidbody exists.
        if(chara.isGrounded){

            Rigidbody rigidB = GetComponent<Rigidbody>();
            rigidB.useGravity = false;
            rigidB.isKinematic = true;

            navMeshAgent.enabled = !stop;


            mov.y = 0f;

        }



        if(gameManager != null){
        gameBegin = manager.GameStart();
        }



        bloodPos = transform.position + new Vector3(0,0.5f,0);


        // Stun settings come from the GameManager every frame. EnemyHit2 checks stunPower, and the
        // Stun coroutine waits stunTime seconds.
        stunPower = manager.StunPower();
        stunTime = manager.StunAmount();

                playerAP1 = GameManager.attackPoint * attackM;
                playerAP = GameManager.attackPoint;
                playerAP2 = playerAP1;
                deathAP = attackM;
                enemyDP = GameManager.enemyDefensePoint;
        
        // Looked up by tag every frame; the result feeds the multiplier and just-dodge queries
        // below.
        master =  GameObject.FindGameObjectWithTag("Player");

        ene = GetComponent<EnemyAI.EnemyHealth>();
        killOnce = ene.KillOnce();

        // Dead: the Death trigger is set each frame, and the rest of Update, including the player
        // polling, is skipped.
        if(killOnce){
            anim.SetTrigger("Death");
            return;
        }
        



        if(gameManager != null){

            // Before the game starts or after it ends, the player is not polled, so attackM and
            // the just-dodge flags keep their last values.
            if(!gameBegin || gameOver){

                return;
            }
        }



        if(gameObject.CompareTag("Enemy")){
            if(master != null){

                PlayerAction mas = master.GetComponent<PlayerAction>();

                if(mas != null){

                    attackM = mas.Multipier();

                    // While an attack is live, the player is told every frame so it can test a
                    // just-dodge against this enemy, and canBeJustDodged narrows that window.
                    if(fireOK){
                    Debug.Log("DODGEA");
                    mas.TryJustDodge(transform, fireOK, canBeJustDodged);
                    }

                    // inJustDodge feeds the stun roll in EnemyHit2. attackOK tells FixedUpdate
                    // that the player is swinging, so the enemy may react within reactRange.
                    inJustDodge = mas.JustDodgeOn();

                    attackOK = mas.AttackOK();
                }
            
            }

            // While friend is null these copies keep their last values.
            if(friend != null){

                EnemyA4 fri = friend.GetComponent<EnemyA4>();

                if(fri != null){
                attackOK2 = fri.FireOK();
                shieldState = fri.ShieldOK();
                friendBreaker = fri.Breaker();
                }
            }
        }



        ene = GetComponent<EnemyAI.EnemyHealth>();
        killOnce = ene.KillOnce();



        if(killOnce){

            swordB.enabled = false;

        }

    }

    /// <summary>
    /// Opens the just-dodge window that is passed to the player while fireOK is true.
    /// </summary>
    public void EDodge(){

        canBeJustDodged = true;

    }

    /// <summary>
    /// Closes the just-dodge window again.
    /// </summary>
    public void DDodge(){

        canBeJustDodged = false;

    }



    
    public float rayLength = 8f;
    /// <summary>
    /// Sidestep length for DodgeRoutine: the agent is sent this far to one side, perpendicular to
    /// the line toward the player.
    /// </summary>
    public float dodgeDistance = 3f;
    /// <summary>
    /// DodgeRoutine waits a random time in this range between ticks, so it decides far less often
    /// than FixedUpdate.
    /// </summary>
    public float changeDirectionIntervalMin = 2f;
    public float changeDirectionIntervalMax = 3f;
    /// <summary>
    /// Within this distance, ordinary variants stop strafing and try a reaction or a combo. Beyond
    /// it they sidestep in DodgeRoutine and chase in FixedUpdate.
    /// </summary>
    public float attackRange = 3f;

    /// <summary>
    /// Side for the next strafe, rerolled 50/50 after each DodgeRoutine wait and compared as a
    /// string.
    /// </summary>
    string currentDirection = "Right";

    /// <summary>
    /// FixedUpdate lets the enemy react to a swinging player only within this distance.
    /// </summary>
    public float reactRange = 3.5f;
    /// <summary>
    /// Minimum seconds between the end of one AttackCombo and the start of the next.
    /// </summary>
    public float attackInterval = 2f;
    public float dodgeChance = 0.6f;
    public float guardChance = 0.3f;

        /// <summary>
        /// Runs for the object's lifetime at a random 2-3 s interval, acting only while the enemy
        /// lives and the game is on. Outside combat range it sidesteps dodgeDistance to the current
        /// side of the player; the side is rerolled after every wait. The Slerp inside turns only a
        /// small amount per tick because the coroutine runs rarely.
        /// </summary>
        IEnumerator DodgeRoutine()
    {

        while (true)
        {
            

            // player is assigned in FixedUpdate, so this loop does nothing until the first physics
            // step has found the player.
            if (player != null && !killOnce && gameBegin && !gameOver)
            {
                // 항상 적을 바라보도록 회전
                if (player != null)
                {
                    Quaternion targetRotation = Quaternion.LookRotation(player.transform.position - transform.position);
                    transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime * rotateSpeed);
                }

                // 적과의 거리 계산
                float distanceToEnemy = Vector3.Distance(transform.position, player.transform.position);

                if (gameObject.name != "BigEnemy(Clone)")
                {

                if (distanceToEnemy > attackRange)
                {
                    Vector3 dir = (player.transform.position - transform.position);
                    dir.y = 0f;
                    dir.Normalize();

                    // 적 방향 기준 현재 방향에 따라 목적지 설정
                    Vector3 sideDir = Vector3.Cross(Vector3.up, dir);
                    if (currentDirection == "Left") sideDir = -sideDir; // 왼쪽이면 반대

                    // Example: with the player due north (dir = +z), Cross(up, dir) is +x. Right
                    // then aims 3 units east and Left 3 units west with the default dodgeDistance.
                    Vector3 dodgeTarget = transform.position + sideDir * dodgeDistance;
                    if (navMeshAgent.isOnNavMesh)
                    navMeshAgent.SetDestination(dodgeTarget);

                    // 애니메이션 방향 파라미터
                    anim.SetBool("Right", currentDirection == "Right");
                    anim.SetBool("Left", currentDirection == "Left");
                }
                else
                {
                        // A combo starts only when no action runs and attackInterval has passed since
                        // the last one, as in FixedUpdate; a reaction started here keeps it back.
                        if (Random.value < 0.35f) // 전체 확률 중 35%만
                        {
                            TryReactToPlayer();
                        }

                        if (!isBusy && Time.time - lastActionTime >= attackInterval)
                        StartCoroutine(AttackCombo());
                        anim.SetBool("Right", false);
                        anim.SetBool("Left", false);
                    }
                }
                else{

                    // Large creature: within 10 m it has a 10% chance per tick to run
                    // UpdateAttack. For this variant UpdateAttack only ever rolls attacks, never a
                    // guard or a dodge.
                    if(distanceToEnemy <= 10f){

                        Debug.Log("ATTACKA");
                        anim.SetBool("Right", false);
                        anim.SetBool("Left", false);

                        if(Random.Range(0, 100) < 10){
                            UpdateAttack();
                        }

                    }

                    // Between 1 and 13 m it also strafes, so from 1 to 10 m the attack roll and
                    // the strafe happen on the same tick. The else below covers 1 m or closer and
                    // 13 m or farther.
                    if(distanceToEnemy > 1f && distanceToEnemy < 13f){

                        
                        Vector3 dir = (player.transform.position - transform.position);
                        dir.y = 0f;
                        dir.Normalize();

                        // 적 방향 기준 현재 방향에 따라 목적지 설정
                        Vector3 sideDir = Vector3.Cross(Vector3.up, dir);
                        if (currentDirection == "Left") sideDir = -sideDir; // 왼쪽이면 반대

                        Vector3 dodgeTarget = transform.position + sideDir * dodgeDistance;
                        if (navMeshAgent.isOnNavMesh)
                        navMeshAgent.SetDestination(dodgeTarget);

                        // 애니메이션 방향 파라미터
                        anim.SetBool("Right", currentDirection == "Right");
                        anim.SetBool("Left", currentDirection == "Left");

                    }

                    else{

                        anim.SetBool("Right", false);
                        anim.SetBool("Left", false);

                        // That else branch acts only under 8 m, so it is reached only at 1 m or
                        // closer. There rand 0–9 attacks, 10–19 steps back, and 20–99 (80%) does
                        // nothing.
                        if(distanceToEnemy < 8f){

                            int rand = Random.Range(0, 100);
                            

                            if(rand < 10){

                                UpdateAttack();

                            }

                            if(rand >= 10 && rand < 20){

                                backWalk = true;

                                anim.SetBool("Back", true);

                            }

                        }

                    }

                }
            }

              // The side is rerolled after the wait, so each tick uses the side chosen at the end
              // of the previous cycle; the very first tick uses Right.
              yield return new WaitForSeconds(Random.Range(changeDirectionIntervalMin, changeDirectionIntervalMax));
             currentDirection = Random.value > 0.5f ? "Right" : "Left";
        }
    }

    

    /// <summary>
    /// Main decision step, and its order matters. Death and stun exits come first, then the player
    /// is found again and targets are resolved. The variant-specific movement block runs next, and
    /// shared bookkeeping (clip checks, shield reset, distance limits) finishes with
    /// UpdateAIStates.
    /// </summary>
    protected virtual void FixedUpdate()
    {
        EnemyAI.EnemyHealth ene = GetComponent<EnemyAI.EnemyHealth>();
        killOnce = ene.KillOnce();



         if(killOnce){

            anim.SetTrigger("Death");

            return;

        }



         RaycastHit hit;
        if (Physics.Raycast(new Ray(transform.position + Vector3.up, Vector3.down), out hit, 2f))
        {
            // 기울어진 표면 체크
            if (Vector3.Angle(hit.normal, Vector3.up) > 45f)
            {
            // 기울어진 표면에서는 이동 안 함
            mov = Vector3.zero;
            }
        }



        // During a stun everything below is skipped, including the target search and the
        // UpdateAIStates chain; the Stun coroutine clears inStun.
        if(inStun){

            return;
        }

        actor = GameObject.FindGameObjectWithTag("Player");

        // player keeps its previous object when no Player-tagged object exists.
        if(actor != null){
            player = actor;
        }


        // This runs on every physics step while busy, so several BusyS calls can queue. The first
        // one fires 2.2 s after the busy period began and clears isBusy, whether or not the
        // coroutine that set it has finished.
        if(isBusy){

            Invoke("BusyS", 2.2f);

        }


        // && binds tighter than ||, so for Enemy-tagged objects any one missing reference resets
        // all three to the Player object through SearchEnemy2.
        if((enemyTarget == null && gameObject.CompareTag("Enemy")) || aimTarget == null && gameObject.CompareTag("Enemy") || player == null && gameObject.CompareTag("Enemy")){

            SearchEnemy2();

        }



        // Turning toward the player pauses while busy, so dodge and combo animations keep their
        // own facing.
        if(player != null && !isBusy){

        Quaternion targetRotation = Quaternion.LookRotation(player.transform.position - transform.position);

        // 현재 회전에서 목표 회전 쪽으로 천천히 보간
        transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime * rotateSpeed);

        }



        
        // Ordinary variants: a hit stun or a running action ends the step here. That skips the
        // shared code below, including UpdateAIStates.
        if(this.gameObject.name != "BigEnemy(Clone)"){

            if(isBusy || isHitStunned) return;

            if (!player) return;

            float dist = Vector3.Distance(transform.position, player.transform.position);

            // Example with defaults: the player is 2.5 m away and 2 s have passed since the last
            // combo. In 35% of such steps TryReactToPlayer runs, and otherwise AttackCombo starts;
            // both paths end the step.
            if (dist <= attackRange && Time.time - lastActionTime >= attackInterval)
            {
                if (Random.value < 0.35f) // 전체 확률 중 35%만
                {
                    TryReactToPlayer();
                    return;
                }

                StartCoroutine(AttackCombo());

                return;
            }


             // When the player is swinging and within reactRange (3.5 m by default), the enemy
             // tries to react even while the combo interval has not yet passed.
             if(attackOK)
            {
                if (dist <= reactRange)
                {
                    TryReactToPlayer(); // 회피 or 가드 확률 처리
                    return;
                }
            }

            // 플레이어 추적
            if(navMeshAgent.isOnNavMesh){
            // Otherwise the agent is released and sent straight at the player. The Run bool stays
            // set until AttackCombo clears it.
            navMeshAgent.isStopped = false;

            navMeshAgent.SetDestination(player.gameObject.transform.position);

            }

             anim.SetBool("Run", true);

        }




        // Large creature: it chases within 10 m, idles or backs off within 15 m, and beyond 10 m
        // drops the player to wander between junk points.
        if(this.gameObject.name == "BigEnemy(Clone)"){
            
            if(player != null && navMeshAgent.enabled && gameObject.CompareTag("Enemy")){

                if(actor != null){
            dia = actor.transform.position - transform.position;
            
            diz = Vector3.SqrMagnitude(dia);
            
            // enemyDistance lives in a field, so the 15 m and 10 m checks below use the last
            // measured value whenever this block is skipped.
            enemyDistance = Mathf.Sqrt(diz);

            

            if(this.gameObject.name == "BigEnemy(Clone)"){
                if(enemyDistance <= 10f && enemyDistance > 1f){
                                // 실제 추적 코드

            if(navMeshAgent.isOnNavMesh){

                navMeshAgent.isStopped = false;

                // The agent is sent to enemyTarget as set on an earlier step, and the targets are
                // then reset to the player for the next one.
                navMeshAgent.SetDestination(enemyTarget.position);
            }

            aimTarget2 = null;

            enemyTarget2 = null;

            player = actor;

            aimTarget = player.transform;

            enemyTarget = aimTarget;
                                anim.SetBool("Walk", true);

UpdateAttack();

                }
                }

                else if(this.gameObject.name != "BigEnemy(Clone)"){
                    
                    if(enemyDistance <= 13f && enemyDistance > 1f){
                                // 실제 추적 코드

            if(navMeshAgent.isOnNavMesh){

                navMeshAgent.isStopped = false;

                navMeshAgent.SetDestination(enemyTarget.position);
            }

            aimTarget2 = null;

            enemyTarget2 = null;

            player = actor;

            aimTarget = player.transform;

            enemyTarget = aimTarget;
                                anim.SetBool("Walk", true);

UpdateAttack();

                }
                }
                }
            }

                // From 10 to 15 m the two blocks overlap: this idle roll (10% attack, 10%
                // back-step) runs, and the wander block below runs too.
                if(this.gameObject.name == "BigEnemy(Clone)" && enemyDistance <= 15f){

                anim.SetBool("Walk", false);




                int rand = Random.Range(0, 100);
            

                            if(rand < 10){

                                UpdateAttack();

                            }

                            if(rand >= 10 && rand < 20){

                                backWalk = true;

                                anim.SetBool("Back", true);

                            }

            }

            // Clearing player, aimTarget and enemyTarget here makes the next FixedUpdate's
            // SearchEnemy2 restore them at once. The wander step is therefore repeated on every
            // physics step while the player stays 10 m or more away.
            if(this.gameObject.name == "BigEnemy(Clone)" && enemyDistance >= 10f){

                                    anim.SetBool("Right", false);
                                    anim.SetBool("Left", false);

                aimTarget = null;

                enemyTarget = null;

                player = null;

                // enemyS marks a search in progress; a new junk point is picked only when none is
                // held.
                if(enemyTarget2 == null){
                    enemyS = true;
                    SearchEnemy();
                }

                enemyTarget2 = aimTarget2;

                navMeshAgent.enabled = true;

                anim.SetBool("Walk", true);

                if(enemyTarget2 != null){

                    if(navMeshAgent.isOnNavMesh){
                        navMeshAgent.SetDestination(enemyTarget2.position);
                    }
                    else{
                        transform.position = Vector3.MoveTowards(transform.position, enemyTarget2.position, walkSpeed * Time.deltaTime);
                    }
                }

                // A junk point more than 50 m away is released, so the next step picks again.
                if(enemyTarget2 != null && Vector3.Distance(transform.position, enemyTarget2.position) > 50f){
                    enemyS = false;
                    enemyTarget2 = null;
                }

                // searchTime counts up to 8 s and then resets together with enemyS; it does not
                // clear enemyTarget2.
                if(searchTime < 8f){
                    searchTime += Time.deltaTime;

                    if(searchTime >= 8f){
                        searchTime = 0f;
                        enemyS = false;
                    }
                }
            }
        }



        // Friend logic: attack an Enemy within 2.3 m, chase one within 10 m and give it up beyond
        // that, and switch back to the player when the player comes within 7 m.
        if(player != null && navMeshAgent.enabled && gameObject.CompareTag("Friend")){

            if(enemyTarget != null && player.CompareTag("Enemy")){

                dia3 = transform.position - enemyTarget.position;

                diz3 = Vector3.SqrMagnitude(dia3);

                enemyDistance3 = Mathf.Sqrt(diz3);

                if(enemyDistance3 <= 2.3f){
                    walkOK = false;
                    navMeshAgent.isStopped = true;
                    anim.SetBool("Walk", false);
                    UpdateAttack();
                }
            }

            // Example: an enemy 6 m away gets Walk and a path toward it. At 12 m the friend stops,
            // clears its targets and searches again with SearchEnemy3.
            if(player != actor && enemyTarget != null && navMeshAgent.isOnNavMesh){

                if(enemyDistance3 <= 2.3f){
                    walkOK = false;
                    navMeshAgent.isStopped = true;
                    anim.SetBool("Walk", false);
                    UpdateAttack();
                }

                if(enemyDistance3 < 10f && enemyDistance3 > 2.3f){
                    anim.SetBool("Walk", true);
                    navMeshAgent.SetDestination(enemyTarget.position);
                    UpdateAttack();
                }
                else if(enemyDistance3 >= 10f){
                    player = null;
                    aimTarget = null;
                    enemyTarget = null;
                    walkOK = false;
                    navMeshAgent.isStopped = true;
                    anim.SetBool("Walk", false);
                    UpdateAttack();
                    SearchEnemy3();
                }

                if(enemyDistance3 <= 2.3f){
                    walkOK = false;
                    navMeshAgent.isStopped = true;
                    anim.SetBool("Walk", false);
                    UpdateAttack();
                }

                if(actor != null){

                    dia2 = actor.transform.position - transform.position;

                    diz2 = Vector3.SqrMagnitude(dia2);

                    enemyDistance2 = Mathf.Sqrt(diz2);

                    // Within 7 m of the player the friend targets the player again, which leaves
                    // combat until the loop below picks an enemy.
                    if(enemyDistance2 < 7f){
                        player = null;
                        aimTarget = null;
                        enemyTarget = null;

                        player = actor;
                        aimTarget = player.transform;
                        enemyTarget = aimTarget;
                    }
                }
            }

            if(player == actor && player != null){

                dia2 = actor.transform.position - transform.position;

                diz2 = Vector3.SqrMagnitude(dia2);

                enemyDistance2 = Mathf.Sqrt(diz2);

                // While following the player, the friend stops within 4 m and walks when farther
                // than 15 m; between those it keeps its current state.
                if(enemyDistance2 <= 4f){
                    walkOK = false;
                    anim.SetBool("Walk", false);
                    navMeshAgent.isStopped = true;
                }
                else if(enemyDistance2 > 15f){
                    walkOK = true;
                    anim.SetBool("Walk", true);
                    navMeshAgent.SetDestination(actor.transform.position);
                }

                // Any Enemy closer than the player and beyond 2.3 m becomes the target. The loop
                // keeps overwriting, so the last qualifying enemy in the tag search order wins,
                // not the nearest.
                foreach (GameObject gO in GameObject.FindGameObjectsWithTag("Enemy"))
                {
                    dia3 = gO.transform.position - transform.position;

                    diz3 = Vector3.SqrMagnitude(dia3);

                    enemyDistance3 = Mathf.Sqrt(diz3);

                    if(enemyDistance3 < enemyDistance2 && enemyDistance3 > 2.3f){
                        player = gO;
                        aimTarget = player.transform;
                        enemyTarget = aimTarget;
                        navMeshAgent.SetDestination(enemyTarget.transform.position);
                    }
                }
            }
        }



        // Only the first entry of layer 0's clip list is checked.
        AnimatorClipInfo[] clipInfo = anim.GetCurrentAnimatorClipInfo(0);

        if(clipInfo.Length != 0){

            // Reaching this clip ends the attack state and switches both hit colliders off.
            if(clipInfo[0].clip.name == "Sword_Hit_R_2"){
                fireOK = false;
                BoxOff();
                BoxOff2();
            }
        }

        // Any other clip clears the shield flag, so a guard set by UpdateAttack lasts only while
        // one of these block clips plays.
        if(clipInfo.Length != 0 && clipInfo[0].clip.name != "Block" && clipInfo[0].clip.name != "TwinSword_Defense_Loop_Root"
        && clipInfo[0].clip.name != "NPS_Warr_shield_block" && clipInfo[0].clip.name != "BlockIdle" && clipInfo[0].clip.name != "ARPG_Halberd_Guard"){
            shieldOK = false;
        }

        if(gameObject.CompareTag("Friend")){
            if(player == null || aimTarget == null || enemyTarget == null){
                SearchEnemy3();
            }
        }

        // Any movement or attack flag also cancels the guard.
        if(fireOK || dodgeOK || dodgeROK || dodgeLOK || backWalkR || backWalkL || backWalk || foward || rightWalk || leftWalk){
            shieldOK = false;
        }

        // These overwrite the inspector values on every step.
        if(this.gameObject.name != "BigEnemy(Clone)"){
            maxShoothingDistance = 4f;
        }
        else{
            maxShoothingDistance = 16f;
        }

        minShoothingDistance = 0f;

        // Stops the object from keeping itself as its target.
        if(enemyTarget == gameObject.transform){
            enemyTarget = null;
        }

        if(navMeshAgent.enabled){
            // Attacking or guarding holds the agent in place. The isStopped = false lines on the
            // chase paths and at the end of AttackCombo restart it.
            if(fireOK || shieldOK){
                if(navMeshAgent.isOnNavMesh){
                    navMeshAgent.isStopped = true;
                }
                anim.SetBool("Walk", false);
            }
        }

        UpdateAIStates();

    }
    /// <summary>
    /// Scheduled 2.2 s after a busy step in FixedUpdate.
    /// </summary>
    private void BusyS(){


        isBusy = false;

    }

    // 예: 적을 탐지했을 때 적이 바로 반응하지 않고 확률적으로 처리
    void TryReactToPlayer()
    {
        // Split of Random.value: below 0.4 dodges (40%), 0.4 to 0.7 guards (30%), and the
        // remaining 30% does nothing.
        float rand = Random.value;

        if (rand < 0.4f)
        {
            StartCoroutine(Dodge());
        }
        else if (rand < 0.7f)
        {
            StartCoroutine(Guard());
        }
    }

    /// <summary>
    /// Marks the enemy busy, stops the agent and plays one attack: Combo (rand 0, 10%), Combo2
    /// (rand 1, 10%) or a chain of Fire triggers (80%). It waits on animator state to know when the
    /// attack has ended, then restarts the agent and stamps lastActionTime.
    /// </summary>
    System.Collections.IEnumerator AttackCombo()
    {
        isBusy = true;
        anim.SetBool("Run", false);
        navMeshAgent.isStopped = true;

        int rand = Random.Range(0, 10);

        if (rand == 0)
        {
            anim.SetTrigger("Combo");
            yield return new WaitUntil(() => anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f);
        }
        else if (rand == 1)
        {
            anim.SetTrigger("Combo2");
            yield return new WaitUntil(() => anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f);
        }
        else
        {
            // With maxFireCount 3 and the count starting at 1, the loop triggers Fire twice more.
            // That gives three swings in all, each new one triggered once the running Fire-tagged
            // state is half done.
            int maxFireCount = 3; // Fire 애니메이션을 최대 3번 반복
            int currentFireCount = 1; // 현재 재생 횟수

            anim.SetTrigger("Fire");

            // Fire 애니메이션이 끝날 때까지 다음 Fire 애니메이션을 트리거
            while (currentFireCount < maxFireCount)
            {
                // 현재 Fire 애니메이션이 완료될 때까지 대기
                yield return new WaitUntil(() =>
                    anim.GetCurrentAnimatorStateInfo(0).IsTag("Fire") &&
                    anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.5f
                );

                // 다음 Fire 트리거
                anim.SetTrigger("Fire");
                currentFireCount++;
                yield return new WaitForSeconds(0.05f); // 짧은 시간 대기
            }

            // 마지막 Fire 애니메이션이 완료될 때까지 대기
            yield return new WaitUntil(() =>
                anim.GetCurrentAnimatorStateInfo(0).IsTag("Fire") &&
                anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f
            );
        }

        // Reached only after the awaited animation has finished, so lastActionTime marks the end
        // of the combo, not its start.
        navMeshAgent.isStopped = false;
        lastActionTime = Time.time;
        isBusy = false;
    }

    /// <summary>
    /// Cross-fades over 0.2 s to one of three dodge states with equal odds and stays busy for 0.3
    /// s. The agent is left stopped, and later chase code restarts it.
    /// </summary>
    System.Collections.IEnumerator Dodge()
    {
        isBusy = true;
        navMeshAgent.isStopped = true;

        int rand = Random.Range(0, 3);

        if (rand == 0)
        {
            anim.CrossFade("Dodge", 0.2f);
        }

        if (rand == 1)
        {
            anim.CrossFade("DodgeR", 0.2f);
        }

        if (rand == 2)
        {
            anim.CrossFade("DodgeL", 0.2f);
        }

        yield return new WaitForSeconds(0.3f);

        isBusy = false;
    }

    /// <summary>
    /// Fires the Shield trigger and stays busy for half a second. Unlike the guard in UpdateAttack,
    /// it does not set shieldOK, so hits during it are not treated as blocked.
    /// </summary>
    System.Collections.IEnumerator Guard()
    {
        isBusy = true;
        navMeshAgent.isStopped = true;
        anim.SetTrigger("Shield");

        yield return new WaitForSeconds(0.5f);

        isBusy = false;
    }

    /// <summary>
    /// Blocks decisions for 0.1 s after a hit. It also clears isBusy, cutting short the busy flag
    /// of any running action.
    /// </summary>
    System.Collections.IEnumerator HitStun()
{
    isHitStunned = true;
    navMeshAgent.isStopped = true;

    yield return new WaitForSeconds(0.1f);

    isHitStunned = false;
    isBusy = false;
}

    /// <summary>
    /// Skipped while a hit is being processed, so no crack effect spawns inside the damage window;
    /// each spawned effect is destroyed after 2 s.
    /// </summary>
    public void Effect(){

        if(damageOnce) return;

        GameObject effect = Instantiate(crackEffect,effectPoint.transform.position, effectPoint.transform.rotation);

                            Destroy(effect, 2f);  

    }

    bool colA;

    public bool Sword1(){

        return colA;

    }

    public GameObject Rooter(){

        return rooter;
    }

    public bool Breaker(){

        return enemyBreaker;
    }

    public void Reaction(){

        anim.SetTrigger("React");

    }

    public float AttackReturn(){

        return enemyAttackPoint;
    }

    /// <summary>
    /// Sets both the breaker flag read through Breaker() and the colA flag read through Sword1().
    /// </summary>
    public void BBoxOn(){

        enemyBreaker = true;

        colA = true;
        
    }

    public void BBoxOff(){

        enemyBreaker = false;

        colA = false;
    }

   

    public float DefenseReturn(){

        return enemyDefenseP;
    }

    
    /// <summary>
    /// Only Friend-tagged objects record the contact.
    /// </summary>
    public void WallStop1(bool touching){

        if(this.gameObject.tag == "Friend")
        wallCol1 = touching;

    }

    public void WallStop2(bool touching){



    }

    

    public void DamageAnim(){

        anim.SetTrigger("Damage");
    }

    /// <summary>
    /// Ends an attack from outside: it clears both attack flags and switches off every hit collider
    /// and both trails.
    /// </summary>
    public void AttackDelay(){

        attackOK = false;

        fireOK = false;

        BoxOff();

        BoxOff2();

        if(trails != null)
        trails.enabled = false;
            if(trails2 != null)
        trails2.enabled = false;

    }

    /// <summary>
    /// Each of these end handlers clears every directional animator bool but only its own movement
    /// flag.
    /// </summary>
    void RightEnd(){

        anim.SetBool("Right", false);
        anim.SetBool("Left", false);
        anim.SetBool("Back", false);
        anim.SetBool("BackL", false);
        anim.SetBool("BackR", false);

        rightWalk = false;

    }

    void LeftEnd(){

        anim.SetBool("Right", false);
        anim.SetBool("Left", false);
        anim.SetBool("Back", false);
        anim.SetBool("BackL", false);
        anim.SetBool("BackR", false);

        leftWalk = false;
    }

    void BackEnd(){

        anim.SetBool("Right", false);
        anim.SetBool("Left", false);
        anim.SetBool("Back", false);
        anim.SetBool("BackL", false);
        anim.SetBool("BackR", false);

        backWalk = false;
    }

    void BackEndR(){

        anim.SetBool("Right", false);
        anim.SetBool("Left", false);
        anim.SetBool("Back", false);
        anim.SetBool("BackL", false);
        anim.SetBool("BackR", false);

        backWalkR = false;
    }

    void BackEndL(){

        anim.SetBool("Right", false);
        anim.SetBool("Left", false);
        anim.SetBool("Back", false);
        anim.SetBool("BackL", false);
        anim.SetBool("BackR", false);

        backWalkL = false;
    }



   

    public void BlockAnim(){

        anim.SetTrigger("Block");


    }

    public bool FireOK(){

        return fireOK;
    }

    public bool ShieldOK(){

        return shieldOK;
    }




    
    public void SwordP()
    {
        audioSource.PlayOneShot(swordSwingSound);

    }

    

    public void FootP()
    {
        // Plays on a temporary source at the enemy's position at volume 2, not through this
        // object's AudioSource.
        AudioSource.PlayClipAtPoint(footSound, transform.position, 2f);
    }

    public void SBoxOff(){

        shieldOK = false;
    }

    public void SBoxOn(){

        shieldOK = true;

    }

    /// <summary>
    /// Switches off the right-hand hit collider and its trail, plus the head collider on the large
    /// creature; BoxOff2 handles the left-hand pair.
    /// </summary>
    public void BoxOff()
    {
        if(sword != null)
        {
            swordB.enabled = false;

            if(trails != null)
            trails.enabled = false;
        }

        if(sword3 != null){
            swordB3.enabled = false;
        }
        
    }

    public void EFF3(){


    }

    public void BashReact(){

        anim.SetTrigger("BashR");
    }


    /// <summary>
    /// Switches on the main hit collider and its trail, plus the head collider where one exists.
    /// </summary>
    public void BoxOn()
    {
        swordB.enabled = true;

            if(trails != null)
            trails.enabled = true;
        

        if(sword3 != null){
            swordB3.enabled = true;
        }

    }

    /// <summary>
    /// Left-hand collider and trail, present only on the twin-blade variant and the large creature.
    /// </summary>
    public void BoxOn2()
    {

        if(sword2 != null){
        swordB2.enabled = true;

            if(trails2 != null)
            trails2.enabled = true;
        }



    }

    public void BoxOff2()
    {
        if(swordB2 != null){

            if(trails2 != null)
            trails2.enabled = false;

            

        swordB2.enabled = false;

        }

    }


    void ShieldDelay(){

        shieldOK = false;
    }


    void KickDelay(){

        kickOK = false;
    }

    public void FootBOff(){

        footB.enabled = false;

    }

    public void FootBOn(){

        footB.enabled = true;

    }

    public void JumpA(){


        anim.SetTrigger("Jump2");



    }

    public void DamageOff(){

        damageOnce = false;
    }

    /// <summary>
    /// Runs 0.13 to 0.4 s after a hit. It reopens the damage window and clears the hit-stun flag.
    /// </summary>
    void DamageDelay(){

        isHitStunned = false;

    damageOnce = false;



    }

    BoxCollider shieldB;

    public BoxCollider ShieldB(){

        return shieldB;
    }

    /// <summary>
    /// Ends the guard. shieldB is switched off only for Enemy or Friend tags, and shieldOK is
    /// cleared either way.
    /// </summary>
    public void ShieldE()
    {

        shieldOK = false;

        if(shieldB != null)
        {


            if(gameObject.CompareTag("Enemy") || gameObject.CompareTag("Friend")){

                
                shieldB.enabled = false;

            }

        }
        SBoxOff();

    }

    void DodgeDelayR(){

        dodgeROK = false;
    }


    void DodgeDelayL(){

        dodgeLOK = false;
    }

    void FowardDelay(){

        foward = false;

    }

    public bool Attack()
    {
        return fireOK;
    }


    void DodgeDelay(){

        dodgeOK = false;
    }


    void FireDelay(){

        fireOK = false;
    }

    public bool Shield()
    {
        return shieldOK;
    }

    public void BackA(){

            backWalk = false;
            backWalkL = false;
            backWalkR = false;
            leftWalk = false;
            rightWalk = false;
            


    }

    /// <summary>
    /// Each pass picks a random junk point and takes it when it is within 100, so the last such
    /// pick wins. junkP is only filled for the large creature in Start.
    /// </summary>
    void SearchEnemy(){



        foreach (GameObject gO in junkP)
            {
                // Example: with 4 junk points the loop makes 4 random picks, and repeats are
                // possible. The last pick within 100 m is kept; if none qualifies, enemyTarget2
                // keeps its previous value.
                int autoTank = Random.Range(0,junkP.Length);
                if (junkP[autoTank] != null)
                {
                    tmpDis = Vector3.Distance(junkP[autoTank].transform.position, transform.position);

                }
                // A destroyed pick is skipped, as tmpDis would still hold an earlier distance.
                if (junkP[autoTank] != null && 100 > tmpDis)
                {
                    nearDis = tmpDis;

                    aimTarget2 = junkP[autoTank].transform;

                    enemyTarget2 = aimTarget2;

                
                }
            }
        

    }

    /// <summary>
    /// With a 29-in-30 chance, and only when houses exist, keeps the nearest house as target.
    /// nearDis is not reset first, so a shorter distance stored by an earlier search has to be
    /// beaten.
    /// </summary>
    void SearchHouse(){
        
        if(Random.Range(0,30) != 0 && GameObject.FindGameObjectsWithTag("House").Length != 0){

       foreach (GameObject gO in GameObject.FindGameObjectsWithTag("House"))
            {
            

                if (gO != null)
                {
                    tmpDis = Vector3.Distance(gO.transform.position, transform.position);

                }
                if (nearDis == 0 || nearDis > tmpDis)
                {
                    nearDis = tmpDis;

                    aimTarget = gO.transform;

                    enemyTarget = aimTarget;
                

                
                }
            }

        }
    }

    void SearchEnemy2(){

       player = actor;

            if(player != null){
            aimTarget = player.transform;

            enemyTarget = aimTarget;

            }


    }

    /// <summary>
    /// Target search for friends: in 70% of calls the nearest Enemy is chosen, and otherwise the
    /// player is taken directly. It finishes by switching off the hit colliders unless an attack is
    /// live.
    /// </summary>
    void SearchEnemy3(){

            int enemyCount = GameObject.FindGameObjectsWithTag("Enemy").Length;


            if(Random.Range(0,10) < 7){

            if(enemyCount != 0){

            // Reset so that the first enemy always wins the comparison; nearDis == 0 is the "none
            // yet" marker.
            nearDis = 0;

            foreach (GameObject gO in GameObject.FindGameObjectsWithTag("Enemy"))
            {
                

                if (gO != null)
                {
                    tmpDis = Vector3.Distance(gO.transform.position, transform.position);

                            if(actor != null){

                            playerDistance = Vector3.Distance(actor.transform.position, transform.position);

                            }

                }
                if (nearDis == 0 || nearDis > tmpDis)
                {
                    nearDis = tmpDis;

                    player = gO;

                    aimTarget = player.transform;

                    enemyTarget = aimTarget;

                    // enemyDistance2 is the friend's last measured distance to the player. If the
                    // candidate enemy is farther than the player, the friend falls back to
                    // following the player.
                    if(enemyDistance2 < tmpDis){

                    player = actor;
                        if(player != null){

                            aimTarget = player.transform;

                            enemyTarget = aimTarget;

                        }

                    }

                
                }
            }

            }

            }



            else{

                player = actor;



            if(player != null){
            aimTarget = player.transform;
            }

            

                enemyTarget = aimTarget;

            }







            // Keeps a stale hit collider from staying live after the target changes, unless a
            // swing is in progress.
            if(!fireOK){

                BoxOff();
                BoxOff2();

            }

        

    }

    /// <summary>
    /// With a target, follow and attack logic runs. Without one, the agent speed falls back to
    /// runSpeed.
    /// </summary>
    protected virtual void UpdateAIStates()
    {
        if (killOnce)
        {
            anim.SetTrigger("Death");
            return;
        }


        if (enemyTarget != null)
        {

        UpdateFollow();

        }
        else
        {

            navMeshAgent.speed = runSpeed;
        }


        if(player == null && gameObject.CompareTag("Friend")){
            SearchEnemy3();

            
        }


    }

    /// <summary>
    /// Sets the stopping distance and a speed from the target distance, then calls UpdateAttack. It
    /// returns before attacking for a friend following the player or an enemy whose target is
    /// tagged Dummy.
    /// </summary>
    protected virtual void UpdateFollow()
    {

        if (killOnce)
        {
            anim.SetTrigger("Death");
            return;
        }

        if (enemyTarget == null || !navMeshAgent.enabled) return;

       

        distance = Vector3.Distance(transform.position, enemyTarget.position);

            navMeshAgent.stoppingDistance = stoppingFollowDistance;

            


            if (distance <= followWalkDistance)
            {
                navMeshAgent.speed = walkSpeed;

            }
            else if (distance <= followRunDistance)
            {
                navMeshAgent.speed = runSpeed;

            }
            else if (distance <= followSprintDistance)
            {
                navMeshAgent.speed = sprintSpeed;

            }

        if(gameObject.CompareTag("Friend")){
            if(player == actor){
            return;
            }
        }

        if(player != null){
            if(gameObject.CompareTag("Enemy")){
            if(player.CompareTag("Dummy")){
                return;
            }
            }

        }

        if(player == null && gameObject.CompareTag("Friend")){
            SearchEnemy3();

            
        }

        UpdateAttack();

    }

    public void DodgeDelay1(){

    }



    public void BodyA(){

    }

    public void DodgeN(){



    }




   
    /// <summary>
    /// Rolls one action per call when the target is within 40° of forward and closer than
    /// maxShoothingDistance. rand 0–39 attacks (80%), 40–44 guards (10%), and 45–49 dodges (10%,
    /// only under 2 m). Flags that are already set block each choice.
    /// </summary>
    public void UpdateAttack()
    {
        if (killOnce)
        {
            anim.SetTrigger("Death");
            return;
        }

        if (enemyTarget == null) return;

        if (enemyTarget != null)
        {
            dia3 = enemyTarget.position - transform.position;
            
            diz3 = Vector3.SqrMagnitude(dia3);
            
            enemyDistance3 = Mathf.Sqrt(diz3);
        }



        // Turning is held during an attack so the swing keeps its direction.
        if(!fireOK){
            
        Quaternion targetRotation = Quaternion.LookRotation(enemyTarget.position - transform.position);
        transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime * rotateSpeed);
        }

if (enemyTarget != null)
{
    Vector3 directionToEnemy = enemyTarget.position - transform.position;
    directionToEnemy.y = 0f; // 수평 방향만 비교

    Vector3 forward = transform.forward;
    forward.y = 0f;

    float angle = Vector3.Angle(forward, directionToEnemy);
    // Height is ignored, and the angle is unsigned, so the cone spans 40° either side of forward.
    if (angle < 40f)
    {
        
            if (enemyDistance3 < maxShoothingDistance)
            {
                int rand = Random.Range(0, 50);

                if (rand < 40 && shieldOK == false && fireOK == false)
                {
                    // 공격
                    if(navMeshAgent.isOnNavMesh)
                    {
                        navMeshAgent.isStopped = true;
                    }

                    // Split of ran2 (0–9): 0–4 Fire (50%), 5–6 Combo (20%), 7–9 Combo2 (30%).
                    // Example: rand 12 with ran2 6 triggers Combo and sets fireOK.
                    int ran2 = Random.Range(0, 10);

                    if (ran2 < 5) // 확률 5/10
                    {
                        // Fire 애니메이션으로 변경
                        anim.SetTrigger("Fire");

                        fireOK = true;

                    }
                    

                    if(ran2 >= 5 && ran2 < 7){

                        anim.SetTrigger("Combo");
                        fireOK = true;
                    }

                    if (ran2 >= 7){
                        // Combo2 애니메이션으로 변경
                        anim.SetTrigger("Combo2");
                        

                        fireOK = true;
                    }

                }

                // The large creature never guards or dodges from here.
                if(gameObject.name == "BigEnemy(Clone)"){

                    return;
                }

                // A guard needs no attack, dodge, back-step or forward flag to be set. It stops
                // the agent and sets shieldOK, which lasts until FixedUpdate's clip check clears
                // it.
                if (rand >= 40 && rand < 45 && shieldOK == false && fireOK == false && !dodgeLOK && !dodgeROK && !dodgeOK && !backWalk && !backWalkL && !backWalkR && !foward)
                {
                    // 가드

                    if(navMeshAgent.isOnNavMesh){
                    navMeshAgent.isStopped = true;
                    }

                    anim.SetTrigger("Shield");
                    
                    shieldOK = true;
                }

                // A dodge happens only when the target is within 2 m. DodgeDelay clears dodgeOK
                // after 1.3 s, and that gates the next dodge.
                if (rand >= 45 && rand < 50 && dodgeOK == false && enemyDistance3 < 2f && !dodgeROK && !shieldOK && !fireOK && !dodgeLOK && !dodgeOK && !foward)
                {
                    // 회피
                    dodgeOK = true;
                    if(navMeshAgent.isOnNavMesh){
                    navMeshAgent.isStopped = true;
                    }
                    walkOK = false;
                    anim.SetBool("Walk", false);
                    anim.SetTrigger("Dodge");

                    Invoke("DodgeDelay", 1.3f);
                    
                }

            }
        
    }
}
    }




    /// <summary>
    /// Handles three hit kinds by the other collider's tag: BSword damage, Mine damage and the
    /// TSword freeze. Each is guarded by damageOnce, so a hit counts once until DamageDelay reopens
    /// the window.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if(this.gameObject.CompareTag("Enemy")){

            if(killOnce){
            anim.SetTrigger("Death");
            
            return;
        }
        }

        

         if(other.gameObject.tag == "BSword"){

            Debug.Log("HIT");

            if(!damageOnce && (shieldOK == false)){
                damageOnce = true;

            // Damage is the scaled player attack minus enemy defence. Example: playerAP2 12 and
            // enemyDP 4 pass 8 to TakeDamage.
            GetComponent<EnemyAI.EnemyHealth>().TakeDamage(other.transform.position, other.transform.position, playerAP2 - enemyDP, other, null);

            way1 = false;

            Invoke("DamageDelay", 0.2f);
            
            }
            else if(!damageOnce && (shieldOK == true)){
                // A blocked hit deals no damage; it plays the block effect, animation and sound
                // instead.
                damageOnce = true;

                Destroy(Instantiate(bladeEffect, other.gameObject.transform.position, transform.rotation), 0.8f);

                anim.SetTrigger("SDamage");

                audioSource.PlayOneShot(blockSound);



                way1 = false;

                Invoke("DamageDelay", 0.2f);
            }
        }

        if (other.gameObject.tag == "Mine")

            {



            if (damageOnce == false)
            {
                damageOnce = true;


                anim.SetTrigger("Damage");

                EnemyAI.EnemyHealth enHealth = GetComponent<EnemyAI.EnemyHealth>();

                // Destroy takes effect at the end of the frame, so other.transform is still valid
                // in the TakeDamage2 call below.
                Destroy(other.gameObject);

                // Mines deal half of the raw attack minus defence, without the player's
                // multiplier.
                enHealth.TakeDamage2(other.transform.position, other.transform.position, (playerAP - enemyDP) * 0.5f, other, null);

                Invoke("DamageDelay", 0.4f);
            }
        }

            // Freezes the enemy: animator and agent off, stop effect shown, and stop set so Update
            // does not re-enable the agent. This lasts for the 5 s of the Stop coroutine.
            if (other.gameObject.tag == "TSword")

            {

            if (damageOnce == false)
            {
                damageOnce = true;

                audioSource.PlayOneShot(stopSound);

                Destroy(other.gameObject);

                anim.enabled = false;

                        stop = true;

                            stopEffect.SetActive(true);

                            navMeshAgent.enabled = false;

                            // Started by name, so StopCoroutine("Stop") can end it.
                            StartCoroutine("Stop");

                Invoke("DamageDelay", 0.4f);

                
            }
        }

    }

    IEnumerator Stop()
{

    yield return new WaitForSeconds(5.0f);

                            stop = false;

                            anim.enabled = true;

                            navMeshAgent.enabled = true;

                            stopEffect.SetActive(false);

}

    /// <summary>
    /// Enemies dodge when touching a collider tagged body, while friends dodge on any collision.
    /// dodgeOK blocks repeats for 1.3 s.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {

        if (this.gameObject.CompareTag("Enemy") && collision.gameObject.CompareTag("body") && !dodgeOK)
        {
            dodgeOK = true;
            navMeshAgent.isStopped = true;
                    walkOK = false;
                    anim.SetBool("Walk", false);
                    anim.SetTrigger("Dodge");

                    Invoke("DodgeDelay", 1.3f);
        }

        if (this.gameObject.CompareTag("Friend") && !dodgeOK)
        {
            dodgeOK = true;
            navMeshAgent.isStopped = true;
                    walkOK = false;
                    anim.SetBool("Walk", false);
                    anim.SetTrigger("Dodge");

                    Invoke("DodgeDelay", 1.3f);
        }
       
    }

    /// <summary>
    /// Flame particles deal 20% of the scaled attack minus defence at bloodPos. The next flame hit
    /// counts only after a 0.13 s window.
    /// </summary>
    void OnParticleCollision(GameObject other)
    {
        

                if (other.gameObject.tag == "PFlame" && damageOnce == false)
                {


                    damageOnce = true;

                    GetComponent<EnemyAI.EnemyHealth>().TakeDamage2(bloodPos, bloodPos, playerAP1 * 0.2f - enemyDP, null, null);
                    

                    anim.SetTrigger("Damage");

                    way2 = false;

                    Invoke("DamageDelay", 0.13f);

            }
        
    }

    public void Mat(){

    }

    public bool BigDamage(){

        return bigDamage;



    }

    public void BigDOn(){

        bigDamage = true;
    }

    public void BigDOff(){

        bigDamage = false;
    }

    public void DodgeA(){

        dodgeLOK = false;
        dodgeROK = false;
        dodgeOK = false;
        foward = false;

    }

    public void Slash1(){


    }



    public void Dodge1()
    {
        
    }

    public void Dodge2()
    {
        
    }

    public void Dodge3()
    {
        
    }

    public void Dodge4()
    {


        
    }

    public void AnimE(){



        

    }

    public void AttackMinus(){

        

    }

    

    public void DefenseMinus(){


        
    }

    public void EraseEnd(){

        

    }

    public void StaminaMinus(){

        

    }

    

    public void FootL(){

        



    }

    public void FootR(){

        



    }

    public void FootS(){



        
    }

    

    

    public void Land(){

        
        
    }

    public void AvoidanceMinus1(){

        

        
    }

    public void AvoidanceMinus2(){

        

    }

    public void AvoidanceMinus3(){

        

    }


   

    /// <summary>
    /// Hit reported by another script: the hitting weapon's root object becomes the target, and
    /// damage is applied unless a hit is already being processed.
    /// </summary>
    public void EnemyHit(GameObject other)
    {
        if(killOnce) return;

        if(!damageOnce && (shieldOK == false)){
            damageOnce = true;

            player = null;

            enemyTarget = null;

            // A live transform's root is never null, so this always retargets to the weapon's root
            // object.
            if (other.gameObject.transform.root)
            {
                player = other.gameObject.transform.root.gameObject;
            }

            enemyTarget = player.transform;

            anim.SetTrigger("Damage");


            // Damage is playerAP scaled by deathAP, the player's attack multiplier, both read in
            // Update; the guarded branch passes half of that.
            eneHealth1.TakeDamage(bloodPos, bloodPos, playerAP * deathAP, other.gameObject.GetComponent<MeshCollider>(), null);

            Invoke("DamageDelay", 0.2f);

            way2 = false;
        }else if(!damageOnce && (shieldOK == true)){
            damageOnce = true;

            player = other.gameObject.transform.root.gameObject;
            enemyTarget = player.transform;

            Destroy(Instantiate(bladeEffect, other.gameObject.transform.position, transform.rotation), 0.8f);

            eneHealth1.TakeDamage(bloodPos, bloodPos, (playerAP/2) * deathAP, other.gameObject.GetComponent<MeshCollider>(), null);

            anim.SetTrigger("SDamage");

            audioSource.PlayOneShot(blockSound);

            way2 = false;

            Invoke("DamageDelay", 0.2f);
        }
    }

    

    /// <summary>
    /// Trail-collider hit: reads killOnce fresh and starts a 0.1 s hit stun. It then retargets the
    /// TrailCollider's owner and either stuns, damages or blocks.
    /// </summary>
    public void EnemyHit2(Vector3 other2, GameObject other)
    {
        EnemyAI.EnemyHealth ene = GetComponent<EnemyAI.EnemyHealth>();
        killOnce = ene.KillOnce();

        if(killOnce) return;

        // A hit that lands during the 0.1 s stun is ignored completely.
        if (isHitStunned) return;

    // 히트 시 경직 적용
    StartCoroutine(HitStun());

        if(!damageOnce && (shieldOK == false)){
            damageOnce = true;


            TrailCollider tC = other.gameObject.GetComponent<TrailCollider>();

            player = tC.Rooter();

            tC.Off();

            enemyTarget = player.transform;

            // A stun needs a one-in-three roll, the player inside a just-dodge, stunPower from the
            // GameManager, and no stun already running. It deals the normal damage, then Stun
            // holds the enemy for stunTime seconds. The flinch, burn and DamageDelay below are
            // skipped, so damageOnce is not reopened here.
            if(Random.Range(0,3) == 0 &&
             inJustDodge == true &&
              stunPower == true &&
               inStun == false
            ){

                inStun = true;

                GetComponent<EnemyAI.EnemyHealth>().TakeDamage(other2, other2, playerAP1 - enemyDP, other.gameObject.GetComponent<MeshCollider>(), null);

                

                anim.SetBool("Stun", true);

                StartCoroutine("Stun");

                stopEffect.SetActive(true);

                return;

            }
            

            // Bosses and the large creature skip the flinch cross-fade.
            if(gameObject.name != "BigEnemy(Clone)" && gameObject.name != "Boss52(Clone)" &&gameObject.name != "Boss3 1(Clone)"
            && gameObject.name != "BossKnight(Clone)"
            )
            anim.CrossFade("damage_A", 0.2f);

            manager.EnemyBurn(gameObject);

            ene.TakeDamage(other2, other2, playerAP1 - enemyDP, other.gameObject.GetComponent<MeshCollider>(), null);



            way2 = false;

            Invoke("DamageDelay", 0.13f);
        }else if(!damageOnce && (shieldOK == true)){
            damageOnce = true;

             TrailCollider tC = other.gameObject.GetComponent<TrailCollider>();

            player = tC.Rooter();

            tC.Off();

            enemyTarget = player.transform;

            // player is then overwritten with the weapon's root object, so the Rooter value
            // reaches enemyTarget only briefly.
            player = other.gameObject.transform.root.gameObject;
            enemyTarget = player.transform;

            Destroy(Instantiate(bladeEffect, other.gameObject.transform.position, transform.rotation), 0.8f);


            anim.SetTrigger("SDamage");

            audioSource.PlayOneShot(blockSound);

            way2 = false;

            Invoke("DamageDelay", 0.13f);
        }
    }

    

    

    /// <summary>
    /// Waits stunTime as read when the wait begins, then clears the stun animation, the effect and
    /// inStun.
    /// </summary>
    IEnumerator Stun()
    {
        

        yield return new WaitForSeconds(stunTime);

        anim.SetBool("Stun", false);

        stopEffect.SetActive(false);

        inStun = false;

    }

    


    
    #endregion
}
