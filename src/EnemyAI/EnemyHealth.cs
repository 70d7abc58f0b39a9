/*
 * Tracks an NPC's hit points, shows them on a billboard health bar, and runs its death from the
 * first hit through a dissolve to removal. Start sets the starting health from the GameManager's
 * level values with per-prefab multipliers, spawns the health HUD and resets the dissolve shader.
 * Each of the three TakeDamage variants lowers health on Enemy-tagged objects, grants experience,
 * refreshes the bar and calls Kill when health reaches zero. Kill or Kill2 marks the NPC dead and
 * schedules RealDeath, which awards experience and sets the erasing flag. Update polls that flag
 * on Enemy-tagged objects, raising _BurnAmount until the object is destroyed.
 */
using UnityEngine;

namespace EnemyAI
{
    public class EnemyHealth : HealthManager
    {
        /// <summary>
        /// health is private and set only in code: by Start, LevelUp, HealthUP, HouseMaxHealth or
        /// LoadHouseSet.
        /// </summary>
        [Tooltip("The current NPC health.")]
        float health;

        [Tooltip("The NPC health HUD prefab.")]
        public GameObject healthHUD;

        [Tooltip("The game object particle emitted when hit.")]
        public GameObject bloodSample;

        [Tooltip("Use headshot damage multiplier?")]
        public bool headshot;
        /// <summary>
        /// The saved maximum: LoadHouseSet writes it, HouseMaxHealth restores from it and
        /// ReturnMaxHealth hands it out for saving, separately from totalHealth.
        /// </summary>
        float houseMaxHealth;
        /// <summary>
        /// Full-health value and the denominator of the bar ratio; set in Start after every
        /// multiplier so a boss bar starts full.
        /// </summary>
        float totalHealth;
        Transform weapon;
        Transform hud;
        RectTransform healthBar;
        /// <summary>
        /// Bar width at full health, read once in Start; LevelUp swaps the HUD without reading it
        /// again, so the new bar reuses this width.
        /// </summary>
        float originalBarScale;
        HealthBillboardManager healthUI;
        Animator anim;
        StateController controller;
        GameObject gameManager;
        GameObject gameManager2;
        GameManager manager;
        AudioSource audioSource;

        public AudioClip damageSound;
        public AudioClip damageSound2;
        public GameObject damageEffect2;
        public AudioClip damageSoundGun;
        public AudioClip[] deathSound;
        public GameObject deathEffect;
        public GameObject damageEffect;
        public GameObject damageEffectGun;
        public Material[] enemyMat;
        public Material[] enemyMat2;
        public GameObject[] enemyBody;
        public GameObject[] enemyBody2;
        public GameObject battery;
        /// <summary>
        /// Set by the first Kill or Kill2; once true, every TakeDamage variant returns at once and
        /// later Kill calls only set dead.
        /// </summary>
        bool killOnce;
        bool awake;
        bool rageSword;
        int playerAP;
        int playerDP;
        int currentFloor;

        private GameObject player;
        private bool awakePlayer;
        private bool deathOnce;
        bool whichMode;

        bool deathTime;

        /// <summary>
        /// Set by RealDeath or EraseBegin; while true on an Enemy-tagged object, Update advances
        /// the dissolve each frame.
        /// </summary>
        bool erasing;
        /// <summary>
        /// Dissolve progress written to the _BurnAmount shader property, rising from 0 and clamped
        /// at 1.
        /// </summary>
        float eraseNumber;

        GameObject rooter;
        GameObject hPoint;
        CharacterController chara;


