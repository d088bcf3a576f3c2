/*
 * Closes the game through a static method, so a call needs no instance.
 */
using UnityEngine;

public class QuitTheGame : MonoBehaviour
{
    public static void QuitGameStatic()
    {
        Application.Quit();
    }
}
