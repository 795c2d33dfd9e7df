/*
 * Describes one costume's catalog data. The constructor stores the index, HP and both prices and
 * derives the reward kind from the index. AddInfo later adds the name and first skill, and SetRate
 * turns a grade string into a CostumeRate. GetGradeSpriteName maps that rate back to a sprite
 * name, and GetDisplayName looks the name up through TextManager, so both depend on SetRate and
 * AddInfo having run first. The other members are getters, plus a settable reward kind and display
 * flag.
 */
using UnityEngine;

public class CostumeInfo
{
    public enum CostumeReward
    {
        Normal,
        Season,
        Attend
    }

    public enum CostumePriceType
    {
        Coin = 3,
        Gem = 4,
    }

    int _index;
    int _unlockPrice;
    int _unlockPriceType = 4;       // season , normal
    int _price;
    int _hp;

    

    string _name;

    int _skill_1_type;
    int _skill_1_damage;
    int _skill_2_type;
    int _skill_2_damage;

    CostumeRate _rate;
    CostumeReward _rewardType;
    bool _isDisplay;

    public CostumeInfo( int index,int unlockPriceType, int unlockPrice, int price,int hp)
    {
        _index = index;
        _unlockPrice = unlockPrice;
        _unlockPriceType = unlockPriceType;

        _price = price;
        _hp = hp;

        // Only indexes 201 to 299 get a reward kind here, and all others keep the default Normal.
        // Within the range every third index is Attend: 203 gives (203-200)%3 = 0, so Attend,
        // while 201 and 202 give 1 and 2, so Season.
        if( _index > 200 && _index < 300 )
        {
            int j = (_index - 200) % 3;

            if( j == 0 )
            {
                CostumeRewardType = CostumeReward.Attend;
            }
            else
            {
                CostumeRewardType = CostumeReward.Season;
            }
        }
    }

    public void AddInfo(string name, int skill1type, int skill1damage)
    {
        _name = name;
        _skill_1_type = skill1type;
        _skill_1_damage = skill1damage;
    }

    public void SetRate(string rate)
    {
        // Matching is exact and case-sensitive, so "b+" or " A" match nothing, and an unmatched
        // string leaves the previous rate in place.
        switch (rate)
        {
            case "C":
                _rate = CostumeRate.c;
                break;
            case "B":
                _rate = CostumeRate.b;
                break;
            case "B+":
                _rate = CostumeRate.bb;
                break;
            case "A":
                _rate = CostumeRate.a;
                break;
            case "A+":
                _rate = CostumeRate.aa;
                break;
            case "S":
                _rate = CostumeRate.s;
                break;
            case "S+":
                _rate = CostumeRate.ss;
                break;
            case "SS":
                _rate = CostumeRate.ds;
                break;
            case "SS+":
                _rate = CostumeRate.dss;
                break;
            case "SSS":
                _rate = CostumeRate.ts;
                break;
            case "SSS+":
                _rate = CostumeRate.tss;
                break;
        }
    }

    public string GetGradeSpriteName()
    {
        // Each listed rate maps to a fixed sprite name, and a rate with no case here falls through
        // to an empty string, which callers should expect.
        switch( _rate)
        {
            case CostumeRate.c:
                return "img_Grade_C";
            
            case CostumeRate.cc:
                return "img_Grade_Cplus";
            
            case CostumeRate.b:
                return "img_Grade_B";
            
            case CostumeRate.bb:
                return "img_Grade_Bplus";
            
            case CostumeRate.a:
                return "img_Grade_A";
            
            case CostumeRate.aa:
                return "img_Grade_Aplus";
            
            case CostumeRate.s:
                return "img_Grade_S";
            
            case CostumeRate.ss:
                return "img_Grade_Splus";
            
            case CostumeRate.ds:
                return "img_Grade_SS";
            
            case CostumeRate.dss:
                return "img_Grade_SSplus";
            
            case CostumeRate.ts:
                return "img_Grade_SSS";
            
            case CostumeRate.tss:
                return "img_Grade_SSSplus";
        }

        return string.Empty;
    }

    public CostumeRate GetRate()
    {
        return _rate;
    }

    public int GetCostumeIndex()
    {
        return _index;
    }

    public int GetHP()
    {
        return _hp;
    }

    public int GetUnlockPrice()
    {
        return _unlockPrice;
    }

    public int GetUnlockPriceType()
    {
        return _unlockPriceType;
    }

    public int GetPrice()
    {
        return _price;
    }

    public string GetName()
    {
        return _name;
    }

    public string GetDisplayName()
    {
        // Looks up the stored name under the CHAR_NAME group, so AddInfo must have set the name
        // before this is called.
        return TextManager.Instance.GetText("CHAR_NAME", _name);
    }

    public int GetSkill1Type()
    {
        return _skill_1_type;
    }

    public int GetSkill1Damage()
    {
        return _skill_1_damage;
    }

    public CostumeReward CostumeRewardType
    {
        get
        {
            return _rewardType;
        }

        set
        {
            this._rewardType = value;
        }
    }

    public bool IsDisplay
    {
        get
        {
            return this._isDisplay;
        }

        set
        {
            this._isDisplay = value;
        }
    }
}
