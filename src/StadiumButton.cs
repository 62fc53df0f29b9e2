using UnityEngine;

public class StadiumButton : MonoBehaviour
{
    public GameObject NewMarker;
    public bool isFirst;

    /// <summary>
    /// Shows the "new" marker while a location has just opened.
    /// </summary>
    public bool NewLocation
    {
        set
        {
            NewMarker.SetActive(value);
        }
    }
}