        void Start()
        {


            // 敵のマテリアル読み込み
            // エネミー１のとき
            if (this.gameObject.tag == "Enemy")
            {
                // Enemy2B has a second body set whose materials also need resetting; other
                // Enemy-tagged prefabs reset only the first set.
                if (this.gameObject.name != "Enemy2B(Clone)")
                {
                    for (int j = 0; j < enemyBody.Length; j++)
                    {
                        for (int i = 0; i < enemyMat.Length; i++)
                        {
                            // Renderer.materials returns per-renderer material instances, so
                            // _BurnAmount changes here affect only this NPC and not others sharing
                            // the asset.
                            enemyMat[i] = enemyBody[j].gameObject.GetComponent<SkinnedMeshRenderer>().materials[0];
                            enemyMat[i].SetFloat("_BurnAmount", 0);
                        }
                    }
                }
                else
                {
                    for (int j = 0; j < enemyBody.Length; j++)
                    {
                        for (int i = 0; i < enemyMat.Length; i++)
                        {
                            enemyMat[i] = enemyBody[j].gameObject.GetComponent<SkinnedMeshRenderer>().materials[0];
                            enemyMat[i].SetFloat("_BurnAmount", 0);
                        }
                    }
                    for (int j = 0; j < enemyBody2.Length; j++)
                    {
                        for (int i = 0; i < enemyMat2.Length; i++)
                        {
                            enemyMat2[i] = enemyBody2[j].gameObject.GetComponent<SkinnedMeshRenderer>().materials[0];
                            enemyMat2[i].SetFloat("_BurnAmount", 0);
                        }
                    }

                }
            }

            // The second body set stays hidden until Update swaps it in when the dissolve starts.
            for (int j = 0; j < enemyBody2.Length; j++)
            {
                enemyBody2[j].SetActive(false);
            }


            // Cached so Rooter can return this object.
            rooter = this.gameObject;

            chara = GetComponent<CharacterController>();

            // health（体力）の設定
            // 通常エネミー
            if (this.gameObject.CompareTag("Enemy"))
            {
                // Starting health shifts by one point per level from 10: enemyHPMax 100 at m_level
                // 12 gives 102, and levels below 10 lower it.
                health = GameManager.enemyHPMax + (GameManager.m_level - 10);

                Debug.Log(health);
            }

            // The name checks scale the level-based value: 102 becomes 204 for BossKnight and 408
            // for BigEnemy. They run whatever the tag, so an object not tagged Enemy still has its
            // default 0 here.
            if (this.gameObject.name == "BossKnight(Clone)")
            {
                health *= 2;
            }

            if (this.gameObject.name == "Boss3 1(Clone)")
            {
                health = health * 3;
            }

            if (this.gameObject.name == "Boss52(Clone)")
            {
                health = health * 2.5f;
            }

            if (this.gameObject.name == "Enemy6(Clone)")
            {
                health = health * 1.2f;
            }

            if (this.gameObject.name == "BigEnemy(Clone)")
            {
                health = health * 4;
            }

            //見方
            if (this.gameObject.tag == "Friend")
            {
                // Friend-tagged objects lose no health in TakeDamage anyway; this only sets the
                // value that the bar total and ReturnHealth see.
                health = 1000000000;
            }

            audioSource = GetComponent<AudioSource>();
            gameManager = GameObject.Find("GameManager");
            manager = gameManager.GetComponent<GameManager>();

            // The HUD is parented to this transform, so it follows the NPC and is destroyed with
            // it.
            hud = Instantiate(healthHUD, transform).transform;

            // Captured after the multipliers and the Friend override, so the bar ratio starts at
            // exactly 1.
            totalHealth = health;
            healthBar = hud.transform.Find("Bar").GetComponent<RectTransform>();
            healthUI = hud.GetComponent<HealthBillboardManager>();
            originalBarScale = healthBar.sizeDelta.x;

            anim = GetComponent<Animator>();

        }


