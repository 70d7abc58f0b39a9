using System.Collections;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SupplyDrop : MonoBehaviour
{
    private float currentHeight;
    private bool isParachuteOpen;
    private bool hasLanded;
    private bool isBoxOpen;

    [Header("Supply Drop Parameters")]
    public float openHeight = 30.0f;
    public float fallSpeed = -5.0f;
    public bool hideParachute = true;
    public float hideDelayTime = 3.5f;
    public float landHeight = 1.0f;

    [Header("Supply Drop Audio")]
    public AudioClip impactSound;
    public AudioClip openSound;

    [Header("Supply Drop Components")]
    public GameObject openCrate;
    public GameObject supplyDrop;
    public GameObject supplyDropMesh;
    public GameObject supplyDropCollider;
    [SerializeField] public GameObject distanceSphere;
    [SerializeField] private GameObject overlapBox;

    [Header("Supply Drop Bones")]
    [SerializeField] private GameObject closedCrateBone;
    [SerializeField] private GameObject parachuteBone1;
    [SerializeField] private GameObject parachuteBone2;

    void Awake()
    {
        openCrate.SetActive(false);
    }

    void Start()
    {
        supplyDropMesh.GetComponent<Animator>().Play("Initial");
    }

    void FixedUpdate()
    {
        //Calculate the distance of sphere to ground.
        CalculateDistance();

        //Make supply drop fall at certain speed.
        SetFallSpeed();

        //Play landing animation.
        OnLanded();
    }

    private void CalculateDistance()
    {
        //Check if supply drop has not landed yet.
        if (!hasLanded)
        {
            //Cast a ray to find the distance from sphere to ground.
            RaycastHit hit;
            // The ray points along the sphere's own down axis, so a tilted sphere measures along
            // the tilt.
            if (Physics.Raycast(distanceSphere.transform.position, distanceSphere.transform.TransformDirection(Vector3.down), out hit, Mathf.Infinity))
            {
                //Calculate the distance and store it.
                currentHeight = distanceSphere.transform.position.y - hit.point.y;

                //Check if parachute is not deployed yet and the distance is closer than this number (mid-air).
                if (currentHeight <= openHeight && isParachuteOpen == false)
                {
                    DeployParachute();
                }
            }
        }
    }

    private void DeployParachute()
    {
        //Mark the parachute as opened.
        isParachuteOpen = true;

        //Deploy the parachute when supply drop falls below certain distance.
        supplyDropMesh.GetComponent<Animator>().Play("Deploy");
        // Started by name, so renaming the coroutine breaks this call without a compile error.
        StartCoroutine("DeployToFallAnimation");
    }

    private void SetFallSpeed()
    {
        //Change the velocity depending on if the parachute is open.
        if (isParachuteOpen == true && currentHeight >= 5)
        {
            supplyDrop.GetComponent<Rigidbody>().useGravity = false;
            // Overwritten every physics step, so the fall speed stays constant whatever collisions
            // add.
            supplyDrop.GetComponent<Rigidbody>().linearVelocity = new Vector3(0, fallSpeed, 0);
        }
        else
        {
            supplyDrop.GetComponent<Rigidbody>().useGravity = true;
        }
    }

    private void OnLanded()
    {
        //Check if the supply drop has landed.
        if (isParachuteOpen == true && hasLanded == false && currentHeight <= landHeight && isParachuteOpen == true)
        {
            //Play the landing animation.
            supplyDropMesh.GetComponent<Animator>().Play("Land");

            if (currentHeight <= 1 && hasLanded == false)
            {
                //Play the impact sound.
                AudioSource.PlayClipAtPoint(impactSound, supplyDrop.transform.position);
                // OverlapEvent needs this flag, so the crate cannot be opened before it touches
                // down.
                hasLanded = true;
                Debug.Log("Crate landed successfully.");
            }

            //Start the hide delay or whatever function assigned.
            StartCoroutine("LandDelay");
        }
    }

    public void OverlapEvent()
    {
        //Check if crate has landed and if box is not open yet
        if (!isBoxOpen && hasLanded == true)
        {
            //Freeze the crate in place to prevent sliding.
            supplyDrop.GetComponent<Rigidbody>().isKinematic = true;

            // A zero scale hides the closed crate while the open crate model is shown in its
            // place.
            closedCrateBone.transform.localScale = new Vector3(0, 0, 0);
            openCrate.SetActive(true);
            supplyDropCollider.SetActive(false);

            //Play the opening sound.
            AudioSource.PlayClipAtPoint(openSound, openCrate.transform.position);
            isBoxOpen = true;
            Debug.Log("Crate was opened.");
        }
    }

    private IEnumerator DeployToFallAnimation()
    {
        //Start falling animation after deployment end.
        yield return new WaitForSeconds(8.33f);
        // If the crate lands during the wait, the falling animation is skipped so it does not
        // override the landing.
        if(!hasLanded)
        {
            supplyDropMesh.GetComponent<Animator>().Play("Falling");
        }
        else
        {
            yield break;
        }
    }

    private IEnumerator LandDelay()
    {
        //Wait and hide parachute if enabled.
        if (hideParachute == true)
        {
            //Hide the parachute in short time interval.
            if(hideDelayTime > 3.5)
            {
                yield return new WaitForSeconds(3.5f);
                supplyDropMesh.GetComponent<Animator>().enabled = false;
                yield return new WaitForSeconds(hideDelayTime - 3.5f);

            }
            else
            {
                yield return new WaitForSeconds(hideDelayTime);
            }

            // Zero scale hides the parachute without deactivating its bones.
            parachuteBone1.transform.localScale = new Vector3(0, 0, 0);
            parachuteBone2.transform.localScale = new Vector3(0, 0, 0);
        }

        //Disables animation system if parachute hiding is disabled.
        else if (hideParachute == false)
        {
            yield return new WaitForSeconds(3.5f);
            supplyDropMesh.GetComponent<Animator>().enabled = false;
        }
    }
}
