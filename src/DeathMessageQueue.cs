/*
 * Shows kill messages one at a time. Enqueue and EnqueueBoundsDeath add KillInfo entries and
 * reject null or empty names. Each frame, Update takes the next entry only while the animator's
 * base layer is in the DeathMessage_Idle state. It then fills the text fields, tints them when the
 * local Photon player name is involved and fires the On trigger; entries that arrive meanwhile
 * wait in the queue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DeathMessageQueue : MonoBehaviour
{
    /// <summary>
    /// boundsDeath marks a player who died outside the play area; such entries carry an empty
    /// killerName.
    /// </summary>
    public struct KillInfo
    {
        public string killerName;
        public string killeeName;
        public bool boundsDeath;

        public KillInfo(string killerName, string killeeName, bool boundsDeath = false)
        {
            this.killerName = killerName;
            this.killeeName = killeeName;
            this.boundsDeath = boundsDeath;
        }
    }

    [SerializeField]
    private Animator animator;
    [SerializeField]
    private Text killerText;
    [SerializeField]
    private Text killeeText;
    [SerializeField]
    private Text killedText;

    private Queue<KillInfo> queue = new Queue<KillInfo>();
    
    // Update is called once per frame
    void Update()
    {
        if(queue.Count > 0)
        {
            // Until the animator is back in DeathMessage_Idle, the entry stays queued.
            if(animator.GetCurrentAnimatorStateInfo(0).IsName("DeathMessage_Idle"))
            {
                KillInfo info = queue.Dequeue();
                if (info.boundsDeath)
                {
                    // killedText is optional and is only written when assigned.
                    if (killedText != null)
                    {
                        killedText.text = Localizer.String("gr_168");
                    }

                    // For a bounds death the killee name goes in the killer slot and a fixed
                    // phrase fills the killee slot.
                    killerText.text = string.Format(" {0}", info.killeeName);
                    killeeText.text = string.Format("{0} ", "outside the play area");
                }
                else
                {
                    if (killedText != null)
                    {
                        killedText.text = Localizer.String("gr_168", true);
                    }

                    killerText.text = string.Format(" {0}", info.killerName);
                    killeeText.text = string.Format("{0} ", info.killeeName);
                }
                
                // A match on either name picks the light cyan highlight; every other message gets
                // plain white, which also clears an earlier highlight.
                if (info.killerName.Equals(PhotonNetwork.playerName) == true || 
                    info.killeeName.Equals(PhotonNetwork.playerName) == true)
                {
                    killerText.color = new Color32(204, 255, 255, 255);
                    killeeText.color = new Color32(204, 255, 255, 255);
                }
                else
                {
                    killerText.color = Color.white;
                    killeeText.color = Color.white;
                }
                
                animator.SetTrigger("On");
            }
        }
    }

    public void Enqueue(string killerName, string killeeName)
    {
        if (string.IsNullOrEmpty(killerName) || string.IsNullOrEmpty(killeeName))
        {
            return;
        }

        queue.Enqueue(new KillInfo(killerName, killeeName));
    }

    public void EnqueueBoundsDeath(string playerName)
    {
        if (string.IsNullOrEmpty(playerName))
        {
            return;
        }

        // string.Empty keeps killerName non-null, so the Equals call in Update has a string to
        // work on.
        queue.Enqueue(new KillInfo(string.Empty, playerName, true));
    }
}
