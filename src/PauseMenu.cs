/*
 * Hosts the pause overlay's menus and a copy of the marble model. An empty name opens firstMenu
 * and spawns the copy through a zero-delay Invoke; any other name opens the matching otherMenus
 * entry. Update eases the copy toward a point in front of this transform. The copy spins steadily,
 * or in top mode turns in 60-degree steps counted by MoveTop. CloseMenu destroys the copy.
 */
using UnityEngine;

public class PauseMenu : MonoBehaviour
{
    [System.Serializable]
    public class OtherMenu
    {
        public string menuName;
        public Menu menu;
    }

    public GameObject marbleModel;

    private GameObject fakeMarble;

    public Menu firstMenu;

    public OtherMenu[] otherMenus;

    public bool isTopMode = false;
    private int topIndex = 0;

    private void SetLayerRecursively(GameObject obj, int newLayer)
    {
        if (obj == null)
        {
            return;
        }
        obj.layer = newLayer;
        foreach (Transform child in obj.transform)
        {
            if (child != null)
            {
                SetLayerRecursively(child.gameObject, newLayer);
            }
        }
    }

    public void OpenMenu(string menuName)
    {
        // Cleared so the entered menu sees no previous menu and counts as first, which makes
        // backing out of it unpause the game.
        OverlayCamera.currentMenu = null;
        if (menuName == "")
        {
            Invoke("OpenMenuAfter", 0f);
            firstMenu.EnterMenu();
            return;
        }
        foreach (OtherMenu otherMenu in otherMenus)
        {
            // A name with no match opens nothing.
            if (otherMenu.menuName == menuName)
            {
                otherMenu.menu.EnterMenu();
                return;
            }
        }
    }

    private void OpenMenuAfter()
    {
        // The copy keeps its world pose under this transform, and it and all its children go on
        // the UI layer.
        fakeMarble = Instantiate(marbleModel, transform, true);
        SetLayerRecursively(fakeMarble, LayerMask.NameToLayer("UI"));
    }

    public void CloseMenu()
    {
        if (fakeMarble != null)
        {
            Destroy(fakeMarble);
        }
        InputSystem.DisableControlsTimed(0.3f);
    }

    private void Update()
    {
        if (fakeMarble != null)
        {
            Vector3 targetPosition = transform.TransformPoint(new Vector3(0.3f, 0f, 0.6f));
            Quaternion targetRotation;
            if (isTopMode)
            {
                targetRotation = transform.rotation * Quaternion.Euler(-90f, 30f, 0f) * Quaternion.Euler(0f, topIndex * 60f, 0f);
            }
            else
            {
                targetRotation = transform.rotation * Quaternion.Euler(-30f, 0f, 0f) * Quaternion.Euler(0f, Time.unscaledTime * 90f, 0f);
            }
            // A factor of 5 times unscaled delta covers about a twelfth of the remaining distance
            // per frame at 60 fps, so the copy keeps moving while paused.
            fakeMarble.transform.position = Vector3.Lerp(fakeMarble.transform.position, targetPosition, 5 * Time.unscaledDeltaTime);
            fakeMarble.transform.rotation = Quaternion.Slerp(fakeMarble.transform.rotation, targetRotation, 5 * Time.unscaledDeltaTime);
        }
    }

    public void MoveTop(int offset)
    {
        topIndex += offset;
    }

    public void SetFakeMarbleOn(bool on)
    {
        fakeMarble.SetActive(on);
    }
}
