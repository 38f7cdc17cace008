using UnityEngine;

public class AnimatedTexture : MonoBehaviour {
    [SerializeField]
    private Transform scaleObject;
    [SerializeField]
    private int uvAnimationTileX = 2; //this is the number of horizontal columns in the gird
    [SerializeField]
    private int uvAnimationTileY = 2; //this is the number of vertical rows in your grid
    [SerializeField]
    private float scrollSpeed = 1f;
    private float framesPerSecond = 30f;

    void Update() {
        int index = (int)(Time.time * framesPerSecond); //use the time and not deltatime!!! if your using deltatime the frame rate would be bound to the framerate
        // With a 2x2 grid at 1 s, the frame is 30 % 4 = 2, which gives uIndex 0 and vIndex 1.
        index %= uvAnimationTileX * uvAnimationTileY; //limit the index range to the range of the grid. right out side of the grid is nothing, so its more efficient to set the texture as edge clamped

        Vector2 size = new Vector2(1.0f / uvAnimationTileX, 1.0f / uvAnimationTileY);

        float tileScale = scaleObject.transform.localScale.x;
        //split into horizontal and vertical index
        var uIndex = index % uvAnimationTileX; //take u
        var vIndex = index / uvAnimationTileX; //and v
    
        //build offset
        var offset = new Vector2(uIndex * size.x + Time.time * scrollSpeed, 1.0f - size.y - vIndex * size.y); //offset needs to be assigned as the top left corner of your texture

        // Horizontal tiling follows the x scale of scaleObject, so the texture repeats as it
        // stretches. Vertical tiling stays one frame high.
        Vector2 texScale = new Vector2(size.x * tileScale, size.y);

        GetComponent<Renderer>().material.SetTextureOffset("_MainTex", offset);
        GetComponent<Renderer>().material.SetTextureScale("_MainTex", texScale);
    }
}
