/*
 * A component whose Start and Update do nothing.
 */
using UnityEngine;

public class moving : MonoBehaviour {
	void Start () {
    }
	void Update () {
    }

}
