// Stand-in for 2D Toolkit's tk2dUILayout: the layout box of a UI item (no layout in the stand-in).
using UnityEngine;

public class tk2dUILayout : MonoBehaviour
{
}
