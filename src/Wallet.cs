/*
 * Tracks coins, gems, hearts and a heart timer. InitData loads all four, the Add methods raise a
 * single balance, and UseHeart and UpdateHeartTimer run the heart refill countdown. None of the
 * methods bound the values.
 */
using UnityEngine;

public class Wallet {


    int _coin;
    int _gem;
    int _heart;
    float _heartTimer;


    public Wallet(){}

    public void InitData(int coin, int gem, int heart, float heartTimer)
    {
        _coin = coin;
        _gem = gem;
        _heart = heart;
        _heartTimer = heartTimer;
    }

    public void AddGoods(Common.WalletItemType type, int amount)
    {
        // Types other than Coin, Gem and Heart fall through with no change.
        switch (type)
        {
            case Common.WalletItemType.Coin:
                    _coin += amount;
                break;

            case Common.WalletItemType.Gem:
                    _gem += amount;
                break;

            case Common.WalletItemType.Heart:
                    _heart += amount;
                break;
        }
    }

    public int AddCoin()
    {
        // The parameterless Add methods return the new balance, so 10 coins become 11 and 11 is
        // returned.
        return _coin += 1;
    }

    public void AddCoin(int add)
    {
        _coin += add;
    }

    public int GetCoin()
    {
        return _coin;
    }

    public int AddGem()
    {
        return _gem += 1;
    }

    public void AddGem(int add)
    {
        _gem += add;
    }

    public int GetGem()
    {
        return _gem;
    }

    public int AddHeart()
    {
        return _heart += 1;
    }

    public void AddHeart(int add)
    {
        _heart += add;
    }

    public int GetHeart()
    {
        return _heart;
    }

    public int UseHeart()
    {
        // The timer restarts at 1800 only when the count is exactly 5 before the use. So 5 becomes
        // 4 with a fresh timer, 6 becomes 5 with the timer untouched, and 0 becomes -1.
        if( _heart == 5 )
        {
            //타이머초기화
            _heartTimer = 30 * 60;
        }

        return _heart -= 1;
    }

    public void SetHeartTimer(float timer)
    {
        _heartTimer = timer;
    }

    public float UpdateHeartTimer(float tick)
    {
        // Subtracts the tick and returns the new value, which can go below zero.
        return _heartTimer -= tick;
    }

    public float GetHeartTimer()
    {
        return _heartTimer;
    }
    
}
