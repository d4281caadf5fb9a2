/*
 * On release of the left mouse button, grabs a screen region after rendering finishes, saves it as
 * PNG and shows a small thumbnail top-left. OnGUI draws a 2-pixel frame marking the region by
 * stretching a 2x2 texture.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class Screenshot : MonoBehaviour {
    Texture2D screenCap;
    Texture2D border;
    bool shot = false;

    void Start()
    {
        screenCap = new Texture2D(300, 200, TextureFormat.RGB24, false);
        border = new Texture2D(2, 2, TextureFormat.ARGB32, false);
        border.Apply();
    }

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Mouse0))
        {
            // The coroutine is started by its string name, so renaming Capture breaks this call.
            StartCoroutine("Capture");
        }
    }

    void OnGUI()
    {
        GUI.DrawTexture(new Rect(200, 100, 300, 2), border, ScaleMode.StretchToFill);
        GUI.DrawTexture(new Rect(200, 300, 300, 2), border, ScaleMode.StretchToFill);
        GUI.DrawTexture(new Rect(200, 100, 2, 200), border, ScaleMode.StretchToFill);
        GUI.DrawTexture(new Rect(500, 100, 2, 200), border, ScaleMode.StretchToFill);

        if (shot)
        {
            GUI.DrawTexture(new Rect(10, 10, 60, 40), screenCap, ScaleMode.StretchToFill);
        }
    }

    IEnumerator Capture()
    {
        //다 렌더링 할때까지 기다림
        yield return new WaitForEndOfFrame();
        // ReadPixels counts rows from the bottom of the screen, OnGUI from the top.
        screenCap.ReadPixels(new Rect(198, Screen.height - 302, 298, 198), 0, 0);
        screenCap.Apply();

        byte[] data = screenCap.EncodeToPNG();

        // Each capture overwrites the same file under Application.dataPath.
        System.IO.File.WriteAllBytes(Application.dataPath + "/SavedScreen.png", data);

        shot = true;
    }
}
