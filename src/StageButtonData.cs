/*
 * Pairs a stage button's game object with its map index.
 */
using UnityEngine;

public class StageButtonData
{
    public GameObject buttonObject;
    public int Mapindex;

    public StageButtonData(GameObject obj, int map)
    {
        buttonObject = obj;
        Mapindex = map;
    }
}
