/*
 * Handles the player's mouse-driven movement, debug hotkeys and an upright constraint. Start
 * spawns a cheat-mode prefab, logs every object tagged MainCamera when there is more than one, and
 * caches the Ground layer index used by the click checks. WalkCharacter, an override, first caches
 * the NavMeshAgent from the navigation controller's probe object. It then raycasts the mouse into
 * the main camera's view. A single click on ground crossfades to the locomotion animation. A
 * multi-click runs a screen-wipe fade whose callback halts walking and places the character on the
 * nearest NavMesh point. Update toggles an FPS counter and clears busy counters, and LateUpdate
 * removes pitch and roll.
 */
using UnityEngine;

public class GabrielWatcher : CharacterWatcher
{
 
 NavMeshAgent navMeshAgent;
 public float maximumSpeed = 1.8f;
 public float maximumAcceleration = 10.0f;
 public bool forceUpright = true;
 NavMeshAgent xaitMoveComponent;
 GameObject cheatObject;
 GameObject[] cameraObjects;
 int cameraCounter;
 GameObject fpsObject;
 GameObject areaJumperObject;
 float deltaTest;
 float currentYRotation;
 RaycastHit hit;
 Vector3 teleportLocation;
 Camera mainCamera;
 int currentCameraCullingMask;
 GameObject instance;
 int groundLayer;
 GameObject tempObj;

	// Use this for initialization
	public void Start ()
    {
	  cheatObject = Instantiate(Resources.Load("Prefabs/Tools/CheatmodePrefab")) as GameObject;
      cheatObject.name = "CHEATMODE";

      //TWO CAMERA FIX
      cameraObjects = GameObject.FindGameObjectsWithTag("MainCamera");
      if(cameraObjects.Length > 1)
      {
       Debug.Log("There are multiple objects in this scene tagged MainCamera");
       while(cameraCounter < cameraObjects.Length)
       {
        Debug.Log (cameraObjects[cameraCounter].name + " is tagged MainCamera");
        cameraCounter = cameraCounter+1;
       }              
      }
      groundLayer = LayerMask.NameToLayer("Ground");
	}  
 
 public void SetMoveSpeeds()
 {     
  // Relies on xaitMoveComponent, which is only assigned inside WalkCharacter, so this must run
  // after that first call.
  xaitMoveComponent.speed = maximumSpeed;
  xaitMoveComponent.acceleration = maximumAcceleration;
 }
 
