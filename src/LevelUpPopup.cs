using System;
using UnityEngine;

/// <summary>
/// Popup with a collect and an x2 button, used for the level-up and the offline reward. A mouse
/// release over either button closes the popup, then invokes that button's callback.
/// </summary>
public class LevelUpPopup : MonoBehaviour
{
    public GameObject Panel;
    public TMPro.TextMeshProUGUI AmountLabel;
    public Renderer Collect;
    public Renderer CollectX2;
    public Action CallbackCollect;
    public Action CallbackCollectX2;

    public bool IsOpen
    {
        get
        {
            return Panel.activeSelf;
        }
        set
        {
            Panel.SetActive(value);
        }
    }

    public long Amount
    {
        set
        {
            AmountLabel.text = "$" + Utils.SimpleMath.ConvertLongToString(value);
        }
    }

    private void Update()
    {
        if (!IsOpen || !Input.GetMouseButtonUp(0))
            return;

        var mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        if (Collect.bounds.Contains(mousePosition))
        {
            IsOpen = false;
            CallbackCollect?.Invoke();
        }
        else if (CollectX2.bounds.Contains(mousePosition))
        {
            IsOpen = false;
            CallbackCollectX2?.Invoke();
        }
    }
}
