/*
 * Recognises a head gesture from the VR camera's rotation, then opens a menu in front of the
 * camera. The gesture is pitching down, then turning right with the head raised, then turning
 * left. Update runs the stages in order through three flags. Each stage that succeeds stores the
 * current angles in EdgePointX and EdgePointY as the reference for the next stage. A stage that
 * sees the head leave its allowed band calls ResetMovement, and two seconds without progress also
 * resets. IsLocked turns true after the first stage, and SelectionManager reads it.
 */
using UnityEngine;
using System;

public class PatternRecognition : MonoBehaviour
{
    public Camera VRCamera;
    private float EdgePointY;
    private float EdgePointX;

    //Resetting
    public Texture T_Default;
    public Texture T_Down;
    public Texture T_Right;
    public Texture T_Left;
    public Renderer T_Renderer;

    //Movement control
    private bool FinishedDown = false;
    private bool FinishedRight = false;
    private bool FinishedLeft = false;
    private float StartTimer;

    //Menu
    public GameObject Menu;
    public GameObject Cursor;

    //IsLocked
    public bool IsLocked = false;
    /// <summary>
    /// Counter is 1 while a gesture is tracked and 0 once the menu is open; it gates both OpenMenu
    /// and the timeout in Update.
    /// </summary>
    private int Counter = 0;

    //For camera movement
    private GameObject CameraObject;
    private Fast_Movement_Pattern FMPscript;

    //For setting colors on selected objects
    private GameObject ColorChangerObj;
    private ColorChanger ColorChangerScript;

    //Selected Object
    private GameObject SelectionManagerObj;
    private SelectionManager SelectionManagerScript;

    //Reset
    public bool resetting = false;

    void Start()
    {
        IsLocked = false;
        // ResetMovement reads VRCamera and writes T_Renderer, so both must be assigned in the
        // Inspector before Start runs.
        ResetMovement();
        CloseMenu();

        //Initialize Movement Controls
        CameraObject = GameObject.Find("VRDisplayTracked");
        // Lookups go by scene name; GameObject.Find returns null when no object has that name, and
        // the GetComponent call then throws.
        FMPscript = CameraObject.GetComponent<Fast_Movement_Pattern>();

        //Initialize Color Changer
        ColorChangerObj = GameObject.Find("Cube"); 
        ColorChangerScript = ColorChangerObj.GetComponent<ColorChanger>();

        //Inilialize SelectedObject
        SelectionManagerObj = GameObject.Find("Selection Manager");
        SelectionManagerScript = SelectionManagerObj.GetComponent<SelectionManager>();    
    }


    void Update()
    {
        // The stages are checked in order within one frame, so finishing one lets the next test
        // the same pose at once.
        if (!FinishedDown && !FinishedRight && !FinishedLeft)
        {
            FinishedDown = MovementDown();
        }
        if (FinishedDown && !FinishedRight && !FinishedLeft)
        {
            FinishedRight = MovementRight();
        }
        if (FinishedDown && FinishedRight && !FinishedLeft)
        {
            FinishedLeft = MovementLeft();
        }
        if (FinishedLeft)
        {
            // Counter is 0 after OpenMenu, so the menu is placed only once per completed gesture.
            if (Counter == 1)
            {
                OpenMenu();
            }
        }

        float CheckTimer = Time.time - StartTimer;
        // StartTimer is refreshed on each stage success, so this fires after two seconds without
        // progress, but not while the menu is open.
        if (CheckTimer > 2 && Counter == 1)
        {
            IsLocked = false;
            ResetMovement();
        }
    }

    //Movement down of our head
    bool MovementDown()
    {
        // Yaw must stay within 10 degrees of the reference while pitch rises more than 5 degrees
        // above it.
        if (EdgePointY - GetYrotation() < 10 && EdgePointY - GetYrotation() > -10)
        {
            if (EdgePointX - GetXrotation() < -5 )
            {
                T_Renderer.material.mainTexture = T_Down;
                EdgePointX = GetXrotation();
                EdgePointY = GetYrotation();
                ResetTimer();
                IsLocked = true;
                return true;
            }
        }
        else
        {
            ResetMovement();
        }
        return false;
    }

