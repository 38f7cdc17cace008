/*
 * Opens a fixed store page address through Application.OpenURL when its button is clicked.
 */
using UnityEngine;

public class StorePageButton : MonoBehaviour
{

    public void OnClick()
    {
        string loc;

        loc = "https://play.google.com/store/apps/details?id=com.garsarel.bbhaw";

        Application.OpenURL(loc);
    }

}
