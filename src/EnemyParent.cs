using UnityEngine;
using UnityEngine.AI;
using EnemyAI;

/// <summary>
/// Switches each enemy between a far state (animator1, behaviour paused) and a near state
/// (animator2, behaviour running) by flat distance to the player.
/// </summary>
public class EnemyParent : MonoBehaviour
{
    private Vector3 dia;
    private float diz;
    private float enemyDistance;
    private GameObject player;
    private StateController stateE;
    private BossOut bossO;
    public RuntimeAnimatorController animator1;
    public RuntimeAnimatorController animator2;
    private Animator anim;
    private EnemyA4 enemyA;
    private bool enemyOnce;
    private NavMeshAgent nav;
    // Start is called before the first frame update
    void Start()
    {
        nav = GetComponent<NavMeshAgent>();
        anim = GetComponent<Animator>();
        if (this.gameObject.name != "BigEnemy(Clone)")
        {
            stateE = GetComponent<StateController>();
        }
        else
        {
            bossO = GetComponent<BossOut>();
        }
        enemyA = GetComponent<EnemyA4>();
    }

    // Update is called once per frame
    void Update()
    {
        player = GameObject.FindGameObjectWithTag("Player");
        if (player != null)
        {
            Vector3 playerPos = player.transform.position;
            Vector3 enemyPosition = transform.position;
            // Heights are zeroed so only horizontal distance counts; an enemy directly below the
            // player at 30 units reads as 0.
            playerPos.y = 0;
            enemyPosition.y = 0;
            enemyDistance = Vector3.Distance(playerPos, enemyPosition);

        }
        // If no Player is found this frame, enemyDistance keeps its last value, so the enemy stays
        // in whichever state it was in.
        if (enemyDistance > 20)
        {
            // enemyOnce makes the far branch run once per trip out of range, so Delay is scheduled
            // only once.
            if (!enemyOnce)
            {
                enemyOnce = true;
                anim.runtimeAnimatorController = animator1;
                enemyA.enabled = false;
                if (this.gameObject.name != "BigEnemy(Clone)")
                {
                    stateE.enabled = false;
                }
                else
                {
                    bossO.enabled = false;
                }
                    nav.enabled = false;
                Invoke("Delay", 2);
            }
        }
        else
        { 
            // Back within range: Delay's agent is turned on now, and a pending Delay is dropped so
            // a later trip out does not end early.
            if (enemyOnce) { CancelInvoke("Delay"); nav.enabled = true; }
            enemyOnce = false;
            anim.runtimeAnimatorController = animator2;
            if (this.gameObject.name != "BigEnemy(Clone)")
            {
                stateE.enabled = true;
            }
            else
            {
                bossO.enabled = true;
            }
            enemyA.enabled = true;
        }
    }




    /// <summary>
    /// Runs two seconds after going far and re-enables the agent and state or boss logic even if
    /// the enemy is still beyond twenty units.
    /// </summary>
    private void Delay()
    {
        nav.enabled = true;
        if (this.gameObject.name != "BigEnemy(Clone)")
        {
            stateE.enabled = true;
        }
        else
        {
            bossO.enabled = true;
        }
    }
}
