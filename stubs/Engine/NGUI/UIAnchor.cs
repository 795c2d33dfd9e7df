// Stand-in for NGUI's UIAnchor: pins an object to a screen side (no layout in the stand-in).
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
}