 public override void WalkCharacter()
 {  
  // Nothing happens while the GUI reports busy or walking is disabled.
  if (!PosGuiLayers.IsBusy && !PosGuiLayers.NoWalking)
  {
   if (xaitMoveComponent == null)
   {        
    // The agent lives on the controller's probe object, not on this character, and is looked up
    // once and then cached.
    xaitMoveComponent = GetComponent<ClickCharacterNavMeshController>().xaitProbeObj.GetComponent<NavMeshAgent>();
   }
   if(xaitMoveComponent != null)
   {
    // The camera is looked up again on every call instead of being cached.
    mainCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
    currentCameraCullingMask = mainCamera.cullingMask;
    // The ray reaches at most 100 units and only hits layers the camera renders.
    if (Physics.Raycast(mainCamera.ScreenPointToRay(Input.mousePosition), out hit, 100, currentCameraCullingMask))
    {
     // A single click only starts the locomotion animation here, and only for the Player-tagged
     // object clicking on the Ground layer.
     if(PosGuiLayers.GetClickCount() == 1 && !PosGuiLayers.NoWalking && this.gameObject.tag == "Player" && hit.collider.gameObject.layer == groundLayer)
     {
      GetComponent<Animation>().CrossFade (this.gameObject.GetComponent<CharacterProperties>().currentLocomotionGroup, 0.5f);
     }
     else if(PosGuiLayers.GetClickCount() > 1 && !PosGuiLayers.NoWalking && !PosGuiLayers.NoTeleporting && this.gameObject.tag == "Player")
     {
      //teleport corner case on unclosed stage
      if(GameObject.Find ("ScreenWipeManager") == null)
       {
          tempObj = Instantiate(Resources.Load("DynamicLoad/Tools/ScreenWipeManager")) as GameObject;
          tempObj.name = "ScreenWipeManager";       
       }
   
      Debug.Log("Double click");  
      PosGuiLayers.CharacterPathClick = false;
      GetComponent<ClickCharacterNavMeshController>().StopCoroutine("PrepareToWalk");
      GetComponent<HeadLookControllerAdvanced>().targetObject = GetComponent<HeadLookControllerAdvanced>().defaultTargetObject;
      if(GameObject.Find("ScreenWipeManager"))
      {
       // Copying the struct into a local lets the delegate keep this click even after the hit
       // field is overwritten.
       RaycastHit clickHit = hit;
       GameObject.Find("ScreenWipeManager").GetComponent<ScreenWipeTeleportFade>().DoFade(delegate
       {
        mainCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        currentCameraCullingMask = mainCamera.cullingMask;
       
        // The hit is kept from the double click, so clicks made during the fade do not move the jump.
        if(clickHit.collider.gameObject.layer == groundLayer)
        {
         // Coroutines, the agent and curve walking are all stopped before the transform is moved.
         GetComponent<ClickCharacterNavMeshController>().StopAllCoroutines();
         GetComponent<ClickCharacterNavMeshController>().xaitMoveComponent.Stop();
         GetComponent<PathFromCurveController>().WalkStop(false);
         if(GetComponent<LegAnimator>() != null)
         {
          // The leg animator is switched off during the jump and switched back on afterwards.
          GetComponent<LegAnimator>().enabled = false;
         }
         bool found = false;
         float sampleRadius = 2.0f;
         NavMeshHit navMeshHit = new NavMeshHit();
         // Radii tried are 2, 4, 8 … 512; once sampleRadius reaches 1024 the loop ends, and if
         // nothing was found the character stays put.
         do
         {
          found = NavMesh.SamplePosition(clickHit.point, out navMeshHit, sampleRadius, NavMesh.AllAreas);
          sampleRadius = sampleRadius*2.0f;
         }while(!found && sampleRadius < 1000.0f);
         if(found)
         {
          teleportLocation = navMeshHit.position;
          // The character is turned toward the jump target from its old position before being
          // placed there.
          gameObject.transform.rotation = Quaternion.LookRotation(teleportLocation - gameObject.transform.position);
          gameObject.transform.position = teleportLocation;
         }
         if(GetComponent<LegAnimator>() != null)
         {
          GetComponent<LegAnimator>().enabled = true;
         }             
        }
        return;
       });
      }          
     }
    }
   }
  }
 }
 
 // Update is called once per frame
 public  void Update ()
    {
      // Z toggles the FPS counter, creating it when it is missing and destroying it otherwise.
      if(Input.GetKeyDown("z"))
      {
        if(!GameObject.Find("FPSCounter"))
        {
         fpsObject = Instantiate(Resources.Load("Prefabs/GUI Elements/FPSCounter")) as GameObject;
         fpsObject.name = "FPSCounter";
        } else
        {
         Destroy(GameObject.Find("FPSCounter"));
        }
      }
      // B clears the busy and GUI-off counters, but only while the GUI is busy.
      if(Input.GetKeyDown ("b") && PosGuiLayers.IsBusy)
      {
       PosGuiLayers.ResetBusySequenceCounter();
       PosGuiLayers.ResetGUIOffCounter();
      }
    } 

 public void LateUpdate()
 {
  if(transform.eulerAngles.x != 0f || transform.eulerAngles.z != 0f)
   {
    if(forceUpright)
    {
     // Keeping only the y and w quaternion components zeroes pitch and roll, so a tilt of x = 10°
     // is removed while yaw is kept.
     transform.rotation = new Quaternion(0f, transform.rotation.y, 0f, transform.rotation.w);
    }
   }
 }
}
