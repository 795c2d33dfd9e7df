/*
 * Reload reloads the currently loaded scene, resetting that scene's objects.
 */
using UnityEngine;

[AddComponentMenu("2D Toolkit/Demo/tk2dDemoReloadController")]
public class tk2dDemoReloadController : MonoBehaviour
{
  void Reload()
  {
    Application.LoadLevel(Application.loadedLevel);
  }
}
