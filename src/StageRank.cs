/*
 * Holds one leaderboard row with user index, nickname, score and picture URL. The constructor
 * swaps the literal text "null" in the nickname for a fixed placeholder.
 */
using UnityEngine;

public class StageRank
{
    
    long _score;
    string _userIndex = string.Empty;
    string _nickname = string.Empty;
    string _picUrl = string.Empty;


    
    public StageRank()
    {
    }

    public StageRank(string userIndex, string nickname, long score, string picUrl)
    {
        this._userIndex = userIndex;
        this._nickname = nickname;

        if( _nickname == "null")
        {
            _nickname = "알수 없음";
        }



        this._score = score;

        // An empty URL or the text "null" leaves the picture URL as the empty string, so callers
        // check for empty rather than null.
        if( picUrl.Length > 0 && picUrl != "null")
        {
            this._picUrl = picUrl;
        }
    }

    public string GetUserIndex()
    {
        return this._userIndex;
    }

    public string GetNickname()
    {
        return this._nickname;
    }

    public long GetScore()
    {
        return this._score;
    }

    public void SetScore(long score)
    {
        this._score = score;
    }

    public string GetPicURL()
    {
        return this._picUrl;
    }
}
