/*
 * Shows the player's money as short text, such as $1.5K, on its label.
 */
using UnityEngine;

public class MoneyHolder : MonoBehaviour
{
    public TMPro.TextMeshProUGUI Label;

    public long Money
    {
        set
        {
            Label.text = "$" + Utils.SimpleMath.ConvertLongToString(value);
        }
    }
}
