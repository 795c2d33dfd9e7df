// Stand-in for the page-curl Book plug-in: pages are not turned in the stand-in, so it stays open at the first.
using UnityEngine;

public class Book : MonoBehaviour
{
	public int GetPage()
	{
		return 0;
	}
}
