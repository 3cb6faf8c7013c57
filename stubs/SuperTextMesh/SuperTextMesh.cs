// Stand-in for the Super Text Mesh text component, not the component itself. It holds and reports
// its text and draws nothing.
using UnityEngine;

public class SuperTextMesh : MonoBehaviour
{
    public string text = string.Empty;
}
