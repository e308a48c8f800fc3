// Stand-in for Unity's UI components (UnityEngine.UI): nothing is drawn; each keeps its text.
namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text;
    }

    public class InputField : MonoBehaviour
    {
        public string text;
    }
}
