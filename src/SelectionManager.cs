using UnityEngine;
using System;

public class SelectionManager : MonoBehaviour
{
    //Selectable tag
    [SerializeField]
    private string SelectableTag = "Selectable";

    //For our head
    [SerializeField]
    private Camera VRCamera;

    //This is our SelectionMaterial
    [SerializeField]
    private Material SelectedMaterial;

    //This is our NormalMaterial
    [SerializeField]
    private Material DeselectedMaterial;

    //Keep track of selected objects
    public bool[] WhichNumber; 
    public bool Highlightning = false;
    public GameObject SelectedObject;

    //Keep track of the currentSelection
    private Transform SelectionTransform;
    //The material it had before the highlight
    private Material SavedMaterial;
    public RaycastHit hit;
    
    //Keep track of where we hit
    public TextMesh ObjectNameText;
    public Vector3 PlaceOfHit;

    //Load in the CameraObject
    private GameObject CameraObject;
    private PatternRecognition PatternScript;

    //Load in ColorChanger
    private GameObject ColorChangerObj;
    private ColorChanger ColorChangerScript;

    //Load in all our sounds
    public AudioClip MusicClip1;
    public AudioClip MusicClip2;
    public AudioClip MusicClip3;
    public AudioClip MusicClip4;
    public AudioSource MusicSource;

    //Load in the colors
    public Material GreenMaterial;
    public Material YellowMaterial;
    public Material BlueMaterial;
    public Material PurpleMaterial;

    //This is the selected object
    private ColorChanger SelectedColorChanger;

    private GameObject SelectedObj;
    private Fast_Movement_Pattern FMPscript;

    //Check if we entered from a menu
    private bool EnteredMenu = false;

    void Start()
    {
        //Load the CameraObject
        CameraObject = GameObject.Find("VRDisplayTracked");
        PatternScript = CameraObject.GetComponent<PatternRecognition>();
        FMPscript = CameraObject.GetComponent<Fast_Movement_Pattern>();

        //Load in ColorChanger
        ColorChangerObj = GameObject.Find("Cube1");
        ColorChangerScript = ColorChangerObj.transform.GetComponent<ColorChanger>();

        // Eight flags, one for each menu button, Button0 to Button7.
        WhichNumber = new bool[8];
        WhichNumber[0] = true;
        WhichNumber[1] = false;
        WhichNumber[2] = true;
        WhichNumber[3] = false;
        WhichNumber[4] = true;
        WhichNumber[5] = false;
        WhichNumber[6] = true;
        WhichNumber[7] = false;
    }

    /// <summary>
    /// Each frame, casts a ray from the centre of the view and runs the action of the menu button
    /// or object it hits.
    /// </summary>
    void Update()
    {
        //Turns off every outline when in menu
        if (Highlightning)
        {
            // Clears last frame's highlight before this frame's hit, so only the object under gaze
            // stays highlighted.
            DehighlightObjects();
        }

        var ray = VRCamera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0f));
        if(Physics.Raycast(ray, out hit)) 
        {
            // While the gesture is locked, SelectedColorChanger keeps the object gazed at before, so
            // a menu button recolours that object and not the button.
            if (PatternScript.IsLocked == false)
            {
                SelectedColorChanger = hit.collider.GetComponent<ColorChanger>();
            }


            //The hit position and the selectedObject
            PlaceOfHit = hit.point;
            SelectedObject = hit.collider.gameObject;
            
            if (hit.collider.name == "Button4")
            {
                // Each button runs its action and then closes the menu; the actions run every
                // frame while the gaze rests on the button.
                PatternScript.CloseMenu();
            }
            else if (hit.collider.name == "Button0")
            {
                if (SelectedColorChanger != null)
                {
                    // The number picks the material in ColorChanger; 4 is the default, 0 to 3 are
                    // green, yellow, blue and purple.
                    SelectedColorChanger.ChangeMaterial(hit.collider.GetComponent<Renderer>(), 4); //Default;
                }
                PatternScript.CloseMenu();
            }
            else if (hit.collider.name == "Button6")
            {
                // Turns the tracked display root 90 degrees about Y; Button6 turns left, Button2
                // turns right.
                GameObject.Find("VRDisplayTracked").transform.Rotate(0, -90, 0);
                PatternScript.CloseMenu();
            }
            else if (hit.collider.name == "Button2")
            {
                GameObject.Find("VRDisplayTracked").transform.Rotate(0, 90, 0);
                PatternScript.CloseMenu();
            }
            else if (hit.collider.name == "Button1")
            {
                if (SelectedColorChanger != null)
                {
                    SelectedColorChanger.ChangeMaterial(hit.collider.GetComponent<Renderer>(), 0); //Green
                }
                MusicSource.clip = MusicClip1;
                MusicSource.Play();
                PatternScript.CloseMenu();
            }
            else if (hit.collider.name == "Button3")
            {
                if (SelectedColorChanger != null)
                {
                    SelectedColorChanger.ChangeMaterial(hit.collider.GetComponent<Renderer>(), 1); //Yellow
                }
                MusicSource.clip = MusicClip2;
                MusicSource.Play();
                PatternScript.CloseMenu();
            }
            else if (hit.collider.name == "Button5")
            {
                if (SelectedColorChanger != null)
                {
                    SelectedColorChanger.ChangeMaterial(hit.collider.GetComponent<Renderer>(), 2); //Blue
                }
                MusicSource.clip = MusicClip3;
                MusicSource.Play();
                PatternScript.CloseMenu();
            }
            else if (hit.collider.name == "Button7")
            {
                if (SelectedColorChanger != null)
                {
                    SelectedColorChanger.ChangeMaterial(hit.collider.GetComponent<Renderer>(), 3); //Purple
                }
                MusicSource.clip = MusicClip4;
                MusicSource.Play();
                PatternScript.CloseMenu();
            }

            //Selectable or not
            Transform selection = hit.transform;
            // While locked, menu objects do not replace the selection or the name text.
            if (selection.CompareTag(SelectableTag) && PatternScript.IsLocked == false) //Dit was nodig, anders kreeg het Object de taak voor de menu's
            {
                SelectedObject = hit.transform.gameObject;
                ObjectNameText.text = hit.transform.gameObject.name;
                if (Highlightning)
                {
                    HighlightObjects(hit, selection);
                }
            }
            else
            {
                if (PatternScript.IsLocked == false)
                    ObjectNameText.text = "";
            }
        }
    }

    //Turn the material of the hit red
    void HighlightObjects(RaycastHit hit, Transform selection)
    {
        //Load in the renderer of the hit
        var selectionRenderer = selection.GetComponent<Renderer>();
        if(selectionRenderer != null)
        {
            //Save its material, then change to red
            SavedMaterial = selectionRenderer.material;
            selectionRenderer.material = SelectedMaterial;
        }
        //Save the renderer
        SelectionTransform = selection;
    }

    //Turn the material inactive
    void DehighlightObjects()
    {
        // The highlight is kept while the gesture is locked, so the gazed object stays marked
        // until the gesture resets.
        if (SelectionTransform != null && PatternScript.IsLocked == false)
        {
            //Load in the renderer of the hit
            var selectionRenderer = SelectionTransform.GetComponent<Renderer>();
            //Give back the material it had, unless a button recoloured it since
            if (selectionRenderer.material == SelectedMaterial)
                selectionRenderer.material = SavedMaterial;
            //Erase the saved renderer
            SelectionTransform = null;
        }

    }
}
