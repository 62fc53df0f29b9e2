using UnityEngine;

/// <summary>
/// "+$" popup shown where money was earned. It removes itself after LifeTime seconds.
/// </summary>
public class MoneyAnimation : MonoBehaviour
{
    public TMPro.TextMeshProUGUI Label;
    public float LifeTime = 1;

    public long Money
    {
        set
        {
            Label.text = "+$" + Utils.SimpleMath.ConvertLongToString(value);
        }
    }

    private void Start()
    {
        Destroy(gameObject, LifeTime);
    }
}
