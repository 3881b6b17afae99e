/*
 * Fits the attached camera's viewport to a 720x1280 portrait or 1280x720 landscape target, chosen
 * by whether the screen is wider than tall, and adds centred bars on the spare side. Start fits
 * once, Update refits whenever the screen size changes, and each fit also moves the camera
 * according to orientation.
 */
using UnityEngine;

public class CameraBehaviour : MonoBehaviour
{

    float currentWidth;
    float currentHeight;
    Camera backgroundCam;

    private void Start()
    {
        this.ChangeScreenOrientation();
    }

    private void Update()
    {
        if (Screen.width != currentWidth || Screen.height != currentHeight)
        {
            ChangeScreenOrientation();
        }
    }

    private void ChangeScreenOrientation()
    {
        Camera cam = this.GetComponent<Camera>();

        float targetaspect = 720.0f / 1280.0f;

        if (Screen.width > Screen.height)
        {
            targetaspect = 1280.0f / 720.0f;
        }

        // determine the game window's current aspect ratio
        float windowaspect = (float)Screen.width / (float)Screen.height;

        // current viewport height should be scaled by this amount
        float scaleheight = windowaspect / targetaspect;
        
        // if scaled height is less than current height, add letterbox
        if (scaleheight < 1.0f)
        {
            // Example: a 1080x2400 portrait screen gives 0.45 / 0.5625 = 0.8, so the viewport
            // keeps full width and 0.8 of the height, starting at y 0.1.
            Rect rect = cam.rect;

            rect.width = 1.0f;
            rect.height = scaleheight;
            rect.x = 0;
            rect.y = (1.0f - scaleheight) / 2.0f;

            cam.rect = rect;
        }
        else // add pillarbox
        {
            // Example: a 2400x1080 landscape screen gives scaleheight 1.25 and scalewidth 0.8, so
            // the viewport starts at x 0.1. An exact match gives a full-screen rect.
            float scalewidth = 1.0f / scaleheight;

            Rect rect = cam.rect;

            rect.width = scalewidth;
            rect.height = 1.0f;
            rect.x = (1.0f - scalewidth) / 2.0f;
            rect.y = 0;

            cam.rect = rect;
        }

        // Caching the size here stops Update from refitting every frame.
        currentWidth = Screen.width;
        currentHeight = Screen.height;

        if (Screen.width > Screen.height)
        {
            cam.transform.localPosition = new Vector3(7, 5, -10);
        }
        else
        {
            cam.transform.localPosition = new Vector3(2.95f, 5.3f, -10);
        }
    }
}
