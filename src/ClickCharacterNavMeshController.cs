using UnityEngine;

/// <summary>
/// The player's controller: NPCNavMeshController's walking, driven by the mouse. Each left click
/// goes to the player's CharacterWatcher first; a click on the ground then walks there.
/// </summary>
public class ClickCharacterNavMeshController : NPCNavMeshController
{
    // How far the probe moved in the last frame: 0 while it stands.
    public float distanceChanged;
    private Vector3 lastProbePosition;

    protected override void Update()
    {
        base.Update();
        distanceChanged = Vector3.Distance(xaitProbeObj.transform.position, lastProbePosition);
        lastProbePosition = xaitProbeObj.transform.position;

        if (Input.GetMouseButtonDown(0) && !PosGuiLayers.IsBusy && !PosGuiLayers.NoWalking)
        {
            PosGuiLayers.CountClick();
            PosGuiLayers.CharacterPathClick = true;
            GetComponent<CharacterWatcher>().WalkCharacter();

            Camera mainCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
            RaycastHit hit;
            if (PosGuiLayers.CharacterPathClick && Physics.Raycast(mainCamera.ScreenPointToRay(Input.mousePosition), out hit, 100, 1 << LayerMask.NameToLayer("Ground")))
            {
                startWalkEvent(hit.point);
            }
        }
    }
}
