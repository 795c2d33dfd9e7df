// Stand-in for NGUI's UIDragScrollView: lets a drag on a row scroll its list (no scrolling in the stand-in).
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
}
