using System;
using UnityEngine;

/// <summary>
/// Experience bar. A mouse release inside its renderer bounds while it is ready invokes
/// CallbackLvlUpClick.
/// </summary>
public class ProgressBar : MonoBehaviour
{
    public TMPro.TextMeshProUGUI LevelLabel;
    public Transform Fill;
    public GameObject Ready;
    public Action CallbackLvlUpClick;
    public bool isFirst;

    private float progress;

    /// <summary>
    /// Level plus the filled fraction, clamped to 1: the level is shown, the fraction fills the bar.
    /// </summary>
    public float Progress
    {
        set
        {
            progress = value;
            Show();
        }
    }

    public bool IsLevelUp
    {
        get
        {
            return Ready.activeSelf;
        }
        set
        {
            Ready.SetActive(value);
            Show();
        }
    }

    /// <summary>
    /// While ready the fraction is clamped to 1, so a whole Progress is the level below it, full.
    /// </summary>
    private void Show()
    {
        var level = IsLevelUp ? Mathf.CeilToInt(progress) - 1 : Mathf.FloorToInt(progress);
        LevelLabel.text = level.ToString();
        Fill.localScale = new Vector3(progress - level, 1, 1);
    }

    private void Update()
    {
        var mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        if (Input.GetMouseButtonUp(0) && IsLevelUp && GetComponent<Renderer>().bounds.Contains(mousePosition))
        {
            CallbackLvlUpClick?.Invoke();
        }
    }
}
