/*
 * Opens the device's mail client with a support message whose body gets the device model and
 * operating system appended.
 */
using UnityEngine;

public class Emailer : MonoBehaviour
{
    [SerializeField]
    private string subject;
    [SerializeField]
    private string body;

    public static Emailer emailer;

    public static Emailer Instance() { return emailer; }

    private void Awake()
    {
        // The first instance to wake stays in the static field, and later ones do not replace it.
        if (emailer == null)
        {
            emailer = this;
        }
    }
    
    public void SendEmail()
    {
        string email = "support@studio.example";
        string subject = MyEscapeURL(this.subject);
        string body = MyEscapeURL(this.body + "\n\nDevice Info:\n" + SystemInfo.deviceModel + "\n" + SystemInfo.operatingSystem);
        Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
    }

    string MyEscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }
}
