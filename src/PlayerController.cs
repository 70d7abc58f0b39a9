/*
 * Moves and animates a player character each frame from raw axis input. It reads state from a
 * GameManager, a PlayerAction component and the main camera's ThirdPersonCamera, and chooses the
 * animator controller by camera state. It moves a CharacterController along the camera's flattened
 * forward and right vectors. Holding Run with forward input uses a fixed-speed run path. With Run
 * released, it walks at a small speed and turns toward the walk direction in Free camera mode.
 * Gravity is added while airborne, and StopOK, RunOK and InRunning expose the resulting flags.
 */
using UnityEngine;
using ThirdPersonCameraWithLockOn;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PlayerController : MonoBehaviour
{
    public float moveSpeed = 0f;
    public float rotateSpeed;
    public AudioClip footSounds;
    /// <summary>
    /// Static and shared by every instance; Update sets it to true each frame before the branch
    /// that reads it.
    /// </summary>
    public static bool firstPersonOK = false;
    private bool stopPlace;
    public bool walkOK;
    private GameObject player;
    /// <summary>
    /// Raw Horizontal and Vertical axis values for the current frame; both being zero marks the
    /// player as stopped.
    /// </summary>
    private float h, v;
    private float r;
    private float e;
    private GameObject freeCam1;
    private Transform camPos;
    private Vector3 Camforward;
    /// <summary>
    /// Velocity handed to CharacterController.Move after scaling by deltaTime; Zero and Zero2 reset
    /// it.
    /// </summary>
    private Vector3 ido;
    private Vector3 ido2;
    private Animator anim;
    private CharacterController controller;
    private AudioSource audioSource;
    private bool buttonOnce;
    private bool back;
    private PlayerAction playerA;
    private ThirdPersonCamera thirdC;
    private bool lockOnTarget;
    private ThirdPersonCamera.CamStates camstate;
    private bool gameStart;
    private float water = 0f;
    private GameObject lockTarget;
    public RuntimeAnimatorController animC1;
    public RuntimeAnimatorController animC2;
    private bool battleBegin;
    private GameObject battleCamera;
    private bool runOK;
    private bool dataOn;
    private bool onPanel;
    private GameObject gameManager;
    private bool eatMush;
    private GameManager manager;

    void Awake()
    {

        // An object named GameManager with a GameManager component must exist when Awake runs, or
        // the next line throws.
        gameManager = GameObject.Find("GameManager");
        manager = gameManager.GetComponent<GameManager>();

        battleCamera = GameObject.Find("BattleCamera");

        playerA = GetComponent<PlayerAction>();

        player = GameObject.FindGameObjectWithTag("Player");
        controller = GetComponent<CharacterController>();
        freeCam1 = GameObject.FindGameObjectWithTag("MainCamera");
        anim = GetComponent<Animator>();

        freeCam1.SetActive(true);
        camPos = freeCam1.transform;

        ido = Vector3.zero;
        controller.Move(ido * Time.deltaTime);

        audioSource = GetComponent<AudioSource>();
        thirdC = freeCam1.GetComponent<ThirdPersonCamera>();
    }

    void Start()
    {
        
    }

    public bool InRunning()
    {
        return runOK;
    }    

    void Update()
    {
        eatMush = manager.EatMush();
        h = Input.GetAxisRaw("Horizontal");
        v = Input.GetAxisRaw("Vertical");
        r = Input.GetAxisRaw("Horizontal2");
        firstPersonOK = true;

        //Gravity
        if (!controller.isGrounded)
        {
            // Fall speed builds at 50 units per second squared while airborne; after about 0.2 s
            // of falling, ido.y has dropped by roughly 10.
            ido.y -= gravity * Time.deltaTime;
            controller.Move(ido * Time.deltaTime);
        }
        else
        {
            // Needs a Rigidbody on this object; it is made kinematic whenever the controller
            // reports ground contact.
            GetComponent<Rigidbody>().isKinematic = true;
        }

        Vector3 pos = transform.position;
        // Keeps x and z within ±1000 while leaving y free; for example, an x of 1200 is set back
        // to 1000.
        pos.x = Mathf.Clamp(pos.x, -1000.0f, 1000.0f);
        pos.z = Mathf.Clamp(pos.z, -1000.0f, 1000.0f);
        transform.position = pos;

        bool dieOK = playerA.DeathTrue();
        lockOnTarget = playerA.LockStatus();
        camstate = thirdC.CamS();
        lockTarget = thirdC.LockTarget();

        // Reassigned every frame: Free camera uses animC1 and any other state uses animC2.
        if (camstate == ThirdPersonCamera.CamStates.Free)
        {
            anim.runtimeAnimatorController = animC1;
        }
        else
        {
            anim.runtimeAnimatorController = animC2;
        }

        // Running needs the Run axis pressed and forward input above 0.5, and a living character;
        // sideways or backward input alone never runs.
        if (Input.GetAxisRaw("Run") > 0 && v > 0.5f && dieOK == false)
        {
            // Returning here skips the rest of Update for this frame, including walking and the
            // stopPlace update, so runOK keeps its previous value.
            if (eatMush)
            {
                return;
            }

            runOK = true;

            anim.SetFloat("Direction_X", h);
            anim.SetBool("Run", true);
            moveSpeed = 1.0f;

            // Scaling by (1,0,1) drops the camera's pitch and normalizing restores unit length;
            // forward (0,-0.6,0.8) becomes (0,0,1).
            Camforward = Vector3.Scale(camPos.forward, new Vector3(1, 0, 1)).normalized;

            // Run speed is fixed at 5 per axis regardless of moveSpeed; with v=1 and h=1 the
            // horizontal speed is about 7.07.
            ido = v * Camforward * 5 + h * camPos.right * 5;
            ido.y -= gravity * Time.deltaTime;
            var fooMove = ido;
            transform.rotation = Quaternion.LookRotation(fooMove + new Vector3(0, 0.9f, 0));

            // Move is skipped while the CharacterController is disabled, as during PlayerPos's
            // repositioning.
            if (controller.enabled)
            {
                controller.Move(ido * Time.deltaTime);
            }
        }
        else
        {
            runOK = false;

            anim.SetBool("Run", false);
            moveSpeed = 0.5f;
        }

        // When Run is held but v is 0.5 or less, neither the run branch nor this walk branch moves
        // the character.
        if (Input.GetAxisRaw("Run") == 0)
        {
            runOK = false;
            anim.applyRootMotion = true;

            // && binds tighter than ||, so the character walks when either axis is non-zero and it
            // is alive.
            if (h != 0 && dieOK == false || v != 0 && dieOK == false)
            {
                moveSpeed = 0.05f;
                walkOK = true;

                anim.SetFloat("Direction_X", h);
                anim.SetFloat("Direction_Y", v);
                Camforward = Vector3.Scale(camPos.forward, new Vector3(1, 0, 1)).normalized;

                // Walk speed is 0.05 per axis before deltaTime; root motion is enabled above, so
                // the animation also moves the character.
                ido = v * Camforward * moveSpeed + h * camPos.right * moveSpeed;
                // ido2 is what the rotation below reads and it isn't cleared when input stops, so
                // Free-mode turning keeps easing toward the last walk direction.
                ido2 = v * Camforward * moveSpeed + h * camPos.right * moveSpeed;

                if (controller.enabled)
                {
                    controller.Move(ido * Time.deltaTime);
                }
            }
            
            if (firstPersonOK == true)
            {
                var foo = ido2;
                                
                if (camstate != ThirdPersonCamera.CamStates.Free)
                {
                    if (foo != Vector3.zero && v > 0 && camstate == ThirdPersonCamera.CamStates.Free)
                    {
                        transform.rotation = Quaternion.LookRotation(foo);
                    }

                    if (foo != Vector3.zero && v > 0 && camstate == ThirdPersonCamera.CamStates.Free && battleBegin == false)
                    {
                        transform.rotation = Quaternion.LookRotation(foo);
                    }
                }
                else //Free
                {
                    // Each frame closes a fraction of the angle equal to deltaTime times
                    // rotateSpeed; at 60 fps with rotateSpeed 10 that is about a sixth.
                    if (foo != Vector3.zero)
                    {
                        Quaternion targetRotationY = Quaternion.LookRotation(foo);
                        transform.rotation = Quaternion.Slerp(transform.rotation, targetRotationY, Time.deltaTime * rotateSpeed);
                    }
                }

            }
        }

        // With no input at all, Zero2 clears the velocity and blend floats, and StopOK reports the
        // flag.
        if (h == 0 && v == 0)
        {
            stopPlace = true;
            Zero2();
        }
        else
        {
            stopPlace = false;
        }
    }

    public bool StopOK()
    {
        return stopPlace;
    }

    public bool RunOK()
    {
        return runOK;
    }


    void ButtonDelay()
    {
        buttonOnce = false;
    }

    public void FootP()
    {
        // Plays from a temporary source at the current position rather than through this object's
        // AudioSource.
        AudioSource.PlayClipAtPoint(footSounds, transform.position, 0.7f);
    }

    public void FootP2()
    {
        // The source's volume is left at 0.8 after the shot, whatever it was before.
        audioSource.volume = 0.7f;
        audioSource.PlayOneShot(footSounds);
        audioSource.volume = 0.8f;
    }

    public void Zero()
    {
        // Keeps only the yaw, removing pitch left by the run LookRotation.
        transform.rotation = Quaternion.Euler(0, transform.localEulerAngles.y, 0);
        ido = Vector3.zero;
        walkOK = false;
        anim.SetFloat("Walk", 0f);
        anim.SetFloat("WalkB", 0f);
    }

    public void Zero2()
    {        
        ido = Vector3.zero;
        walkOK = false;

        // Direction floats are cleared only while this object is tagged Player.
        if (gameObject.tag == "Player")
        {           
            anim.SetFloat("Direction_X", 0f);
            anim.SetFloat("Direction_Y", 0f);
        }
    }

    /// <summary>
    /// Used both for the airborne fall and the run branch's vertical term.
    /// </summary>
    float gravity = 50.0f;
}
