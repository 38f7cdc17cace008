/*
 * Renders objectToRender with the main camera into the lower-left corner of the screen and saves
 * it as a PNG, named after the object, beside the data folder. Start launches a coroutine. It
 * makes Camera.main orthographic and frames the object's renderer bounds. It then waits for the
 * frame to finish and copies the pixels into a texture. Pixels that match the background colour
 * are made transparent before encoding. The camera keeps these changed settings afterward.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections;
using Random = UnityEngine.Random;

public class ObjectToBillboard : MonoBehaviour
{
    public GameObject objectToRender;

    public int imageWidth = 128;

    public int imageHeight = 128;

    private void Start()
    {
        if (objectToRender)
        {
            StartCoroutine(ConvertToImage());
        }
    }

    private IEnumerator ConvertToImage()
    {
        Camera cam = Camera.main;
        cam.orthographic = true;
        float rw = imageWidth;
        rw /= Screen.width;
        float rh = imageHeight;
        rh /= Screen.height;
        // The viewport is a fraction of the screen, so the rendered area is imageWidth by
        // imageHeight pixels. For example, 128 pixels on a 1280-wide screen gives a width of 0.1.
        cam.rect = new Rect(0f, 0f, rw, rh);
        Bounds bb = objectToRender.GetComponent<Renderer>().bounds;
        cam.transform.position = bb.center;
        cam.transform.position = new Vector3(cam.transform.position.x, cam.transform.position.y + 20f * Mathf.Sin(cam.transform.eulerAngles.x * Mathf.Deg2Rad), cam.transform.position.z - 10f * Mathf.Cos(cam.transform.eulerAngles.x * Mathf.Deg2Rad));
        cam.nearClipPlane = 0.1f;
        cam.farClipPlane = -cam.transform.position.z + 10f + bb.max.z;
        // Uses half the larger of the bounds' height or width, padded by one percent, so the
        // object fits in the square view with a small margin.
        cam.orthographicSize = 1.01f * Mathf.Max((bb.max.y - bb.min.y) / 2f, (bb.max.x - bb.min.x) / 2f);
        // ReadPixels has to wait until the end of the frame, after the camera has drawn into the
        // buffer being read.
        yield return new WaitForEndOfFrame();
        Texture2D tex = new Texture2D(imageWidth, imageHeight, TextureFormat.ARGB32, false);
        tex.ReadPixels(new Rect(0f, 0f, imageWidth, imageHeight), 0, 0);
        tex.Apply();
        Color bCol = cam.backgroundColor;
        Color alpha = bCol;
        alpha.a = 0f;
        for (int y = 0; y < imageHeight; y++)
        {
            for (int x = 0; x < imageWidth; x++)
            {
                // A pixel whose red, green and blue all match the background becomes transparent.
                Color pixel = tex.GetPixel(x, y);
                if (pixel.r == bCol.r && pixel.g == bCol.g && pixel.b == bCol.b)
                {
                    tex.SetPixel(x, y, alpha);
                }
            }
        }
        tex.Apply();
        byte[] bytes = tex.EncodeToPNG();
        // The texture is only needed to produce the PNG bytes, so it is destroyed once they are
        // encoded.
        UnityEngine.Object.Destroy(tex);
        string fileName = objectToRender.name + ".png";
        File.WriteAllBytes(Application.dataPath + "/../" + fileName, bytes);
    }
}
