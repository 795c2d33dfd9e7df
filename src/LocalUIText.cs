using UnityEngine;

/// <summary>
/// Marks a label whose text is localised by its owner.
/// </summary>
public class LocalUIText : MonoBehaviour
{
}
