// Stand-in for the page-curl Book plug-in: the page it is open at (pages are not turned in the stand-in).
using UnityEngine;

public class Book : MonoBehaviour
{
	public int currentPage;

	public int GetPage()
	{
		return currentPage;
	}
}
