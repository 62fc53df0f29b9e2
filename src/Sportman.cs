using UnityEngine;

/// <summary>
/// Athlete look: shows one of the prefab's skins, rolled at random for a new athlete.
/// </summary>
public class Sportman : MonoBehaviour
{
    public Sprite[] Skins;

    private int currentSkin;
    public int CurrentSkin
    {
        get
        {
            return currentSkin;
        }
        set
        {
            currentSkin = value;
            GetComponent<SpriteRenderer>().sprite = Skins[currentSkin];
        }
    }

    private void Awake()
    {
        CurrentSkin = Mathf.FloorToInt(Utils.SimpleMath.GetRandomNumber(0, Skins.Length));
    }
}
