/*
 * Switches a room between its open-door and closed-door objects. Awake starts the room closed and
 * disables the component, and OpenDoor and CloseDoor swap which of the two objects is active; each
 * object is null-checked, so either may be left unassigned.
 */
using UnityEngine;
using TabTale;

public class Room : MonoBehaviour
{

    public GameObject openedDoor;
    public GameObject closedDoor;

    public Transform watcherPosition;
    public Transform principalPosition;

    public GameObject disgustingFood;


    void Awake()
    {
        if (openedDoor != null)
        {
            openedDoor.SetActive(false);
        }

        if (closedDoor != null)
        {
            closedDoor.SetActive(true);
        }

        // Disabling the component stops Unity callbacks such as Update, but OpenDoor and CloseDoor
        // can still be called.
        this.enabled = false;
    }

    public void OpenDoor()
    {
        if (closedDoor != null)
        {
            closedDoor.SetActive(false);
        }

        if (openedDoor != null)
        {
            openedDoor.SetActive(true);
        }
    }

    public void CloseDoor()
    {
        if (closedDoor != null)
        {
            closedDoor.SetActive(true);
        }

        if (openedDoor != null)
        {
            openedDoor.SetActive(false);
        }
    }
}
