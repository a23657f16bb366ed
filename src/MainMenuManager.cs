using UnityEngine;

/// <summary>
/// The main menu.
/// </summary>
public class MainMenuManager : MonoBehaviour
{
    // Set by the login; the menu shows its instruction panel once after it.
    public static bool s_ShowInstructionPanel;
}
