/*
 * Shows a three-line news ticker from the PvP alarm text list. Start fills the first three lines.
 * Every 10 seconds, Update redraws a three-line window ending at `_currnentIndex` and blanks any
 * slot past the end of the list. It then advances by one and stops once the index reaches the
 * count plus 3.
 */
using UnityEngine;


public class PvPMainNewsController : MonoBehaviour
{
    private UILabel[] newsalarm = new UILabel[3];

    private float _scrollTime = 10.0f;
    public float _currentTime;
    public int _currnentIndex;
    public int _maxIndex;
 
    private void Awake()
    {
        for (int i = 0; i < 3; ++i)
        {
            newsalarm[i] = transform.FindChild("Label_msg_type_" + i).GetComponent<UILabel>();
            newsalarm[i].text = string.Empty;
        }
        // Read once here, so texts added to the list later are not shown.
        _maxIndex = UserInformationManager.GetSharedInstance().GetPvpInfo().GetAlarmTextList().Count;
    }

    void Start()
    {
        for (int i = 0; i < 3; ++i)
        {
            if (i < _maxIndex)
            {
                newsalarm[i].text = UserInformationManager.GetSharedInstance().GetPvpInfo().GetAlarmTextList()[i];

                // With 5 texts this ends at 3, and with 1 text it ends at 1.
                _currnentIndex++;
            }
        }

    }

    // Update is called once per frame
    void Update()
    {
        if(_maxIndex == 0)
        {
            return;
        }

        // With 5 texts the index runs 3, 4, 5, 6, 7, 8 and stops at 8, after the window has shown
        // 1-3, 2-4, 3-4 with a blank, 4 with two blanks, and then three blanks.
        if(_currnentIndex >= (_maxIndex + 3))
        {
            return;
        }

        _currentTime += Time.deltaTime;
        if (_currentTime > _scrollTime)
        {
            _currentTime = 0.0f;

            int TempCount = 0;
            int tempindex = _currnentIndex;
            // Negative indices are skipped without using a label slot, so with 1 text the first
            // window fills only labels 0 and 1.
            for (int i = tempindex - 2; i < tempindex + 1; ++i)
            {
                if(i < 0)
                {
                    continue;
                }
                if (i < _maxIndex)
                {
                    newsalarm[TempCount].text = UserInformationManager.GetSharedInstance().GetPvpInfo().GetAlarmTextList()[i];
                    TempCount++;
                }
                else
                {
                    newsalarm[TempCount].text = string.Empty;
                    TempCount++;
                }
                if (i == tempindex)
                {
                    _currnentIndex++;
                }
            }
        }
       
    }
}
