/*
 * Drives an excavator's four joints from ControlFreak2 axes and turns the hand's tilt into pick
 * and drop events that advance a level's progress bar. Update samples the axes into the State
 * fields, and FixedUpdate rotates body, lBow, arm and hand within their limits. Tilting the hand
 * up sets pickNow; tilting it to -50 degrees or below sets dropNow and calls DropObject. Trigger
 * and collision callbacks use pickNow to load sand or attach an object, and they track whether the
 * hand is over the Box. DropObject calls ProgressBar, whose tween completion branches on
 * Preferences.Instance.Level to finish the level, start the filler or mixture sequence, or hand
 * control to a water tank or loader.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityStandardAssets.Cameras;

public class ExcavatorControl1 : MonoBehaviour
{
    [Header("Basic Excvator Controlls")]
    public Transform body;
    public Transform lBow;
    public Transform arm;
    public Transform hand;

    /// <summary>
    /// Joint limits are in signed degrees, because FixedUpdate maps each local Euler angle into
    /// -180..180 before comparing, so a limit of -30 matches a raw local angle of 330.
    /// </summary>
    public float minBody;
    public float maxBody;
    public float minLBow;
    public float maxLBow;
    public float minArm;
    public float maxArm;
    public float minHand;
    public float maxHand;
    /// <summary>
    /// Update truncates the axis to int, and FixedUpdate acts only on 1 and -1, so any other value
    /// leaves the joint still.
    /// </summary>
    public int StateBody;
    public int StateLBow;
    public int StateArm;
    public int StateHand;
    public GameObject sand;
    public GameObject sandInhand;
    public GameObject handObject;
    public GameObject sandParticles;

     
    /// <summary>
    /// Chosen once in Start from 0..3; only 3 turns on the rain, so rain shows in one start out of
    /// four on average.
    /// </summary>
    private int randomNumber;
    /// <summary>
    /// Scratch value shared by all four joint blocks in FixedUpdate; each block overwrites it
    /// before reading it.
    /// </summary>
    private float angle = 0f;


    [Header("Hand Controlls")]
    [Header("Switch To Mixture")]
    public bool pickNow;
    /// <summary>
    /// Set when the hand is lowered while at -50 degrees or less; DropObject does nothing unless it
    /// is true.
    /// </summary>
    public bool dropNow;
    /// <summary>
    /// True while sand or an object is held; set on pick, and cleared by StropDroping or by the
    /// level 17 drop.
    /// </summary>
    public bool picked;
    /// <summary>
    /// True while the hand is inside the trigger named Box; sand is only dropped while this holds.
    /// </summary>
    public bool throwSand;
    /// <summary>
    /// Selects the tween targets: 0 for the first load, and StropDroping sets it to 1 for the
    /// second.
    /// </summary>
    public int attempt;
    public GameObject missionPanel;
    public GameObject panelChild;
    public GameObject pickObject;
    public Transform objPosition;
    public Material redTrans;
    public Material greenTran;
    public GameObject rainParitcles;

    public GameObject progressBar;
    /// <summary>
    /// Starts at 0 and becomes 2 in Start, so two counted drops fill the bar: 1/2 gives 50, and 2/2
    /// gives 100.
    /// </summary>
    private int totalObjects;
    private float percentage;
    public Text progressCount;
    public Image fillImage;
    private int currCount;
    public GameObject level3UpcomingObjects;
    public GameObject level6UpcomingObj;
    public GameObject uperFillerParticles;
    public GameObject uperUpcomingPart;
    public GameObject newCamTarget;
    /// <summary>
    /// Last Box the hand stayed in; FillingFiller destroys it, so OnTriggerStay must have set it
    /// first.
    /// </summary>
    private GameObject myBox;
    //LEVEL 15
    public GameObject waterTank;
    public GameObject tankPosition;
    public GameObject extraExcvators;
    public GameObject arrows;
    public GameObject DownGoing;
    //LEVEL 16

    public GameObject parentOfDrop;




    //SwitchToMixture
    public GameObject newCatTargetMixture;
    public GameObject mixturFillingParticles;
    public GameObject btnLoadMixture;
    public GameObject mixture;
    public GameObject excvatorFreak;



    //Switch to Loader
    [Header("Switch to Loader")]
    public GameObject loader;
    public GameObject laoderControlls;
    public GameObject level17Objects;
    public GameObject level17Arrows;
    public GameObject animatObject;

    /// <summary>
    /// Keeps one load from counting twice: DropObject clears it on the first counted drop, and only
    /// a new pick in OnTriggerStay sets it again.
    /// </summary>
    bool check = true;

    void Start()
    {

        randomNumber = Random.Range(0, 4);

        if (randomNumber == 3)
        {
            rainParitcles.SetActive(true);
        }


        // Only these levels show the bar, but ProgressBar's completion logic still runs on drops
        // in other levels.
        if (Preferences.Instance.Level == 3 || Preferences.Instance.Level == 6 || Preferences.Instance.Level == 15 || Preferences.Instance.Level == 17)
        {
            progressBar.SetActive(true);
        }

        // totalObjects is still 0 here, so currCount starts at 0; the integer division below then
        // gives 0, and the bar starts at 0%.
        currCount = totalObjects;
        totalObjects = 2;
        percentage = (currCount / totalObjects);

        progressCount.text = percentage + "%";
        fillImage.fillAmount = percentage / 100;
    }

    // Update is called once per frame
    void Update()
    {
        // The float axis is cast to int, which truncates toward zero, so a partial input such as
        // 0.9 reads as 0 and only a full press moves a joint.
        StateBody = (int)ControlFreak2.CF2Input.GetAxis("StateBody");
        StateLBow = (int)ControlFreak2.CF2Input.GetAxis("StateLBow");
        StateArm = (int)ControlFreak2.CF2Input.GetAxis("StateArm");
        StateHand = (int)ControlFreak2.CF2Input.GetAxis("StateHand");
      

    }

    /// <summary>
    /// Counts one completed load, tweens the fill over two seconds, and when the tween ends decides
    /// what the level does next.
    /// </summary>
    public void ProgressBar()
    {
        currCount++;
        // Percentage is the target value, set before the tween, so the checks in OnComplete test the
        // target and not the animated fill.
        percentage = ((float)currCount / totalObjects) * 100;
        progressCount.text = percentage.ToString();
        // On each tween update the label follows the animated fill, replacing the unformatted
        // value written just above.
        fillImage.DOFillAmount(percentage / 100, 2).OnUpdate(() =>
        {
            progressCount.text = ((int)(fillImage.fillAmount * 100)).ToString() + "%";
        }).OnComplete(() =>
        {
            // With totalObjects at 2, the first call ends at 50 and does nothing here; the second
            // ends at 100 and branches by level.
            if (percentage >= 100)
            {
                //Win Level SCreen
                if (Preferences.Instance.Level == 6)
                {

                    StartCoroutine(WaitToFillFillingFiller());
                }
                else if(Preferences.Instance.Level==15)
                {
                    SwitchToWterTank();
                }
                else if(Preferences.Instance.Level==17)
                {
                    

                }
                else
                {

                    FindObjectOfType<GameManager>().LevelComplete();
                }
            }

            // Level 17 has no action in the branch above, so only this check acts for it; with two
            // objects the loader switch happens on the second drop, since 50 is below 70.
            if(percentage>=70 && Preferences.Instance.Level == 17)
            {
                print("Switch to Loader");
                SwitchToLoader();

            }
        });

        
    }

    /// <summary>
    /// Delays the level 6 filler sequence by two seconds after the bar completes.
    /// </summary>
    IEnumerator WaitToFillFillingFiller()
    {
        yield return new WaitForSeconds(2);

        FillingFiller();
    }

    /// <summary>
    /// Level 15 ending: places the water tank at tankPosition, points the camera at it, and hides
    /// excvatorFreak and the extra excavators.
    /// </summary>
    void SwitchToWterTank()
    {
        waterTank.SetActive(true);
        extraExcvators.SetActive(false);
        arrows.SetActive(true);
        excvatorFreak.SetActive(false);
        waterTank.transform.position = tankPosition.transform.position;
        waterTank.transform.rotation = tankPosition.transform.rotation;
        FindObjectOfType<FreeLookCam>().m_LookAngle = 0f;
        FindObjectOfType<FreeLookCam>().SetTarget(waterTank.transform);
        FindObjectOfType<FreeLookCam>().GetComponent<ProtectCameraFromWallClip>().closestDistance = 20;

        // Deactivating this object stops Update, FixedUpdate, the collision callbacks and this
        // component's coroutines, so the excavator is left still.
        this.gameObject.SetActive(false);
    }
    /// <summary>
    /// Runs on every physics step while a trigger overlaps, so a pick happens on the first step
    /// with pickNow set, and pickNow is then cleared.
    /// </summary>
    void OnTriggerStay(Collider other)
    {



        if (pickNow && other.gameObject.tag == "PickAble")
        {
            if (Preferences.Instance.Level == 3 || Preferences.Instance.Level == 6 || Preferences.Instance.Level == 15)
            {
                // The first and second loads use different targets: levels 3 and 6 scale the pile
                // to 3.3 and then 2.5, and level 15 moves DownGoing to -2.22 and then -4.22.
                if (attempt == 0)
                {
                    if(Preferences.Instance.Level == 15)
                    {
                        DownGoing.gameObject.transform.DOLocalMoveY(-2.22f, 0.5f);

                    }
                    else
                    {

                        other.gameObject.transform.DOScale(3.3f, 0.5f);
                    }
                }
                else
                {
                    if (Preferences.Instance.Level == 15)
                    {
                        DownGoing.gameObject.transform.DOLocalMoveY(-4.22f, 0.5f);

                    }
                    else
                    {
                        other.gameObject.transform.DOScale(2.5f, 0.5f);
                    }
                }
            }
            sandInhand.SetActive(true);
            picked = true;
            pickNow = false;
            // Re-arms the progress count for the next drop.
            check = true;
        }

        // Entering the Box area turns it green and allows the drop; OnTriggerExit reverses both.
        if (other.name == "Box")
        {
            myBox = other.gameObject;
            other.gameObject.GetComponent<MeshRenderer>().material = greenTran;
            throwSand = true;
        }


    }

    void OnTriggerExit(Collider other)
    {
        if (other.name == "Box")
        {
            myBox = other.gameObject;
            other.gameObject.GetComponent<MeshRenderer>().material = redTrans;
            throwSand = false;
        }
    }


    /// <summary>
    /// Solid pickup used by the level 17 drop path: the object itself is attached to the hand, and
    /// sandInhand is not shown.
    /// </summary>
    void OnCollisionEnter(Collision other)
    {
        if (pickNow && other.gameObject.tag == "PickAble" )
        {
            Rigidbody rb = other.gameObject.GetComponent<Rigidbody>();
            // Removing the Rigidbody stops physics from moving the object while it is parented to
            // the hand; DropObject adds a new one on release.
            Destroy(rb);
    
            pickObject = other.gameObject;
            // Disabling its collider keeps the carried object from colliding with the hand again.
            other.gameObject.GetComponent<BoxCollider>().enabled = false;
            other.gameObject.transform.parent = handObject.transform;
            other.gameObject.transform.position = objPosition.transform.position;
            
            picked = true;
        }
    }

    /// <summary>
    /// FixedUpdate calls this on every step while the hand is at or below -50 degrees and still
    /// above minHand, so it must handle repeated calls for one drop.
    /// </summary>
    void DropObject()
    {
        if (dropNow)
        {
            // Only attempts 0 and 1 drop sand; once StropDroping sets 1, later sand drops use the
            // second-load targets.
            if (attempt == 0 || attempt == 1)
            {
                // Level 17 is excluded here because it drops carried objects in the block below.
                if (picked && throwSand && Preferences.Instance.Level!=17)
                {
                    sandInhand.SetActive(false);
                    sandParticles.SetActive(true);
                    if (attempt == 0)
                    {
                        if (Preferences.Instance.Level == 3)
                        {
                            level3UpcomingObjects.transform.DOLocalMoveY(2.02f, 0.4f);
                        }
                        else if (Preferences.Instance.Level == 6)
                        {
                            level6UpcomingObj.SetActive(true);
                            level6UpcomingObj.transform.DOScaleY(1.123588f, 0.4f);
                        }
                    }
                    else
                    {
                        if (Preferences.Instance.Level == 3)
                        {
                            level3UpcomingObjects.transform.DOLocalMoveY(2.56f, 0.4f);
                        }
                        else if (Preferences.Instance.Level == 6)
                        {
                            level6UpcomingObj.transform.DOScaleY(1.929012f, 0.4f);
                        }
                    }
                    // Repeat calls during the same tilt rerun the tweens above toward the same
                    // targets but stop here, so ProgressBar runs once per load.
                    if (!check) {
                        return;
                    
                    }
                    // Two seconds later this ends the sand effect, clears picked and moves on to
                    // the second load.
                    StartCoroutine(StropDroping());
                    check = false;
                    ProgressBar();

                }
            }



            //For level 17
            if(Preferences.Instance.Level==17)
            {
                // picked is cleared at once, so later calls from FixedUpdate skip this block and
                // the object counts only once.
                if(picked)
                {
                    picked = false;
                    // The new Rigidbody and the re-enabled collider let the object fall from the
                    // hand under physics, and it is then reparented to parentOfDrop.
                    pickObject.AddComponent<Rigidbody>();
                    pickObject.GetComponent<BoxCollider>().enabled = true;
                    ProgressBar();
                    pickObject.transform.parent = parentOfDrop.transform;
                    // Untagging stops the object from being picked again, since both pick paths
                    // test for the PickAble tag.
                    pickObject.gameObject.tag = "Untagged";
                   
                }

            }
        }
    }

    /// <summary>
    /// Level 6 finale: removes the filled box and grows the upper part over eight seconds, then
    /// turns the camera to the mixture and shows btnLoadMixture.
    /// </summary>
    void FillingFiller()
    {
        // OnTriggerStay must have set myBox; this runs two seconds after the completing drop, and
        // that drop needed throwSand, which is set only over the Box.
        Destroy(myBox.gameObject);
        FindObjectOfType<FreeLookCam>().SetTarget(newCamTarget.transform);
        FindObjectOfType<FreeLookCam>().GetComponent<ProtectCameraFromWallClip>().closestDistance = 20;
        FindObjectOfType<FreeLookCam>().m_LookAngle = 90f;
        uperFillerParticles.SetActive(true);
        uperUpcomingPart.SetActive(true);
        level6UpcomingObj.transform.DOScaleY(1.123588f, 8f);
        uperUpcomingPart.transform.DOScaleY(2.969167f, 8f).OnComplete(() =>
        {
            level6UpcomingObj.SetActive(false);
            uperFillerParticles.SetActive(false);
            FindObjectOfType<FreeLookCam>().SetTarget(newCatTargetMixture.transform);
            FindObjectOfType<FreeLookCam>().GetComponent<ProtectCameraFromWallClip>().closestDistance = 10;
            FindObjectOfType<FreeLookCam>().m_LookAngle = 334.127f;
            excvatorFreak.SetActive(false);
            btnLoadMixture.SetActive(true);
        });


    }
    /// <summary>
    /// Starts the mixture particles and completes the level eight seconds later through
    /// WaitToFillMixture.
    /// </summary>
    public void FillMixture()
    {
        mixturFillingParticles.SetActive(true);
        StartCoroutine(WaitToFillMixture());
        uperUpcomingPart.SetActive(false);
    }

    IEnumerator WaitToFillMixture()
    {
        yield return new WaitForSeconds(8);

        mixturFillingParticles.SetActive(false);
        FindObjectOfType<GameManager>().LevelComplete();
    }

    /// <summary>
    /// Two seconds after a sand drop: stops the particles, frees the hand and marks the first load
    /// as done.
    /// </summary>
    IEnumerator StropDroping()
    {
        yield return new WaitForSeconds(2);
        sandParticles.SetActive(false);
        picked = false;
        attempt = 1;


    }


    /// <summary>
    /// Passes driving from this vehicle to the loader, points the camera at it and shows the level
    /// 17 objects; this GameObject stays active.
    /// </summary>
    public void SwitchToLoader()
    {

        this.gameObject.GetComponent<RCC_CarControllerV3>().canControl = false;
        loader.GetComponent<RCC_CarControllerV3>().canControl = true;

        FindObjectOfType<FreeLookCam>().m_LookAngle = 90f;
        FindObjectOfType<FreeLookCam>().SetTarget(loader.transform);

        excvatorFreak.SetActive(false);
        laoderControlls.SetActive(true);
        level17Arrows.SetActive(true);
        level17Objects.SetActive(true);
        animatObject.SetActive(false);

    }
    /// <summary>
    /// Each joint moves a fixed step per physics tick while its State is 1 or -1: 0.4 degrees for
    /// body, 0.3 for lBow and arm, and 1 for hand. At Unity's default 50 ticks per second, the body
    /// turns 20 degrees per second.
    /// </summary>
    void FixedUpdate()
    {

        switch (StateBody)
        {
            case 1:
                angle = body.transform.localEulerAngles.y;
                // Maps 0..360 to -180..180, so 350 becomes -10 and the limits work across zero.
                // The check uses the angle before the step, so a joint can pass its limit by up to
                // one step: with a max of 30, 29.8 plus 0.4 gives 30.2.
                angle = angle > 180 ? angle - 360 : angle;
                if (angle < maxBody)
                {
                    body.localEulerAngles += new Vector3(0, .4f, 0);
                }
                break;
            case -1:
                angle = body.transform.localEulerAngles.y;
                angle = angle > 180 ? angle - 360 : angle;
                if (angle > minBody)
                {
                    body.localEulerAngles -= new Vector3(0, .4f, 0);
                }
                break;


        }

        switch (StateLBow)
        {
            case 1:
                angle = lBow.transform.localEulerAngles.z;
                angle = angle > 180 ? angle - 360 : angle;
                if (angle < maxLBow)
                {
                    lBow.localEulerAngles += new Vector3(0, 0, .3f);
                }
                break;
            case -1:
                angle = lBow.transform.localEulerAngles.z;
                angle = angle > 180 ? angle - 360 : angle;
                if (angle > minLBow)
                {
                    lBow.localEulerAngles -= new Vector3(0, 0, .3f);
                }
                break;

        }

        switch (StateArm)
        {
            case 1:
                angle = arm.transform.localEulerAngles.y;
                angle = angle > 180 ? angle - 360 : angle;
                if (angle < maxArm)
                {
                    arm.localEulerAngles += new Vector3(0, .3f, 0);
                }
                break;
            case -1:
                angle = arm.transform.localEulerAngles.y;
                angle = angle > 180 ? angle - 360 : angle;
                if (angle > minArm)
                {
                    arm.localEulerAngles -= new Vector3(0, .3f, 0);
                }
                break;

        }


        switch (StateHand)
        {
            case 1:
                angle = hand.transform.localEulerAngles.z;
                angle = angle > 180 ? angle - 360 : angle;
                if (angle < maxHand)
                {
                    hand.localEulerAngles += new Vector3(0, 0, 1f);
                    // Raising the hand while it is at -20 degrees or above arms a pick and cancels
                    // a drop.
                    if (angle >= -20)
                    {
                        pickNow = true;
                        dropNow = false;
                    }
                }
                break;
            case -1:
                angle = hand.transform.localEulerAngles.z;
                angle = angle > 180 ? angle - 360 : angle;
                if (angle > minHand)
                {


                    hand.localEulerAngles -= new Vector3(0, 0, 1f);

                    // Below -20 a pick is no longer armed.
                    if (angle < -20)
                    {
                        pickNow = false;

                    }

                    // At -50 or below, each step calls DropObject again until the hand reaches
                    // minHand; the guards inside DropObject keep one drop from counting twice.
                    if (angle <= -50)
                    {
                        dropNow = true;
                        pickNow = false;
                        DropObject();
                    }
                }
                break;

        }





    }

}
