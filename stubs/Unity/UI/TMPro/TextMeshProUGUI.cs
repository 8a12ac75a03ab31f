// Stand-in for TMPro.TextMeshProUGUI (TextMesh Pro UI text).
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
