// Stand-in for TextMeshPro's UI label (TMPro): holds its text, draws nothing.
namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text;
    }
}
