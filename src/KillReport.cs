/*
 * Fills one kill-feed entry. The killer's name always shows as given, while the victim's name is
 * replaced by "AI" for the AI shot, ricochet and telefrag kill types and passed through otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class KillReport : MonoBehaviour 
{
    [SerializeField]
    private Text killerName;

    [SerializeField]
    private Text killeeName;

    [SerializeField]
    private Image killIcon;

    public void SetContents(string killerName, string killeeName, KillType killType)
    {
        this.killerName.text = killerName;

        switch (killType)
        {
            case KillType.AI_Shot:
            case KillType.AI_Ricochet:
            case KillType.AI_Telefrag:
                this.killeeName.text = "AI";
                break;
            default:
                this.killeeName.text = killeeName;
                break;
        }
    }
}
