/*
 * Holds one costume's ownership state and its HP and skill levels. The state is set from an int at
 * construction and changed through SetOwnType, and the levels are properties with no range checks.
 */
using UnityEngine;

public class Costume {
    public enum OwnType
    {
        Lock,
        Unlock,
        Own,
        /// <summary>
        /// Buy has the same value as Lock (0), so the two compare equal and cannot be told apart
        /// once stored.
        /// </summary>
        Buy = Lock,
    }

    OwnType _ownType;

    int _hpLevel;
    int _skill1Level;
    int _skill2Level;

    public Costume(int ownType)
    {
        _ownType = (OwnType)ownType;
    }

    public void SetOwnType(OwnType type)
    {
        _ownType = type;
    }

    public OwnType GetOwnType()
    {
        return _ownType;
    }

    public int HPLevel
    {
        get
        {
            return _hpLevel;
        }

        set
        {
            this._hpLevel = value;
        }
    }

    public int Skill1Level
    {
        get
        {
            return _skill1Level;
        }

        set
        {
            this._skill1Level = value;
        }
    }

    public int Skill2Level
    {
        get
        {
            return _skill2Level;
        }

        set
        {
            this._skill2Level = value;
        }
    }
}
