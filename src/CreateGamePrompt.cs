/*
 * Builds the game name shown in a launch prompt and tracks whether the game is public. Enabling
 * the prompt resets it to a random name, the public setting and the first kills option.
 * SetGameName either picks another random name or turns the typed text into a filtered, suffixed,
 * URL-escaped name. Both paths end in SetText, so the prompt label shows the current gameName.
 */
using Crosstales.BadWord;
using System;
using UnityEngine;
using UnityEngine.UI;

public class CreateGamePrompt : MonoBehaviour
{
    [SerializeField] private Text promptText;
    [SerializeField] private Toggle publicPrivateToggle;
    [SerializeField] private GameObject privateGameMessage;
    [SerializeField] private Dropdown capacityDropDown;
    [SerializeField] private Dropdown killsDropDown;

    private string gameName;
    private bool isPublic;

    private int[] levelCapacities;
    private static char[] nameChars = new char[] { 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'J', 'K', 'L', 'M', 'N', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z', '2', '3', '4', '5', '6', '7', '8', '9' };

    public void SetGameName(string name)
    {
        // Only an exact empty string takes the random path; whitespace-only text goes through the
        // filter.
        if (name == string.Empty)
        {
            SetRandomName();
        }
        else
        {
            // The three ReplaceAll passes use the same language sets, and each pass runs on the
            // previous pass's output.
            string confirmname = Crosstales.BadWord.MultiManager.ReplaceAll(name, ManagerMask.BadWord, new string[] { "english", "_global", "iana" });
            confirmname = Crosstales.BadWord.MultiManager.ReplaceAll(confirmname, ManagerMask.BadWord, new string[] { "english", "_global", "iana" });
            confirmname = Crosstales.BadWord.MultiManager.ReplaceAll(confirmname, ManagerMask.BadWord, new string[] { "english", "_global", "iana" });

            //Rename game name if it went through the filter.
            gameName = confirmname.Replace(" ", "_") + UnityEngine.Random.Range(100, 1000).ToString();
            // Escaping runs after the suffix is added, when spaces are already underscores; e.g.
            // "My Game" becomes "My_Game" plus a number from 100 to 999, such as "My_Game472".
            gameName = WWW.EscapeURL(gameName);
        }
        SetText();
    }

    public void SetPublicPrivate(bool isPublic)
    {
        this.isPublic = isPublic;
        // The private notice is visible exactly when the game is not public.
        privateGameMessage.SetActive(!isPublic);
    }

    private void OnEnable()
    {
        SetRandomName();
        publicPrivateToggle.isOn = true;
        SetPublicPrivate(true);

        killsDropDown.value = 0;
    }

    private void SetRandomName()
    {
        gameName = RandomName();
        SetText();
    }

    /// <summary>
    /// Returns three symbols, a dash and three more, such as "K7Q-2MZ". Random.Range with int
    /// bounds excludes the upper bound, so every index falls in 0..31, giving 32^6 possible names.
    /// </summary>
    public static string RandomName()
    {
        string name = string.Empty;
        for (int i = 0; i < 3; i++)
        {
            name += nameChars[UnityEngine.Random.Range(0, nameChars.Length)];
        }

        name += "-";

        for (int i = 0; i < 3; i++)
        {
            name += nameChars[UnityEngine.Random.Range(0, nameChars.Length)];
        }
        return name;
    }

    private void SetText()
    {
        promptText.text = "Launch game \"<color=#35FAD8FF>" + gameName + "</color>\"?";
    }

    public void Launch()
    {
    }
}
