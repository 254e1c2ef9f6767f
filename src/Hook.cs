/*
 * Lets a crane hook carry tagged objects and set them onto marked positions, with the sequence
 * chosen by Preferences.Instance.Level. OnCollisionEnter attaches a PickAble object and, on the
 * rod levels, collects its children into placingRods. Entering a Climber trigger collects that
 * trigger's children into rodsPositions, and PlacingRods tweens the rods onto them one at a time.
 * WaitForToComplete then resets the hook and either completes the level or starts the next stage
 * through PlacingWalls, PlacingPlates or PlacingGate. On level 8, Box triggers place the whole
 * carried object, and so do triggers named Position; level 8 hands control to a loader after two
 * placements.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.Cameras;

public class Hook : MonoBehaviour
{
    /// <summary>
    /// True while something hangs from the hook; a new object is only attached while it is false.
    /// </summary>
    public bool isPick;
    /// <summary>
    /// Filled from the carried object's children and matched by index with rodsPositions;
    /// WaitForToComplete clears both.
    /// </summary>
    public List<GameObject> placingRods;
    public List<GameObject> rodsPositions;
    public Transform[] level8Positions;
    public GameObject myBox;
    public GameObject parentLoader;
    public GameObject placingObject;
    public bool placingGate;
    /// <summary>
    /// Shared by the level 8, Position and rod placements: the index of the next rod, or the count
    /// of objects placed.
    /// </summary>
    int count = 0;
    /// <summary>
    /// Number of children of the carried object. PlacingRods moves that many rods, so the Climber
    /// must have at least that many children.
    /// </summary>
    int childCount;
    Vector3 position;
    Quaternion rotation;
    /// <summary>
    /// Stages finished on levels 9 and 16. WaitForToComplete advances it, and OnCollisionEnter
    /// reads 1 to swap the climbers.
    /// </summary>
    int placingCount = 0;
    /// <summary>
    /// Tween duration for placing rods, set on each collision: 0.05 seconds on level 10 and 0.5
    /// otherwise.
    /// </summary>
    float time;
    int attempt = 1;

    [Header("Switch to Loader")]
    public RCC_CarControllerV3 loaderRCC;
    public RCC_CarControllerV3 mobileCranRcc;
    public GameObject arrows;
    public GameObject camTargetNew;
    public GameObject animatedObj;
    public GameObject mCranFreak;
    public GameObject mCranControlls;

    [Header("Placeing more objects")]
    public GameObject walls;
    public GameObject animateWindwo;
    public GameObject climberToActive;
    public GameObject climberToDeactive;
    public GameObject toweMobileCrane;
    public GameObject towerMobileCreaFreak;
    public GameObject towerMobileCranPosition;
    public GameObject mobileCrane;
    public GameObject pillerClimber;
    public GameObject platClimber;
    public GameObject gatClimber;
    public GameObject plates;
    public GameObject gate;



    /// <summary>
    /// Attaches the object by parenting it to the hook and destroying its Rigidbody, so it follows
    /// the hook without physics.
    /// </summary>
    void OnCollisionEnter(Collision other)
    {
        print("it's collide with: " + other.gameObject.name);
        if (Preferences.Instance.Level == 10)
        {
            time = .05f;
        }
        else
        {
            time = .5f;
        }
        if (other.gameObject.tag == "PickAble" && isPick == false)
        {
            myBox = other.gameObject;

             childCount = other.gameObject.transform.childCount;
            other.gameObject.GetComponent<BoxCollider>().enabled = false;
            other.gameObject.transform.parent = this.gameObject.transform;
            Rigidbody rb = other.gameObject.GetComponent<Rigidbody>();
            Destroy(rb);
            // The name is checked only on level 2; on levels 9, 10 and 16, any PickAble object has
            // its children loaded as rods.
            if ((other.gameObject.name == "PickObjects" && Preferences.Instance.Level == 2) || Preferences.Instance.Level == 9 || Preferences.Instance.Level == 10 || Preferences.Instance.Level == 16)
            {
                if(placingGate)
                {
                    gatClimber.SetActive(true);
                    gatClimber.GetComponent<BoxCollider>().enabled = true;
                }

                // On the second stage, the first set of climbers is swapped for the plate and gate
                // climbers.
                if (placingCount == 1)
                {
                    climberToActive.SetActive(true);
                    climberToDeactive.SetActive(false);
                    pillerClimber.SetActive(false);
                    platClimber.SetActive(true);
                    gatClimber.SetActive(true);
                }


                    // Each child becomes one rod, in child order, and PlacingRods pairs it with
                    // the Climber child of the same index.
                    for (int i = 0; i < childCount; i++)
                    {
                        placingRods.Add(other.gameObject.transform.GetChild(i).gameObject);
                    }
                
            }
            else if(Preferences.Instance.Level==14)
            {
                // On level 14, catching an object only halts the CranController's movement.
                FindObjectOfType<CranController>().stopMove = true;
            }
            isPick = true;
        }
    }


    /// <summary>
    /// Placement triggers; which one acts depends on the trigger's name, the level, and whether the
    /// hook is carrying.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.name=="DestroyObj")
        {
            Destroy(other.gameObject);
        }

        if (other.name == "Box")
        {
            if (Preferences.Instance.Level == 8 && isPick == true)
            {
                // Child index 1 is taken as the carried object, so that object must sit at this
                // index under the hook.
                placingObject = this.gameObject.transform.GetChild(1).gameObject;
                placingObject.transform.parent = parentLoader.transform;
                // Y is forced to 90 degrees while X and Z come from the target; both tweens last
                // two seconds.
                placingObject.transform.DORotate(new Vector3(level8Positions[count].transform.eulerAngles.x, 90, level8Positions[count].transform.eulerAngles.z), 2);
                placingObject.transform.DOMove(level8Positions[count].transform.position, 2);
                placingObject.gameObject.GetComponent<BoxCollider>().enabled = false;
                count++;
                isPick = false;

                // Two level 8 placements, at level8Positions 0 and 1, end the crane stage.
                if (count >= 2)
                {
                    print("SwitchToLoader");
                    SwithToLoader();
                }

            }


        }
        else if (other.name == "Position" && isPick == true)
        {
            placingObject = this.gameObject.transform.GetChild(1).gameObject;
            // Detaching the object before the tween lets it stay where it lands when the hook
            // moves away.
            placingObject.transform.parent = null;
            placingObject.transform.DORotate(new Vector3(other.transform.localEulerAngles.x, other.transform.localEulerAngles.y, other.transform.localEulerAngles.z), 2f);
            placingObject.transform.DOMove(other.transform.position, 2f);
            placingObject.transform.DOScale(1F, 2f);
            placingObject.gameObject.GetComponent<BoxCollider>().enabled = false;
            count++;
            isPick = false;
            if (count >= 2)
            {
                FindObjectOfType<GameManager>().LevelComplete();
            }
            // Destroying the marker means each marker receives only one object.
            Destroy(other.gameObject);

        }
        else if(other.name=="Climber")
        {
            
            if ((Preferences.Instance.Level == 2 || Preferences.Instance.Level == 9 || Preferences.Instance.Level == 10 || Preferences.Instance.Level == 16) && isPick == true)
            {
                // The collider is disabled so that this climber starts PlacingRods only once.
                other.gameObject.GetComponent<BoxCollider>().enabled = false;
                for (int i = 0; i < childCount; i++)
                {
                    rodsPositions.Add(other.gameObject.transform.GetChild(i).gameObject);
                }

                PlacingRods();

            }

        }
    
    }

    /// <summary>
    /// Passes driving from the mobile crane to the loader, clears the loader's isStatic flag, and
    /// points the camera at camTargetNew.
    /// </summary>
    void SwithToLoader()
    {
        loaderRCC.canControl = true;
        mCranFreak.SetActive(false);
        mCranControlls.SetActive(false);
        loaderRCC.transform.gameObject.isStatic = false;
        mobileCranRcc.canControl = false;
        arrows.SetActive(true);
        FindObjectOfType<FreeLookCam>().m_LookAngle = 0f;
        FindObjectOfType<FreeLookCam>().SetTarget(camTargetNew.transform);
        FindObjectOfType<FreeLookCam>().GetComponent<ProtectCameraFromWallClip>().closestDistance = 20;
        animatedObj.SetActive(false);
       
    }

    /// <summary>
    /// Moves placingRods[count] onto rodsPositions[count] and calls itself from the tween's
    /// OnComplete, so the rods are placed one after another. With childCount 3, rods 0, 1 and 2 are
    /// placed in turn, and then WaitForToComplete starts.
    /// </summary>
    void PlacingRods()
    {
        if (Preferences.Instance.Level == 9 || Preferences.Instance.Level == 16)
        {
            // On levels 9 and 16, the rod also grows to unit scale as it moves.
            placingRods[count].transform.DOScale(1f, time);
        }
        placingRods[count].transform.parent = null;

        placingRods[count].transform.DOLocalRotate(new Vector3(rodsPositions[count].transform.localEulerAngles.x,
            rodsPositions[count].transform.localEulerAngles.y, rodsPositions[count].transform.localEulerAngles.z), time);

        placingRods[count].transform.DOMove(rodsPositions[count].transform.position, time).OnComplete(() =>
        {
            // count is raised before the marker of the rod just placed is destroyed, which is why
            // the index is count - 1.
            count++;
            Destroy(rodsPositions[count - 1]);

            if (count < childCount)
            {
                PlacingRods();
            }



            if (count >= childCount)
            {
                StartCoroutine(WaitForToComplete());



            }
        });

    }

    /// <summary>
    /// Waits one tween length, then resets the hook for the next pick and chooses the next stage by
    /// level.
    /// </summary>
    IEnumerator WaitForToComplete()
    {
        yield return new WaitForSeconds(time);
        count = 0;
        isPick = false;
        placingRods.Clear();
        rodsPositions.Clear();
        Destroy(myBox.gameObject);
        this.gameObject.GetComponent<BoxCollider>().enabled = true;
        if (Preferences.Instance.Level == 2 || Preferences.Instance.Level == 10)
        {
            FindObjectOfType<GameManager>().LevelComplete();
        }
        else if (Preferences.Instance.Level == 9)
        {
            // Level 9: the first round shows the walls, and the second round completes the level.
            if (placingCount == 0)
            {
                PlacingWalls();
                placingCount++;

            }
            else
            {
                FindObjectOfType<GameManager>().LevelComplete();

            }

        }
        else if (Preferences.Instance.Level == 16)
        {
            // Level 16: the rounds go plates, then gate, and the level completes in any round that
            // ends with placingGate set.
            if (placingCount == 0)
            {
                PlacingPlates();
                placingCount++;

            }
            else if (placingCount == 1)
            {
                PlacingGate();
                placingCount++;

            }
            if(placingGate)
            {
                
                FindObjectOfType<GameManager>().LevelComplete();
            }

        }

    }

    void PlacingWalls()
    {
        walls.SetActive(true);
        animateWindwo.SetActive(true);
    }

    /// <summary>
    /// If placingGate is already set, this completes the level instead of showing the plates.
    /// </summary>
    void PlacingPlates()
    {

        if(placingGate)
        {
            FindObjectOfType<GameManager>().LevelComplete();
            return;
        }

        pillerClimber.SetActive(false);
        plates.SetActive(true);
    }

    /// <summary>
    /// Replaces the mobile crane with the tower mobile crane at its marked position, and swaps
    /// their control objects.
    /// </summary>
    void PlacingGate()
    {

        pillerClimber.SetActive(false);
        gate.SetActive(true);

        toweMobileCrane.SetActive(true);
        toweMobileCrane.transform.position = towerMobileCranPosition.transform.position;
        toweMobileCrane.transform.rotation = towerMobileCranPosition.transform.rotation;
        towerMobileCreaFreak.SetActive(true);
        mCranFreak.SetActive(false);
        mCranControlls.SetActive(false);
        mobileCrane.SetActive(false);
    }
}
