/*
 * Switches between two optional objects. MakeChristmas shows xmasObj and hides regularObj, and
 * MakeRegular does the reverse. If either reference is unset, only the other object is changed.
 */
using UnityEngine;

public class ChristmasObject : MonoBehaviour
{
    [SerializeField]
    private GameObject regularObj;
    [SerializeField]
    private GameObject xmasObj;
	
	void Start ()
    {
		
	}
	
    public void MakeChristmas()
    {
        if (xmasObj != null)
        {
            xmasObj.SetActive(true);
        }
        if (regularObj != null)
        {
            regularObj.SetActive(false);
        }
    }

    public void MakeRegular()
    {
        if (xmasObj != null)
        {
            xmasObj.SetActive(false);
        }
        if (regularObj != null)
        {
            regularObj.SetActive(true);
        }
    }
}