    //Movement right of our head
    bool MovementRight()
    {
        // The combined yaw and pitch change must stay between 0 and 20, except for references of
        // 340 or more, where yaw may wrap past 360. Example: reference X 20 and Y 100, now X 12
        // and Y 110, gives 10 - 8 = 2. That passes, X fell by 8 (within 3 to 15) and Y rose by 10
        // (over 4), so the stage succeeds.
        if (EdgePointY < 340)
        {
            if ((GetYrotation() - EdgePointY) + GetXrotation() - EdgePointX < 0 || (GetYrotation() - EdgePointY) + GetXrotation() - EdgePointX > 20)
            {
                ResetMovement();
                return false;
            }
        }
        if (EdgePointX - GetXrotation() > 3 && EdgePointX - GetXrotation() < 15)
        {
            // The -300 case covers yaw wrapping past 360, e.g. reference 358 and current 3 gives
            // -355.
            if ( (GetYrotation() - EdgePointY) > 4 || (GetYrotation() - EdgePointY) < -300)
            {
                T_Renderer.material.mainTexture = T_Right;
                EdgePointX = GetXrotation();
                EdgePointY = GetYrotation();
                ResetTimer();
                return true;
            }
        }
        return false;
    }

    //Movement left of our head
    bool MovementLeft()
    {
        if (EdgePointX - GetXrotation() < 10 && EdgePointX - GetXrotation() > -10)
        {
            // && binds before ||: either yaw fell by 10 to 50 degrees, or the reference is under
            // 20 and yaw wrapped back past 0 (reference 10, current 350 gives -340).
            if ((EdgePointY - GetYrotation()) > 10 && (EdgePointY - GetYrotation()) < 50 || (EdgePointY < 20 && EdgePointY - GetYrotation() < -330))
            {
                T_Renderer.material.mainTexture = T_Left;
                ResetTimer();
 
                return true;
            }
        }
        else
        {
            ResetMovement();
        }
        return false;
    }

    //Resetting of our head
    public void ResetMovement()
    {
        // Takes the current pose as the new reference and sets Counter back to 1, which re-enables
        // the timeout and OpenMenu.
        EdgePointX = GetXrotation();
        EdgePointY = GetYrotation();
        FinishedDown = false;
        FinishedRight = false;
        FinishedLeft = false;
        T_Renderer.material.mainTexture = T_Default;
        IsLocked = false;
        Counter = 1;
        ResetTimer();
    }

    //Reset Timer
    void ResetTimer()
    {
        StartTimer = Time.time;
    }

    //Getter for X-axis rotation
    float GetXrotation()
    {
        float rotationX = VRCamera.transform.rotation.eulerAngles.x;
        // Maps pitches above 270 to negatives, e.g. 350 becomes 80 - 90 = -10, so slight up and
        // down pitches compare on one scale.
        return rotationX > 270 ? (rotationX % 270) - 90 : rotationX;
    }

    //Getter for Y-axis rotation
    float GetYrotation()
    {
        return VRCamera.transform.rotation.eulerAngles.y;
    }

    public void OpenMenu()
    {
        //Get the position forward of the camera and place the menu there
        // Places the menu one unit in front of the camera along its view direction.
        Menu.transform.position = VRCamera.transform.position + (VRCamera.transform.rotation * Vector3.forward);
        // LookAt points the menu's forward axis at the camera; the 180 degree yaw then points it
        // away from the camera.
        Menu.transform.LookAt(VRCamera.transform.position);
        Menu.transform.Rotate(0f, 180.0f, 0f);
        Counter = 0;
        Menu.SetActive(true);
    }

    public void CloseMenu()
    {
        // Closing goes through ResetMovement, so a new gesture starts from the pose held when the
        // menu closes.
        ResetMovement();
        Menu.SetActive(false);
    }

}
