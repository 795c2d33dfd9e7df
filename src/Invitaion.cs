/// <summary>
/// Holds an invitation's post index, target user index, IP, port and room index, all set once by
/// the constructor. Only the post, target and room have getters, and the constructor always
/// overwrites the room's initial -1.
/// </summary>
public class Invitaion
{
    string _postIndex = string.Empty;
    string _targetUserIndex = string.Empty;
    string _ip = string.Empty;
    int _port;
    int _roomIndex = -1;

    public Invitaion( string postIndex, string targetUserIndex,string ip,int port,int roomIndex)
    {
        this._postIndex = postIndex;
        this._targetUserIndex = targetUserIndex;

        this._ip = ip;
        this._port = port;
        this._roomIndex = roomIndex;
    }

    public string GetPostIndex()
    {
        return this._postIndex;
    }

    public string GetTargetUserIndex()
    {
        return this._targetUserIndex;
    }

    
    public int GetRoomIndex()
    {
        return this._roomIndex;
    }
    
}