        private void Update()
        {
            player = GameObject.FindGameObjectWithTag("Player");


            if (this.gameObject.tag == "Enemy")
            {
                if (erasing)
                {
                    // Swaps in the second body set so the dissolve plays on it.
                    for (int j = 0; j < enemyBody2.Length; j++)
                    {
                        enemyBody2[j].SetActive(true);
                        enemyBody[j].SetActive(false);
                    }

                    // 水泡が増える
                    eraseNumber += 0.3f * Time.deltaTime;
                    // At 0.3 per second the value reaches 1 in about 3.3 seconds, and the object
                    // is destroyed below.
                    for (int j = 0; j < enemyBody.Length; j++)
                    {
                        for (int i = 0; i < enemyMat.Length; i++)
                        {
                            enemyMat[i] = enemyBody[j].gameObject.GetComponent<SkinnedMeshRenderer>().materials[0];
                            enemyMat[i].SetFloat("_BurnAmount", eraseNumber);
                        }
                    }
                    for (int j = 0; j < enemyBody2.Length; j++)
                    {
                        for (int i = 0; i < enemyMat2.Length; i++)
                        {
                            enemyMat2[i] = enemyBody2[j].gameObject.GetComponent<SkinnedMeshRenderer>().materials[0];
                            enemyMat2[i].SetFloat("_BurnAmount", eraseNumber);
                        }
                    }

                    // 完全に消えたタイミングで消す
                    if (eraseNumber >= 1)
                    {
                        // Clamped so the shader never receives a value above 1 on the final frame.
                        eraseNumber = 1;

                        // バッテリー出現
                        int bttery = Random.Range(0, 1);
                        if (bttery == 0)
                        {
                            Instantiate(battery, transform.position + new Vector3(0, 0.5f, 0), Quaternion.identity);
                        }

                        // The final _BurnAmount depends on the prefab: Enemy3 is left as it is,
                        // Enemy1 and Enemy2B are set back to 0, and every other prefab is set to
                        // 1.
                        if (this.gameObject.name != "Enemy3(Clone)")
                        {
                            if (this.gameObject.name != "Enemy1(Clone)" && this.gameObject.name != "Enemy2B(Clone)")
                            {


                                for (int j = 0; j < enemyBody.Length; j++)
                                {
                                    for (int i = 0; i < enemyMat.Length; i++)
                                    {
                                        enemyMat[i] = enemyBody[j].gameObject.GetComponent<SkinnedMeshRenderer>().materials[0];
                                        enemyMat[i].SetFloat("_BurnAmount", 1);
                                    }
                                }
                            }
                            else
                            {
                                for (int j = 0; j < enemyBody.Length; j++)
                                {
                                    for (int i = 0; i < enemyMat.Length; i++)
                                    {
                                        enemyMat[i] = enemyBody[j].gameObject.GetComponent<SkinnedMeshRenderer>().materials[0];
                                        enemyMat[i].SetFloat("_BurnAmount", 0);
                                    }
                                }

                                for (int j = 0; j < enemyBody2.Length; j++)
                                {
                                    for (int i = 0; i < enemyMat2.Length; i++)
                                    {
                                        enemyMat2[i] = enemyBody2[j].gameObject.GetComponent<SkinnedMeshRenderer>().materials[0];
                                        enemyMat2[i].SetFloat("_BurnAmount", 0);
                                    }
                                }
                            }
                        }
                        // Destroys the NPC along with its HUD and the blood effects parented to
                        // it.
                        Destroy(this.gameObject);
                    }
                }

            }

        }

        /// <summary>
        /// Returns the object cached in Start, which is this NPC's own GameObject.
        /// </summary>
        public GameObject Rooter()
        {
            return rooter;
        }

        public bool DeathOnce()
        {
            return deathOnce;
        }


        /// <summary>
        /// Plays damageSound and damageEffect, and gives the largest experience reward of the three
        /// hit handlers.
        /// </summary>
        public override void TakeDamage(Vector3 location, Vector3 direction, float damage, Collider bodyPart, GameObject origin = null)
        {

            if (killOnce == true)
                return;

            audioSource.PlayOneShot(damageSound);
            GameObject temp = Instantiate(damageEffect, location, transform.rotation);
            // The hit effect is removed after 0.6 seconds; the blood is parented to the NPC and
            // stays until the NPC is destroyed.
            Destroy(temp, 0.6f);
            var blood = Instantiate(bloodSample, location, Quaternion.LookRotation(-direction), transform);


            // 通常エネミー
            if (this.gameObject.CompareTag("Enemy"))
            {
                health -= damage;
                // Experience per hit scales with level: at m_level 10 it lies between 5 and 15.
                float kakeru = GameManager.m_level * Random.Range(0.5f, 1.5f);
                manager.AddExp(kakeru);
            }

            // Friend-tagged objects never show the bar, and objects already marked dead don't
            // refresh it.
            if (dead == false && this.gameObject.tag != "Friend")
            {
                healthUI.SetVisible();
                UpdateHealthBar();
            }


            // The dead check keeps an object already marked dead, for example by Kill2, from
            // running Kill.
            if (health <= 0)
                if (dead == false)
                    Kill();

        }

