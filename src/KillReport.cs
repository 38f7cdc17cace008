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

        // For these kill types, the victim is shown as "AI" and the killeeName argument is
        // ignored.
        switch (killType)
        {
            case KillType.NORMAL:
            case KillType.STOMP:
            case KillType.SELF_DESTRUCT:
                this.killeeName.text = "AI";
                break;
            default:
                this.killeeName.text = killeeName;
                break;
        }
    }
}
