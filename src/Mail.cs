/*
 * Holds one received mail with its sender, message, attached item type and count, and expiry date.
 * The constructor delegates to Update, so a new mail and one refreshed later through Update end up
 * set the same way.
 */
using UnityEngine;
using System;

public class Mail
{

    string _post_idx = string.Empty;
    string _send_user = string.Empty;
    string _message = string.Empty;
    UserItemType _itemType = UserItemType.None;

    int _itemCount;
    DateTime _expireDate = new DateTime();

    public Mail(string post_idx, string send_user, string message, int itemType, int itemCount, DateTime expireDate)
    {
        Update(post_idx, send_user, message, itemType, itemCount, expireDate);
    }

    public void Update(string post_idx, string send_user, string message, int itemType, int itemCount, DateTime expireDate)
    {
        this._post_idx = post_idx;
        this._send_user = send_user;
        this._message = message;
        // The int is cast without a range check, so an unknown item code is kept as an unnamed
        // UserItemType value.
        this._itemType = (UserItemType)itemType;
        this._itemCount = itemCount;
        this._expireDate = expireDate;
    }

    public string GetPostIndex()
    {
        return this._post_idx;
    }

    public string GetSendUser()
    {
        return this._send_user;
    }

    public string GetMessage()
    {
        return this._message;
    }

    public UserItemType GetItemType()
    {
        return this._itemType;
    }

    public int GetItemCount()
    {
        return this._itemCount;
    }

    public DateTime GetExpireDate()
    {
        return this._expireDate;
    }
}
