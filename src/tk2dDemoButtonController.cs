/*
 * Spins its object about the local up axis at a rate the Spin methods set.
 */
using UnityEngine;

[AddComponentMenu("2D Toolkit/Demo/tk2dDemoButtonController")]
public class tk2dDemoButtonController : MonoBehaviour
{
	// Update is called once per frame
	void Update () 
  {
    // A rate of 4 turns 4 degrees per second at any frame rate.
    transform.Rotate(Vector3.up, spinSpeed * Time.deltaTime);
	}
  
  void SpinLeft()
  {
    spinSpeed = 4.0f;
  }
  
  void SpinRight()
  {
    spinSpeed = -4.0f;
  }
  
  void StopSpinning()
  {
    spinSpeed = 0;
  }
  float spinSpeed = 0;
}
