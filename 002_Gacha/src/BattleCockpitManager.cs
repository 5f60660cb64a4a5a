using UnityEngine;
using System.Collections.Generic;

public class BattleCockpitManager : MonoBehaviour {
    private List<BattleCockpit> activeInstanceList = new List<BattleCockpit>(15);
    [HideInInspector]
    public static Vector2 campPos2D;
    Camera Camera2D;
    private Transform PlayerCampTrans;

    int fixedUpdateCount = 0;

	private void FixedUpdate(){
        //count FixedUpdate for LateUpdate
		fixedUpdateCount++;
	}
	
	/// <summary>
	/// Exits quietly until both the 2D camera and the player base exist, and keeps the fixed-step
	/// count, so the missed steps run on the first frame they do.
	/// </summary>
	void LateUpdate () {
        //search
        if ( !Camera2D ){
		    GameObject cameraObject = GameObject.FindGameObjectWithTag("2dCamera");
		    if ( !cameraObject ){
				return;
			}
            
			Camera2D = cameraObject.GetComponent<Camera>();
			if ( !Camera2D ){
				return;
            }
		}
        
        //search camp pos
        if ( !PlayerCampTrans ){
            if ( BattleManager.Instance.PlayerCamp == null ) return;

            PlayerCampTrans = BattleManager.Instance.PlayerCamp.transform;
            if ( !PlayerCampTrans ) return;
        }

        //camp 2d pos
        int total = BattleCockpit.instanceList.Count;

        Vector3 camp3dPos = PlayerCampTrans.position;
        Vector3 screenPos = Camera.main.WorldToScreenPoint(camp3dPos);
        //if behind
        if( screenPos.z < 0 ){
            // A point behind the camera projects mirrored through the screen centre; mirroring x
            // and y through the centre flips it back to the side the base lies on.
            screenPos.x = Screen.width - screenPos.x;
            screenPos.y = Screen.height - screenPos.y;
        }
        campPos2D = Camera2D.ScreenToWorldPoint(screenPos);
        
        //set active instance
        activeInstanceList.Clear();
        // Only icons active in the hierarchy are stepped; the list is rebuilt every frame because
        // objects may be toggled between frames.
        for ( int i = 0; i < total; i++ ) {
            BattleCockpit currentInstance = BattleCockpit.instanceList[i];
            if ( !currentInstance.gameObject.activeInHierarchy ) continue;

            activeInstanceList.Add(currentInstance);
        }

        //update icon pos
        foreach ( BattleCockpit currentInstance in activeInstanceList ){
            currentInstance.ApplyRoboMoveToIcon();
        }

        // Replays the 2D icon step once per FixedUpdate since the last LateUpdate, so icon motion
        // follows the physics tick rate. With zero fixed steps this frame no icon moves; with two,
        // every icon steps twice.
        for ( int fix = 0; fix < fixedUpdateCount; fix++ ){
            foreach ( BattleCockpit currentInstance in activeInstanceList ){
                currentInstance.CalcIconPosition2d();
            }
            // All icons compute their 2D positions before any advances, so no icon reads a
            // neighbour already moved in the same step.
            foreach ( BattleCockpit currentInstance in activeInstanceList ){
                currentInstance.UpdateNextIconPos();
            }
        }
        
        //reset fixedupdate count
        fixedUpdateCount = 0;

	}
}
