// Stand-in for the page-curl Book plug-in: the scene's Prev/Next buttons turn it two pages (one spread) at a time; a turn takes a moment, and a press during a turn is ignored.
using System.Collections;
using UnityEngine;

public class Book : MonoBehaviour
{
	int _page;
	bool _turning;

	public int GetPage()
	{
		return _page;
	}

	public void Turn(int pages)
	{
		if (!_turning) StartCoroutine(Turning(pages));
	}

	IEnumerator Turning(int pages)
	{
		_turning = true;
		yield return new WaitForSeconds(0.5f);
		_page += pages;
		_turning = false;
	}
}
