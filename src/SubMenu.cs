using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

// Attach to a button object to handle ContainerView and setting button child ModeManager pair.
public class SubMenu : MonoBehaviour, IPointerClickHandler
{
    public GameObject gSubMenu;
    public GameObject gContainer;
    public Button bContainerControlButton;
    public ModeManager myModeManager; // Will pass these to the containing mode manager for colour transition.
    private bool bAddedToManager = false;

    public bool bCloseContainer = true;

    public void OnPointerClick(PointerEventData eventData)
    {
        OpenSubMenu();
        // Registers with the mode manager only on the first click. bAddedToManager prevents
        // duplicate entries.
        if (myModeManager != null && bContainerControlButton != null && !bAddedToManager)
        {
            myModeManager.AddSubMenu(bContainerControlButton, gSubMenu);
            bAddedToManager = true;
        }
    }

    private void OpenSubMenu()
    {
        // Does nothing when the submenu is already open, so the container is hidden only on
        // opening.
        if (gSubMenu != null && !gSubMenu.activeSelf)
        {
            gSubMenu.SetActive(true);
            if (bCloseContainer && gContainer != null)
            {
                gContainer.SetActive(false);
            }
        }
    }

    void OnDisable()
    {
    }
}