        /// <summary>
        /// Same steps as TakeDamage, but with damageSound2 and damageEffect2 and a smaller reward:
        /// at m_level 10, between 1 and 5 experience per hit.
        /// </summary>
        public override void TakeDamage2(Vector3 location, Vector3 direction, float damage, Collider bodyPart, GameObject origin = null)
        {

            if (killOnce == true)
                return;

            audioSource.PlayOneShot(damageSound2);
            GameObject temp = Instantiate(damageEffect2, location, transform.rotation);
            Destroy(temp, 0.6f);
            var blood = Instantiate(bloodSample, location, Quaternion.LookRotation(-direction), transform);


            // 通常エネミー
            if (this.gameObject.CompareTag("Enemy"))
            {
                health -= damage;
                float kakeru = GameManager.m_level * Random.Range(0.1f, 0.5f);
                manager.AddExp(kakeru);
            }

            if (dead == false && this.gameObject.tag != "Friend")
            {
                healthUI.SetVisible();
                UpdateHealthBar();
            }


            if (health <= 0)
                if (dead == false)
                    Kill();

        }

        /// <summary>
        /// Behaves exactly like TakeDamage2 in this class.
        /// </summary>
        public override void TakeDamage3(Vector3 location, Vector3 direction, float damage, Collider bodyPart, GameObject origin = null)
        {

            if (killOnce == true)
                return;

            audioSource.PlayOneShot(damageSound2);
            GameObject temp = Instantiate(damageEffect2, location, transform.rotation);
            Destroy(temp, 0.6f);
            var blood = Instantiate(bloodSample, location, Quaternion.LookRotation(-direction), transform);


            // 通常エネミー
            if (this.gameObject.CompareTag("Enemy"))
            {
                health -= damage;
                float kakeru = GameManager.m_level * Random.Range(0.1f, 0.5f);
                manager.AddExp(kakeru);
            }

            if (dead == false && this.gameObject.tag != "Friend")
            {
                healthUI.SetVisible();
                UpdateHealthBar();
            }


            if (health <= 0)
                if (dead == false)
                    Kill();

        }

        public bool KillOnce()
        {
            return killOnce;
        }

        /// <summary>
        /// Clears Stun before firing the Death trigger and hides the Canvas child. Enemy-tagged
        /// NPCs get a random death sound and effect. RealDeath is scheduled 3 seconds later, so the
        /// death animation has that long before the dissolve.
        /// </summary>
        public void Kill()
        {
            if (killOnce == false)
            {
                killOnce = true;
                anim.SetBool("Stun", false);
                anim.SetTrigger("Death");
                transform.Find("Canvas").gameObject.SetActive(false);
                if (this.gameObject.CompareTag("Enemy"))
                {
                    if (manager != null)
                    {
                        if (this.gameObject.name == "EnemyWarriorA(Clone)" ||
                            this.gameObject.name == "EnemyWarriorAB(Clone)" ||
                            this.gameObject.name == "EnemyWarriorAC(Clone)" ||
                            this.gameObject.tag == "Friend")
                        {
                            // The int Random.Range excludes its maximum, so the index stays inside
                            // deathSound; the array needs at least one clip.
                            int soundIndex = Random.Range(0, deathSound.Length);
                            audioSource.PlayOneShot(deathSound[soundIndex]);
                            GameObject temp = Instantiate(deathEffect, transform.position, transform.rotation);
                            Destroy(temp, 0.6f);
                        }
                        else
                        {
                            int soundIndex = Random.Range(0, deathSound.Length);
                            audioSource.PlayOneShot(deathSound[soundIndex]);
                            GameObject temp = Instantiate(deathEffect, transform.position, transform.rotation);
                            Destroy(temp, 0.6f);
                        }
                    }
                    // 通常
                    else
                    {
                        int soundIndex = Random.Range(0, deathSound.Length);
                        audioSource.PlayOneShot(deathSound[soundIndex]);
                        GameObject temp = Instantiate(deathEffect, transform.position, transform.rotation);
                        Destroy(temp, 0.6f);
                    }

                }
                // RealDeath runs once, 3 seconds later, on this same object.
                Invoke(nameof(RealDeath), 3f);
            }
            // Set even when killOnce was already true, so calling Kill after Kill2 only sets dead
            // again.
            dead = true;


        }

