using UnityEngine;

public class myCube : MonoBehaviour {

    //observeren in Inspector 
    //wordt private is het niet public
    [SerializeField]
    private int[] ActiveButtons = new int[8];
    public GameObject MyCubeObj;

    // Use this for initialization
    void Start() {  
	}
	
	// Update is called once per frame
	void Update () {
        if (Input.GetKeyDown(KeyCode.Space))
        {
        }
	}
}
