/*
 * Handles the pause-menu buttons. Back to game closes the menu through the local player. Tutorial
 * leaves the room and loads scene 0. Go to menu leaves the room, re-enables the main menu canvas
 * and hides the spawn menus. Quit exits the application.
 */
using UnityEngine;
using Photon.Pun;
using UnityEngine.SceneManagement;

public class PauseMenu : MonoBehaviour
{
    public void UI_OnBackToGameClicked()
    {
        GameManager.gameManager.LocalPlayer.GetComponent<PlayerInteraction>().ClosePauseMenu();
    }

    public void UI_OnTutorialMenuClicked()
    {
        PhotonNetwork.LeaveRoom();
        SceneManager.LoadScene(0);
    }

    public void UI_OnGoToMenuClicked()
    {
        GameManager gameManager = GameManager.gameManager;
        PhotonNetwork.LeaveRoom();
        gameManager.CloseEscapeMenu();
        gameManager.Menu.GetComponent<Canvas>().enabled = true;
        foreach (GameObject menu in gameManager.SpawnMenuHandler.Menus)
        {
            // Null entries in Menus are skipped here, so empty or destroyed slots do not throw.
            if(menu != null)
            {
                menu.SetActive(false);
            }      
        }
        GetComponent<Canvas>().enabled = false;
    }

    public void UI_OnOptionsClicked()
    {

    }

    public void UI_OnQuitButtonClicked()
    {
        Application.Quit();
    }
}
