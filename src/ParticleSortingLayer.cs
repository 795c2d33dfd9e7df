/*
 * Every frame, writes the configured sorting layer and order to this object's particle renderer
 * and to the particle renderer of each direct child.
 */
using UnityEngine;

public class ParticleSortingLayer : MonoBehaviour {

	public string _sortingLayer = "foreground";

	public int _sortingOrder = 2;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		this.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = _sortingLayer;
		this.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = _sortingOrder;

		// Only direct children are covered; deeper descendants keep their own sorting.
		for(int i = 0; i < transform.childCount; i++)
		{
			this.transform.GetChild(i).GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = _sortingLayer;
			this.transform.GetChild(i).GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = _sortingOrder;
		}
	}
}