        /// <summary>
        /// A quieter death with no Death trigger, sound or effect; it hands off to RealDeath after
        /// only 1 second.
        /// </summary>
        public void Kill2()
        {
            if (killOnce == false)
            {
                killOnce = true;
                anim.SetBool("Stun", false);
                transform.Find("Canvas").gameObject.SetActive(false);

                Invoke(nameof(RealDeath), 1f);
            }
            dead = true;


        }



        // 死体処理
        public void EraseBegin()
        {
            // Starts the dissolve at once, without the experience reward or the BigEnemy notice
            // that RealDeath gives.
            erasing = true;
            
        }

        void RealDeath()
        {
            // Both arguments are ints, so the int overload runs and the reward is a whole number
            // from 5 to 14.
            float kakeru = Random.Range(5, 15);
            manager.AddExp(kakeru);

            erasing = true;

            // Only BigEnemy reports its death to the GameManager.
            if (this.gameObject.name == "BigEnemy(Clone)")
            {
                manager.BigEnemyKilled();
            }
        }

        void UpdateHealthBar()
        {


            // Example: 50 of 200 health on a 100-wide bar gives a ratio of 0.25 and a width of 25;
            // the height stays the same.
            float ratio = health / totalHealth;
            healthBar.sizeDelta = new Vector2(ratio * originalBarScale, healthBar.sizeDelta.y);

        }

        /// <summary>
        /// Puts every child Rigidbody under physics and zeroes its velocity, so each one starts
        /// from rest.
        /// </summary>
        void RemoveAllForces()
        {
            foreach (var rb in GetComponentsInChildren<Rigidbody>())
            {
                rb.isKinematic = false;
                rb.linearVelocity = Vector3.zero;
            }
        }


        /// <summary>
        /// Adds 50 health, capped at 500; totalHealth is left as it is.
        /// </summary>
        public void HealthUP()
        {


            // エネミー死んだ時のヘルス上昇値
            health += 50;

            // 最大値500
            if (health > 500)
            {
                health = 500;
            }

        }


        // レベル毎のヘルス設定
        public void LevelUp()
        {
            // エネミー
            if (this.gameObject.CompareTag("Enemy"))
            {
                // Destroys the old HUD and spawns a fresh one; healthBar and healthUI are then
                // pointed at the new instance so later updates reach it.
                Destroy(hud.gameObject);
                hud = Instantiate(healthHUD, transform).transform;

                // Unlike Start, this uses enemyHPMax without the level offset or the prefab
                // multipliers.
                totalHealth = GameManager.enemyHPMax;
                health = totalHealth;

                healthBar = hud.transform.Find("Bar").GetComponent<RectTransform>();
                healthUI = hud.GetComponent<HealthBillboardManager>();
            }

            // 見方
            if (this.gameObject.CompareTag("Friend"))
            {
                Destroy(hud.gameObject);

                hud = Instantiate(healthHUD, transform).transform;

                // Friends return to their existing maximum rather than a new one.
                health = totalHealth;

                healthBar = hud.transform.Find("Bar").GetComponent<RectTransform>();
                healthUI = hud.GetComponent<HealthBillboardManager>();
            }
        }


        public float ReturnHealth()
        {
            return health;
        }

        /// <summary>
        /// The bar's full-health value, not the saved value that ReturnMaxHealth returns.
        /// </summary>
        public float ReturnHealthMax()
        {
            return totalHealth;
        }

        /// <summary>
        /// Restores full health from the value LoadHouseSet stored and makes it the bar's maximum
        /// too.
        /// </summary>
        public void HouseMaxHealth()
        {
            health = houseMaxHealth;

            totalHealth = houseMaxHealth;
        }

        // セーブロード
        public float ReturnMaxHealth()
        {
            // For saving: the value returned here is the one to pass back into LoadHouseSet on
            // load.
            return houseMaxHealth;
        }

        public void LoadHouseSet(float hel)
        {
            // Max, current and bar total all get the loaded value, so the NPC starts at full
            // health.
            houseMaxHealth = hel;
            health = houseMaxHealth;
            totalHealth = health;
        }
    }
}
