using UnityEngine;

/// <summary>
/// Holds the materials a menu button gives to this object.
/// </summary>
public class ColorChanger : MonoBehaviour
{
    // 0 green, 1 yellow, 2 blue, 3 purple, 4 default
    public Material[] Materials = new Material[5];

    // The renderer handed in is the gazed button's; this object, not the button, takes the colour.
    public void ChangeMaterial(Renderer ButtonRenderer, int Number)
    {
        GetComponent<Renderer>().material = Materials[Number];
    }
}
