/*
 * Holds a card's grid column x and row y. SetIndex(int) maps a flat index row by row on a six-wide
 * grid with y flipped, so 7 gives x 1, y 4.
 */
using Common;
using UnityEngine;

[System.Serializable]
public class CardPosition
{
    public int x;
    public int y;

    public CardPosition() { }

    public CardPosition(int indexX,int indexY)
    {
        x = indexX;
        y = indexY;
    }

    public void SetIndex(int indexX,int indexY)
    {
        x = indexX;
        y = indexY;
    }

    public void SetIndex(int index)
    {
        x = index % 6;
        y = 5 - index / 6;
    }
}
