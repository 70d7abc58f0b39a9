using UnityEngine;
using EnemyAI;

public class SimplePlayerHealth : HealthManager
{
    private float health;
    private float healthMax;
    private GameObject gameManager;
    private GameManager manager;
    private PlayerAction playerA;

    void Awake()
    {
        // Set before any Start, so a continue's HPMaxSet from GameManager.Start is not overwritten.
        healthMax = GameManager.friendHPMax;
        health = healthMax;

        gameManager = GameObject.Find("GameManager");
        manager = gameManager.GetComponent<GameManager>();
        playerA = GetComponent<PlayerAction>();
    }

    public void HPMaxSet(float max)
    {
        healthMax = max;
        health = max;
    }

    public void HPPlus(float amount)
    {
        // Healing never goes past the maximum.
        health = Mathf.Min(health + amount, healthMax);
    }

    public float PHealth()
    {
        return health;
    }

    public override void TakeDamage2(Vector3 location, Vector3 direction, float damage, Collider bodyPart = null, GameObject origin = null)
    {
        Damage(damage);
    }

    public override void TakeDamage3(Vector3 location, Vector3 direction, float damage, Collider bodyPart = null, GameObject origin = null)
    {
        Damage(damage);
    }

    void Damage(float damage)
    {
        // After death further hits are ignored, so the death runs once.
        if (dead)
        {
            return;
        }

        health -= damage;

        if (health <= 0)
        {
            health = 0;
            dead = true;
            playerA.DeathAnim();
            manager.DeathVoice();
            // The game over screen follows 6 seconds after this call.
            manager.GCountPlus();
        }
    }
}
