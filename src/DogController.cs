/*
 * Drives a melee enemy. Each frame it reads game state from the GameManager, pulls itself down
 * through the CharacterController until grounded, and then lets the NavMeshAgent move it. Update
 * measures the distance to the player-tagged target. Outside detectionRange it wanders to a random
 * NavMesh point every changePositionDelay seconds. Inside attackRange it starts an attack about
 * one frame in ten; otherwise it chases. The public Box, sound and spawn methods toggle claw hit
 * boxes and create effects. Invoke timers clear the attackA, attackOK and damageOnce flags that
 * gate repeat attacks and hits. Damage from EnemyHit2 and from particle collisions is passed to
 * EnemyHealth.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using EnemyAI;
using System;
/// <summary>
/// These attributes make Unity add a NavMeshAgent and an AudioSource. The CharacterController,
/// Rigidbody, Animator and EnemyHealth fetched below are not added this way, so GetComponent
/// returns null for any of them that is missing.
/// </summary>
[RequireComponent(typeof(NavMeshAgent))]
[RequireComponent(typeof(AudioSource))]
public class DogController : MonoBehaviour
{
    [SerializeField] private float walkSpeed = 1.7f;
    [SerializeField] private float walkStepLength = 1.5f;
    [SerializeField] private float runSpeed = 1.7f;
    [SerializeField] private float runStepLength = 1.5f;
    [SerializeField] private float sprintSpeed = 1.7f;
    [SerializeField] private float sprintStepLength = 1.5f;
    [SerializeField] private float stepInterval = 5f;
    [SerializeField] private float rotateSpeed = 5f;
    [SerializeField] private bool canCrouch = true;
    [SerializeField] private float crouchSpeed = 1.5f;
    [SerializeField] private float crouchStepLength = 2f;
    [SerializeField] private float changePositionDelay = 3f;
    /// <summary>
    /// UpdateFollow checks the walk, run and sprint distances in that order. With these defaults,
    /// any distance up to 500 matches the walk check first, so walkSpeed is chosen.
    /// </summary>
    [SerializeField] private float followWalkDistance = 500.0f;
    [SerializeField] private float followRunDistance = 500.0f;
    [SerializeField] private float followSprintDistance = 500.0f;
    [SerializeField] private float maxShoothingDistance = 3.0f;
    [SerializeField] private float stoppingFollowDistance = 0.0f;
    [SerializeField] private float minShoothingDistance = 0.0f;
    [SerializeField] private Transform target;

    private GameObject[] monster2 = new GameObject[50];
    private GameObject[] monster3 = new GameObject[30];
    private bool walkOK = false;
    private bool fireOK = false;
    /// <summary>
    /// Gravity here is a fixed downward displacement per second, not a growing velocity: 1800 *
    /// deltaTime moves the dog about 30 units in one frame at 60 fps.
    /// </summary>
    private float gravity = 1800.0f;
    public float detectionRange = 17f;
    public float attackRange = 7f; // 공격 범위, 몬스터가 공격할 수 있는 거리
    public float attackCooldown = 1.3f; // 공격 쿨타임
    /// <summary>
    /// Update sets this to 1 outside bat time and to 0.5 during it.
    /// </summary>
    private float damageMG = 1;

    public float rayLength = 8f;
    private NavMeshAgent navMeshAgent;
    private AudioSource audioSource;
    private bool rightWalk = false;
    private bool leftWalk = false;
    private bool backWalk = false;
    Vector3 rightPos;
    Vector3 leftPos;
    Vector3 backPos;
    private Transform enemyTarget;
    private Transform aimTarget;
    private Transform aimTarget2;
    private Transform enemyTarget2;
    private float speed;
    bool isCrouch = false;
    private float stepCycle = 0;
    private float nextStep = 0;
    RaycastHit raycastHit;
    private bool nextCrouch;
    private float cacheChangePositionDelay;
    GameObject player;
    bool targeting = false;
    GameObject enemyT;
    bool reloadOnce = false;
    int monstLen = 0;
    GameObject area;
    int hpDummy = 0;
    int monstLen2 = 0;
    int monstLen3 = 0;
    float tmpDis=0;
    float tmpDis2 = 0;
    float tmpDis4 = 0;
    float nearDis2=0;
    float nearDis4=0;
    float nearDis = 0;
    GameObject targetObj;
    bool isGrounded=false;
    GameObject enemyMaster;
    GameObject gameManager;
    GameManager manager;
    bool gameStart = false;
    Animator anim;
    float searchCounter=0;
    float enemyDistance=0;
    bool soundOK=false;
    bool clearOK = false;
    CharacterController chara;
    Vector3 mov;
    [SerializeField] public AudioClip footSound;
    public GameObject clawL;
    public GameObject clawR;
    public GameObject clawU;
    public AudioClip swordSwingSound;
    private BoxCollider boxL;
    private BoxCollider boxR;
    private BoxCollider boxU;
    private bool attackOK = false;
    private Rigidbody rigid;
    private bool shieldOK=false;
    private float distance;
    private bool damageOnce=false;
    public GameObject bladeEffect;
    public AudioClip blockSound;
    public GameObject blade;
    public GameObject firePoint;
    public AudioClip groundSound;
    public GameObject groundEffect;
    public GameObject groundPos;
    public GameObject shield;
    public Material[] robotTypeMat;
    public GameObject robotBody;
    public GameObject rightHandWeapon;
    public GameObject homingMissle;
    public GameObject homingPoint;
    public AudioClip homingSound;
    public RuntimeAnimatorController[] animController;
    public GameObject mines;
    public AudioClip mineSound;
    public GameObject blade2;
    public GameObject fireEffect;
    public GameObject electricEffect;
    public GameObject poisonEffect;
    public GameObject stopEffect;
    /// <summary>
    /// EDodge and DDodge switch this on and off. Update passes it each frame to
    /// PlayerAction.TryJustDodge.
    /// </summary>
    bool canBeJustDodged = false;
    bool inStun = false;
    bool inJustDodge = false;
    bool stunPower = false;
    bool fireEffectOn = false;
    bool electricEffectOn = false;
    bool poisonEffectOn = false;
    bool randomOK = false;
    float randomTime=0;
    float distanceToPlayer = 0;
    float lastAttackTime = 0;
    bool attackA = false;
    int robotTypeNumber = 0;
    float playerAP1 = 0;
    float playerAP2 = 0;
    float enemyDP = 0;
    Vector3 dia;
    float diz;
    PlayerAction playerA;
    Vector3 dia2;
    float diz2;
    float enemyPos = 0;
    bool killOnce = false;
    float playerPos = 0;
    /// <summary>
    /// Stays true for the 3 seconds that InBatTime starts and the BatTime coroutine ends.
    /// </summary>
    bool inBatTime = false;
    bool effectOn = false;
    SkinnedMeshRenderer meshC;
    Vector3 bloodPos;
    int swordType = 0;
    float stunTime = 0;
    public GameObject[] normalBody;
    public GameObject[] batEffectBody;
    bool frontWall = false;
    public LayerMask wallLayer;
    GameObject enemyObj;
    protected virtual void Awake()
    {
        // Flame hits take this position again where they land, as the dog moves.
        bloodPos = transform.position + new Vector3(0,0.5f,0);
        // Both claw colliders start disabled and only deal hits while BoxOn, BoxOn2 or LBoxOn has
        // enabled them.
        boxR = clawR.GetComponent<BoxCollider>();
        boxR.enabled = false;
        boxL = clawL.GetComponent<BoxCollider>();
        boxL.enabled = false;
        rigid = GetComponent<Rigidbody>();
        chara = GetComponent<CharacterController>();
        // The manager is found by object name. If no object named GameManager exists, the
        // following GetComponent call throws a NullReferenceException in Awake.
        gameManager = GameObject.Find("GameManager");
        manager = gameManager.GetComponent<GameManager>();
        anim = GetComponent<Animator>();

        navMeshAgent = GetComponent<NavMeshAgent>();
        audioSource = GetComponent<AudioSource>();
        // Initial starting values
        stepCycle = 0f;
        nextStep = stepCycle / 2f;
        // Keeps the configured delay so that Update can reset its countdown to it after each
        // random move.
        cacheChangePositionDelay = changePositionDelay;
        // Hidden until EnemyHit2 starts a stun.
        stopEffect.SetActive(false);
    }
    public void AttackMinus()
    {

    }
    protected virtual void Update()
    {
        // damageMG is set before the early return, so it follows bat time even before the game
        // starts or after clearOK is set.
        gameStart = manager.GameStart();
        if (inBatTime== false)
        {
            damageMG = 1f;
        }
        if (inBatTime==true)
        {
            damageMG = 0.5f;
        }
        if (gameStart == false||clearOK==true)
        {
            return;
        }
        // While airborne with the controller enabled, the dog is pushed down and the agent is
        // disabled, so the agent does not also move the transform during the fall.
        if (!chara.isGrounded)
        {
            if (chara.enabled == true)
            {
                mov = Vector3.zero;
                mov.y -= gravity;
                chara.Move(mov * Time.deltaTime);
                navMeshAgent.enabled = false;
            }
        }
        // This runs on every grounded frame: it keeps the Rigidbody kinematic and without gravity,
        // and turns the agent back on so pathing resumes.
        if(chara.isGrounded==true)
        {
            rigid.useGravity = false;
            rigid.isKinematic = true;
            navMeshAgent.enabled = true;
        }
        // Damage in EnemyHit2 is playerAP1 - enemyDP. For example, an attack of 30 against a
        // defense of 10 deals 20. playerAP2 gets the same value.
        playerAP1 = GameManager.currentAttackPoint;
        playerAP2 = GameManager.currentAttackPoint;
        enemyDP = GameManager.enemyDefensePoint;
        stunPower =manager.StunPower();
        stunTime =manager.StunAmount();
        // Once KillOnce reports true, the claws are closed, Death is triggered, and the rest of
        // Update is skipped on this and every later frame.
        EnemyHealth enemyH = GetComponent<EnemyHealth>();
        killOnce =enemyH.KillOnce();
        if (killOnce == true)
        {
            boxL.enabled = false;
            boxR.enabled = false;
            anim.SetTrigger("Death");
            return;

        }
        // The player is looked up by tag every frame. TryJustDodge receives this transform,
        // whether an attack is running, and whether the just-dodge window is open.
        player = GameObject.FindGameObjectWithTag("Player");
        if (player != null)
        {
            Debug.Log("DODGE1");
            playerA = player.GetComponent<PlayerAction>();
            inJustDodge = playerA.JustDodgeOn();
            playerA.TryJustDodge(transform, attackOK, canBeJustDodged);
        }
        // The target is only assigned while it is null. After that it stays unchanged until
        // SearchEnemy2 or a hit replaces it.
        if (enemyTarget == null && player != null)
        {
            enemyTarget = GameObject.FindGameObjectWithTag("Player").transform;
        }
        // Outside an attack, both claws are closed every frame. During an attack the
        // CharacterController is disabled, which pauses the gravity step, until AttackDelay clears
        // attackOK one second later.
        if (attackOK == false)
        {
            boxL.enabled = false;
            boxR.enabled = false;
        }
        if (attackOK == true)
        {
            chara.enabled = false;
        }
        else chara.enabled = true;
        // Without a target, distanceToPlayer keeps its last value. It starts at 0, so before any
        // target is found it falls inside both ranges.
        if (enemyTarget != null) 
        {
            dia = enemyTarget.position - transform.position;
            diz = Vector3.SqrMagnitude(dia);
            distanceToPlayer = Mathf.Sqrt(diz);
        }
        if (distanceToPlayer < detectionRange)
        {
            if (distanceToPlayer < attackRange)
            {
                // Range(0, 50) returns 0 to 49, so the check passes 5 times in 50, a 10% chance
                // per frame. attackA blocks further rolls until AttackA runs 2 seconds later. The
                // Slerp turns only part of the way, for example 5/60, about 8% of the remaining
                // angle at 60 fps.
                if (UnityEngine.Random.Range(0, 50) < 5 && attackA == false)
                {
                    attackA = true;
                    if (enemyTarget != null)
                    {
                        Quaternion lookattarget = Quaternion.LookRotation(enemyTarget.position - transform.position);
                        transform.rotation
                            = Quaternion.Slerp(transform.rotation, lookattarget, Time.deltaTime * rotateSpeed);
                    }
                   
                    AttackPlayer();
                    // Invoke finds the method by its name string, so renaming AttackA stops it
                    // from being called, without a compile error.
                    Invoke("AttackA", 2.0f);
                }
                else
                {
                    anim.SetBool("Walk", true);
                    MoveTowardsPlayer();
                }
            }
            else
            {
                anim.SetBool("Walk", true);
                MoveTowardsPlayer();
            }
        }
        else        
        {
            // Outside detectionRange, a new random destination is chosen every changePositionDelay seconds.
            changePositionDelay -= Time.deltaTime;
            // With a 3-second delay, RandomMovement runs after 3 seconds out of range. The
            // countdown is not reset on entering range, so it resumes from where it stopped.
            if (changePositionDelay <= 0)
            {
                changePositionDelay = cacheChangePositionDelay;
                RandomMovement();
            }
        }
    }
    public void EDodge()
    {
        canBeJustDodged = true;
    }
    public void DDodge()
    {
        canBeJustDodged = false;
    }
    void AttackA()
    {
        attackA = false;
    }
    /// <summary>
    /// The wait uses stunTime as read from GameManager.StunAmount before the coroutine started. It
    /// then clears the Stun animation, hides the effect and resets inStun so another stun can
    /// occur.
    /// </summary>
    IEnumerator Stun()
    {
        yield return new WaitForSeconds(stunTime);
        anim.SetBool("Stun", false);
        stopEffect.SetActive(false);
        inStun = false;
    }
    /// <summary>
    /// Calls made while bat time is active are ignored, so the 3-second window is not extended.
    /// normalBody is indexed using batEffectBody's length and needs at least that many entries.
    /// Animator speed 0.1 plays animations at a tenth of their speed.
    /// </summary>
    public void InBatTime()
    {
        if (inBatTime == false)
        {
            inBatTime = true;
            for (int i = 0; i < batEffectBody.Length; i++)
            {
                batEffectBody[i].SetActive(true);
                normalBody[i].SetActive(false);
            }
            anim.speed = 0.1f;
            StartCoroutine("BatTime");
        }
       
    }
    /// <summary>
    /// After 3 seconds of scaled time, the normal bodies and full animation speed are restored.
    /// </summary>
    IEnumerator BatTime()
    {
        yield return new WaitForSeconds(3f);
        for (int i = 0; i < batEffectBody.Length; i++)
        {
            batEffectBody[i].SetActive(false);
            normalBody[i].SetActive(true);
        }
        anim.speed = 1f;
        inBatTime = false;

    }
    public Transform Enemytarget() { return enemyTarget; }
    public void FireDelay()
    {
    }
    public void ShieldE()
    {

    }

    /// <summary>
    /// Update calls this every frame while the player is in range, so the destination is set again
    /// each frame.
    /// </summary>
    void MoveTowardsPlayer()
    {
        anim.SetBool("Walk", true);
        if (enemyTarget != null)
        {
            navMeshAgent.SetDestination(enemyTarget.position);
        }
    }
    public void GroundSound()
    {
        audioSource.PlayOneShot(groundSound);
        // The ground effect spawns at groundPos with the dog's rotation and is destroyed 2 seconds
        // later.
        Destroy(Instantiate(groundEffect, groundPos.transform.position, transform.rotation), 2f);

    }
    public void Homing()
    {
        audioSource.PlayOneShot(homingSound);
        // The missile instance is destroyed 1.2 seconds after it spawns.
        Destroy(Instantiate(homingMissle, homingPoint.transform.position, transform.rotation), 1.2f);
    }
    public void Mine()
    {
        audioSource.PlayOneShot(mineSound);
        // Four mines are placed one unit away along the world X and Z axes, not turned with the
        // dog, and each is destroyed after 5 seconds.
        GameObject clone = Instantiate(mines, transform.position + new Vector3(-1, 0, 0), transform.rotation);
        GameObject clone2 = Instantiate(mines, transform.position + new Vector3(1, 0, 0), transform.rotation);
        GameObject clone3 = Instantiate(mines, transform.position + new Vector3(0, 0, 1), transform.rotation);
        GameObject clone4 = Instantiate(mines, transform.position + new Vector3(0, 0, -1), transform.rotation);
        Destroy(clone, 5f);
        Destroy(clone2, 5f);
        Destroy(clone3, 5f);
        Destroy(clone4, 5f);
    }
    public void BackA()
    {

    }
    /// <summary>
    /// BoxOn and BoxOff toggle the right claw. BoxOn2/BoxOff2 and LBoxOn/LBoxOff both toggle the
    /// left claw.
    /// </summary>
    public void BoxOn()
    {
        boxR.enabled = true;
    }
    public void BoxOff()
    {
        boxR.enabled = false;
    }
    public void BoxOn2()
    {
        boxL.enabled = true;
    }
    public void BoxOff2()
    {
        boxL.enabled = false;
    }
    public void StaminaMinus()
    {

    }
    /// <summary>
    /// attackOK blocks a second attack until AttackDelay runs. Integer Range(0, 2) excludes its
    /// upper bound and returns 0 or 1, so Attack1 or Attack2 is triggered.
    /// </summary>
    void AttackPlayer()
    {
        if (attackOK == false)
        {
            attackOK = true;
            int attackIndex = UnityEngine.Random.Range(0, 2);
            if (attackIndex == 0)
            {
                anim.SetTrigger("Attack1");
            }
            if (attackIndex == 1)
            {
                anim.SetTrigger("Attack2");
            }
            if (attackIndex == 2)
            {
                anim.SetTrigger("Attack3");
            }
            if (attackIndex == 3)
            {
                anim.SetTrigger("Attack4");
            }
            if (attackIndex == 4)
            {
                anim.SetTrigger("Attack5");
            }
            // After one second, AttackDelay clears attackOK and fireOK and closes the right claw,
            // which allows the next attack.
            Invoke("AttackDelay", 1.0f);
        }
    }

    public void DodgeA()
    {

    }
    /// <summary>
    /// The random point lies within 10 units in a sphere around the dog. SamplePosition then looks
    /// up to 10 units from it for the nearest NavMesh position.
    /// </summary>
    void RandomMovement()
    {
        Vector3 randomDirection = UnityEngine.Random.insideUnitSphere * 10;
        randomDirection += transform.position;
        anim.SetBool("Walk", true);
        NavMeshHit hit;
        NavMesh.SamplePosition(randomDirection, out hit, 10, NavMesh.AllAreas);

        if (navMeshAgent.isOnNavMesh)
        {
            
            navMeshAgent.SetDestination(hit.position);
        }
    }
    void FixedUpdate()
    {
    }
    public bool FrontWall() { return frontWall; }
    /// <summary>
    /// Aims enemyTarget2 at the nearest Dummy-tagged object for 7 seconds, then clears it. nearDis
    /// carries over between calls, with 0 meaning unset, so a later search only changes targetObj
    /// if it finds something closer than the best distance found before.
    /// </summary>
    IEnumerator SearchEnemy()
    {
        GameObject[] monst = GameObject.FindGameObjectsWithTag("Dummy");

        monstLen = monst.Length;
        if (monstLen != 0)
        {
            foreach (GameObject g in GameObject.FindGameObjectsWithTag("Dummy"))
            {
                tmpDis = Vector3.Distance(g.transform.position, this.transform.position);
                if (nearDis == 0 || nearDis > tmpDis)
                {
                    nearDis = tmpDis;
                    targetObj = g;
                }

            }
            enemyTarget2 = targetObj.transform;
        }
        yield return new WaitForSeconds(7f);
        enemyTarget2 = null;

    }
    /// <summary>
    /// Works like SearchEnemy but over Enemy-tagged objects and writes enemyTarget. After 7 seconds
    /// enemyTarget is set to null, and Update points it back at the player on the next frame.
    /// </summary>
    IEnumerator SearchEnemy2()
    {
        GameObject[] monst = GameObject.FindGameObjectsWithTag("Enemy");

        monstLen = monst.Length;
        if (monstLen != 0)
        {
            foreach (GameObject g in GameObject.FindGameObjectsWithTag("Enemy"))
            {
                tmpDis = Vector3.Distance(g.transform.position, this.transform.position);
                if (nearDis == 0 || nearDis > tmpDis)
                {
                    nearDis = tmpDis;
                    targetObj = g;
                }

            }
            enemyTarget = targetObj.transform;
        }
        yield return new WaitForSeconds(7f);
        enemyTarget = null;
    }
    /// <summary>
    /// BackEnd, RightEnd and LeftEnd reset the strafe animator parameters and flags. While leftWalk
    /// or rightWalk is set, UpdateAttack returns early.
    /// </summary>
    private void BackEnd()
    {
        anim.SetBool("Right", false);
        anim.SetBool("Left", false);
        anim.SetFloat("Back", 0);
        backWalk = false;

    }
    public void AttackDelay()
    {
        fireOK = false;
        attackOK = false;
        boxR.enabled = false;
    }
    private void RightEnd()
    {
        anim.SetBool("Right", false);
        anim.SetBool("Left", false);
        rightWalk = false;
    }
    private void LeftEnd()
    {
        anim.SetBool("Left", false);
        anim.SetBool("Right", false);
        leftWalk = false;
    }
    public void AttackSound()
    {
        // The swing sound plays only while soundOK is true, which OnTriggerStay sets while this
        // object is inside a Rader-tagged trigger.
        if (soundOK == true)
        {
            audioSource.PlayOneShot(swordSwingSound);
        }

    }
    public void FootP()
    {
        // PlayClipAtPoint plays through a temporary audio source at volume 2, not through this
        // object's AudioSource.
        AudioSource.PlayClipAtPoint(footSound, transform.position, 2f);

    }
    public void LBoxOn()
    {
        boxL.enabled = true;
    }
    public void LBoxOff()
    {
        boxL.enabled = false;
    }
    public void UBoxOn()
    {
        boxU.enabled = true;
    }
    public void UBoxOff()
    {
        boxU.enabled = false;
    }
    // Update targetting state
    protected virtual void UpdateAIStates()
    {
        // When enemyTarget is null, this sets the agent to runSpeed. UpdateFollow is reached only
        // when enemyTarget is not null.
        if (enemyTarget == null)
        {
            if (enemyTarget != null)
            {
                UpdateFollow();
            }
            else
            {
                navMeshAgent.speed = runSpeed;

            }
        }
    }

    // AI modes //
    protected virtual void UpdateFollow()
    {
        // Needs a target and an enabled agent. If the distance is beyond followSprintDistance,
        // none of the speed checks below match and the agent keeps its current speed.
        if (enemyTarget == null) return;
        if (!navMeshAgent.enabled) return;
       
                // angle
                Quaternion lookattarget = Quaternion.LookRotation(enemyTarget.position - this.transform.position);
                transform.rotation
                    = Quaternion.Slerp(transform.rotation, lookattarget, Time.deltaTime * rotateSpeed);

                // Whether walk or run changes depends on current distance between two characters
                // distance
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
        GameObject playerObj = GameObject.FindGameObjectWithTag("Player");
        // A Friend-tagged dog whose player field is the tagged player does not attack. An
        // Enemy-tagged dog does not attack when its player field is tagged Dummy.
        if (this.gameObject.tag == "Friend"&& player == playerObj)
        {
            return;
        }
        if (this.gameObject.tag == "Enemy" && player.tag == "Dummy")
        {
            return;
        }
        UpdateAttack();
        if(player==null)
        {
            if (this.gameObject.tag == "Friend")
            {
                StartCoroutine("SearchEnemy3");
            }
        }
        
    }
    public void JumpA()
    {
        anim.SetTrigger("Jump2");
        
    }
    protected virtual void UpdateAttack()
    {
        // Returns early while strafing, off the NavMesh or dead. A dead dog only re-triggers
        // Death.
        if (enemyTarget == null) return;
        if (!navMeshAgent.enabled) return;
        if (leftWalk == true || rightWalk == true)
        {
            return;
        }
        if (!navMeshAgent.isOnNavMesh) return;
        EnemyHealth enemyH = GetComponent<EnemyHealth>();
        killOnce = enemyH.KillOnce();
        if (killOnce == true)
        {
            anim.SetTrigger("Death");
            return;
        }
        // Store the distance between character and player
        distance = Vector3.Distance(transform.position, enemyTarget.position);
        
        // In 49 of 50 frames, the dog chases between 1.5 and 25 units unless it is firing, and
        // stops inside 1.5. A distance of exactly 1.5 matches neither case. In the remaining frame
        // it always stops.
        if (UnityEngine.Random.Range(0, 50) != 0)
        {
            
            if (distance < 25 && distance > 1.5f && fireOK == false)
            {
                walkOK = true;
                navMeshAgent.isStopped = false;
                anim.SetBool("Walk", true);
                navMeshAgent.SetDestination(enemyTarget.position);
            }
            else if (distance < 1.5f)
            {
                walkOK = false;
                anim.SetBool("Walk", false);
                navMeshAgent.isStopped = true;

            }


        }
        else
        {
            if (navMeshAgent.enabled == true)
            {
                navMeshAgent.isStopped = true;
                anim.SetBool("Walk", false);
                walkOK = false;
            }

        }
        // Half the time, when the distance is between 0 and maxShoothingDistance, a roll of 0 to
        // 69 below 40 (40/70, about 57%) fires, unless a shot is already marked. fireOK stays set
        // until AttackDelay clears it.
        if (UnityEngine.Random.Range(0, 10) < 5 && distance > 0 && distance < maxShoothingDistance)
        {
                    int r = UnityEngine.Random.Range(0, 70);
                    anim.SetBool("Walk", true);
                    if (r < 40 && fireOK == false)
                    {
                        
                        navMeshAgent.isStopped = true;
                        if (UnityEngine.Random.Range(0, 2) == 0)
                        {
                            anim.SetTrigger("Fire");

                        }
                        else
                        {
                            anim.SetTrigger("Fire2");
                        }
                        fireOK = true;
                    }
                    Quaternion lookattarget = Quaternion.LookRotation(enemyTarget.position - this.transform.position);
                    transform.rotation
                        = Quaternion.Slerp(transform.rotation, lookattarget, Time.deltaTime * rotateSpeed);
                    


        }
        else if (distance <= maxShoothingDistance)
        {
                    anim.SetBool("Walk", true);
                    int r = UnityEngine.Random.Range(0, 70);
                    if (r < 40 && fireOK == false)
                    {
                       
                        navMeshAgent.isStopped = true;
                        if (UnityEngine.Random.Range(0, 2) == 0)
                        {
                            anim.SetTrigger("Fire");

                        }
                        else
                        {
                            anim.SetTrigger("Fire2");
                        }
                        fireOK = true;
                    }

        }
    }
    private void OnTriggerEnter(Collider other)
    {
        

    }
    public void ShieldOn()
    {
        shieldOK = true;
    }
    public bool ShieldOK() { return shieldOK; }
    public void PlayerTarget()
    {
            enemyTarget = player.transform;

    }
    /// <summary>
    /// Unity calls this once for each overlapping collider, so soundOK ends up reflecting whichever
    /// collider was processed last in that step. A non-Rader overlap can clear it.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        if (other.gameObject.tag == "Rader")
        {
            soundOK = true;
            return;
        }
        soundOK = false;
    }
    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag == "Rader")
        {
            soundOK = false;
        }
    }
    public void AttackDelay2()
    {
        attackOK = false;
    }
    /// <summary>
    /// Hits are ignored while damageOnce or shieldOK is set, and damageOnce clears 0.25 seconds
    /// after a hit. A stun happens with a 1 in 3 chance if the player is in a just dodge, stunPower
    /// is on and the dog is not already stunned.
    /// </summary>
    public void EnemyHit2(Vector3 other2, GameObject other)
    {
        if (damageOnce == false)
        {
            if (shieldOK == false)
            {
                damageOnce = true;
                if (UnityEngine.Random.Range(0, 3) == 0 && inJustDodge == true && stunPower == true && inStun == false)
                {
                    inStun = true;
                    GetComponent<EnemyHealth>().TakeDamage(other2, other2,
                        playerAP1 - enemyDP,
                        other.gameObject.GetComponent<MeshCollider>());
                    anim.SetBool("Stun", true);
                    StartCoroutine("Stun");
                    stopEffect.SetActive(true);
                    Invoke("DamageDelay", 0.25f);
                    return;
                }

                // On a normal hit, the GameManager is told about the burn, the target switches to
                // the player, and EnemyHealth takes playerAP1 - enemyDP.
                manager.EnemyBurn(this.gameObject);
                enemyTarget = player.transform;

                GetComponent<EnemyHealth>().TakeDamage(other2, other2,
                    playerAP1 - enemyDP,
                    other.gameObject.GetComponent<MeshCollider>());
                Invoke("DamageDelay", 0.25f);
                

                return;
                
            }
            

        }
        

    }
    private void OnParticleCollision(GameObject other)
    {
        // Flame particles deal 20% of attack minus defense. For example, an attack of 30 against a
        // defense of 5 gives 6 - 5 = 1. The next flame hit can land after 0.13 seconds.
        if (other.gameObject.tag == "PFlame"&&damageOnce==false)
        {
            damageOnce = true;
            bloodPos = transform.position + new Vector3(0,0.5f,0);
            GetComponent<EnemyHealth>().TakeDamage2(bloodPos, bloodPos, playerAP1*0.2f - enemyDP, null);
            anim.SetTrigger("Damage");
            Invoke("DamageDelay", 0.13f);
            return;
        }
    }
    private void DamageDelay()
    {
        damageOnce = false;
    }
    /// <summary>
    /// Four seconds after it starts, this hides the fire, electric and poison effects and clears
    /// their flags and the FireE animation.
    /// </summary>
    IEnumerator FDelay()
    {
        yield return new WaitForSeconds(4f);
        fireEffect.SetActive(false);
        electricEffect.SetActive(false);
        poisonEffect.SetActive(false);
        anim.SetBool("FireE", false);
        fireEffectOn = false;
        electricEffectOn = false;
        poisonEffectOn = false;

    }

}
